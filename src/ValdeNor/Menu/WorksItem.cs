/*
 * Controls one row of the song-select list. The full Set stores the shared CircularScroll and the
 * song data, loads the song and location images through a static path-to-sprite cache shared by
 * all rows, and fills the texts from the MusicLevelList entry chosen by difficulty. It then colors
 * the mission icons, shows the matching difficulty text and feeds the audience graph before
 * calling Init. The one-argument Set refreshes only the difficulty-dependent parts. Selection is
 * allowed only while this row is the target and the shared scroll is not moving.
 */
using VELBEVEX;
using VELBEVEX.AssetBundle;
using ValdeNor.Item;
using ValdeNor.Manager;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using ValdeNor.UI;

namespace ValdeNor.Menu
{
    /// <summary>
    /// 楽曲セレクト項目制御
    /// </summary>
    public partial class WorksItem : MonoBehaviour
    {
        /// <summary> 楽曲画像 </summary>
        [SerializeField]
        private Image worksImage = null;

        /// <summary> ロケ地画像 </summary>
        [SerializeField]
        private Image locationImage = null;

        /// <summary> 楽曲名 </summary>
        [SerializeField]
        private Text worksName = null;

        /// <summary> ロケ地名 </summary>
        [SerializeField]
        private Text locationName = null;

        /// <summary> ハイスコア  </summary>
        [SerializeField]
        private Text highScore = null;

        /// <summary> 楽曲の難易度 </summary>
        [SerializeField]
        private Text musicLevel = null;

        /// <summary> 楽曲の必要行動力 </summary>
        [SerializeField]
        private Text worksCost = null;

        /// <summary> ミッション画像 </summary>
        [SerializeField]
        private Image[] missionImages = null;

        /// <summary> ミッション達成前色 </summary>
        [SerializeField]
        private Color missionNotClearColor = new Color();

        /// <summary> ミッション達成後色 </summary>
        [SerializeField]
        private Color missionClearColor = new Color();

        /// <summary> 難易度ごとに変更するテキスト </summary>
        [SerializeField]
        private Text[] difficultTexts = null;

        /// <summary> 観客属性表示のグラフ </summary>
        [SerializeField]
        private AudienceAttributeGraph attributeGraph;

        private Button button = null;
        /// <summary> キャッシュする楽曲画像データ保管用リスト </summary>
        static Dictionary<string, Sprite> worksSpriteList = null;
        /// <summary> ハイスコアの折返し項目 </summary>
        private static CircularScroll circular = null;
        /// <summary> 楽曲データ </summary>
        MusicSelect.WorksData data = null;
        /// <summary> 初期化済みか </summary>
        bool isInit = false;
        /// <summary> ターゲットになってる時に決定可能にするフラグ </summary>
        bool isTarget = false;

        /// <summary> 楽曲画像・ロケ地画像のロード済みフラグ </summary>
        private bool isLoadedWorksSprite = false;
        private bool isLoadedLocationSprite = false;
        /// <summary> 決定時に走るイベント </summary>
        System.Action onSelectEvent = null;

        /// <summary> m_button property. </summary>
        public Button Button { get { return button; } }

        /// <summary> index property. </summary>
        public int Index { get; set; }

        /// <summary> label property. </summary>
        public string Label { set { highScore.text = value; } }

        /// <summary> is init property. </summary>
        public bool IsInit { get { return isInit; } }

        /// <summary>
        /// This becomes true only when both sprites have loaded. A null sprite never calls the
        /// finished callback, so that case does not set the flags.
        /// </summary>
        public bool IsLoadedRes { get { return isLoadedWorksSprite && isLoadedLocationSprite; } }

        /// <summary> ターゲットになっている時に決定可能になるフラグをセットする </summary>
        /// <param name="isTarget"> ターゲットになっているか </param>
        public void SetAsTarget(bool isTarget) { this.isTarget = isTarget; }

        /// <summary> 設定 </summary>
        /// <param name="circular"> ハイスコアの折り返し項目 </param>
        /// <param name="musicData"> 楽曲データ </param>
        /// <param name="selectEvent"> 決定した時に走るイベント </param>
        public void Set(
            CircularScroll circular,
            MusicSelect.WorksData musicData,
            ValdeNor.DanceBattle.MusicDifficulty difficulty,
            System.Action selectEvent
        )
        {
            // Static, so every row shares the last scroll passed in; IsSelectable reads it.
            WorksItem.circular = circular;
            data = musicData;

            // Each load sets its own flag, and IsLoadedRes needs both; a cache hit sets the flag
            // at once, within this call.
            this.SetSprites(AssetPath.WorksImage(data.MusicId), this.worksImage, () =>
            {
                this.isLoadedWorksSprite = true;
            });
            this.SetSprites(AssetPath.FieldImage(data.FieldId), this.locationImage, () =>
            {
                this.isLoadedLocationSprite = true;
            });

            worksName.text = data.MusicName;
            locationName.text = data.LocationName;
            // The difficulty's hash code is the index into MusicLevelList, and GetMissionState and
            // SetDifficultText use it too, so the list must hold an entry at that index.
            highScore.text = data.MusicLevelList[difficulty.GetHashCode()].HighScore.ToString();
            musicLevel.text = data.MusicLevelList[difficulty.GetHashCode()].MusicLevel.ToString();
            worksCost.text = data.MusicLevelList[difficulty.GetHashCode()].BehaviorCost.ToString();

            GetMissionState(difficulty);

            SetDifficultText(difficulty);

            attributeGraph.Set(data.AudienceRequset);

            Init(selectEvent);
        }

