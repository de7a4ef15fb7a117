/*
 * Carries scene-change state for the skill tree: the card ID and, through the base class, the
 * scene to return to. SetStoryInfo records a read story in one call, setting the flag, the panel
 * ID and the reward together.
 */
using SceneManage.Scene;

namespace ValdeNor.Menu
{
    public class SkillTreeSceneData : SceneData
    {
        private bool isReadStory = false;
        /// <summary>
        /// Defaults to 1, but the constructor always overwrites it.
        /// </summary>
        private int cardID = 1;

        public SkillTreeSceneData(int cardID, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes)
        {
            this.cardID = cardID;
        }

        public int CardID => this.cardID;

        /// <summary>
        /// ストーリー読んだから戻ってくる
        /// </summary>
        public bool IsReadStory
        {
            get => this.isReadStory;
            set => this.isReadStory = value;
        }
        /// <summary>
        /// ストーリー読んだパネルのID(読んだパネルを選択表示させるので)
        /// </summary>
        public int ReadStoryPanelID { get; set; }
        /// <summary>
        /// 報酬獲得演出用にもらえる報酬データ
        /// </summary>
        public UI.RewardData Reward { get; set; }

        public void SetStoryInfo(int panelID, UI.RewardData rewardData)
        {
            this.IsReadStory = true;
            this.ReadStoryPanelID = panelID;
            this.Reward = rewardData;
        }

    }
}
