/*
 * Drives the menu's select scenes end to end on a running game with its server: team select, music
 * select into a dance battle, the result screen after a play, and the timing adjustment popup.
 * LoginTo starts the game after an admin change to the server's data, and chains gate open, entry,
 * login and info. It then changes to Menu with the wanted child scene and waits until that scene
 * is shown and idle. Tests then click paths by name through run.Do and check the shown texts, the
 * loaded scenes and the server's player record.
 */
using System.Linq;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using UserApi = ValdeNor.User.User;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    public class SelectTests
    {
        /// <summary>
        /// Starts the game (its server's data changed by admin), logs in and opens the menu's child scene; with
        /// played, the result of that song level as DanceBattleMain hands it on (won, 650000 to 400000, 5 misses).
        /// </summary>
        private static GameRun LoginTo(Scenes scene, string admin = "{}", int played = 0)
        {
            // The judged counts hold only the five misses; every other evaluation is left as
            // EvaluateData starts it.
            var judged = new ValdeNor.DanceBattle.Score.EvaluateData();
            judged.EvaluateDict[ValdeNor.DanceBattle.Note.EvaluateType.Miss] = 5;
            // With played 0 no scene data goes to the menu, so the child scene opens as from the
            // menu itself. Otherwise played is handed on beside the song name as the level that
            // was played.
            var data = played == 0 ? null : new ValdeNor.DanceBattle.ResultData("First Step", played, ValdeNor.DanceBattle.MusicDifficulty.Hard, ValdeNor.DanceBattle.RivalLevel.Beginner,
                new ValdeNor.DanceBattle.Score.ScoreData(true, 650000, 400000, 120, judged), null, "field_001", new System.Collections.Generic.Dictionary<int, int> { [1] = 0 }, null, Scenes.Menu, new[] { scene });
            var run = new GameRun(withServer: true);
            // The admin change is applied before Start, so every call from the login onward
            // already sees the changed data.
            run.Server.Admin(admin);
            run.Start();
            bool done = false;
            // Each call starts only after the previous one emits, in the same order as the entry
            // test. done is set on info's answer. Errors are not observed here, so a failing step
            // shows up as the 60 s "no login" assertion.
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 60f), "no login");
            SceneLoader.Instance.ChangeScene(Scenes.Menu, data, new[] { scene });
            // The scene counts as reached once its name is among the loaded scenes; WaitIdle then
            // lets it settle before the first click.
            Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains(scene.ToString()), 60f), "no " + scene);
            run.Host.WaitIdle();
            return run;
        }

        [Fact]
        public void TeamSelectShowsTheDeckAndTicketThenDecideLeadsToMusicSelect()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                // The default server data gives two auto tickets and Merry Panic as the first
                // team. rightButton turns to the next team, Etoile.
                Assert.Equal("2", Host.Find("TeamSelect/autoTicketCount").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Contains("TeamSelect/teamName: Merry Panic", Host.Texts());
                run.Do("click TeamSelect/rightButton");
                Assert.Contains("TeamSelect/teamName: Etoile", Host.Texts());
                run.Do("click TeamSelect/useAutoTicketButton");
                Assert.True(Host.Find("TeamSelect/checkMarkImage").activeSelf);
                // With the ticket checked, decide opens MusicSelect and hands AutoPlay on through
                // TeamSelectData.
                run.Do("click TeamSelect/decideButton");
                Assert.Contains("MusicSelect", Host.Scenes());
                Assert.True(ValdeNor.Menu.MusicSelect.TeamSelectData.AutoPlay);
            }
        }

        [Fact]
        public void TeamSelectTotalsTheFirstTeamsCards()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                var texts = Host.Texts();
                // The dancer's elegant value of 130 is also the last term of the elegant total
                // checked below.
                Assert.Contains("TeamSelect/leftField/dancer2/elegantText: 130", texts);
                Assert.Contains("TeamSelect/totalActiveText: 250", texts); // 120 + 70 + 60
                Assert.Contains("TeamSelect/totalStylishText: 270", texts); // 80 + 120 + 70
                Assert.Contains("TeamSelect/totalElegantText: 260", texts); // 60 + 70 + 130
            }
        }

        [Fact]
        public void TeamSelectWithoutAnAutoTicketLeadsToTheShop()
        {
            // The admin data sets the player's items so that no auto ticket is held, and the
            // ticket button then opens the Shop instead of checking.
            using (var run = LoginTo(Scenes.TeamSelect, "{\"data\":{\"player\":{\"items\":{\"51\":2}}}}"))
            {
                run.Do("click TeamSelect/useAutoTicketButton");
                Assert.Contains("Shop", Host.Scenes());
            }
        }

        [Fact]
        public void TeamSelectEditLeadsToTeamFormation()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                run.Do("click TeamSelect/editButton");
                Assert.Contains("TeamFormation", Host.Scenes());
            }
        }

        [Fact]
        public void MusicSelectListsTheSongsAndDecideSendsDancePlayThenDanceBattle()
        {
            using (var run = LoginTo(Scenes.TeamSelect, "{\"data\":{\"player\":{\"tutorial_progress\":0}}}"))
            {
                run.Do("click TeamSelect/decideButton");
                Assert.Equal("First Step", Host.Find("MusicSelect/musicScrollList/itemBase0/worksName").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Equal("Starlight Parade", Host.Find("MusicSelect/musicScrollList/itemBase1/worksName").GetComponent<UnityEngine.UI.Text>().text);
                run.Do("click MusicSelect/difficultyButton"); // Normal -> Hard
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 30f), "no DanceBattle");
                Assert.Equal(103, run.Server.Player.playing); // the first song's Hard level
                Assert.Equal(103, Assert.IsType<ValdeNor.Menu.WorksSelectData>(Object.FindObjectOfType<ValdeNor.DanceBattle.DanceBattleMain>().SceneData).MusicMasterID);
                // The chosen difficulty is saved locally, which is how Hard comes back on the
                // second visit at the end of this test.
                Assert.Equal(ValdeNor.DanceBattle.MusicDifficulty.Hard, VELBEVEX.JsonSaveData<ValdeNor.SaveData.PlayDanceSaveData>.Load().Difficulty);
                Assert.Equal(1, run.Server.Player.boosts); // the adrenaline boost starts on while one remains
                // After one second of play the test pauses, gives the dialog 2 s and retires with
                // Yes, which returns to TeamSelect.
                Assert.True(EngineHost.RunUntil(() => ValdeNor.DanceBattle.DanceBattleUtility.DanceBattle.ElapsedTime >= 1f, 60f), "no Dance");
                UnityEngine.EventSystems.PointerInput.Click(Host.Find("DanceBattle/pauseButton"));
                EngineHost.RunFor(2f);
                UnityEngine.EventSystems.PointerInput.Click(Host.Find("defaultDialogPrefs(Clone)/buttonYes")); // retire
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("TeamSelect"), 30f), "no TeamSelect");
                run.Host.WaitIdle();
                run.Do("click TeamSelect/decideButton");
                Assert.Equal("3", Host.Find("MusicSelect/musicScrollList/itemBase0/musicLevel").GetComponent<UnityEngine.UI.Text>().text); // Hard comes back
            }
        }
    
        [Fact]
        public void MusicSelectStartsTheBattleWhenTheBackgroundFailsToLoad()
        {
            // The admin error makes the background resource's download fail; the battle must still
            // start.
            using (var run = LoginTo(Scenes.TeamSelect, "{\"data\":{\"server\":{\"errors\":{\"resource/android/bgimages/field_001_bd115f9b\":1}}}}"))
            {
                run.Do("click TeamSelect/decideButton");
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 30f), "no DanceBattle");
            }
        }

        [Fact]
        public void MusicSelectTurnedByADragPlaysTheSecondSong()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                run.Do("click TeamSelect/decideButton");
                // A 200-unit drag to the left turns the list by one song.
                run.Do("drag MusicSelect/musicScrollList -200 0");
                run.Do("click MusicSelect/musicScrollList/itemBase1"); // the song turned to the centre is the target
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 30f), "no DanceBattle");
                Assert.Equal(202, run.Server.Player.playing); // Starlight Parade, Normal
            }
        }

        [Fact]
        public void MusicSelectPreviewsTheSongAndTheBoostToggledOffIsNotUsedButTheItemPickedIs()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                const string Items = "popupAnimatorCustomPrefab(Clone)/popupAnim/itemSelectPopupPrefab(Clone)/";
                run.Do("click TeamSelect/itemButton");
                Assert.Contains(Items + "itemContentsParent/itemContent(Clone)/nameText: Towel", Host.Texts());
                // Picking the Towel and deciding closes the popup, so its decide button is no
                // longer among the buttons.
                run.Do("click " + Items + "itemContentsParent/itemContent(Clone)");
                run.Do("click " + Items + "decideButton");
                Assert.DoesNotContain(Items + "decideButton", Host.Buttons());
                run.Do("click TeamSelect/decideButton");
                // Entering music select starts the song's preview as the scene BGM and keeps it
                // playing.
                Assert.Equal("BGM_SHICYOU_DANCE_001", SceneLoader.CurrentBGM);
                Assert.Equal(CriAtomExPlayback.Status.Playing, CRI.Adx2.SoundManager.GetStatus(SceneLoader.CurrentBGMInfo));
                // The boost starts on while one remains. This click turns it off, so the server
                // records no boost for this play.
                run.Do("click MusicSelect/specialProductionToggle");
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattle"), 30f), "no DanceBattle");
                Assert.Equal(0, run.Server.Player.boosts);
                Assert.Equal(1, run.Server.Player.items[51]); // the Towel picked in team select is used
            }
        }

        [Fact]
        public void TeamSelectItemPickedTwiceIsPutBack()
        {
            using (var run = LoginTo(Scenes.TeamSelect))
            {
                const string Items = "popupAnimatorCustomPrefab(Clone)/popupAnim/itemSelectPopupPrefab(Clone)/";
                run.Do("click TeamSelect/itemButton");
                run.Do("click " + Items + "itemContentsParent/itemContent(Clone)");
                // A second click on the same item unpicks it, so after decide the first item icon
                // is hidden.
                run.Do("click " + Items + "itemContentsParent/itemContent(Clone)");
                run.Do("click " + Items + "decideButton");
                Assert.False(Host.Find("TeamSelect/itemIcons0").GetComponent<UnityEngine.UI.Image>().enabled);
            }
        }

        [Fact]
        public void MusicSelectWithTooLittleStaminaOpensTheRecoveryPopup()
        {
            // The rules cap stamina at 15 and fill it to that cap, so the Hard level's cost cannot
            // be paid. Transit then opens the recovery popup instead of the battle.
            using (var run = LoginTo(Scenes.TeamSelect, "{\"data\":{\"rules\":{\"max_action_value\":15},\"player\":{\"action_value\":15}}}"))
            {
                run.Do("click TeamSelect/decideButton");
                run.Do("click MusicSelect/difficultyButton"); // Hard costs 20
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.NotNull(Object.FindObjectOfType<ValdeNor.ActionValueRecovery.ActionValueRecoveryPopup>());
                Assert.DoesNotContain("DanceBattle", Host.Scenes());
            }
        }
    
        [Fact]
        public void ResultReportsThePlayShowsScoreLevelUpsAndRewardsThenReturnsToTeamSelect()
        {
            // The player data marks level 103 as the one started, so the reported play is
            // accepted. The exp and the 1-2 soul link are set so the result shows rank, level and
            // soul link 2 and a Stardust reward.
            using (var run = LoginTo(Scenes.DanceBattleResult, "{\"data\":{\"player\":{\"exp\":90,\"action_value\":99,\"playing\":103,\"soul_links\":{\"1-2\":95}}}}", 103))
            {
                var seen = new System.Collections.Generic.List<string>();
                // Loops at most 20 times. Each round keeps the texts shown, then clicks the first
                // open popup's button, or else the top button, until TeamSelect is loaded.
                for (int i = 0; i < 20 && !Host.Scenes().Contains("TeamSelect"); i++)
                {
                    seen.AddRange(Host.Texts());
                    run.Do("click " + (Host.Buttons().FirstOrDefault(b => b.StartsWith("popupAnimatorCustomPrefab")) ?? "DanceBattleResult/transitMenuTopButton"));
                }
                // Matched by ending, since the path in front of each shown name depends on which
                // popup showed it.
                foreach (var shown in new[] { "resultSetting/score: 650000", "resultPopup(Clone)/afterRank: 2", "resultPopup(Clone)/afterLevel: 2", "resultPopup(Clone)/afterSoulLinkLevel: 2", "nameText: Stardust" })
                    Assert.Contains(seen, t => t.EndsWith(shown));
                Assert.Contains("TeamSelect", Host.Scenes());
                Assert.Equal(2, run.Server.Player.rank);
            }
        }

        [Fact]
        public void ResultOfAPlayThatOpensAShortStoryGoesToTheStoryThenTeamSelect()
        {
            // Level 101 is both started and reported, and its play opens a short story before the
            // return.
            using (var run = LoginTo(Scenes.DanceBattleResult, "{\"data\":{\"player\":{\"playing\":101}}}", 101))
            {
                for (int i = 0; i < 20 && !Host.Scenes().Contains("Story"); i++)
                    run.Do("click " + (Host.Buttons().FirstOrDefault(b => b.StartsWith("popupAnimatorCustomPrefab")) ?? "DanceBattleResult/transitMenuTopButton"));
                Assert.True(EngineHost.RunUntil(() => Host.Find("Story/scenarioPlayer/view/messageText").GetComponent<UnityEngine.UI.Text>().text == "What a stage! Let's dance again.", 10f), "no short story");
                run.Do("click Story/scenarioPlayer/screenButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("TeamSelect"), 30f), "no TeamSelect");
            }
        }

        [Fact]
        public void ResultOfAPlayTheServerDidNotStartReturnsToTeamSelect()
        {
            // No playing level is set in the server's data, so the report of level 101 is refused
            // and the error dialog is shown.
            using (var run = LoginTo(Scenes.DanceBattleResult, played: 101))
            {
                run.Do("click defaultDialogPrefs(Clone)/buttonYes"); // error 1505: the play is not the one started
                Assert.Contains("TeamSelect", Host.Scenes());
            }
        }
    
        /// <summary>
        /// Path of the timing adjustment popup under the Custom prefix, shared by the helper and
        /// the timing tests.
        /// </summary>
        private const string Popup = Custom + "timingAdjustmentPopupPrefab(Clone)/";

        /// <summary>Opens the timing adjustment from the side menu's options and taps its chart's four notes 7 frames late.</summary>
        private static void TapTheTimingChart(GameRun run)
        {
            run.Do("click Menu/commonActionsControl/sideMenuButton");
            run.Do("click Menu/content/buttonBase/option/button");
            run.Do("click " + Custom + "OptionPopup(Clone)/timingAdjustmentButton");
            // The taps on one line, timed to the chart: it starts about 1 s after play, its notes end 2 s in and every half second.
            run.Do("click " + Popup + "playButton; wait 3.1; " + string.Join("; wait 0.5; ", new[] { "Left", "LeftCenter", "RightCenter", "Right" }.Select(lane => "tap TimingAdjustment/tapEvaluateManager/" + lane)));
            Assert.True(EngineHost.RunUntil(() => Host.Buttons().Contains(Popup + "backButton"), 10f), "no result"); // the chart's music ends after 5 s
            Assert.Equal("7", Host.Find(Popup + "resultText").GetComponent<UnityEngine.UI.Text>().text); // the taps came 7 frames late on average
        }

        [Fact]
        public void TimingAdjustmentFromTheOptionsAveragesTheTapOffsetsAndSavesTheDelay()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // A new user without the tutorial: the terms, the first download and the name lead to Home.
                TitleTests.ToNameEntry(run);
                // Typing the name finishes the entry. The login bonus, reward, total bonus and
                // news popups then each need closing in this order before Home takes clicks.
                run.Do("type " + Name + "nameInput Coach");
                run.Do("click " + Name + "decideButton");
                const string Bonus = "normalLoginBonusPopupPrefab(Clone)/screenButton", Reward = "rewardPopup(Clone)/tapButton", News = "pickUpNewsPopupPrefab(Clone)/closeButton";
                foreach (var button in new[] { Bonus, Bonus, Reward, Reward, "totalLoginBonusPopupPrefab(Clone)/closeButton", News, News }) run.Do("click " + Custom + button);
                TapTheTimingChart(run);
                // Seven presses of fast move the delay to the 7 measured; the option text and the
                // saved config then both read 7.
                for (int i = 0; i < 7; i++) run.Do("click " + Popup + "fastButton");
                run.Do("click " + Popup + "backButton");
                Assert.Contains(Custom + "optionPopupPrefab(Clone)/tapTimingText: 7", Host.Texts());
                Assert.Equal(7, VELBEVEX.JsonSaveData<ValdeNor.SaveData.ConfigSaveData>.Load().TapTimingValue);
            }
        }

        /// <summary>A dance leaves its notes shown and its note sound manager gone; the timing adjustment's judged taps sound through its own.</summary>
        [Fact]
        public void TimingAdjustmentAfterADanceShowsTheResult()
        {
            using (var run = LoginTo(Scenes.TeamSelect, "{\"data\":{\"player\":{\"tutorial_progress\":0}}}"))
            {
                // The auto ticket plays the song by itself, so the test only waits up to 120 s for
                // the result scene.
                run.Do("click TeamSelect/useAutoTicketButton");
                run.Do("click TeamSelect/decideButton");
                run.Do("click MusicSelect/musicScrollList/itemBase0");
                run.Do("click MusicSelect/transitButton");
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("DanceBattleResult"), 120f), "no result of the dance");
                run.Host.WaitIdle();
                // The result's count-ups and level-up popups, each tapped on, back to TeamSelect.
                for (int i = 0; i < 12 && !Host.Scenes().Contains("TeamSelect"); i++) run.Do("click " + (Host.Buttons().Contains(Custom + "resultPopup(Clone)/tapButton") ? Custom + "resultPopup(Clone)/tapButton" : "DanceBattleResult/transitMenuTopButton"));
                Assert.Contains("TeamSelect", Host.Scenes());
                TapTheTimingChart(run);
            }
        }
    }
}
