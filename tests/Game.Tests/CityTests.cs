/*
 * Tests the city screen: building tiles with hero bonuses, workshop crafting and its save to the
 * test server, the not-enough warnings, production rate items and the VIP gift list. LoginWith
 * writes one resource count into the server's state before the game starts, so the client logs in
 * already holding it. Crafting changes the client counts at once and opens the save dialog; the
 * server counts change only after saving, and a refused save restores the client's counts.
 */
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CityTests
    {
        /// <summary>
        /// Matches the resource by id, comparing both as long; if no entry has the id, the default
        /// count stays.
        /// </summary>
        static TestGame LoginWith(ResourceId id, long count)
        {
            var game = new TestGame(start: false);
            foreach (JsonObject resource in (JsonArray)game.Server.State["resources"])
                if ((long)resource["id"] == (long)id) resource["num"] = count;
            game.Start();
            game.Login();
            return game;
        }

        /// <summary>
        /// The tile for a BuildingId is at index id - 1 of buildingItems. Its UIButton is clicked
        /// directly and one frame is run so the click takes effect before the asserts.
        /// </summary>
        static void TapTile(TestGame game, BuildingId id)
        {
            UISystem.Instance.cityUI.buildingItems[(int)id - 1].GetComponent<UIButton>().OnClick();
            game.Runner.Frame();
        }

        [Fact]
        public void BuildingTilesShowTheirEffectWithTheHeroBonusAndOpenTheirPages()
        {
            // Guan Yu at level 10 has his store house skill, and is posted there.
            using var game = TestGame.LoggedIn(state => ((JsonArray)state["heros"])[0] = new JsonObject { ["id"] = 1, ["level"] = 10, ["gained"] = true, ["state"] = 1, ["sid"] = 5 });
            // The hero's bonus appears inside colour markup: +1000 on the store house line and 10%
            // off training time.
            Assert.Contains("buildingItems4/descriptionLabel: Stores 10000 of each resource ([6699fa]+1000[-])", game.Screen);
            Assert.Contains("buildingItems10/descriptionLabel: Trains soldiers. Training time -[6699fa]10%[-]", game.Screen);
            Assert.Contains("buildingItems13/descriptionLabel: Marches  faster", game.Screen);

            TapTile(game, BuildingId.ArmyTrainHouse);
            Assert.Equal(UISystem.Instance.armyTrainingUI, UISystem.CurrentPage);

            // The altar is not built in the default state, so its tile answers with a dialog
            // instead of opening a page.
            TapTile(game, BuildingId.Altar);
            Assert.Equal("Build it first", game.Dialog.contentLabel.text);
        }

        [Fact]
        public void CraftingUsesTheMaterialsAndSavingSetsTheServersCounts()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("WorkshopUI.SetPageVisible true");
            // Two taps craft two bricks, so stock goes from 20 to 22, stone from 2000 to 1996 and
            // money to 7998. Each brick therefore uses 2 stone and 1 money.
            game.Tap("AdjustNumberControl.PlusButtonOnClick");
            game.Tap("AdjustNumberControl.PlusButtonOnClick");

            Assert.Contains("numberLabel: Stock: 22", game.Screen);
            Assert.Equal(1996, GameSystem.GetResourceCount(ResourceId.Stone));
            Assert.Equal(7998, GameSystem.GetResourceCount(ResourceId.Money));
            Assert.True(UISystem.Instance.saveDialog.pageGameObject.activeInHierarchy);

            // Saving sends the crafted counts; the wait ends when the workshop's new-equipment
            // list empties, after which the server holds 22 bricks and 1996 stone.
            game.Tap("SaveDialog.SaveButtonOnClick");
            game.Until(() => WorkShop.Instance.newEquips.Count == 0);
            Assert.Equal(22, game.ServerCount(ResourceId.Brick));
            Assert.Equal(1996, game.ServerCount(ResourceId.Stone));
            Assert.Contains("changeNumberLabel: +2", game.Screen);
            Assert.False(UISystem.Instance.saveDialog.pageGameObject.activeInHierarchy);
        }

        [Fact]
        public void TooFewMaterialsWarnAndOfferTheMarket()
        {
            // With only 1 stone, the first plus cannot craft: it shows the warning, offers the
            // market and leaves bricks at 20.
            using var game = LoginWith(ResourceId.Stone, 1);
            game.Tap("WorkshopUI.SetPageVisible true");
            game.Tap("AdjustNumberControl.PlusButtonOnClick");

            Assert.Contains("resNotEnoughText: Resource not enough", game.Screen);
            Assert.Equal("Not enough Stone. Buy some at the market?", game.Dialog.contentLabel.text);
            Assert.Equal(20, GameSystem.GetResourceCount(ResourceId.Brick));
            game.Tap("DialogUI.YesButtonOnClick");
            Assert.Equal(UISystem.Instance.marketUI, UISystem.CurrentPage);
        }

        [Fact]
        public void TooLittleMoneyWarnsWithoutTheMarketDialog()
        {
            // Zero money also blocks crafting and shows the warning text, but no dialog opens.
            using var game = LoginWith(ResourceId.Money, 0);
            game.Tap("WorkshopUI.SetPageVisible true");
            game.Tap("AdjustNumberControl.PlusButtonOnClick");

            Assert.Contains("resNotEnoughText: Resource not enough", game.Screen);
            Assert.Null(game.Dialog);
        }

        [Fact]
        public void ARefusedSaveTakesTheCraftingBack()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("WorkshopUI.SetPageVisible true");
            game.Tap("AdjustNumberControl.PlusButtonOnClick");
            // The server's stone is cut to 1 while the game runs, under StateLock, so the save
            // below is refused.
            lock (game.Server.StateLock)
                foreach (JsonObject resource in (JsonArray)game.Server.State["resources"])
                    if ((long)resource["id"] == (long)ResourceId.Stone) resource["num"] = 1L;

            game.Tap("SaveDialog.SaveButtonOnClick");
            game.Until(() => WorkShop.Instance.newEquips.Count == 0);
            // After the refusal the craft is undone on the client, back to 20 bricks and 2000
            // stone, while the server still has 20 bricks and the save dialog closes.
            Assert.Equal(20, GameSystem.GetResourceCount(ResourceId.Brick));
            Assert.Equal(2000, GameSystem.GetResourceCount(ResourceId.Stone));
            Assert.Contains("numberLabel: Stock: 20", game.Screen);
            Assert.Equal(20, game.ServerCount(ResourceId.Brick));
            Assert.False(UISystem.Instance.saveDialog.pageGameObject.activeInHierarchy);
        }

        [Fact]
        public void ResourceItemsShowSignedRatesGreyWhenTheStoreIsFull()
        {
            // With food at 10000 its +120 rate turns grey, while the second rate keeps its own
            // colour.
            using var game = LoginWith(ResourceId.Food, 10000);
            var items = UISystem.Instance.cityUI.produceRateItems;
            Assert.Equal("+120", items[0].numberLabel.text);
            Assert.Equal(Color.gray, items[0].numberLabel.color);
            Assert.Equal("+90", items[1].numberLabel.text);
            Assert.Equal(new Color(63f / 255, 108f / 255, 12f / 255), items[1].numberLabel.color);
        }

        [Fact]
        public void TheVipPageListsEachLevelWithItsGift()
        {
            using var game = TestGame.LoggedIn();
            game.Tap("PlayerInfoUI.VipInfoOnClick");
            // Each VIP level is one "VIP n: gifts" line, joined by newlines from VIP 0 to VIP 10.
            string gifts = UISystem.Instance.vipUI.giftsLabel.text;
            Assert.StartsWith("VIP 0: Foodx1000\nVIP 1: Foodx2000, Diamondx10\n", gifts);
            Assert.EndsWith("\nVIP 10: Foodx11000, Diamondx100, Revive Bagx3", gifts);
        }
    }
}
