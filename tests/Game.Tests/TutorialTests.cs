using System;
using System.Linq;
using Player;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VELBEVEX.Network;
using Xunit;
using UserApi = ValdeNor.User.User;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    /// <summary>The first play on the server stand-in, from Title.</summary>
    public class TutorialTests
    {
        private const string Navi = Custom + "firstTransitPopup(Clone)/";
        private const string Screen = "Story/scenarioPlayer/screenButton", Message = "Story/scenarioPlayer/view/messageText", Caption = "TutorialManager/view/canvas/captionPanelPrefab(Clone)/";

        private static string Text(string path) => Host.Find(path).GetComponent<Text>().text;

        /// <summary>Runs the game until cond holds (60 s at most), pressing each button whose path ends as named whenever it is on offer and its popup still, every quarter second.</summary>
        private static bool Until(Func<bool> cond, params string[] press)
        {
            for (int i = 0; i < 60 && !cond(); i++)
            {
                foreach (var path in Host.Buttons().Where(b => press.Any(p => b.EndsWith(p)) && Host.Find(b).GetComponentsInParent<ValdeNor.UI.PopupAnimator>().All(a => !a.IsPlaying)).ToList()) PointerInput.Click(Host.Find(path));
                EngineHost.RunFor(0.25f);
            }
            return cond();
        }

        /// <summary>
        /// Starts from Title until the scene opens: a new device agrees to the terms and picks はじめから
        /// (the tutorial), whose download leads to the opening story; a user stopped at a later
        /// progress (saved on the server) starts again where Title sends that progress.
        /// </summary>
        private static GameRun Start(string scene, int progress = 1)
        {
            var run = new GameRun(withServer: true).Start();
            if (progress == 1)
            {
                Assert.True(Until(() => Host.Buttons().Contains(Agreement + "termsOfServiceButton"), "Title/startButton"));
                PointerInput.Click(Host.Find(Agreement + "agreeToggle"));
            }
            else
            {
                UserApi.GateOpen().ContinueWith(_ => UserApi.UserEntry()).Subscribe();
                Assert.True(EngineHost.RunUntil(() => NetworkManager.IsEntry, 30f));
                run.Server.Admin("{\"player\":{\"tutorial_progress\":" + progress + "}}");
            }
            Assert.True(Until(() => Host.Scenes().Contains(scene), "Title/startButton", Agreement + "startButton", "Title/firstTimeButton", Dialog + "buttonYes", Next));
            run.Host.WaitIdle();
            return run;
        }

        /// <summary>Taps the tutorial's caption once a line.</summary>
        private static void Lines(GameRun run, int count)
        {
            for (int i = 0; i < count; i++) run.Do("click " + Caption + "button");
        }

        [Fact]
        public void OpeningStoryAsksForTheNameRefusesABadOneAndSavesTheGoodOne()
        {
            using (var run = Start("Story"))
            {
                Assert.True(EngineHost.RunUntil(() => Text(Message).StartsWith("Welcome to the academy"), 5f));
                Assert.True(Until(() => Host.Buttons().Contains(Name + "decideButton"), Screen));
                run.Do("type " + Name + "nameInput <b>C</b>");
                run.Do("click " + Name + "decideButton");
                Assert.Equal(ValdeNor.LocalizeText.LocalizeTextManager.GetText(ValdeNor.LocalizeText.TextType.UserName.NGName), Text(Dialog + "message"));
                Assert.Equal(2, run.Server.Player.tutorial_progress);
                run.Do("click " + Dialog + "buttonYes");
                run.Do("type " + Name + "nameInput Coach");
                run.Do("click " + Name + "decideButton");
                Assert.True(EngineHost.RunUntil(() => run.Server.Player.user_name == "Coach", 5f));
                Assert.Equal(3, run.Server.Player.tutorial_progress);
                Assert.True(EngineHost.RunUntil(() => Text(Message) == "Now choose the team you will coach.", 5f));
            }
        }

        [Fact]
        public void TeamIsPickedInTheNaviConfirmedAndSaved()
        {
            using (var run = Start("Story"))
            {
                Assert.True(Until(() => Host.Buttons().Contains(Name + "decideButton"), Screen));
                run.Do("type " + Name + "nameInput Coach");
                run.Do("click " + Name + "decideButton");
                Assert.True(Until(() => Host.Buttons().Contains(Navi + "closeButton"), Screen));
                run.Do("click " + Navi + "rightArrowButton");
                run.Do("click " + Navi + "closeButton");
                Assert.StartsWith("「エトワール」", Text("popupDialogPrefab(Clone)/message"));
                run.Do("click popupDialogPrefab(Clone)/buttonYes");
                Assert.Equal(2, run.Server.Player.favorite_team_id);
                Assert.Equal(4, run.Server.Player.tutorial_progress);
                Assert.True(Until(() => Text(Message) == "Let's see them dance. Follow the guide.", Screen));
            }
        }

        /// <summary>
        /// A start at the progress the team pick saved (4) resumes the opening story after the team; its
        /// battle is the guided dance, which pauses at each step until its tap and then resumes. Skipping
        /// the practice goes to the killer trick lesson (46 s), whose steps save progress 8 and pause at
        /// 50.5 s on the center dancer's killer trick icon, brought forward for its tap; the tap lets the
        /// dance go on to the partner pick, the ending saves progress 9 and the gacha follows.
        /// </summary>
        [Fact]
        public void ResumedAfterTheTeamTheGuidedDancePausesAtEachStepUntilItsTap()
        {
            using (var run = Start("Story", 4))
            {
                Assert.Equal("Let's see them dance. Follow the guide.", Text(Message));
                Assert.True(Until(() => Host.Buttons().Contains(Caption + "button"), Screen));
                Assert.Equal("Tutorial step 1_0.", Text(Caption + "messageText"));
                Lines(run, 9);
                Assert.True(EngineHost.RunUntil(() => Host.Buttons().Contains(Navi + "closeButton"), 10f));
                var dance = ValdeNor.DanceBattle.DanceBattleUtility.DanceBattle;
                var paused = dance.ElapsedTime;
                run.Do("click " + Navi + "closeButton");
                EngineHost.RunFor(2);
                Assert.Equal(6, run.Server.Player.tutorial_progress);
                Assert.Equal(paused, dance.ElapsedTime);
                run.Do("click " + Caption + "cancelButton");
                Assert.Equal("Tutorial step 16_0.", Text(Caption + "messageText"));
                paused = dance.ElapsedTime;
                Assert.True(paused >= 46);
                EngineHost.RunFor(2);
                Assert.Equal(paused, dance.ElapsedTime);
                Lines(run, 1);
                EngineHost.RunFor(2);
                Assert.True(dance.ElapsedTime > paused + 1);
                Assert.True(Until(() => dance.ElapsedTime >= 50.5f && Game.Require.DontDestroy<ValdeNor.Tutorial.TutorialManager>.Instance.IsPauseDance, Caption + "button", Navi + "closeButton"));
                Assert.Equal(8, run.Server.Player.tutorial_progress);
                paused = dance.ElapsedTime;
                EngineHost.RunFor(1);
                Assert.Equal(paused, dance.ElapsedTime);
                Assert.True(Until(() => Host.Buttons().Contains("TutorialManager/view/uiRoot/CenterIcon")));
                run.Do("click TutorialManager/view/uiRoot/CenterIcon");
                // The partner, the lines at 70 s, the ending and its reward dialog; then the gacha follows.
                for (int i = 0; i < 8 && !Until(() => Host.Scenes().Contains("Gacha"), "offset2/button", Caption + "button", "/buttonYes", Navi + "closeButton"); i++) { }
                Assert.Equal(9, run.Server.Player.tutorial_progress);
                Assert.Contains("Gacha", Host.Scenes());
            }
        }

        /// <summary>
        /// A start at the progress the battle leaves (9) resumes at the tutorial gacha; the draw, the
        /// reward card and the First download follow, and the tutorial ends at Home.
        /// </summary>
        [Fact]
        public void ResumedAtTheGachaItDrawsPicksTheRewardCardAndEndsAtHome()
        {
            const string reward = Custom + "tutorialCompleteRewardPrefab(Clone)/";
            using (var run = Start("Gacha", 9))
            {
                run.Server.Player.user_name = "Coach";
                Assert.Equal("Tutorial step 30_0.", Text(Caption + "messageText"));
                Lines(run, 3);
                run.Do("click TutorialManager/view/uiRoot/GachaButton/gachaButton");
                run.Do("click " + Custom + "gachaConfirmationPopupPrefab(Clone)/okButton");
                Assert.Equal(10, run.Server.Player.tutorial_progress);
                Assert.True(Until(() => Host.Scenes().Contains("GachaResult"), "GachaProduction/skipButton"));
                run.Host.WaitIdle();
                Lines(run, 3);
                Assert.Equal(3, Host.Buttons().Count(b => b.StartsWith(reward + "colum0/")));
                run.Do("click " + reward + "colum0/rewardItem1/button");
                run.Do("click " + reward + "decide");
                Assert.Equal(11, run.Server.Player.tutorial_progress);
                Assert.Contains(502, run.Server.Player.cards.Keys);
                run.Do("click " + Custom + "rewardPopup(Clone)/tapButton");
                Lines(run, 2);
                Assert.True(Until(() => Host.Scenes().Contains("Home"), Dialog + "buttonYes", Next));
                Assert.Equal(0, run.Server.Player.tutorial_progress);
                Assert.Equal("Coach", run.Server.Player.user_name);
                Assert.True(UserApi.IsTutorialEnd);
            }
        }
    }
}
