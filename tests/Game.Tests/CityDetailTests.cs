/*
 * Checks the city detail page against the starting city in the test server: its name and level,
 * the lord it is a vassal of, the buildings that matter for levelling up, the five totals and the
 * per-item rows. It then checks that the page follows live changes while open and that its links
 * open the sub-city list, the lord's player info and the level-up preview. A second test checks
 * that the preview button hides at the top level.
 */
using System.Linq;
using SimpleJson;
using Xunit;

namespace Game.Tests
{
    public class CityDetailTests
    {
        static CityDetailUI Page { get { return UISystem.Instance.cityDetailUI; } }

        [Fact]
        public void TheDetailsShowTheCityFollowItsChangesAndOpenTheSubCitiesTheLordAndThePreview()
        {
            // The game is built without starting, so the lord's id and nick can be written into
            // the server's player state before login.
            using var game = new TestGame(start: false);
            var player = (JsonObject)game.Server.State["player"];
            player["upperId"] = 10005;
            player["upperNick"] = "Cao Ren";
            game.Start();
            game.Login();
            game.Tap("CityDetailUI.SetPageVisible true");

            Assert.Equal("Liu Bei Town city level 3", Page.cityNameLabel.text + " " + Page.cityLevelLabel.text);
            Assert.Equal("Ji Pingyuan, vassal of Cao Ren", Page.cityBelongInfoLabel.text);
            Assert.Equal(new[] { "House", "Store House", "Wall" }, Page.cityLevelUpBuildingItems.Where(i => i.gameObject.activeSelf).Select(i => i.nameLabel.text));
            var totals = new[] { Page.buildingNumberItem, Page.populationNumberItem, Page.workerNumberItem, Page.soldierNumberItem, Page.heroNumberItem };
            // Population reads 420/300 here; all five totals are compared in one ordered array.
            Assert.Equal(new[] { "12", "420/300", "120", "370", "2" }, totals.Select(i => i.numberLabel.text));
            string screen = game.Screen;
            Assert.Contains("11.BuildingDetailItem/numberLabel: Lv.2", screen);
            Assert.Contains("3.WorkerDetailItem/nameLabel: Woodcutter", screen);
            Assert.Contains("3.SoldierDetailItem/numberLabel: 50", screen);
            Assert.Contains("97.CityDetailSubItem/subItemTable/1.HeroDetailItemList/nameLabel: Guan Yu", screen);

            // A reward of soldiers and a new building while the page is open.
            ItemHelper.ReceiveItems(new JsonObject { ["type"] = new JsonArray { (int)ItemType.Soldier }, ["id"] = new JsonArray { 3 }, ["num"] = new JsonArray { 30 } });
            // Setting the altar to level 1 counts it as built, so the building total goes from 12
            // to 13 and an Altar row appears.
            GameSystem.Buildings[BuildingId.Altar].Level = 1;
            // Both totals update without reopening the page: 370 soldiers plus the 30 received
            // make 400.
            Assert.Equal("13 400", Page.buildingNumberItem.numberLabel.text + " " + Page.soldierNumberItem.numberLabel.text);
            Assert.Contains("3.SoldierDetailItem/numberLabel: 80", game.Screen);
            Assert.Contains("9.BuildingDetailItem/nameLabel: Altar", game.Screen);

            game.Tap("CityDetailUI.SubCityOnClick");
            // The sub-city list fills some time after the tap, so the test waits for its row.
            game.Until(() => game.Screen.Contains("4.SubCityDetailItemList/nameLabel: Sun Ce"));
            Assert.Contains("4.SubCityDetailItemList/numberLabel: Lv.4", game.Screen);

            game.Tap("CityDetailUI.CityBelongInfoLabelOnClick");
            game.Until(() => UISystem.Instance.playerInfoUI.playerNameLabel.text == "Cao Ren");

            game.Tap("CityDetailUI.PreviewLevelUpButtonOnClick");
            Assert.Same(UISystem.Instance.cityLevelUpUI, UISystem.CurrentPage);
            Assert.Equal("city level 4 Town", UISystem.Instance.cityLevelUpUI.cityLevelLabel.text);
        }

        [Fact]
        public void ThePreviewShowsUpToTheLevelBelowTheTop()
        {
            // At city level 11 the preview button shows and previews level 12; setting the level
            // to 12 hides the button with no further tap.
            using var game = TestGame.LoggedIn(state => ((JsonObject)state["player"])["cityLevel"] = 11);
            game.Tap("CityDetailUI.SetPageVisible true");
            Assert.True(Page.buttonPreviewUpgrade.activeSelf);
            game.Tap("CityDetailUI.PreviewLevelUpButtonOnClick");
            Assert.Equal("city level 12 City", UISystem.Instance.cityLevelUpUI.cityLevelLabel.text);
            City.CityLevel = 12;
            Assert.False(Page.buttonPreviewUpgrade.activeSelf);
        }
    }
}
