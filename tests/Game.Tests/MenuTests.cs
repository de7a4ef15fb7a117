/*
 * Checks the menu shell and provides ToHome, the shared way every Home-based test starts. ToHome
 * writes the player data through the server's admin call, runs the login chain as Title does, and
 * then loads Menu with Home. The tests cover focus-loss notifications, the side menu and back
 * history, first-visit help, renaming, titles, terms and inquiry, and options that must survive a
 * restart on the same data directory.
 */
using System.Linq;
using CRI.Adx2;
using Player;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ValdeNor.LocalizeText;
using ValdeNor.SaveData;
using VELBEVEX;
using Xunit;
using UserApi = ValdeNor.User.User;
using static Game.Tests.GameRun;

namespace Game.Tests
{
    /// <summary>The menu shell's jobs, from the player's start on the server stand-in.</summary>
    public class MenuTests
    {
        /// <summary>
        /// Command prefixes for opening the side menu and clicking one of its entries.
        /// </summary>
        private const string Side = "click Menu/commonActionsControl/sideMenuButton", Entry = "click Menu/content/buttonBase/";

        /// <summary>
        /// Starts, logs in a user past the tutorial (server data changed first by admin) as Title does,
        /// and changes to Menu with Home as Title's TransitHome does.
        /// </summary>
        internal static GameRun ToHome(string admin = null, bool loginBonus = false)
        {
            var run = new GameRun(withServer: true).Start();
            // Seconds since the epoch divided by 86400 give today's day number; for example,
            // 1700000000 / 86400 = 19675. Storing that as last_login_day makes this login not the
            // first of the day, so no login bonus popups appear unless loginBonus is true.
            var today = loginBonus ? "" : ",\"last_login_day\":" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() / 86400;
            // admin is spliced inside the player object after the name and day, so it must begin
            // with a comma or close the object itself. The three closing braces end player, data
            // and the root object.
            run.Server.Admin("{\"data\":{\"player\":{\"tutorial_progress\":0,\"user_name\":\"Tester\"" + today + (admin ?? "") + "}}}");
            bool done = false;
            // Each request starts only after the one before it emits, and done is set after the
            // cached resources load.
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).SelectMany(_ => UserApi.UserLogin()).SelectMany(_ => UserApi.UserInfo())
                .SelectMany(_ => UserApi.LoadAsObservableCachedResources()).Subscribe(_ => done = true);
            // Fails the test if the chain does not finish within 30 seconds.
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no login");
            SceneLoader.Instance.ChangeScene(Scenes.Menu, null, new[] { Scenes.Home });
            run.Host.WaitIdle();
            return run;
        }

