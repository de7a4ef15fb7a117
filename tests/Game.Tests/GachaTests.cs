/*
 * Tests the gacha screens: the top list, draws with confirmation, production and result, rates,
 * the free tutorial draw, and the refusal when stars run short. Open logs in through the user API,
 * adjusts the server's player, and loads Menu with the chosen child screen. Draw finds a shown
 * draw button by its cost and Popup finds a button in the popup container by name. Each test then
 * checks both the UI and the server's stars, gacha history and cards.
 */
using System;
using System.Linq;
using System.Reflection;
using ValdeNor.Menu;
using Player;
using UnityEngine.EventSystems;
using SceneManage;
using SceneManage.Scene;
using UniRx;
using UnityEngine;
using Xunit;
using UserApi = ValdeNor.User.User;

namespace Game.Tests
{
    public class GachaTests
    {
        /// <summary>
        /// Starts, logs in as a user past the tutorial (Title's own requests) and opens the menu with the given
        /// screen, as Title does for its gacha. The server's data has no FirstTransit bundle: its pages start empty.
        /// </summary>
        internal static GameRun Open(Scenes child, string player = "{}")
        {
            // Starts the game with a server and creates the user: GateOpen first, then UserEntry,
            // and done is set once entry has emitted.
            var run = new GameRun(withServer: true).Start();
            bool done = false;
            UserApi.GateOpen().SelectMany(_ => UserApi.UserEntry()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no entry");
            // tutorial_progress 0 is set first and the caller's player JSON after it, so a caller
            // such as "{\"tutorial_progress\":9}" puts the player back into the tutorial.
            run.Server.Admin("{\"player\":{\"tutorial_progress\":0}}");
            run.Server.Admin("{\"player\":" + player + "}");
            done = false;
            // Logs in and reads the user info only after the admin changes, so the client receives
            // the changed data.
            UserApi.UserLogin().SelectMany(_ => UserApi.UserInfo()).Subscribe(_ => done = true);
            Assert.True(EngineHost.RunUntil(() => done, 30f), "no login");
            // Sets MenuChildScene's private static firstTransitData to a fresh, empty
            // FirstTransitData through reflection, so the first-visit help has no pages to show.
            typeof(MenuChildScene).GetField("firstTransitData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ScriptableObject.CreateInstance<VELBEVEX.Excel.FirstTransitData>());
            Game.Require.DontDestroy<SceneLoader>.Instance.ChangeScene(Scenes.Menu, null, new[] { child });
            run.Host.WaitIdle();
            return run;
        }

        /// <summary>Clicks the shown draw button of the given cost.</summary>
        private static void Draw(GameRun run, int cost)
        {
            // Scans every object for an active GachaButton whose data costs the given amount.
            // First throws if none is shown.
            var button = Host.AllObjects().Select(g => g.GetComponent<ValdeNor.Gacha.GachaButton>()).First(b => b != null && b.gameObject.activeInHierarchy && b.GachaInfoData?.CostValue == cost);
            // The click goes to the child named gachaButton, not to the GachaButton object itself.
            PointerInput.Click(button.transform.Find("gachaButton").gameObject);
            run.Host.WaitIdle();
        }

        private static string Popup(string button)
        {
            // Returns the first button path inside the popup container that ends with the given
            // name.
            return Host.Buttons().First(x => x.StartsWith("popupAnimatorCustomPrefab(Clone)") && x.EndsWith("/" + button));
        }

        [Fact]
        public void TopListsTheGachasAndOpensHistoryAndTerms()
        {
            using (var run = Open(Scenes.Gacha))
            {
                Assert.Contains(Host.Texts(), t => t.EndsWith("descriptionText: All the dancers' cards."));
                Assert.Equal(2, Host.Buttons().Count(x => x.Contains("gachaButton(Clone)/gachaButton"))); // the second as gachaButton#2
                run.Do("click Gacha/gachaTopController/gachaHistoryButton");
                Assert.Contains(Host.AllObjects(), g => g.activeInHierarchy && g.name.StartsWith("gachaHistoryPopup"));
                run.Do("click Gacha/gachaTopController/VariousTermsButton");
                Assert.Contains(Host.AllObjects(), g => g.activeInHierarchy && g.name.StartsWith("variousTermsPopup"));
            }
        }

        [Fact]
        public void DrawConfirmsTakesTheStarsShowsTheResultAndOneMoreDrawsAgain()
        {
            using (var run = Open(Scenes.Gacha))
            {
                // The confirmation texts are captured while the popup is open and are checked
                // after it has closed.
                Draw(run, 500);
                var confirm = run.Do("texts");
                run.Do("click " + Popup("okButton"));
                Assert.Contains("GachaProduction", Host.Scenes());
                run.Do("click GachaProduction/skipButton");
                // The confirmation shows 3000 stars held and 500 to use.
                Assert.Contains("confirmStarText: 3000", confirm);
                Assert.Contains("confirmUseStarText: 500", confirm);
                Assert.Contains("GachaResult", Host.Scenes());
                // 3000 − 500 leaves 2500 free stars on the server.
                Assert.Equal(2500, run.Server.Player.free_star_value);
                // A ten-card draw is recorded as the first history entry.
                var cards = run.Server.Player.gacha_history[0]["card_list"].AsArray();
                Assert.Equal(10, cards.Count);
                foreach (var mark in new[] { "newIcon", "limitBreak" })
                    Assert.Equal(cards.Count(c => (int)c["card_type"] == (mark == "newIcon" ? 1 : 2)), Host.AllObjects().Count(g => g.activeInHierarchy && g.name == mark && Host.PathOf(g).StartsWith("GachaResult/")));
                // One more draws the same gacha again: 2500 − 500 = 2000, and a second history
                // entry is added.
                run.Do("click GachaResult/oneMoreButton/gachaButton");
                run.Do("click " + Popup("okButton"));
                run.Do("click GachaProduction/skipButton");
                Assert.Equal(2000, run.Server.Player.free_star_value);
                Assert.Equal(2, run.Server.Player.gacha_history.Count);
            }
        }

        [Fact]
        public void RatesPopupShowsTheServersRates()
        {
            using (var run = Open(Scenes.Gacha))
            {
                run.Do("click Gacha/gachaTopController/gachaContentParent/gachaContent(Clone)/rateButton");
                // The rate popup shows a 5.000% rarity probability from the server's rates.
                Assert.Contains(Host.Texts(), t => t.EndsWith("rarityContent(Clone)/probabilityText: 5.000%"));
            }
        }

        [Fact]
        public void TutorialGachaDrawsOnceForFree()
        {
            using (var run = Open(Scenes.Gacha, "{\"tutorial_progress\":9}"))
            {
                // At tutorial progress 9 only the tutorial's single draw button is shown, and
                // Single fails if there are more.
                run.Do("click " + Host.Buttons().Single(x => x.EndsWith("GachaButton/gachaButton")));
                run.Do("click " + Popup("okButton"));
                run.Do("click GachaProduction/skipButton");
                Assert.Contains("GachaResult", Host.Scenes());
                // The draw is free, so stars stay at 3000, and the player ends with 7 cards.
                Assert.Equal(3000, run.Server.Player.free_star_value);
                Assert.Equal(7, run.Server.Player.cards.Count);
            }
        }

        [Fact]
        public void ShortStarsRefuseTheDrawAndOfferTheShop()
        {
            // 100 stars are below the 500 cost: the shortfall notice shows, OK leads to Shop, and
            // no stars are taken.
            using (var run = Open(Scenes.Gacha, "{\"free_star_value\":100}"))
            {
                Draw(run, 500);
                Assert.Contains(Host.AllObjects(), g => g.activeInHierarchy && g.name == "notEnoughStarObj");
                run.Do("click " + Popup("okButton"));
                Assert.Contains("Shop", Host.Scenes());
                Assert.Equal(100, run.Server.Player.free_star_value);
            }
        }
    }
}
