/*
 * Carries a dance battle that starts from a story scenario into the battle scene. It holds the
 * battle progress data, the scenario ID and index to resume after the battle, the reward to show
 * after the kill scene, the winning team ID, and optional forced killer-trick data for each team.
 * The constructor passes Scenes.Story to the base SceneData constructor. Each character ID above
 * zero becomes a ForceKillerTrickData bound to the Player or Rival team. Otherwise the matching
 * property stays null.
 */
using UnityEngine;
using ValdeNor.UI;

namespace ValdeNor.DanceBattle
{
    /// <summary>
    /// ストーリーダンスバトルの情報
    /// </summary>
    public class StoryDanceBattleData : SceneManage.Scene.SceneData
    {
        #region プロパティ
        public DanceBattleData DanceBattleData { get; set; }    //!< ダンスバトルの進行情報
        public string ScenarioId { get; set; }                  //!< バトル後再開するシナリオID
        public int ResumeIndex { get; set; }                    //!< バトル後再開するシナリオインデックス
        public RewardData Reward { get; set; }                  //!< 報酬情報(キルシーン終了後に表示)
        public int WinTeamID { get; private set; }              //!< 勝利したチームID
        public KillerTrick.ForceKillerTrickData PlayerForceKillerTrickData { get; private set; } //!< プレイヤーチームにかけるキラートリック情報
        public KillerTrick.ForceKillerTrickData RivalForceKillerTrickData { get; private set; } //!< ライバルチームにかけるキラートリック情報
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">ダンスバトルの進行情報</param>
        /// <param name="scenarioId">再生シナリオID</param>
        /// <param name="resumeIndex">シナリオ再生再開位置</param>
        /// <param name="rewardData">報酬情報(キルシーン終了後に表示)</param>
        /// <param name="winTeamID">勝利したチームID　勝利後シーン再生シナリオがなければ空文字でOK</param>
        /// <param name="playerForceKillerTrickCharaID">プレイヤーチームにかける強制キラートリックのキャラクターID</param>
        /// <param name="rivalForceKillerTrickCharaID">ライバルチームにかける強制キラートリックのキャラクターID</param>
        public StoryDanceBattleData(DanceBattleData data, string scenarioId, int resumeIndex, RewardData rewardData,
            int winTeamID = 0, int playerForceKillerTrickCharaID = 0, int rivalForceKillerTrickCharaID = 0) : base(SceneManage.Scene.Scenes.Story, null, false)
        {
            DanceBattleData = data;
            ScenarioId = scenarioId;
            ResumeIndex = resumeIndex;
            Reward = rewardData;
            WinTeamID = winTeamID;
            // For example, playerForceKillerTrickCharaID 3 gives data for TeamID.Player with
            // CharacterID 3, cast straight from the int. The default 0, or any negative value,
            // gives null, so readers of these two properties must check for null.
            PlayerForceKillerTrickData = playerForceKillerTrickCharaID > 0 ?
                new KillerTrick.ForceKillerTrickData(TeamID.Player, (CommonEnums.CharacterID)playerForceKillerTrickCharaID) : null;
            RivalForceKillerTrickData = rivalForceKillerTrickCharaID > 0 ?
                new KillerTrick.ForceKillerTrickData(TeamID.Rival, (CommonEnums.CharacterID)rivalForceKillerTrickCharaID) : null;
        }
    }
}