        [Fact]
        public void MenuLoadsWithHomeAsItsChild()
        {
            using (var run = ToHome())
            {
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
                Assert.Contains("Menu/commonActionsControl/sideMenuButton", Host.Buttons());
            }
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void LosingFocusSchedulesStaminaAndErrandNotificationsOnlyWithPushOn(bool push, int count)
        {
            // Rank 5 plus an errand ending an hour from now means an errand notification is due
            // when focus is lost.
            using (var run = ToHome(",\"rank\":5,\"errand_id\":1,\"errand_end\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600)))
            {
                // The push setting is saved before focus is lost, because scheduling follows the
                // stored setting.
                var config = JsonSaveData<ConfigSaveData>.Load();
                config.IsPushNotification = push;
                config.Save();
                EngineHost.SetFocus(false);
                // With push on, two notifications are scheduled, stamina and errand; with push
                // off, none.
                Assert.Equal(count, AndroidNotificationCenter.ScheduledNotifications.Count);
                EngineHost.SetFocus(true);
                // Regaining focus removes every scheduled notification.
                Assert.Empty(AndroidNotificationCenter.ScheduledNotifications);
            }
        }

        [Fact]
        public void SideMenuChildKeepsTheHeaderAndBackReturnsAlongTheHistory()
        {
            using (var run = ToHome())
            {
                // Home opens with the pick-up news, which hold the back key until they are closed.
                const string News = Custom + "pickUpNewsPopupPrefab(Clone)/closeButton";
                Assert.True(EngineHost.RunUntil(() => Host.Buttons().Contains(News), 30f));
                while (Host.Buttons().Contains(News)) run.Do("click " + News);
                run.Do(Side);
                run.Do(Entry + "Gacha/button");
                Assert.Equal(new[] { "Menu", "Gacha" }, Host.Scenes().ToArray());
                Assert.Contains("Menu/userBaseInfo/userName: Tester", Host.Texts());
                // The star plus button opens Shop, and prev returns to Gacha with the header still
                // showing the user name.
                run.Do("click Menu/commonParamsControl/starValuePlusButton");
                Assert.Equal(new[] { "Menu", "Shop" }, Host.Scenes().ToArray());
                run.Do("click Menu/commonActionsControl/prevButton");
                Assert.Equal(new[] { "Menu", "Gacha" }, Host.Scenes().ToArray());
                // Escape steps back along the history from Gacha to Home.
                Input.PressKey(KeyCode.Escape);
                run.Host.WaitIdle();
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
            }
        }

        [Fact]
        public void FirstVisitShowsUnreadHelpOnceAndTheHelpButtonAgain()
        {
            using (var run = ToHome())
            {
                const string Help = Custom + "firstTransitPopup(Clone)/contentParent/contentPrefab(Clone)/description: Your cards.";
                run.Do("click Home/cardListTopButton");
                Assert.Contains(Help, Host.Texts());
                // Escape closes the help popup and marks it as read.
                Input.PressKey(KeyCode.Escape);
                run.Host.WaitIdle();
                Assert.DoesNotContain(Help, Host.Texts());
                // Leaving for Shop and coming back to CardList does not show the read help again.
                run.Do("click Menu/commonParamsControl/starValuePlusButton");
                run.Do("click Menu/commonActionsControl/prevButton");
                Assert.Equal(new[] { "Menu", "CardList" }, Host.Scenes().ToArray());
                Assert.DoesNotContain(Help, Host.Texts());
                // The help button in the title bar opens it on request.
                run.Do("click Menu/menuTitle/firstTransitButton");
                Assert.Contains(Help, Host.Texts());
            }
        }

        [Fact]
        public void RenameRefusesAnEmptyOrTooLongName()
        {
            using (var run = ToHome())
            {
                const string Name = Custom + "ResistUserNamePopup(Clone)/";
                run.Do(Side);
                run.Do(Entry + "rename/button");
                // An empty name and the eleven-letter "ABCDEFGHIJK" must each be refused with the
                // matching localized message, and the dialog is closed before the next try.
                foreach (var (name, error) in new[] { ("", TextType.UserName.NoName), ("ABCDEFGHIJK", TextType.UserName.CharaterLimit) })
                {
                    run.Do("type " + Name + "nameInput " + name);
                    run.Do("click " + Name + "decideButton");
                    Assert.Contains("defaultDialogPrefs(Clone)/message: " + LocalizeTextManager.GetText(error), Host.Texts());
                    run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                }
                // A valid name is saved on the server and shown in the header.
                run.Do("type " + Name + "nameInput Mika");
                run.Do("click " + Name + "decideButton");
                Assert.Equal("Mika", run.Server.Player.user_name);
                Assert.Contains("Menu/userBaseInfo/userName: Mika", Host.Texts());
            }
        }

        [Fact]
        public void TitleChangesFromTheSideMenuAndTheHeader()
        {
            using (var run = ToHome())
            {
                const string List = Custom + "TitleListPopup(Clone)/";
                // The side menu entry is used to pick title 2, and the header's title button to
                // pick title 1.
                foreach (var (open, title) in new[] { (Entry + "changeTitle/button", 2), ("click Menu/userBaseInfo/titleButton", 1) })
                {
                    run.Do(Side);
                    // For the header route the test first opens Gacha from the side menu, then
                    // clicks the header's title button there.
                    run.Do(title == 2 ? open : Entry + "Gacha/button");
                    if (title == 1) run.Do(open);
                    // Clicks the title-th active title button of the list.
                    PointerInput.Click(Host.AllObjects().Where(g => g.activeInHierarchy && Host.PathOf(g) == List + "contentParent/titleContent(Clone)/titleButton").ElementAt(title - 1));
                    run.Do("click " + List + "decideButton");
                    Assert.Equal(title, run.Server.Player.title_id);
                }
            }
        }

        [Fact]
        public void TermsAndInquiryOpenFromTheSideMenu()
        {
            using (var run = ToHome())
            {
                foreach (var (entry, popup) in new[] { ("policy", "VariousTermsPopup"), ("inquiry", "InquiryPopup") })
                {
                    run.Do(Side);
                    run.Do(Entry + entry + "/button");
                    Assert.Contains(Host.Buttons(), b => b.StartsWith(Custom + popup + "(Clone)/"));
                }
            }
        }

        [Fact]
        public void OptionsAreSavedAndReadBackAtTheNextStart()
        {
            // The data directory is kept so the second run reads the same saved options.
            string dir;
            using (var run = ToHome())
            {
                dir = run.DataDir;
                run.Do(Side);
                run.Do(Entry + "option/button");
                run.Do("drag " + Custom + "OptionPopup(Clone)/systemBGMSlider -50 0"); // half its 100 px length down from 1
                run.Do("click " + Custom + "OptionPopup(Clone)/screenRotationToggle");
                run.Do("click " + Custom + "OptionPopup(Clone)/qualityToggle1");
                // The BGM volume takes effect immediately as 0.5.
                Assert.Equal(0.5f, SoundManager.GetVolume(SoundCategory.BGM));
            }
            // A new run on the same directory, without login, must restore rotation, quality level
            // 1 and the saved BGM volume at start.
            using (var run = new GameRun(dir).Start())
            {
                Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
                Assert.Equal(1, QualitySettings.GetQualityLevel());
                Assert.Equal(0.5f, JsonSaveData<ConfigSaveData>.Load().SystemBGMVolume);
            }
        }
    }
}
