using System;
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.Story;
using ValdeNor.Tutorial;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    /// <summary>The first play (issue 18) on the server stand-in, from a new device's entry.</summary>
    public class TutorialTests
    {
        /// <summary>
        /// A new device's entry and login, then the opening story as Title starts it once the tutorial
        /// download is done (Title.GoToTutorialStory; the download itself is the asset job's).
        /// </summary>
        internal static GameRun OpeningStory()
        {
            var run = new GameRun(withServer: true).Start();
            bool done = false;
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no login");
            run.Server.Admin("{\"player\":{\"tutorial_progress\":2}}");
            TutorialManager.Instance.Progress = 2;
            SceneLoader.Instance.ChangeScene(Scenes.Story, new StorySceneData(StorySceneData.SelectMode.Resume, Scenes.Title) { ScenarioId = "tu001_001" }, null);
            run.Host.WaitIdle();
            return run;
        }

        [Fact]
        public void OpeningStoryAsksForTheNameRefusesABadOneAndSavesTheGoodOne()
        {
            using (var run = OpeningStory())
            {
                const string popup = "popupAnimatorCustomPrefab(Clone)/popupAnim/resistUserNamePopupPref(Clone)/";
                Assert.True(EngineHost.RunUntil(() => Host.Find("Story/scenarioPlayer/view/messageText").GetComponent<Text>().text.StartsWith("Welcome to the academy"), 5f));
                run.Do("click Story/scenarioPlayer/screenButton");
                run.Do("click Story/scenarioPlayer/screenButton");
                Assert.NotNull(Host.Find(popup + "nameInput"));
                run.Do("type " + popup + "nameInput <b>C</b>");
                run.Do("click " + popup + "decideButton");
                Assert.Equal(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.UserName.NGName), Host.Find("defaultDialogPrefs(Clone)/message").GetComponent<Text>().text);
                Assert.Equal(2, run.Server.Player.tutorial_progress);
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                run.Do("type " + popup + "nameInput Coach");
                run.Do("click " + popup + "decideButton");
                Assert.True(EngineHost.RunUntil(() => run.Server.Player.user_name == "Coach", 5f));
                Assert.Equal(3, TutorialManager.Instance.Progress);
                Assert.True(EngineHost.RunUntil(() => Host.Find("Story/scenarioPlayer/view/messageText").GetComponent<Text>().text == "Now choose the team you will coach.", 5f));
            }
        }
    }
}
