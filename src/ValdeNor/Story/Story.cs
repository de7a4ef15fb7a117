/*
 * Runs a story scene. It reads StorySceneData from the scene data and starts the ScenarioPlayer,
 * skipping ahead to ResumeIndex when one is set. Then it acts on the playback result: it either
 * moves to the scene chosen by the selection mode or hands off to a dance battle. Initialize, then
 * base Init, then Play run as one observable chain, disposed with this component through AddTo.
 * Static fields keep analytics values across Story instances and are refreshed only when playback
 * starts from index 0.
 */
using UnityEngine;
using UniRx;
using ValdeNor.Scenario;
using ValdeNor.UI;
using ValdeNor.Menu;
using ValdeNor.DanceBattle;
using StorySelectType = ValdeNor.Story.StorySceneData.SelectMode;

namespace ValdeNor.Story

{
    /// <summary>
    /// ストーリー画面
    /// </summary>
    public class Story : SceneManage.Scene.BaseScene
    {
        //Analytics用固定値
        static int storyID = -1;
        /// <summary>
        /// These fields are static, so they outlive each Story instance. A resumed run
        /// (FastForwardIndex not 0) keeps the values set by the run that began at the start.
        /// </summary>
        static string title = string.Empty;
        static string startTime = string.Empty;
        static string endTime = string.Empty;
        static string initial = string.Empty;

        #region UnityEditor上設定項目
        /// <summary>シナリオプレイヤー</summary>
        [SerializeField] ScenarioPlayer scenarioPlayer;
        #endregion

        /// <summary>
        /// Start time text is formed as long time, a space, then short date.
        /// </summary>
        private string timeFormat = "{0} {1}";

        /// <summary>初期化処理</summary>
        public override void Init(System.Action initEndEvent = null)
        {
            string scenarioId = string.Empty;
            // Used when the scene data is not StorySceneData: an empty scenario ID and Chapter
            // mode.
            StorySceneData.SelectMode selectMode = StorySceneData.SelectMode.Chapter;
            StorySceneData scenedata = null;

            // ストーリーシーン用データの取得
            if (SceneData != null && SceneData is StorySceneData)
            {
                scenedata = (StorySceneData)SceneData;
                scenarioId = scenedata.ScenarioId;
                selectMode = scenedata.Mode;
                if (selectMode == StorySceneData.SelectMode.Resume)
                {
                    // ストーリートップからも呼ばれるパターンがあるため、ここで補正かけておく
                    // 戻り先は通常時と同じで良い(終わったらコール側とおなじ飛び方するため)
                    selectMode = StorySceneData.SelectMode.MainScenario;
                }

                // レジューム再生インデックスを設定
                scenarioPlayer.FastForwardIndex = scenedata.ResumeIndex;
            }

            StopBGM();

            //冒頭のみAnalytics用情報を更新。
            if (scenarioPlayer.FastForwardIndex == 0)
            {
                System.DateTime nowTime = System.DateTime.Now;
                startTime = string.Format(timeFormat, nowTime.ToLongTimeString(), nowTime.ToShortDateString());

                if (SceneData != null && SceneData is StorySceneData)
                {
                    scenedata = (StorySceneData)SceneData;
                    storyID = scenedata.StoryID;
                    title = scenedata.Title;
                    // A non-null Reward marks the first read ("初回"); otherwise it counts as a
                    // later read.
                    initial = scenedata.Reward != null ? "初回" : "２回目以降";
                }
            }

            // シナリオプレイヤーを開始させる
            scenarioPlayer.Initialize(scenarioId, scenedata).Do(_ =>
            {
                //キャラクター情報読み込み
                //フェードインしてから再生
                base.Init(initEndEvent);

            })
            .ContinueWith(_ => scenarioPlayer.Play(scenarioId))
            .Subscribe(result =>
            {
                // Finished leads to the mode-based transition. DanceBattle casts ResultValue to
                // StoryDanceBattleData and opens the battle. Any other result type does nothing
                // here.
                switch (result.ResultType)
                {
                    case ScenarioPlayerResult.Type.Finsished:
                        // ストーリー終了時のシーン遷移
                        ChangeStoryScene(selectMode);
                        break;

                    case ScenarioPlayerResult.Type.DanceBattle:
                        // ストーリーから踊りのシーンへ
                        GoToDanceBattleScene((StoryDanceBattleData)result.ResultValue);
                        break;
                }
            },
            () =>{
                // ダンスバトルの異常終了にも遷移
                ChangeStoryScene(selectMode);
            })
            .AddTo(this);
        }

