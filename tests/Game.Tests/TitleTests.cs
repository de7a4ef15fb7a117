/*
 * Runs the title screen flows on fresh game runs: new and known devices, policy revisions, cache
 * clearing, account transfer by platform sign-in or by code, and login retry. Until drives most
 * tests: each frame it clicks whichever named buttons are on offer and then checks the condition,
 * so a test can walk a route whose dialogs come in any order. Paths are built from GameRun's
 * Dialog, Agreement, Name, Custom and Next prefixes, brought in by the static using. KnownDevice
 * leaves a user entered and past the tutorial, and tests that share its Server start a second
 * GameRun against it to act as another device.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using Player;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.LocalizeText;
using ValdeNor.Transfer;
using ValdeNor.UI;
using VELBEVEX.Network;
using Xunit;
using UserApi = ValdeNor.User.User;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    public class TitleTests
    {
        /// <summary>
        /// The download size dialog's title line in Host.Texts form. Its presence shows the flow
        /// has taken the download route.
        /// </summary>
        private static string SizeTitle { get { return Dialog + "title: " + LocalizeTextManager.GetText(TextType.Download.DownloadSizeTitle); } }

        /// <summary>Runs the game until cond holds, pressing each of the buttons named whenever it is on offer.</summary>
        private static bool Until(Func<bool> cond, params string[] press)
        {
            // Each check gets up to 60 seconds before Until returns false.
            return EngineHost.RunUntil(() =>
            {
                // A button offered on several frames is clicked on each of them, so the list
                // should name only buttons that move the flow forward.
                foreach (var path in press.Where(p => Host.Buttons().Contains(p))) PointerInput.Click(Host.Find(path));
                return cond();
            }, 60f);
        }

        /// <summary>A new user's way from Title: the terms agreed, New Game without the tutorial and the first download, to the name entry.</summary>
        internal static void ToNameEntry(GameRun run)
        {
            // The start button is pressed until the terms popup appears, and the agree toggle then
            // enables its start button.
            Assert.True(Until(() => Host.Buttons().Contains(Agreement + "termsOfServiceButton"), "Title/startButton"));
            run.Do("click " + Agreement + "agreeToggle");
            // The route then passes the first-download question, confirmations and Next steps
            // until the name entry's decide button is shown.
            Assert.True(Until(() => Host.Buttons().Contains(Name + "decideButton"), Agreement + "startButton", "Title/firstInheritanceButton", Dialog + "buttonYes", Next));
        }

        /// <summary>A device with an entry whose user is past the tutorial (the known device).</summary>
        private static GameRun KnownDevice()
        {
            // Only gate and entry run here. The login is left to the title screen's start, and the
            // test waits for NetworkManager.IsEntry before marking the user.
            var run = new GameRun(withServer: true).Start();
            UserApi.GateOpen().ContinueWith(_ => UserApi.UserEntry()).Subscribe();
            Assert.True(EngineHost.RunUntil(() => NetworkManager.IsEntry, 30f));
            run.Server.Admin("{\"player\":{\"tutorial_progress\":0,\"user_name\":\"Mika\"}}");
            return run;
        }

        [Fact]
        public void NewDeviceAgreesNamesAndFinishesTheEntry()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // The server gives the new user the progress User_Create: the terms come first.
                Assert.True(Until(() => Host.Buttons().Contains(Agreement + "termsOfServiceButton"), "Title/startButton"));
                // Before the toggle is agreed, the popup offers no start button.
                Assert.DoesNotContain(Agreement + "startButton", Host.Buttons());
                PointerInput.Click(Host.Find(Agreement + "agreeToggle"));
                Assert.True(Until(() => Host.Buttons().Contains(Name + "decideButton"), Agreement + "startButton", "Title/firstInheritanceButton", Dialog + "buttonYes", Next));
                PointerInput.Click(Host.Find(Name + "decideButton"));
                var noName = LocalizeTextManager.GetText(TextType.UserName.NoName);
                // Deciding with no name is refused with the NoName dialog.
                Assert.True(Until(() => Host.Texts().Contains(Dialog + "message: " + noName)));
                run.Do("click " + Dialog + "buttonYes");
                // The name is set on the InputField directly, not typed through input events.
                Host.Find(Name + "nameInput").GetComponent<InputField>().text = "Mika";
                PointerInput.Click(Host.Find(Name + "decideButton"));
                // Home's own failures are the Menu's; the Title's part ends with the Menu scene load.
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("Menu"), 60f));
                // The whole flow must create exactly one user, with the chosen name and tutorial
                // progress 0.
                Assert.Single(run.Server.Users);
                Assert.Equal("Mika", run.Server.Player.user_name);
                Assert.Equal(0, run.Server.Player.tutorial_progress);
            }
        }

        [Fact]
        public void KnownDeviceStartGoesToMenu()
        {
            using (var run = KnownDevice())
            {
                // The route of a finished tutorial: the Default download, then Menu with Home, with no
                // terms nor name on the way.
                Assert.True(Until(() => Host.Texts().Contains(SizeTitle), "Title/startButton"));
                // By the time the download dialog shows, the user is logged in and marked past the
                // tutorial.
                Assert.True(UserApi.IsLogin && UserApi.IsTutorialEnd);
                Assert.DoesNotContain(Host.AllObjects(), go => go.name == "titleAgreementPopupPrefab(Clone)");
                Assert.True(Until(() => Host.Scenes().Contains("Home"), Dialog + "buttonYes", Next), "no Home");
                // Menu is the first loaded scene, with Home loaded under it.
                Assert.Equal("Menu", Host.Scenes().First());
            }
        }

        [Fact]
        public void RevisedPolicyIsAgreedBeforeTheGameGoesOn()
        {
            using (var run = KnownDevice())
            {
                // A policy revision is set on the server, so the start must show its popup first.
                run.Server.Admin("{\"data\":{\"policy_revision\":{\"title\":\"New terms\",\"url\":\"http://127.0.0.1/terms\"}}}");
                var agree = Custom + "policyRevisionPopupPrefab(Clone)/agreeButton";
                Assert.True(Until(() => Host.Buttons().Contains(agree), "Title/startButton"));
                Assert.Contains(Custom + "policyRevisionPopupPrefab(Clone)/titleText: New terms", Host.Texts());
                // After three seconds with no agreement, the download must not have started.
                EngineHost.RunFor(3f);
                Assert.DoesNotContain(SizeTitle, Host.Texts());
                // Agreeing lets the flow go on to the download dialog.
                Assert.True(Until(() => Host.Texts().Contains(SizeTitle), agree));
            }
        }

        [Fact]
        public void CacheClearDeletesTheCachedDataOnlyAfterYes()
        {
            // No server is needed, since cache clearing works only on local files.
            using (var run = new GameRun().Start())
            {
                var movie = Path.Combine(Application.persistentDataPath, "movie");
                Directory.CreateDirectory(movie);
                // A file is written in the movie folder, so there is cached data for the clear to
                // delete.
                File.WriteAllText(Path.Combine(movie, "op_1.mp4"), "m");
                run.Do("click Title/cacheClearButton");
                // No must keep the folder, and only the later Yes deletes it and shows the result
                // message.
                run.Do("click " + Dialog + "buttonNo");
                Assert.True(Directory.Exists(movie));
                run.Do("click Title/cacheClearButton");
                run.Do("click " + Dialog + "buttonYes");
                Assert.False(Directory.Exists(movie));
                Assert.Contains(Dialog + "message: " + LocalizeTextManager.GetText(TextType.Title.CacheClearResult), Host.Texts());
            }
        }

        [Fact]
        public void NewGameAfterCacheClearDownloadsToTheNameEntry()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // The first Yes confirms the clear and the second closes the result dialog, so the
                // title is ready for New Game.
                run.Do("click Title/cacheClearButton");
                run.Do("click " + Dialog + "buttonYes");
                run.Do("click " + Dialog + "buttonYes");
                ToNameEntry(run);
            }
        }

        [Fact]
        public void GooglePlayLinkedInTheSideMenuRestoresTheUserFromTitle()
        {
            // The variable makes the Play Games sign-in succeed. The finally block clears it even
            // when the test fails.
            Environment.SetEnvironmentVariable(PlayGamesPlatform.SignInVariable, "1");
            try
            {
                // The first device reaches Home through MenuTests and links the account from the
                // side menu.
                var first = MenuTests.ToHome();
                first.Do("click Menu/commonActionsControl/sideMenuButton");
                first.Do("click Menu/content/buttonBase/transfer/button");
                first.Do("click " + Custom + "TransferSettingPopup(Clone)/byPlatformButton");
                // Linking is done once the server's player has a platform code.
                Assert.True(Until(() => first.Server.Player.platform_code != null));
                // A second run on the same server acts as a new device restoring the account.
                using (var run = new GameRun(server: first.Server).Start())
                {
                    run.Do("click Title/inheritanceButton");
                    run.Do("click " + Custom + "transferPlayPopupPref(Clone)/byPlatformButton");
                    Assert.True(Until(() => Host.Scenes().Contains("Home"), "Title/startButton", Dialog + "buttonYes", Next));
                    run.Host.WaitIdle();
                    // The linked account's user name on the Menu shows that this account was
                    // restored.
                    Assert.Contains("Menu/userBaseInfo/userName: Tester", Host.Texts());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(PlayGamesPlatform.SignInVariable, null);
            }
        }

        [Fact]
        public void TransferGetsTheUrlAndACodeRestoresTheUserOnANewDevice()
        {
            var first = KnownDevice();
            // The first user gets a transfer code that the new device will enter.
            first.Server.Admin("{\"player\":{\"transfer_code\":\"C0DE\"}}");
            // This user is kept so the end of the test can compare against its uid and player id.
            var owner = first.Server.Player;
            using (var run = new GameRun(server: first.Server).Start())
            {
                var popup = Custom + "transferPlayPopupPref(Clone)/";
                Assert.True(Until(() => Host.Buttons().Contains(popup + "byGarvetraIDButton"), "Title/inheritanceButton"));
                // A wrong code is tried first, then the right one, each through the same button
                // and return.
                foreach (var code in new[] { "WRONG", "C0DE" })
                {
                    run.Do("click " + popup + "byGarvetraIDButton");
                    // The button opens the transfer page in the browser, which the engine records
                    // as lastOpenedURL.
                    Assert.Equal("http://127.0.0.1/transfer", Application.lastOpenedURL);
                    // The return to the app is played out as an opened link carrying the code,
                    // followed by regaining focus.
                    AndroidDevice.OpenedUrl = "valdenor://transfer?code=" + code;
                    EngineHost.SetFocus(true);
                    // For the wrong code, the test waits for the dialog with the FinishedTransfer
                    // text and closes it before the second try.
                    if (code == "WRONG")
                    {
                        Assert.True(Until(() => Host.Texts().Contains(Dialog + "message: " + LocalizeTextManager.GetText(TextType.TransferData.FinishedTransfer))));
                        run.Do("click " + Dialog + "buttonYes");
                    }
                }
                // The right code switches the device's uid to the first user's.
                Assert.True(Until(() => NetworkManager.Uid == owner.uid));
                // The start then logs in as that user, past the tutorial: no terms, the download route.
                Assert.True(Until(() => Host.Texts().Contains(SizeTitle), "Title/startButton"));
                // The saved player id now matches the first user.
                Assert.Equal(owner.player_id, ValdeNor.User.UserMaster.UserSaveData.PlayerId);
            }
        }

        [Fact]
        public void TransferSettingAsksBeforeTakingACodeOverFromAnotherUser()
        {
            var first = KnownDevice();
            first.Server.Admin("{\"player\":{\"transfer_code\":\"C0DE\"}}");
            var other = first.Server.Player.uid;
            using (var run = new GameRun(server: first.Server).Start())
            {
                // This device enters as a new user of its own, marked past the tutorial.
                UserApi.GateOpen().ContinueWith(_ => UserApi.UserEntry()).Subscribe();
                Assert.True(EngineHost.RunUntil(() => NetworkManager.IsEntry, 30f));
                run.Server.Admin("{\"player\":{\"tutorial_progress\":0}}");
                // Set up here as the side menu's transfer entry does.
                var setting = (TransferSettingPopup)PopupManager.Instance.CreateCustomDialog(Resources.Load<TransferSettingPopup>("transferSettingPopupPref")).Popup;
                setting.Init(() => setting.Open());
                var button = Custom + "transferSettingPopupPref(Clone)/byGarvetraIDButton";
                Assert.True(Until(() => Host.Buttons().Contains(button)));
                run.Do("click " + button);
                AndroidDevice.OpenedUrl = "valdenor://transfer?code=C0DE";
                EngineHost.SetFocus(true);
                // Because the code still belongs to another user, the app asks before taking it
                // over.
                Assert.True(Until(() => Host.Texts().Contains(Dialog + "message: " + LocalizeTextManager.GetText(TextType.RegistTransfer.ConfirmOverwrite))));
                Assert.Equal("C0DE", run.Server.Users[other].transfer_code);
                run.Do("click " + Dialog + "buttonYes");
                // After Yes, the code moves to this device's user and is cleared from the other
                // one.
                Assert.True(Until(() => run.Server.Player.transfer_code == "C0DE"));
                Assert.Null(run.Server.Users[other].transfer_code);
            }
        }

        [Fact]
        public void LoginErrorOffersRetryAndRetryRunsTheChainAgain()
        {
            using (var run = new GameRun(withServer: true).Start())
            {
                // An error is set for the user/login call with code 100000, so the first start
                // fails at login.
                run.Server.Admin("{\"data\":{\"server\":{\"errors\":{\"user/login\":100000}}}}");
                var retry = Dialog + "message: " + LocalizeTextManager.GetText(TextType.NetworkError.Retry);
                Assert.True(Until(() => Host.Texts().Contains(retry), "Title/startButton"));
                // Errors are cleared, so the Yes of the retry dialog runs the chain again and this
                // time reaches the terms.
                run.Server.Admin("{\"data\":{\"server\":{\"errors\":{}}}}");
                Assert.True(Until(() => Host.Buttons().Contains(Agreement + "termsOfServiceButton"), Dialog + "buttonYes"));
                // The retry must not create a second user, and the client ends up logged in.
                Assert.Single(run.Server.Users);
                Assert.True(UserApi.IsLogin);
            }
        }
    }
}
