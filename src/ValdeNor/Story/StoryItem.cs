/*
 * One story selection button that can show a chapter, a character, an event or a single story.
 * Each Set method stores the ID and fills only the parts it needs, and every serialized field is
 * null-checked, so one prefab can leave parts out. SetScenario alone copies the story data that
 * StorySelect later reads to confirm and play the story. Banners load asynchronously and stay
 * transparent until their sprite arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.AssetBundle;

namespace ValdeNor.Story
{
    /// <summary>
    /// ストーリー選択の1項目（章・キャラクター・イベント・話）のボタン。
    /// ID は章ID、キャラクターID、イベントID、または話のストーリーID。
    /// </summary>
    public class StoryItem : Button
    {
        #region UnityEditor上設定項目
        /// <summary>バナー画像（章・キャラクター・イベント）</summary>
        [SerializeField] private Image bannerImage;
        /// <summary>タイトル</summary>
        [SerializeField] private Text titleText;
        /// <summary>話数</summary>
        [SerializeField] private Text numberText;
        /// <summary>鍵アイコン</summary>
        [SerializeField] private GameObject lockIcon;
        /// <summary>NEWアイコン</summary>
        [SerializeField] private GameObject newIcon;
        /// <summary>開催中表示（イベント）</summary>
        [SerializeField] private GameObject playingEventMark;
        /// <summary>あらすじボタン</summary>
        [SerializeField] private Button detailsButton;
        #endregion

        #region プロパティ
        /// <summary>章・キャラクター・イベント・話のID</summary>
        public int ID { get; private set; }
        /// <summary>話数</summary>
        public int Number { get; private set; }
        /// <summary>話のタイトル</summary>
        public string SubTitle { get; private set; }
        /// <summary>解放状態</summary>
        public OpenType OpenType { get; private set; }
        /// <summary>解放条件の値（ランク、ソウルリンクレベル、ポイント等）</summary>
        public int OpenValue { get; private set; }
        /// <summary>ストーリーの種類</summary>
        public StoryType StoryType { get; private set; }
        /// <summary>カードID（カード・キラートリックストーリー）</summary>
        public int CardID { get; private set; }
        /// <summary>相手のキャラクターID（ソウルリンクストーリー）</summary>
        public int TargetID { get; private set; }
        #endregion

        /// <summary>章の設定</summary>
        public void SetChapter(int chapterID, string title)
        {
            ID = chapterID;
            SetText(titleText, title);
            LoadBanner(AssetPath.MainStoryChapterImage(chapterID));
        }

        /// <summary>キャラクターの設定</summary>
        public void SetCharacter(int characterID)
        {
            ID = characterID;
            // The int ID is cast to CharacterID so that the shared name lookup returns the
            // character's display name.
            SetText(titleText, CommonEnums.CommonEnums.GetCharacterName((CommonEnums.CharacterID)characterID));
            LoadBanner(AssetPath.StoryCharacterSelectImage(characterID));
        }

        /// <summary>イベントの設定</summary>
        public void SetEvent(int eventID, bool isPlayingEvent)
        {
            ID = eventID;
            // Banners without the event mark simply skip it, so this setter also works on items
            // that lack it.
            if (playingEventMark != null)
            {
                playingEventMark.SetActive(isPlayingEvent);
            }
            LoadBanner(AssetPath.EventStorySelectImage(eventID));
        }

        /// <summary>話の設定</summary>
        public void SetScenario(StoryScenario scenario)
        {
            // Copies every value the selection screen needs later (number, title, open state,
            // type, card and partner IDs), so that playing a story needs no further lookup.
            ID = scenario.StoryID;
            Number = scenario.StoryNumber;
            SubTitle = scenario.StoryTitle;
            OpenType = scenario.OpenType;
            OpenValue = scenario.OpenValue;
            StoryType = scenario.storyType;
            CardID = scenario.CardID;
            TargetID = scenario.TargetID;

            SetText(titleText, scenario.StoryTitle);
            SetText(numberText, scenario.StoryNumber.ToString());
            ShowLockAndNewIcon(scenario.OpenType);
            // Story rows always start with the synopsis button hidden. The caller has to call
            // SetDetailsButton(true) afterwards to show it.
            SetDetailsButton(false);
        }

        /// <summary>
        /// 鍵（未解放）とNEW（解放済みで未読）の表示
        /// </summary>
        public void ShowLockAndNewIcon(OpenType openType)
        {
            if (lockIcon != null)
            {
                // Lock and NEW are mutually exclusive: Lock shows only the key, Open shows only
                // NEW, and any other OpenType hides both.
                lockIcon.SetActive(openType == OpenType.Lock);
            }
            if (newIcon != null)
            {
                newIcon.SetActive(openType == OpenType.Open);
            }
        }

        /// <summary>押せるかの切り替え</summary>
        public void SetButtonEnabled(bool isEnabled)
        {
            // Changes the Button base class's interactable, so a disabled item neither reacts to
            // clicks nor raises its own click event.
            interactable = isEnabled;
        }

        /// <summary>あらすじボタンの表示切替え</summary>
        public void SetDetailsButton(bool isActive)
        {
            if (detailsButton != null)
            {
                detailsButton.gameObject.SetActive(isActive);
            }
        }

        /// <summary>あらすじボタン押下の通知</summary>
        public IObservable<Unit> DetailsButtonOnClickAsObservable()
        {
            // Without a synopsis button, this returns an empty observable that completes at once,
            // so callers can subscribe without a null check.
            return detailsButton != null ? detailsButton.OnClickAsObservable() : Observable.Empty<Unit>();
        }

        /// <summary>
        /// Text fields may be missing on some prefabs; missing ones are skipped silently.
        /// </summary>
        private static void SetText(Text text, string value)
        {
            if (text != null)
            {
                text.text = value;
            }
        }

        /// <summary>バナー画像を読み込む。読めるまでは透明にしておく</summary>
        private void LoadBanner(string path)
        {
            if (bannerImage == null)
            {
                return;
            }

            // Clearing the colour hides the previous sprite or the blank image while the new one
            // loads, for example when the item is reused with another ID.
            bannerImage.color = Color.clear;
            // The error handler always calls ignore and never retry or critical. The error
            // callback below is empty, so a failed load leaves the banner transparent.
            AssetLoader.LoadAsObservable<Sprite>(path, true, (ex, retry, critical, ignore) => ignore())
                .Subscribe(sprite =>
                {
                    // Checked again because the sprite arrives later; a null sprite leaves the
                    // banner transparent. AddTo(this) ends the subscription when the item is
                    // destroyed.
                    if (sprite != null && bannerImage != null)
                    {
                        bannerImage.sprite = sprite;
                        bannerImage.color = Color.white;
                    }
                }, ex => { })
                .AddTo(this);
        }
    }
}
