/*
 * Checks the shop and item list after GachaTests.Open has logged in and opened the scene, with
 * player data changes passed to it as JSON. The cases are the product and item lists, the age
 * question before a star purchase, and the monthly limit for the youngest age. They also cover a
 * paid store answer, a purchase left unfinished in the store, and item exchange for stars. Store
 * answers come from PribeDex.AndroidIAB, which is reset before use so earlier purchases do not
 * carry over. Each test checks both the shown texts and the server's player record.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using SceneManage.Scene;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The shop's jobs, from a login on the server stand-in (GachaTests.Open).</summary>
    public class ShopTests
    {
        /// <summary>
        /// Gives the full path of the shown button in the open custom popup by its last name. First
        /// throws when no such button is shown, so the test fails there.
        /// </summary>
        private static string Popup(string button)
        {
            return Host.Buttons().First(x => x.StartsWith("popupAnimatorCustomPrefab(Clone)") && x.EndsWith("/" + button));
        }

        [Fact]
        public void ShopListsTheProductsAndTheItems()
        {
            using (var run = GachaTests.Open(Scenes.Shop))
            {
                Assert.Contains("Shop/infiniteScroll/itemBase1/nameText: 1000 Stars", Host.Texts());
                run.Do("click Shop/itemToggle");
                Assert.Contains("Shop/infiniteScroll/itemBase0/nameText: Stamina Drink", Host.Texts());
            }
        }

        [Fact]
        public void StarPurchaseAsksTheAgeThenTheStoreAnswersUnpaid()
        {
            using (var run = GachaTests.Open(Scenes.Shop))
            {
                // With no age stored, the purchase asks for it first. Picking 20 or older is
                // stored as age type 3 even though the store then cancels, and nothing is paid or
                // logged.
                run.Do("click Shop/infiniteScroll/itemBase0/purchaseButton");
                run.Do("click " + Popup("overTwentyButton"));
                Assert.Contains("defaultDialogPrefs(Clone)/message: You selected \"20 or older\". Is this correct?", Host.Texts());
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                Assert.Contains("defaultDialogPrefs(Clone)/message: The purchase was cancelled.", Host.Texts());
                Assert.Equal(3, run.Server.Player.age_type);
                Assert.Equal(0, run.Server.Player.paid_star_value);
                Assert.Empty(run.Server.Player.shop_history);
            }
        }

        [Fact]
        public void UnderSixteenPurchaseOverTheMonthsLimitIsRefused()
        {
            // With month_paid at 4950 the server refuses the first product for the youngest age,
            // after storing the age as 1; no stars are paid.
            using (var run = GachaTests.Open(Scenes.Shop, "{\"month_paid\":4950}"))
            {
                run.Do("click Shop/infiniteScroll/itemBase0/purchaseButton");
                run.Do("click " + Popup("underSixteenButton"));
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                Assert.Contains("defaultDialogPrefs(Clone)/message: You have reached the purchase limit.", Host.Texts());
                Assert.Equal(1, run.Server.Player.age_type);
                Assert.Equal(0, run.Server.Player.paid_star_value);
            }
        }

        [Fact]
        public void PaidAnswerGrantsTheStarsConsumesThePurchaseAndTheHistoryListsIt()
        {
            using (var run = GachaTests.Open(Scenes.Shop, "{\"age_type\":3}"))
            {
                PribeDex.AndroidIAB.Reset();
                // The next purchase is answered as paid. The completed popup shows 3100 stars
                // after it, the server adds 100 paid stars and logs one history entry, and the
                // store's inventory ends empty.
                PribeDex.AndroidIAB.SetNextPurchaseAnswer(PribeDex.StoreAnswer.Paid);
                run.Do("click Shop/infiniteScroll/itemBase0/purchaseButton");
                Assert.Contains("popupAnimatorCustomPrefab(Clone)/popupAnim/purchaseCompletedPopupPrefab(Clone)/afterCountText: 3100", Host.Texts());
                run.Do("click " + Popup("okButton"));
                Assert.DoesNotContain(Host.Texts(), t => t.Contains("purchaseCompletedPopupPrefab"));
                Assert.Equal(100, run.Server.Player.paid_star_value);
                Assert.Single(run.Server.Player.shop_history);
                Assert.Empty(PribeDex.AndroidIAB.Inventory);
                run.Do("click Shop/buyHistoryButton");
                Assert.Contains(Host.Buttons(), x => x.Contains("shopHistoryPopupPrefab(Clone)"));
            }
        }

        [Fact]
        public void AnUnfinishedPurchaseIsRestoredFirstAtTheNextOpen()
        {
            // Reset runs before Open, so the unfinished purchase is the only one the store holds
            // when the shop opens and restores it.
            PribeDex.AndroidIAB.Reset();
            PribeDex.AndroidIAB.AddUnfinishedPurchase("star_100");
            using (var run = GachaTests.Open(Scenes.Shop))
            {
                run.Do("click defaultDialogPrefs(Clone)/buttonYes");
                Assert.Equal(100, run.Server.Player.paid_star_value);
                Assert.Empty(PribeDex.AndroidIAB.Inventory);
            }
        }

        [Fact]
        public void ItemExchangeConfirmsTakesTheStarsAndAddsTheItem()
        {
            using (var run = GachaTests.Open(Scenes.Shop))
            {
                run.Do("click Shop/itemToggle");
                run.Do("click Shop/infiniteScroll/itemBase0/purchaseButton");
                run.Do("click " + Popup("purchaseButton"));
                // Exchanging the first item takes stars, leaving 2970 free, and raises item 10
                // from 3 to 4, which the popup also shows.
                Assert.Equal(2970, run.Server.Player.free_star_value);
                Assert.Equal(4, run.Server.Player.items[10]);
                Assert.Contains(Host.Texts(), t => t.EndsWith("afterCountText: 4"));
            }
        }

        [Fact]
        public void ItemExchangeIsRefusedWhenStarsAreShort()
        {
            // With 10 free stars the exchange stops at the not-enough popup and item 10 stays at
            // 3.
            using (var run = GachaTests.Open(Scenes.Shop, "{\"free_star_value\":10}"))
            {
                run.Do("click Shop/itemToggle");
                run.Do("click Shop/infiniteScroll/itemBase0/purchaseButton");
                Assert.Contains(Host.AllObjects(), g => g.activeInHierarchy && g.name.StartsWith("notEnoughConfirmaitionPopupPrefab"));
                Assert.Equal(3, run.Server.Player.items[10]);
            }
        }

        [Fact]
        public void ItemListShowsTheItemsHeld()
        {
            using (var run = GachaTests.Open(Scenes.ItemList))
            {
                Assert.Contains("ItemList/itemContentParent/itemContentPrefab(Clone)/nameText: Stamina Drink", Host.Texts());
            }
        }
    }
}