        /// <summary>
        /// Relies on data from an earlier full Set; this overload reloads no images and does not
        /// call Init.
        /// </summary>
        public void Set(ValdeNor.DanceBattle.MusicDifficulty difficulty)
        {
            if (data == null)
            {
                Debug.LogError("works data is null.");
            }

            highScore.text = data.MusicLevelList[difficulty.GetHashCode()].HighScore.ToString();
            musicLevel.text = data.MusicLevelList[difficulty.GetHashCode()].MusicLevel.ToString();
            worksCost.text = data.MusicLevelList[difficulty.GetHashCode()].BehaviorCost.ToString();

            GetMissionState(difficulty);

            SetDifficultText(difficulty);
        }

        private void SetSprites(string path, Image targetImage, System.Action finished)
        {
            // The cache is static and created lazily, so it can be null here after any row's
            // OnDestroy has cleared it.
            if(worksSpriteList == null)
            {
                worksSpriteList = new Dictionary<string, Sprite>();
            }

            // A cache hit assigns the sprite directly and invokes finished.
            if (worksSpriteList.ContainsKey(path))
            {
                targetImage.sprite = worksSpriteList[path];
                finished?.Invoke();
            }
            else
            {
                AssetLoader.LoadAsObservable<Sprite>(path, true)
                    .Subscribe(sprite =>
                    {
                        // The image is set to opaque white and nothing is cached, so the next
                        // request for this path loads it again.
                        if (sprite == null)
                        {
                            targetImage.color = Color.white;
                            return;
                        }

                        targetImage.sprite = sprite;

                        // Checked again because another row's OnDestroy may have dropped the cache
                        // while this load was pending.
                        if (worksSpriteList == null)
                        {
                            worksSpriteList = new Dictionary<string, Sprite>();
                        }

                        // Two rows that miss on the same path both load it; the later result skips
                        // Add, which would throw on a duplicate key, but is still assigned to its
                        // own image.
                        if (!worksSpriteList.ContainsKey(path))
                        {
                            worksSpriteList.Add(path, sprite);
                        }

                        finished?.Invoke();
                    }).AddTo(this);
            }
        }

        /// <summary> ミッション状態を取得 </summary>
        void GetMissionState(ValdeNor.DanceBattle.MusicDifficulty difficulty)
        {
            // Colors one image per mission by position, so missionImages must be at least as long
            // as MissionList; images beyond that keep whatever color they had.
            if (data.MusicLevelList[difficulty.GetHashCode()].MissionList != null
                && data.MusicLevelList[difficulty.GetHashCode()].MissionList.Length > 0)
            {
                for (int i = 0; i < data.MusicLevelList[difficulty.GetHashCode()].MissionList.Length; ++i)
                {
                    // Only NotAchieved gets the not-clear color; every other state counts as
                    // clear.
                    ValdeNor.Mission.MissionState missionState = (ValdeNor.Mission.MissionState)data.MusicLevelList[difficulty.GetHashCode()].MissionList[i].State;
                    missionImages[i].color = missionState == ValdeNor.Mission.MissionState.NotAchieved
                                                ? missionNotClearColor
                                                : missionClearColor;
                }
            }
        }

        // 難易度ごとにテキスト変更
        void SetDifficultText(ValdeNor.DanceBattle.MusicDifficulty difficulty)
        {
            // At most one text is shown, the one whose index equals the difficulty's hash code; if
            // no index matches, all are hidden.
            for (int i = 0; i < difficultTexts.Length; ++i)
            {
                difficultTexts[i].gameObject.SetActive(i == difficulty.GetHashCode());
            }
        }


        /// <summary> 破棄された時 </summary>
        void OnDestroy()
        {
            // Clears the shared cache for every row; sprites already assigned on other rows stay,
            // but later loads go back to AssetLoader.
            if (worksSpriteList != null)
            {
                worksSpriteList.Clear();
                worksSpriteList = null;
            }
        }

        /// <summary> 決定可能か </summary>
        private bool IsSelectable(Unit _)
        {
            // Needs circular to have been set by a full Set; the selection is refused when
            // isTarget is false or the scroll is moving.
            return !circular.IsMove && isTarget;
        }

        /// <summary> 決定時 </summary>
        private void OnSelect(Unit _)
        {
            onSelectEvent?.Invoke();
        }
    }
}
