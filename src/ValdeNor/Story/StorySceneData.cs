/*
 * Carries what the story select and story scenes need between scene changes. Mode is fixed when
 * the object is built, while the other values are filled in by the sender through property
 * initializers. StorySelect reads Mode and SelectID to decide which list to open first. When
 * playing a story, it also fills the scenario, the story and the first-play reward.
 */
using SceneManage.Scene;
using ValdeNor.UI;

namespace ValdeNor.Story
{
    /// <summary>
    /// ストーリー選択とストーリー再生のシーンに渡すデータ
    /// </summary>
    public class StorySceneData : SceneData
    {
        /// <summary>
        /// 開き方。ストーリー再生では、終了後に戻る先も表す
        /// </summary>
        public enum SelectMode
        {
            /// <summary>メインストーリーの章一覧</summary>
            Chapter,
            /// <summary>メインストーリーの話一覧（SelectID は章ID）</summary>
            MainScenario,
            /// <summary>キラートリックストーリーの話一覧（SelectID はキャラクターID）</summary>
            KillerTrickScenario,
            /// <summary>ソウルリンクストーリーの話一覧（SelectID はキャラクターID）</summary>
            SoulLinkScenario,
            /// <summary>カードストーリーの話一覧（SelectID はキャラクターID）</summary>
            CardScenario,
            /// <summary>イベントストーリーの話一覧（SelectID はイベントID）</summary>
            EventScenario,
            /// <summary>イベントトップから再生し、イベントトップへ戻る</summary>
            EventTop,
            /// <summary>スキルツリーから再生し、スキルツリーへ戻る</summary>
            SkillTree,
            /// <summary>ダンスバトル結果のショートストーリー。チーム選択へ戻る</summary>
            MiniEvent,
            /// <summary>ResumeIndex の行から再生を再開する</summary>
            Resume,
        }

        /// <summary>
        /// Mode is the only value the constructor takes. The previous scene settings go to
        /// SceneData, and StorySelect later reads PrevScene back from there.
        /// </summary>
        public StorySceneData(SelectMode mode, Scenes prevScene, Scenes[] prevAddScenes = null, bool keepPrevScene = false)
            : base(prevScene, prevAddScenes, keepPrevScene)
        {
            // Private set, so a scene cannot change how it was opened after construction.
            Mode = mode;
        }

        #region プロパティ
        /// <summary>開き方</summary>
        public SelectMode Mode { get; private set; }
        /// <summary>再生するシナリオID</summary>
        public string ScenarioId { get; set; }
        /// <summary>選択中の章・キャラクター・イベント・パネルのID</summary>
        public int SelectID { get; set; }
        /// <summary>ストーリーID</summary>
        public int StoryID { get; set; }
        /// <summary>ストーリーのタイトル</summary>
        public string Title { get; set; }
        /// <summary>カードID（スキルツリーへ戻るとき）</summary>
        public int CardID { get; set; }
        /// <summary>衣装ID（ショートストーリー）</summary>
        public int CostumeID { get; set; }
        /// <summary>背景のフィールド画像名（ショートストーリー）</summary>
        public string FieldImageName { get; set; }
        /// <summary>再生を再開する行</summary>
        public int ResumeIndex { get; set; }
        /// <summary>報酬（初回のみ。終了後に表示）</summary>
        public RewardData Reward { get; set; }
        #endregion
    }
}
