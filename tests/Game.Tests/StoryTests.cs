/*
 * Drives story select and scenario playback end to end. Each test first calls Open, which logs a
 * fresh user in, lands either in story select under the Menu or straight in the Story scene, and
 * replays a list of clicks. The test then asserts on the live UI hierarchy through Host, or on the
 * ScenarioPlayer's log and a battle's scene data. Every later lookup by path depends on the login
 * chain and scene change that Open performs, and the GameRun it returns is disposed by each test's
 * using block.
 */
using System;
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.Scenario;
using ValdeNor.Story;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    /// <summary>Story select and scenario playback, from a login on the server stand-in.</summary>
    public class StoryTests
    {
        /// <summary>
        /// Logs a new user in past the tutorial and opens story select in the menu (or the story scene
        /// with the data), then clicks the buttons or story items that show each text in turn.
        /// </summary>
        internal static GameRun Open(SceneData story, params string[] clicks)
        {
            // Start is chained on, so the run's Server and Host are live for the admin call and
            // the login chain that follow.
            var run = new GameRun(withServer: true).Start();
            // The override is sent before any login call, so the user that the chain below logs in
            // already has tutorial progress 0 and a name.
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0,\"user_name\":\"Tester\"}}}");
            // Only the chain's final emission sets this flag, so a chain that never reaches the
            // cached resources leaves it false until the 30 second limit fails the test.
            bool done = false;
            // Each SelectMany starts the next call only after the previous one emits, so gate,
            // entry, login, user info and resources always run in that order.
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo())
                .SelectMany(_ => UserApi.LoadAsObservableCachedResources()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no login");
            // Scene data loads the Story scene directly for that scenario. Null loads the Menu
            // with StorySelect as its child scene, which is where the click paths start.
            if (story != null) SceneLoader.Instance.ChangeScene(Scenes.Story, story, null);
            else SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.StorySelect });
            // Waiting for idle lets the loaded scene build its objects before the first click
            // searches for them.
            run.Host.WaitIdle();
            foreach (var text in clicks)
            {
                // The newest active one: an earlier dialog of the same name may still be closing.
                var target = UnityEngine.Object.FindObjectsOfType<Selectable>().Last(b => b.gameObject.activeInHierarchy && (b.name == text.Split('/').Last() || b.GetComponentsInChildren<Text>().Any(t => t.text == text))).gameObject;
                PointerInput.Click(target);
                // The wait after each click lets a dialog or scene opened by it appear before the
                // next string is matched.
                run.Host.WaitIdle();
            }
            return run;
        }

        /// <summary>
        /// Reads the Text component found at a hierarchy path. Host.Texts entries have the form
        /// "path: text", so this helper is used where only the text is compared.
        /// </summary>
        private static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        [Fact]
        public void SelectListsMainCharacterKillerTrickSoulLinkCardAndEventStories()
        {
            using (var run = Open(null))
            {
                // The entry pins both the place of the first chapter's title and its wording,
                // which shows story select opened on its default tab.
                Assert.Contains("StorySelect/view/selectContentParent/chapterContent(Clone)/titleText: Chapter 1: The First Stage", Host.Texts());
                // Tabs 2 to 5 are switched in turn, and each must fill the content parent with at
                // least one selectable button.
                foreach (var tab in new[] { 2, 3, 4, 5 })
                {
                    run.Do("click StorySelect/view/tab" + tab);
                    Assert.Contains(Host.Buttons(), b => b.StartsWith("StorySelect/view/selectContentParent/"));
                }
                run.Do("click StorySelect/view/selectContentParent/eventContent(Clone)");
                // The "#2" suffix marks the second object at the same path, so the event lists two
                // stories, each with its own title.
                Assert.Contains(Host.Texts(), t => t.EndsWith("titleText: The Festival Begins"));
                Assert.Contains(Host.Texts(), t => t.EndsWith("titleText#2: Festival Night"));
            }
        }

        [Fact]
        public void LockedStoryIsRefusedWithItsReason()
        {
            // The chapter opens its story list, and the click on the "Rivals" item is what brings
            // up the unlock dialog.
            using (var run = Open(null, "Chapter 1: The First Stage", "Rivals"))
            {
                Assert.Equal("Unlock Conditions", Text("defaultDialogPrefs(Clone)/title"));
                Assert.StartsWith("Requires rank 3.", Text("defaultDialogPrefs(Clone)/message"));
                // The refusal dialog offers no Yes button, only the one that closes it.
                Assert.DoesNotContain("defaultDialogPrefs(Clone)/buttonYes", Host.Buttons());
                run.Do("click defaultDialogPrefs(Clone)/buttonNo");
                // Closing the dialog must leave the Story scene unloaded.
                Assert.DoesNotContain("Story", Host.Scenes());
            }
        }

        [Fact]
        public void StoryShowsTextAndNamesAdvancesOnTapAndKeepsTheLog()
        {
            // The last click confirms the play dialog for "A New Coach", which loads the Story
            // scene.
            using (var run = Open(null, "Chapter 1: The First Stage", "A New Coach", "defaultDialogPrefs(Clone)/buttonYes"))
            {
                Assert.Contains("Story", Host.Scenes());
                // Text is typed out over time, so the test polls until the full first line shows,
                // and reports the current text on failure.
                Assert.True(EngineHost.RunUntil(() => Text("Story/scenarioPlayer/view/messageText") == "Good morning, coach!", 5f), Text("Story/scenarioPlayer/view/messageText"));
                Assert.Equal("Sora", Text("Story/scenarioPlayer/view/charaName"));
                // A tap on the full-screen button advances to the next line, whose speaker
                // differs.
                run.Do("click Story/scenarioPlayer/screenButton");
                Assert.True(EngineHost.RunUntil(() => Text("Story/scenarioPlayer/view/messageText") == "The first stage is today.", 5f));
                Assert.Equal("Reiji", Text("Story/scenarioPlayer/view/charaName"));
                run.Do("click Story/scenarioPlayer/screenButton");
                Assert.True(EngineHost.RunUntil(() => Text("Story/scenarioPlayer/view/messageText") == "A memory of the old stage.", 5f));
                // The third line has no speaker, so the name plate is hidden and its log entry has
                // an empty name.
                Assert.False(Host.Find("Story/scenarioPlayer/view/namePlate").activeSelf);
                var log = Host.Find("Story/scenarioPlayer").GetComponent<ScenarioPlayer>().GetLogList();
                // The log keeps one entry per shown line, in order.
                Assert.Equal(new[] { "Sora", "Reiji", "" }, log.Select(l => l.CharaName).ToArray());
            }
        }

        [Fact]
        public void SkipFastForwardsToTheEndAndReturnsToStorySelect()
        {
            // Inside the story, the menu button opens the bar, skip asks for confirmation, and the
            // final Yes confirms it.
            using (var run = Open(null, "Chapter 1: The First Stage", "A New Coach", "defaultDialogPrefs(Clone)/buttonYes", "menuButton", "skipButton", "defaultDialogPrefs(Clone)/buttonYes"))
            {
                // Skipping fast-forwards to the end, and the test waits up to 10 seconds for the
                // Story scene to unload.
                Assert.True(EngineHost.RunUntil(() => !Host.Scenes().Contains("Story"), 10f), string.Join(",", Host.Scenes()));
                Assert.Contains("StorySelect", Host.Scenes());
            }
        }

        [Fact]
        public void MenuButtonSlidesTheMenuOpen()
        {
            using (var run = Open(null, "Chapter 1: The First Stage", "A New Coach", "defaultDialogPrefs(Clone)/buttonYes", "menuButton"))
            {
                // Unity's Vector2 == compares approximately, so the slide counts as done once the
                // bar is near its open position.
                Assert.True(EngineHost.RunUntil(() => Host.Find("Story/scenarioPlayer/view/menuBar").GetComponent<RectTransform>().anchoredPosition == new Vector2(150f, -30f), 5f), "the menu did not open");
            }
        }

        [Fact]
        public void AutoModeAdvancesWithoutTaps()
        {
            using (var run = Open(null, "Chapter 1: The First Stage", "A New Coach", "defaultDialogPrefs(Clone)/buttonYes", "menuButton"))
            {
                // No tap follows the auto button, so only auto mode can carry the story from the
                // first line to the third within 10 seconds.
                PointerInput.Click(Host.Find("Story/scenarioPlayer/view/menuBar/autoButton"));
                Assert.True(EngineHost.RunUntil(() => Text("Story/scenarioPlayer/view/messageText") == "A memory of the old stage.", 10f), Text("Story/scenarioPlayer/view/messageText"));
            }
        }

        [Fact]
        public void LogPopupListsTheShownMessages()
        {
            // One screen tap before the menu shows two lines, so the log is opened with two
            // messages in it.
            using (var run = Open(null, "Chapter 1: The First Stage", "A New Coach", "defaultDialogPrefs(Clone)/buttonYes", "screenButton", "menuButton", "logButton"))
            {
                // The player's uis object is hidden while the log popup is open.
                Assert.False(Host.Find("Story/scenarioPlayer/view/uis").activeSelf);
                // Exactly two log entries: one for each line shown so far, and none for the lines
                // not yet reached.
                Assert.Equal(2, Host.Texts().Count(t => t.Contains("/logContent(Clone)/messageText")));
                Assert.Contains(Host.Texts(), t => t.EndsWith("logContent(Clone)/messageText#2: The first stage is today."));
                // The close button's full path is found from the list of buttons, and closing it
                // brings the uis object back.
                run.Do("click " + Host.Buttons().First(b => b.EndsWith("closeButton")));
                Assert.True(Host.Find("Story/scenarioPlayer/view/uis").activeSelf);
            }
        }

        [Fact]
        public void DanceBattleCommandLoadsTheBattleAndTheStoryResumesAfterIt()
        {
            // The scenario is given directly, and one tap past its first line reaches the dance
            // battle command.
            using (var run = Open(new StorySceneData(StorySceneData.SelectMode.MainScenario, Scenes.StorySelect) { ScenarioId = "ma001_002" }, "Story/scenarioPlayer/screenButton"))
            {
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 10f), string.Join(",", Host.Scenes()));
                var battle = (ValdeNor.DanceBattle.StoryDanceBattleData)UnityEngine.Object.FindObjectOfType<ValdeNor.DanceBattle.DanceBattleMain>().SceneData;
                // ResumeIndex records the command that started the battle: here 1, reached after
                // one tap.
                Assert.Equal(1, battle.ResumeIndex);
                Assert.Equal("ma001_002", battle.ScenarioId);
                // The battle returns with the index after its line (DanceBattleMain).
                SceneLoader.Instance.ChangeScene(Scenes.Story, new StorySceneData(StorySceneData.SelectMode.Resume, Scenes.DanceBattle) { ScenarioId = battle.ScenarioId, ResumeIndex = battle.ResumeIndex + 1 }, null);
                run.Host.WaitIdle();
                // Resuming with the index after the battle line shows the line that follows it.
                Assert.True(EngineHost.RunUntil(() => Text("Story/scenarioPlayer/view/messageText") == "We won the battle!", 5f));
            }
        }
    }
}
