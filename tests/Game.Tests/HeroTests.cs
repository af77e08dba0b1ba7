/*
 * Exercises the hero pages: the paged hero details, saved hero presets, applying a preset to
 * soldiers, and resolving hero shards into essence. Tests seed server rows through ServerRow or
 * the heroGroups state before Start, act through Tap strings, and then check GameSystem's heroes,
 * soldiers and buildings, the rendered Screen, dialog texts from TextManager, and the rows the
 * client wrote back to the server. Preset returns the data object of one heroGroups entry, the
 * same object the client loads at login and saves into, so a test can both seed a preset and read
 * back what was saved.
 */
using System;
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HeroTests
    {
        static JsonObject Preset(TestGame game, int line)
        {
            // First throws when no entry has the line id, so a missing preset fails the test at
            // once.
            var entry = ((JsonArray)game.Server.State["heroGroups"]).Cast<JsonObject>().First(g => Convert.ToInt32(g["lineid"]) == line);
            return (JsonObject)entry["data"];
        }

        [Fact]
        public void HeroDetailsPageThroughTheHeroesWithArrowsEffectAndHelp()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("HeroUI.SetPageVisible true");
            Assert.Contains("herosLabel: Guan Yu, Zhang Fei", game.Screen);
            var ui = UISystem.Instance.heroDetailUI;
            // The scroll view is moved beforehand to show that opening a hero keeps its position;
            // the items get their heroes later, hence the wait for every Hero.
            ui.scrollView.transform.localPosition = new Vector3(0, -40, 0);
            game.Tap("HeroUI.HeroOnClick 1");
            Assert.Equal(-40f, ui.scrollView.transform.localPosition.y);
            game.Until(() => ui.HeroDetailItemList.All(i => i.Hero != null));
            // The hero in view is the item whose rounded x equals the panel's rounded clip offset;
            // rounding absorbs the fractional positions the spring leaves behind.
            Func<string> shown = () => ui.HeroDetailItemList.Single(i => Mathf.RoundToInt(i.transform.localPosition.x) == Mathf.RoundToInt(ui.scrollView.panel.clipOffset.x)).nameLabel.text;
            Assert.Equal("Guan Yu", shown());
            // On the first of the two pages only the right arrow shows, and on the last page only
            // the left one.
            Assert.False(ui.arrowIndicatorItem.leftArrow.activeSelf);
            Assert.True(ui.arrowIndicatorItem.rightArrow.activeSelf);

            // A drag to the left by 300 turns to the next page; the view springs onto it.
            game.Tap("drag HeroDetailUI.scrollView -300");
            // The second page sits at a clip offset of 720; the 0.5 tolerance lets the spring
            // settle without an exact float.
            game.Until(() => Mathf.Abs(ui.scrollView.panel.clipOffset.x - 720) < 0.5f);
            Assert.Equal("Zhang Fei", shown());
            Assert.True(ui.arrowIndicatorItem.leftArrow.activeSelf);
            Assert.False(ui.arrowIndicatorItem.rightArrow.activeSelf);

            Assert.DoesNotContain("fx_hero_level_up", game.Screen);
            GameSystem.Heros[(HeroId)2].Level++;
            // Raising hero 2's level alone brings the level-up effect onto the screen, with no tap
            // in between.
            Assert.Contains("fx_hero_level_up", game.Screen);

            game.Tap("HeroDetailUI.HeroDetailHelpOnClick");
            Assert.Equal(TextManager.GetText("help_tip_heroDetail"), game.Dialog.contentLabel.text);
        }

        [Fact]
        public void PresetsAreSavedRenamedAndHiddenAcrossLogins()
        {
            using var game = new TestGame(start: false);
            // Puts hero 2 in the infantry army before login; saving preset 1 must then record it
            // in the group whose sid is 1.
            game.ServerRow("heros", 2)["state"] = (int)HeroState.InArmy;
            game.ServerRow("heros", 2)["sid"] = (int)SoldierId.Infantry;
            game.Start();
            game.Login();
            game.Tap("HeroGroupUI.EnterMeFormInvadePage");
            game.Tap("HeroGroupButtonItem[1].ButtonOnClick");
            game.Tap("HeroGroupUI.ButtonSaveHeroConfigToCurrentHeroGroups");
            game.Until(() => game.Dialog != null);
            Assert.Equal(TextManager.GetText("save_success"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.BackgroundOnClick");
            var group = (JsonArray)Preset(game, 1)["group"];
            // hids is compared as its JSON text, so the group must hold hero 2 and nothing else.
            Assert.Equal("[2]", ((JsonObject)group.Cast<JsonObject>().First(g => Convert.ToInt32(g["sid"]) == 1))["hids"].ToString());

            game.Tap("HeroGroupUI.ButtonModifyHeroGroupsNameOnClick");
            // Confirming with the name field untouched gives the length error; the name is then
            // typed, confirmed and stored on the server as gname.
            game.Tap("InputHeroGroupsNameUI.ButtonConfirmOnClick");
            Assert.Equal(TextManager.GetText("hero_groups_name_length_error"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.BackgroundOnClick");
            game.Tap("InputHeroGroupsNameUI.heroGroupsNameInput Main");
            game.Tap("InputHeroGroupsNameUI.ButtonConfirmOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal("Main", Preset(game, 1)["gname"]);

            game.Tap("HeroGroupUI.ButtonHideEmptyHeroGroupOnClick");
            // Hiding empty groups takes Cavalry off the screen, and the second login below must
            // keep it hidden.
            Assert.DoesNotContain("Cavalry", game.Screen);

            // Start and Login run again on the same server state, so the name, the group's heroes
            // and the hidden groups can only come from what was saved.
            game.Start();
            game.Login();
            game.Tap("HeroGroupUI.EnterMeFormInvadePage");
            game.Tap("HeroGroupUI.SwitchToHeroGroup 1");
            Assert.Contains("buttonGrid/1/nameLabel: Main", game.Screen);
            Assert.Contains("table/1000/heroNamesLabel: Zhang Fei", game.Screen);
            Assert.DoesNotContain("Cavalry", game.Screen);
        }

        [Fact]
        public void ApplyingAPresetFreesAndPostsTheHeroesAndTheTilesLoseTheirBonus()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("HeroGroupUI.EnterMeFormInvadePage");
            // Applying the default preset puts Guan Yu with the cavalry and hero 2 with the
            // archers, and leaves House and ArmyTrainHouse with no heroes.
            game.Tap("HeroGroupUI.ButtonApplyCurrentHeroGroups");
            game.Until(() => game.Dialog != null);

            Assert.Equal(TextManager.GetText("dispatch_success"), game.Dialog.contentLabel.text);
            var guanYu = GameSystem.Heros[(HeroId)1];
            Assert.Equal(HeroState.InArmy, guanYu.State);
            Assert.Same(GameSystem.Soldiers[SoldierId.Cavalry].InvadeSoldierStorage, guanYu.IHeroStorage);
            Assert.Empty(GameSystem.Buildings[BuildingId.House].Heros);
            Assert.Equal(new[] { GameSystem.Heros[(HeroId)2] }, GameSystem.Soldiers[SoldierId.Archer].InvadeSoldierStorage.Heros);
            Assert.Empty(GameSystem.Buildings[BuildingId.ArmyTrainHouse].Heros);
            // Both building descriptions end right after their base text, so neither tile still
            // shows a hero's bonus.
            Assert.Contains("buildingItems5/descriptionLabel: Population limit 300, VIP x1 \n", game.Screen);
            Assert.Contains("buildingItems10/descriptionLabel: Trains soldiers. \n", game.Screen);
            // The server rows are read as their raw state and sid numbers, joined by a space.
            Assert.Equal("2 3", game.ServerRow("heros", 1)["state"] + " " + game.ServerRow("heros", 1)["sid"]);
            Assert.Equal("2 2", game.ServerRow("heros", 2)["state"] + " " + game.ServerRow("heros", 2)["sid"]);
        }

        [Fact]
        public void ApplyingAPresetWithAHeroNotGainedNamesIt()
        {
            using var game = new TestGame(start: false);
            ((JsonArray)((JsonArray)Preset(game, 0)["group"]).Cast<JsonObject>().First()["hids"]).Add(3);
            game.Start();
            game.Login();
            game.Tap("HeroGroupUI.EnterMeFormInvadePage");
            game.Tap("HeroGroupUI.ButtonApplyCurrentHeroGroups");
            game.Until(() => game.Dialog != null);

            Assert.Equal(string.Format(TextManager.GetText("dispatch_success_but_hero_failed_"), "Zhao Yun"), game.Dialog.contentLabel.text);
            Assert.Equal(HeroState.Free, GameSystem.Heros[(HeroId)3].State);
            Assert.Equal(HeroState.InArmy, GameSystem.Heros[(HeroId)1].State);
        }

        [Fact]
        public void AHeroTheServerDoesNotFreeStopsThePreset()
        {
            using var game = new TestGame(start: false);
            game.ServerRow("heros", 2)["state"] = (int)HeroState.InArmy;
            game.ServerRow("heros", 2)["sid"] = (int)SoldierId.Infantry;
            // Every DispatchBuildingHeros request fails, so hero 2 is freed from its army while
            // Guan Yu stays in his building; the preset stops there and the dialog names him.
            game.Server.On("DispatchBuildingHeros", body => GameServer.GameServer.Fail("busy"));
            game.Start();
            game.Login();
            game.Tap("HeroGroupUI.EnterMeFormInvadePage");
            game.Tap("HeroGroupUI.ButtonApplyCurrentHeroGroups");
            game.Until(() => game.Dialog != null);

            Assert.Equal(string.Format(TextManager.GetText("dispatch_success_but_hero_failed_"), "Guan Yu"), game.Dialog.contentLabel.text);
            Assert.Equal(HeroState.Free, GameSystem.Heros[(HeroId)2].State);
            Assert.Equal(HeroState.InBuilding, GameSystem.Heros[(HeroId)1].State);
        }

        [Fact]
        public void ResolvingShardsSetsTheShardsAndAddsTheEssence()
        {
            using var game = new TestGame();
            game.Login();
            var dialog = UISystem.Instance.resolveHeroSoulDialog;
            game.Tap("ResolveHeroSoulDialog.ShowResolveHeroSoulDialog 1");
            // For hero 1 the dialog does not open.
            Assert.False(dialog.IsVisible);

            game.Tap("ResolveHeroSoulDialog.ShowResolveHeroSoulDialog 3");
            Assert.Equal("x12", dialog.heroSoulCountLabel.text);
            // Hero 3 has 12 shards; thirteen plus presses and one minus press must leave the
            // dialog at x1 shard and 110 essence.
            for (int i = 0; i < 13; i++) game.Tap("AdjustNumberControl.PlusButtonOnClick");
            game.Tap("AdjustNumberControl.MinusButtonOnClick");
            Assert.Equal("x1", dialog.heroSoulCountLabel.text);
            Assert.Equal("110", dialog.gainedSoulEssenceCountLabel.text);
            Assert.Equal(string.Format(TextManager.GetText("condi_essence_count_"), 110), dialog.condiSoulEssenceCountLabel.text);

            game.Tap("ResolveHeroSoulDialog.ConfirmOnClick");
            game.Until(() => !dialog.IsVisible);
            // After the confirm the client holds 1 shard and 110 essence, and the server's
            // resource rows 203 and 8 must show the same two numbers.
            Assert.Equal(1, GameSystem.HeroSouls[(HeroId)3].Count);
            Assert.Equal(110, GameSystem.GetResourceCount(ResourceId.SoulEssence));
            Assert.Equal("1 110", game.ServerRow("resources", 203)["num"] + " " + game.ServerRow("resources", 8)["num"]);
        }
    }
}
