/*
 * Drives the exclusive shop, the exchange activity and recharge purchases against the test server,
 * checking each outcome in the client's labels and in the server's stored rows. Tests needing
 * another start state create TestGame with start: false, then edit server rows, and only then call
 * Start and Login, so the client loads the edited values. Balances are read from the server, where
 * they are kept.
 */
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        static long Diamonds(TestGame game) { return game.ServerCount(ResourceId.Diamond); }

        /// <summary>
        /// The shop lists only goods of the current city level; the level-4 stone offer is absent
        /// until the level is raised. A confirmed buy credits the hero, spends diamonds and uses
        /// one buy.
        /// </summary>
        [Fact]
        public void ExclusiveShopListsTheGoodsOfTheCityLevelAndABuyCreditsTheGood()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("ExclusiveShopUI.SetPageVisible true");
            Assert.Contains("remainingBuyCountLabel: Buys left: 10", game.Screen);
            Assert.Contains("remainingRefreshCountLabel: Resets left: 2", game.Screen);
            Assert.Contains("titleLabel: Zhao Yunx1", game.Screen);
            Assert.Contains("costLabel: 200", game.Screen);
            Assert.DoesNotContain("Stonex3000", game.Screen);

            game.Tap("ExclusiveShopItem[2].ItemOnClick");
            game.Tap("DialogUI.YesButtonOnClick");
            game.Until(() => Player.TraderBuyCount == 1);

            Assert.True(GameSystem.Heros[(HeroId)3].Gained);
            Assert.Equal("1 1", GameSystem.Heros[(HeroId)3].Level + " " + game.ServerRow("heros", 3)["level"]);
            // The seeded balance of 500 (see the recharge tests) minus the 200 cost gives 300,
            // both on screen and on the server.
            Assert.Contains("diamondLabel: 300", game.Screen);
            Assert.Contains("Buys left: 9", game.Screen);
            Assert.Equal(300, Diamonds(game));
            Assert.Equal(true, game.ServerRow("heros", 3)["gained"]);
            // Buying an owned hero again is refused with a dialog.
            game.Tap("ExclusiveShopItem[2].ItemOnClick");
            Assert.Equal("You already have this hero", game.Dialog.contentLabel.text);

            // Setting the level directly makes the level-4 offer appear without reopening the
            // page.
            City.CityLevel = 4;
            Assert.Contains("titleLabel: Stonex3000", game.Screen);
        }

        [Fact]
        public void WithTooFewDiamondsTheShopOffersTheRechargePage()
        {
            using var game = new TestGame(start: false);
            // Lowers the server's resource row to 25 before start, too little for item 1.
            game.ServerRow("resources", 5)["num"] = 25L;
            game.Start();
            game.Login();
            game.Tap("ExclusiveShopUI.SetPageVisible true");

            game.Tap("ExclusiveShopItem[1].ItemOnClick");
            Assert.Equal("Not enough diamonds", game.Dialog.contentLabel.text);
            // Confirming the shortfall dialog jumps to the recharge page.
            game.Tap("DialogUI.YesButtonOnClick");

            Assert.Same(UISystem.Instance.rechargeUI, UISystem.CurrentPage);
            Assert.Contains("itemTitleLabel: 60 Diamonds", game.Screen);
        }

        [Fact]
        public void WithNoBuysLeftAPaidResetRestoresThem()
        {
            using var game = new TestGame(start: false);
            // All 10 buys already used, so the page shows 10 - 10 = 0 left.
            game.ServerPlayer["nTraderBuy"] = 10L;
            game.Start();
            game.Login();
            game.Tap("ExclusiveShopUI.SetPageVisible true");
            Assert.Contains("Buys left: 0", game.Screen);

            game.Tap("ExclusiveShopItem[0].ItemOnClick");
            Assert.Equal("No buys left. Reset the buys for 10 diamonds?", game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            // A paid reset returns the buy count to 0 and costs 10 diamonds: 500 - 10 = 490.
            // Resets left drop from 2 to 1.
            game.Until(() => Player.TraderBuyCount == 0);

            Assert.Contains("Buys left: 10", game.Screen);
            Assert.Contains("Resets left: 1", game.Screen);
            Assert.Contains("diamondLabel: 490", game.Screen);
            Assert.Equal(490, Diamonds(game));
            Assert.Equal(1L, game.ServerPlayer["nTraderReset"]);
        }

        /// <summary>
        /// The exchange page fetches its offers from the server each time it opens, so server edits
        /// show after a close and reopen.
        /// </summary>
        [Fact]
        public void ExchangeActivityListsTheServersOffersAfreshAtEachOpening()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("ExchangeUI.SetPageVisible true");
            game.Until(() => game.Screen.Contains("Stone for diamonds"));
            Assert.Contains("sourceItem2/nameLabel: Wood", game.Screen);
            Assert.Contains("rewardItem/countLabel: x20", game.Screen);
            Assert.Contains("remainCountLabel: Exchanges left: 2", game.Screen);
            Assert.Contains("remainCountLabel: Exchanges left: 5", game.Screen);

            // The offers are edited under the server lock: the second one is removed and the first
            // gets an snum of 3.
            lock (game.Server.StateLock)
            {
                var offers = (JsonArray)game.Server.State["exchanges"];
                offers.RemoveAt(1);
                ((JsonObject)offers[0])["snum"] = 3L;
            }
            game.Tap("ExchangeUI.CloseOnClick");
            game.Tap("ExchangeUI.SetPageVisible true");
            game.Until(() => game.Screen.Contains("Exchanges left: 0"));

            Assert.DoesNotContain("Stone for diamonds", game.Screen);
            // Counting scene objects shows that the reopened page leaves no row from the earlier
            // listing behind.
            Assert.Equal(2, Engine.SceneObjects().Count(g => g.GetComponent<ActivityExchangeItem>() != null));
        }

        [Fact]
        public void AClosedExchangeActivityClosesItsPage()
        {
            using var game = new TestGame(start: false);
            // The activity is marked closed on the server before the client starts.
            game.ServerPlayer["exchangeOpen"] = false;
            game.Start();
            game.Login();
            game.Tap("ExchangeUI.SetPageVisible true");

            // The open check runs explicitly. On a closed activity it shows the ended dialog and
            // hides the page.
            game.Tap("ExchangeUI.CheckIfExchangeActivityOpen");

            Assert.Equal("The exchange activity has ended", game.Dialog.contentLabel.text);
            Assert.False(UISystem.Instance.exchangeUI.IsVisible);
        }

        [Fact]
        public void ARefusedPurchaseIsCancelledOnTheServerAndCreditsNothing()
        {
            // On iPhone the purchase goes through iOSInterfaces. Without PayPurchases, the store
            // does not pay, so the order GO1 ends cancelled on the server and the balance stays at
            // 500.
            using var game = new TestGame(platform: RuntimePlatform.IPhonePlayer);
            game.Login();
            game.Tap("RechargeUI.JumpToRechargeUI true");
            var items = UISystem.Instance.rechargeUI.GetComponentsInChildren<RechargeItem>();
            Assert.Contains("moneyNumberLabel: $0.99", game.Screen);
            Assert.Contains("rewardPrompt: +60 bonus diamonds", game.Screen);
            Assert.True(items[0].firstPayIcon.activeSelf);
            Assert.True(items[1].doubleIcon.activeSelf);
            Assert.False(items[2].rewardPrompt.gameObject.activeSelf);

            game.Tap("RechargeItem[0].ItemOnClick");
            // Waits until both the pending-order map has emptied and a dialog is shown.
            game.Until(() => IAPManager.iapIdToOrderGoDict.Count == 0 && game.Dialog != null);

            Assert.Contains("buyShopItem(diamond_pack_1)", iOSInterfaces.Calls);
            lock (game.Server.StateLock) Assert.Equal("cancelled", ((JsonObject)((JsonObject)game.Server.State["orders"])["GO1"])["state"]);
            Assert.Equal(500, Diamonds(game));
            Assert.Equal(500, Player.YuanBao);
        }

        [Fact]
        public void APaidPurchaseIsCreditedByTheServer()
        {
            using var game = new TestGame(platform: RuntimePlatform.IPhonePlayer);
            game.Login();
            // Lets the iOS store pay, so the server credits the order and the client confirms the
            // product.
            iOSInterfaces.PayPurchases = true;
            game.Tap("RechargeUI.JumpToRechargeUI true");

            game.Tap("RechargeItem[0].ItemOnClick");
            game.Until(() => iOSInterfaces.Calls.Contains("recieveProduct(receipt:diamond_pack_1:T1)"));

            // 500 start, plus the pack's 60, plus the 60 bonus shown on its reward prompt.
            Assert.Equal(500 + 60 + 60, Diamonds(game));
            // The paid item id is recorded on the server player; the read is made under the lock.
            lock (game.Server.StateLock) Assert.Contains(1001L, (JsonArray)game.ServerPlayer["paidIds"]);
        }
    }
}