        /// <summary>シーンの遷移</summary>
        /// <param name="mode">次に向かうべきシーン</param>
        private void ChangeStoryScene(StorySelectType mode)
        {
            // EventTop is spelled through StorySceneData.SelectMode, which is the same enum as the
            // StorySelectType alias. Resume never arrives here because Init maps it to
            // MainScenario.
            switch (mode)
            {
                case StorySelectType.MiniEvent:
                    ChangeScene(SceneManage.Scene.Scenes.Menu, new SceneManage.Scene.Scenes[] { SceneManage.Scene.Scenes.TeamSelect });
                    break;

                case StorySelectType.SkillTree:
                    // Falls back to card and selection ID 1 and no reward when the scene data is
                    // not StorySceneData.
                    var cardID = 1;
                    var selectID = 1;
                    RewardData data = null;
                    if (SceneData != null && SceneData is StorySceneData)
                    {
                        StorySceneData storySceneData = (StorySceneData)SceneData;
                        cardID = storySceneData.CardID;
                        selectID = storySceneData.SelectID;
                        data = storySceneData.Reward;
                    }
                    SkillTreeSceneData skillTreeData = new SkillTreeSceneData(cardID, SceneManage.Scene.Scenes.Story, null);
                    skillTreeData.SetStoryInfo(selectID, data);
                    ChangeScene(SceneManage.Scene.Scenes.Menu, new SceneManage.Scene.Scenes[] { SceneManage.Scene.Scenes.SkillTree }, skillTreeData);
                    break;

                case StorySceneData.SelectMode.EventTop:
                    // Stays null without StorySceneData, so EventTop then opens with null scene
                    // data.
                    EventSceneData eventData = null;
                    if (SceneData != null && SceneData is StorySceneData)
                    {
                        StorySceneData storySceneData = (StorySceneData)SceneData;                        
                        eventData = new EventSceneData(storySceneData.SelectID, SceneManage.Scene.Scenes.EventTop);
                        eventData.Reward = storySceneData.Reward;

                    }
                    ChangeScene(SceneManage.Scene.Scenes.Menu, new SceneManage.Scene.Scenes[] { SceneManage.Scene.Scenes.EventTop }, eventData);
                    break;

                default:
                    // Every other mode returns to story select. The new data carries the mode,
                    // plus the selection ID and reward when available.
                    StorySceneData data1 = new StorySceneData(mode, SceneManage.Scene.Scenes.Story, null, true);
                    if (SceneData != null && SceneData is StorySceneData)
                    {
                        StorySceneData storySceneData = (StorySceneData)SceneData;
                        data1.SelectID = storySceneData.SelectID;
                        data1.Reward = storySceneData.Reward;
                    }

                    ChangeScene(SceneManage.Scene.Scenes.Menu, new SceneManage.Scene.Scenes[] { SceneManage.Scene.Scenes.StorySelect }, data1);
                    break;
            }
        }

        /// <summary>ダンスバトルのシーンへの遷移</summary>
        /// <param name="storyDanceBattleData">ストーリーダンスバトルデータ</param>
        private void GoToDanceBattleScene(StoryDanceBattleData storyDanceBattleData)
        {
            // No sub-scene list. The battle scene receives the StoryDanceBattleData produced by
            // the scenario player.
            ChangeScene(SceneManage.Scene.Scenes.DanceBattle, null, storyDanceBattleData);
        }
    }
}
