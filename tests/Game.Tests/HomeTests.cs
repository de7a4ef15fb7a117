/*
 * Checks Home: the data it shows, the errand rank gate, hiding its UI, its navigation buttons, the
 * chain of login bonus popups, news, stamina recovery and the present box. Every test starts at
 * Home through MenuTests.ToHome with optional player changes and checks both the UI and the
 * server's player record.
 */
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Home's jobs, from the player's start on the server stand-in.</summary>
    public class HomeTests
    {
        /// <summary>
        /// Path prefix of popups shown inside the animated popup container.
        /// </summary>
        private const string Custom = "popupAnimatorCustomPrefab(Clone)/popupAnim/";

        [Fact]
        public void HomeShowsTheHomeDataBannersAndNotices()
        {
            using (var run = MenuTests.ToHome())
            {
                // The gacha notice and the present notice come from the server's home data.
                Assert.Equal("The Standard Gacha is open.", Host.Find("Home/gachaNoticeText").GetComponent<Text>().text);
                Assert.True(Host.Find("Home/existPresentNotice").activeSelf);
                Assert.Contains("Home/scrollBanner/itemBase1/bannerButton", Host.Buttons());
                Assert.True(Host.Find("Home/eventButton").activeSelf);
                // The header is set on the first open too.
                Assert.Contains("Menu/userBaseInfo/userName: Tester", Host.Texts());
            }
        }

        [Fact]
        public void ErrandIsRefusedBelowRankFive()
        {
            using (var run = MenuTests.ToHome())
            {
                // The default player is below rank 5, so the errand stays on Home and a dialog
                // appears instead.
                run.Do("click Home/errandButton");
                Assert.Equal(new[] { "Menu", "Home" }, Host.Scenes().ToArray());
                Assert.Contains(Host.Buttons(), b => b.StartsWith("defaultDialogPrefs(Clone)/"));
            }
        }

        [Fact]
        public void UiHidesAndShows()
        {
            using (var run = MenuTests.ToHome())
            {
                run.Do("click Home/uiHideButton");
                Assert.False(Host.Find("Home/uiObject").activeSelf);
                run.Do("click Home/uiShowButton");
                Assert.True(Host.Find("Home/uiObject").activeSelf);
            }
        }

        [Fact]
        public void EachButtonOpensItsScreen()
        {
            using (var run = MenuTests.ToHome())
            {
                // Each button's name is its prefix plus "Button". Going back after each one
                // returns to Home for the next.
                foreach (var (button, scene) in new[] { ("teamSelect", "TeamSelect"), ("storySelect", "StorySelect"), ("dancerTop", "DancerTop"), ("unitMakeTop", "TeamFormation"), ("cardListTop", "CardList"), ("gacha", "Gacha"), ("mission", "Mission") })
                {
                    run.Do("click Home/" + button + "Button");
                    Assert.Equal(new[] { "Menu", scene }, Host.Scenes().ToArray());
                    run.Do("click Menu/commonActionsControl/prevButton");
                }
                // The event top goes on to the event's opening story.
                PointerInput.Click(Host.Find("Home/eventButton"));
                // EventTop is awaited for up to 30 seconds because its opening story runs first.
                Assert.True(EngineHost.RunUntil(() => Host.Scenes().Contains("EventTop"), 30f));
            }
        }

        [Fact]
        public void LoginBonusShowsSpecialNormalAndTotalThenPickUpNewsThenTheVoice()
        {
            // A special bonus joins the normal and the day-1 total bonus of every first login.
            using (var run = MenuTests.ToHome("},\"special_login_bonus\":[{\"background_image_id\":1,\"days\":[{\"item_id\":1,\"count\":5},{\"item_id\":1,\"count\":6}]}],\"home\":{", true))
            {
                // Home's component is kept to check that no scenario plays while the popups are
                // up.
                var home = Host.Find("Home").GetComponent<ValdeNor.Menu.Home>();
                // Each popup is paired with its click sequence. "reward" stands for the reward
                // popup that each claimed bonus day opens.
                foreach (var (popup, clicks) in new[] { ("specialLoginBonus", "screen screen reward reward"), ("normalLoginBonus", "screen screen reward reward"), ("totalLoginBonus", "close"), ("pickUpNews", "close close") })
                {
                    foreach (var click in clicks.Split(' '))
                    {
                        // For example, ("normalLoginBonus", "screen") gives Custom +
                        // "normalLoginBonusPopupPrefab(Clone)/screenButton", while "reward" gives
                        // Custom + "rewardPopup(Clone)/tapButton".
                        var path = Custom + (click == "reward" ? "rewardPopup(Clone)/tap" : popup + "PopupPrefab(Clone)/" + click) + "Button";
                        Assert.True(EngineHost.RunUntil(() => Host.Buttons().Contains(path), 30f), path);
                        // The third path segment after the container is the popup's name, so this
                        // asserts that the expected popup is the only one open apart from reward
                        // popups.
                        if (click != "reward") Assert.Equal(new[] { popup + "PopupPrefab(Clone)" }, Host.Buttons().Where(b => b.StartsWith(Custom) && !b.Contains("/rewardPopup(Clone)/")).Select(b => b.Split('/')[2]).Distinct());
                        Assert.False(home.IsScenarioPlayback);
                        PointerInput.Click(Host.Find(path));
                        // Two seconds let the popup animations finish before the next path is
                        // awaited.
                        EngineHost.RunFor(2f);
                    }
                }
                // Only after the last news closes does Home play its scenario with a voice.
                Assert.True(EngineHost.RunUntil(() => home.IsScenarioPlayback && CRI.Adx2.SoundManager.IsPlaying(CRI.Adx2.SoundCategory.VOICE), 10f));
            }
        }

        [Fact]
        public void NewsOpensFromItsButton()
        {
            using (var run = MenuTests.ToHome())
            {
                run.Do("click Home/newsButton");
                // "#2" names the second newsTitle in the cell, which holds the festival's title.
                Assert.Contains(Custom + "newsPopupPrefab(Clone)/cellParent/newsCell(Clone)/newsTitle#2: The Winter Festival", Host.Texts());
            }
        }

        [Fact]
        public void StaminaPlusSpendsOneDrinkATap()
        {
            // The player starts with 40 stamina and 3 of item 10, the drink.
            using (var run = MenuTests.ToHome(",\"action_value\":40,\"items\":{\"10\":3}"))
            {
                const string Recovery = Custom + "ActionValueRecoveryPopup(Clone)/";
                run.Do("click Menu/commonParamsControl/actionValuePlus");
                run.Do("click " + Recovery + "okButton");
                // One OK raises stamina from 40 to 90, uses one drink (3 → 2), and the popup shows
                // the value before, 40.
                Assert.Equal(90, run.Server.Player.action_value);
                Assert.Equal(2, run.Server.Player.items[10]);
                Assert.Contains(Recovery + "mainBody/actionValue/beforeValue: 40", Host.Texts());
            }
        }

        [Fact]
        public void PresentBoxListsReceivesOneAndAllShowsTheHistoryAndSorts()
        {
            using (var run = MenuTests.ToHome())
            {
                const string Box = Custom + "presentBoxPopupPrefab(Clone)/", Sort = Custom + "presentSortPopupPrefab(Clone)/";
                run.Do("click Home/presentButton");
                var count = Host.Find(Box + "countText").GetComponent<Text>();
                // The box holds 2 presents out of a capacity of 300.
                Assert.Equal("2 / 300", count.text);
                // Sorting with toggleDeadline2 shows 0 presents, and toggleDeadline0 brings back
                // both.
                foreach (var (deadline, shown) in new[] { (2, "0 / 300"), (0, "2 / 300") })
                {
                    run.Do("click " + Box + "sortButton");
                    run.Do("click " + Sort + "toggleDeadline" + deadline);
                    run.Do("click " + Sort + "okButton");
                    Assert.Equal(shown, count.text);
                }
                // Receiving the first present leaves one on the server. The reward popup is closed
                // before the next click.
                run.Do("click " + Host.Buttons().First(b => b.StartsWith(Box) && b.EndsWith("/receiveButton")));
                run.Do("click PopupManager/rewardPopup/tapButton");
                Assert.Single(run.Server.Player.presents);
                run.Do("click " + Box + "allReceiveButton");
                Assert.Empty(run.Server.Player.presents);
                // The history tab lists the two presents just received.
                run.Do("click " + Box + "toggleHistory");
                Assert.Equal("2 / 300", count.text);
            }
        }
    }
}
