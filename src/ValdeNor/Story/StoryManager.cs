/*
 * Singleton that keeps the story lists the server last returned, one field per story family, plus
 * unread data, seen stills and a thumbnail cache. RequestStory and RequestUnread replace the
 * stored data when their request emits. The Get methods only read what is stored, so they return
 * null for any family not fetched yet. The seen-still list is loaded lazily from PlayerPrefs and
 * written back on every addition. Image loads report through callbacks that get null on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;

namespace ValdeNor.Story
{
    /// <summary>
    /// ストーリーの一覧（メイン、キラートリック、ソウルリンク、カード、イベント）と未読情報、
    /// 見た一枚絵を保持し、ストーリー選択画面の画像を読み込むシングルトン。
    /// 一覧はサーバーから取得し、次の取得まで保持する。
    /// </summary>
    public class StoryManager : SingletonMonoBehaviour<StoryManager>
    {
        /// <summary>見た一枚絵の名前を保存するキー（カンマ区切り）</summary>
        private const string stillNameListKey = "StoryStillNameList";

        /// <summary>
        /// Filled by RequestStory; null until the first matching request returns. The other list
        /// fields below work the same way.
        /// </summary>
        private StoryMainData mainData;
        private StoryCharacterData killerTrickData;
        private StoryCharacterData soulLinkData;
        private StoryCharacterData cardData;
        private StoryEventData eventData;
        /// <summary>
        /// Null until StillNameList first reads it from PlayerPrefs; read only through that
        /// property.
        /// </summary>
        private List<string> stillNameList;

        /// <summary>サムネイルの一枚絵のキャッシュ</summary>
        private Dictionary<string, Sprite> stillThumbnailDict = new Dictionary<string, Sprite>();

        #region プロパティ
        /// <summary>未読情報</summary>
        public UnreadData UnreadData { get; private set; }
        /// <summary>カードストーリーの絞込み</summary>
        public CardStorySortType CardSortType { get; set; }
        /// <summary>ソウルリンクストーリーの相手のキャラクターID</summary>
        public int TargetCharacterID { get; set; }
        /// <summary>相手を選び済みか（false なら話一覧を開くときに自動で選ぶ）</summary>
        public bool IsReadTargetCharacter { get; set; }

        /// <summary>見たことのある一枚絵の名前（見た順）</summary>
        public List<string> StillNameList
        {
            get
            {
                if (stillNameList == null)
                {
                    // RemoveEmptyEntries drops blank pieces, so a saved value of "a,,b" gives the
                    // two names a and b.
                    string saved = PlayerPrefs.GetString(stillNameListKey, string.Empty);
                    stillNameList = saved.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                }
                return stillNameList;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
            // Starts with an empty UnreadData and the All card filter. TargetCharacterID 1 is the
            // default soul link partner until the screen changes it.
            UnreadData = new UnreadData();
            CardSortType = CardStorySortType.All;
            TargetCharacterID = 1;
        }

        #region 通信
        /// <summary>未読情報の取得</summary>
        public IObservable<UnreadData> RequestUnread()
        {
            return new StoryUnreadList().OnRequestAsObservable()
                .Select(nwData =>
                {
                    // Each response replaces UnreadData as a whole, so nothing from an earlier
                    // response is kept.
                    UnreadData = new UnreadData(nwData.ResponseData.UnreadStory);
                    return UnreadData;
                });
        }

        /// <summary>
        /// 選択肢の種類に要る一覧の取得。一枚絵は通信しない
        /// </summary>
        public IObservable<Unit> RequestStory(StoryOptionType storyOptionType)
        {
            // A list type and its scenario type share one request, so opening either one refreshes
            // the same field. Every call fetches again; nothing is reused from an earlier fetch.
            switch (storyOptionType)
            {
                case StoryOptionType.MainStoryChapter:
                case StoryOptionType.MainScenario:
                    return new StoryMainList().OnRequestAsObservable()
                        .Do(nwData => mainData = new StoryMainData(nwData.ResponseData))
                        .AsUnitObservable();
                case StoryOptionType.KillerTrick:
                case StoryOptionType.KillerTrickScenario:
                    return new StoryKillerTrickList().OnRequestAsObservable()
                        .Do(nwData => killerTrickData = new StoryCharacterData(nwData.ResponseData))
                        .AsUnitObservable();
                case StoryOptionType.SoulLink:
                case StoryOptionType.SoulLinkScenario:
                    return new StorySoulLinkList().OnRequestAsObservable()
                        .Do(nwData => soulLinkData = new StoryCharacterData(nwData.ResponseData))
                        .AsUnitObservable();
                case StoryOptionType.Card:
                case StoryOptionType.CardScenario:
                    return new StoryCardList().OnRequestAsObservable()
                        .Do(nwData => cardData = new StoryCharacterData(nwData.ResponseData))
                        .AsUnitObservable();
                case StoryOptionType.Event:
                case StoryOptionType.EventScenario:
                    return new StoryEventList().OnRequestAsObservable()
                        .Do(nwData => eventData = new StoryEventData(nwData.ResponseData))
                        .AsUnitObservable();
                // Stills and any other types make no request and emit one Unit at once, so
                // callers' continuations still run.
                default:
                    return Observable.ReturnUnit();
            }
        }
        #endregion

        #region 一覧
        /// <summary>メインストーリーの章一覧</summary>
        public ChapterData[] GetMainStory()
        {
            return mainData != null ? mainData.StoryChapterList : null;
        }

        /// <summary>メインストーリーの章。ないときは null</summary>
        public ChapterData GetMainStory(int chapterID)
        {
            var chapters = GetMainStory();
            // Returns null both when nothing is loaded yet and when no chapter has that ID.
            return chapters != null ? chapters.FirstOrDefault(c => c.ChapterID == chapterID) : null;
        }

        /// <summary>メインストーリーの話。ないときは null</summary>
        public StoryScenario GetMainStoryScenario(int storyID)
        {
            var chapters = GetMainStory();
            if (chapters == null)
            {
                return null;
            }

            // Chapters whose Scenarios is null are skipped, so SelectMany never receives null. The
            // first story with the ID in chapter order wins.
            return chapters.Where(c => c.Scenarios != null)
                .SelectMany(c => c.Scenarios)
                .FirstOrDefault(s => s.StoryID == storyID);
        }

        /// <summary>キラートリックストーリーのキャラクター一覧</summary>
        public CharacterScenarioData[] GetKillerTrickStory()
        {
            return killerTrickData != null ? killerTrickData.CharacterScenarioData : null;
        }

        /// <summary>ソウルリンクストーリーのキャラクター一覧</summary>
        public CharacterScenarioData[] GetSoulLinkStory()
        {
            return soulLinkData != null ? soulLinkData.CharacterScenarioData : null;
        }

        /// <summary>ソウルリンクストーリーのキャラクター。ないときは null</summary>
        public CharacterScenarioData GetSoulLinkStory(int characterID)
        {
            return FindCharacter(GetSoulLinkStory(), characterID);
        }

        /// <summary>カードストーリーのキャラクター一覧</summary>
        public CharacterScenarioData[] GetCardStory()
        {
            return cardData != null ? cardData.CharacterScenarioData : null;
        }

        /// <summary>イベント一覧</summary>
        public EventData[] GetEventStory()
        {
            return eventData != null ? eventData.EventData : null;
        }

        /// <summary>イベント。ないときは null</summary>
        public EventData GetEventStory(int eventID)
        {
            var events = GetEventStory();
            return events != null ? events.FirstOrDefault(e => e.EventID == eventID) : null;
        }

        /// <summary>
        /// 話の一覧。selectID は章・キャラクター・イベントのID
        /// </summary>
        public StoryScenario[] GetScenarioArray(StoryOptionType storyOptionType, int selectID)
        {
            // selectID means different things by case: a chapter ID for main stories, a character
            // ID for killer trick, soul link and card stories, and an event ID for events. List
            // types (not scenario types) return null.
            switch (storyOptionType)
            {
                case StoryOptionType.MainScenario:
                    var chapter = GetMainStory(selectID);
                    return chapter != null ? chapter.Scenarios : null;
                case StoryOptionType.KillerTrickScenario:
                    return ScenariosOf(FindCharacter(GetKillerTrickStory(), selectID));
                case StoryOptionType.SoulLinkScenario:
                    return ScenariosOf(GetSoulLinkStory(selectID));
                case StoryOptionType.CardScenario:
                    return ScenariosOf(FindCharacter(GetCardStory(), selectID));
                case StoryOptionType.EventScenario:
                    var eventStory = GetEventStory(selectID);
                    return eventStory != null ? eventStory.EventScenarios : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// characterID から targetID へのソウルリンクストーリーに未読（解放済み）があるか
        /// </summary>
        public bool IsSoulLinkCharacterNotice(int characterID, int targetID)
        {
            var scenarios = ScenariosOf(GetSoulLinkStory(characterID));
            // True only when at least one scenario of characterID targets targetID and is Open,
            // meaning released but unread; Lock or any other state does not count.
            return scenarios != null && scenarios.Any(s => s.TargetID == targetID && s.OpenType == OpenType.Open);
        }

        private static CharacterScenarioData FindCharacter(CharacterScenarioData[] list, int characterID)
        {
            return list != null ? list.FirstOrDefault(c => c.CharacterID == characterID) : null;
        }

        private static StoryScenario[] ScenariosOf(CharacterScenarioData data)
        {
            return data != null ? data.StoryScenarios : null;
        }
        #endregion

        #region 一枚絵・画像
        /// <summary>見た一枚絵を記録する</summary>
        public void AddStill(string stillName)
        {
            // Null or empty names and names already stored are ignored, so the list stays free of
            // duplicates in first-seen order.
            if (string.IsNullOrEmpty(stillName) || StillNameList.Contains(stillName))
            {
                return;
            }

            StillNameList.Add(stillName);
            // The whole list is rewritten as one comma-joined string each time, for example "a,b";
            // Save writes it out at once.
            PlayerPrefs.SetString(stillNameListKey, string.Join(",", StillNameList));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// 一枚絵の読み込み。読めなかったときは null を渡す
        /// </summary>
        /// <param name="stillName">一枚絵の名前</param>
        /// <param name="isThumbnail">サムネイルか（サムネイルはキャッシュする）</param>
        /// <param name="callBack">読み込み後の処理</param>
        public void LoadStill(string stillName, bool isThumbnail, Action<Sprite> callBack)
        {
            // A cached thumbnail is returned synchronously, before LoadStill returns. Full-size
            // stills are never cached and always load again.
            if (isThumbnail && stillThumbnailDict.ContainsKey(stillName))
            {
                callBack(stillThumbnailDict[stillName]);
                return;
            }

            string path = isThumbnail ? AssetPath.StillThumbnailImage(stillName) : AssetPath.StillImage(stillName);
            LoadSprite(path, sprite =>
            {
                // Checked again because two loads of the same thumbnail can both miss the cache
                // before either finishes, and Dictionary.Add throws on a duplicate key. Null
                // results are never cached, so a later call tries again.
                if (sprite != null && isThumbnail && !stillThumbnailDict.ContainsKey(stillName))
                {
                    stillThumbnailDict.Add(stillName, sprite);
                }
                callBack(sprite);
            });
        }

        /// <summary>
        /// キャラクターのバストアップ画像の読み込み。読めなかったときは null を渡す
        /// </summary>
        public void LoadCharacterImage(int charaID, Action<Sprite> callBack)
        {
            LoadSprite(AssetPath.CharaBustUp(charaID), callBack);
        }

        private void LoadSprite(string path, Action<Sprite> callBack)
        {
            // The error handler always calls ignore. Both success and error reach callBack, with
            // null on error, so callers always get exactly one answer unless this object is
            // destroyed first.
            AssetLoader.LoadAsObservable<Sprite>(path, true, (ex, retry, critical, ignore) => ignore())
                .Subscribe(sprite => callBack(sprite), ex => callBack(null))
                .AddTo(this);
        }
        #endregion

        protected override void OnDestroy()
        {
            // Drops the cached sprite references when the singleton goes away.
            stillThumbnailDict.Clear();
            base.OnDestroy();
        }
    }
}
