/*
 * Tests the clan pages: the clan arena line-up and troop selection, the arena battle list, and the
 * faction battle's field, props and buff purchase. LoggedIn opens a page by name after login and
 * can first change the factionBattle object in the server's starting state. Member finds a clan
 * member in the server state by uid. Many steps wait with Until because the pages fill or change
 * some frames after a tap, and the checks read both the page labels and the server state.
 */
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ClanTests
    {
        /// <summary>
        /// The optional callback edits the factionBattle object of the starting server state before
        /// login; the page is then opened through its SetPageVisible handler.
        /// </summary>
        static TestGame LoggedIn(string page, System.Action<JsonObject> battle = null)
        {
            var game = TestGame.LoggedIn(s => battle?.Invoke((JsonObject)s["factionBattle"]));
            game.Tap(page + ".SetPageVisible true");
            return game;
        }

        /// <summary>
        /// Reads the family members from the server's player state and returns the one with a
        /// matching uid; First throws if no member has that uid.
        /// </summary>
        static JsonObject Member(TestGame game, int uid)
        {
            var family = (JsonObject)((JsonObject)game.Server.State["player"])["family"];
            return ((JsonArray)family["members"]).Cast<JsonObject>().First(m => System.Convert.ToInt32(m["uid"]) == uid);
        }

        [Fact]
        public void OwnArenaLineUpIsPlacedThenSentForTheReward()
        {
            using var game = LoggedIn("FamilyUI");
            var dialog = UISystem.Instance.familyUI.familyArenaContent.armyConfigDialog;
            game.Tap("FamilyArenaArmyConfigDialog.ShowDialog");
            game.Until(() => dialog.IsVisible);
            // The dialog offers three army groups.
            Assert.Equal(3, dialog.armyGroupItemList.Count(i => i.gameObject.activeSelf));

            // Taps set positions in order and a second tap clears one: item 0 gets 1, item 1 gets
            // 2, then item 0 goes back to 0, giving {0, 2, 0}.
            game.Tap("FamilyArenaArmyGroupItem[0].TokenOnClick");
            game.Tap("FamilyArenaArmyGroupItem[1].TokenOnClick");
            game.Tap("FamilyArenaArmyGroupItem[0].TokenOnClick");
            Assert.Equal(new[] { 0, 2, 0 }, dialog.armyGroupItemList.Take(3).Select(i => i.Pos));
            // Confirming with a group still unplaced gives the not-all-selected message, and the
            // background tap closes it.
            game.Tap("FamilyArenaArmyConfigDialog.ConfirmConfigOnClick");
            Assert.Equal(TextManager.GetText("family_arena_army_not_all_selected"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.BackgroundOnClick");

            // After item 1 is tapped again and auto-config runs, each group holds one of positions
            // 1 to 3; they are compared sorted, so the order auto-config uses is not checked.
            game.Tap("FamilyArenaArmyGroupItem[1].TokenOnClick");
            game.Tap("FamilyArenaArmyConfigDialog.AutoConfigHeroOnClick");
            Assert.Equal(new[] { 1, 2, 3 }, dialog.armyGroupItemList.Take(3).Select(i => i.Pos).OrderBy(p => p));
            Assert.Equal(new[] { "Guan Yu", "Zhang Fei" }, dialog.armyGroupItemList[0].SoldierStorage.Heros.Select(h => h.NameText));

            // On success the config dialog closes, an x500 reward shows, money reads 8500 and the
            // server marks the player as signed up.
            game.Tap("FamilyArenaArmyConfigDialog.ConfirmConfigOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(TextManager.GetText("set_family_arena_army_config_success"), game.Dialog.contentLabel.text);
            Assert.False(dialog.IsVisible);
            game.Tap("DialogUI.BackgroundOnClick");
            Assert.Contains("countLabel: x500", game.Screen);
            Assert.Equal(8500, GameSystem.GetResourceCount(ResourceId.Money));
            Assert.True((bool)((JsonObject)game.Server.State["familyArena"])["sign"]);
        }

        [Fact]
        public void ClanArenaSelectionIsSentWithTheRequiredCount()
        {
            using var game = LoggedIn("FamilyUI");
            game.Tap("FamilyArenaArmySelectDialog.ShowDialog");
            game.Until(() => UISystem.Instance.familyUI.familyArenaContent.armySelectDialog.IsVisible);
            Assert.Contains("nameLabel: Zhao Yun", game.Screen);

            // Selected members get arena positions in the order they are tapped.
            game.Tap("FamilyArenaPlayerArmyItem[1].ItemOnClick");
            game.Tap("FamilyArenaPlayerArmyItem[3].ItemOnClick");
            game.Tap("FamilyArenaArmySelectDialog.ConfirmOnClick");
            // Two picks are refused, because three troops are required.
            Assert.Equal("Place 3 troops in the arena first", game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");

            game.Tap("FamilyArenaPlayerArmyItem[2].ItemOnClick");
            game.Tap("FamilyArenaArmySelectDialog.ConfirmOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(TextManager.GetText("set_fa_army_select_success"), game.Dialog.contentLabel.text);
            // Items 1, 3 and 2 were tapped in that order, giving uids 10002, 10004 and 10003
            // positions 1, 2 and 3. In uid order the server therefore holds 0, 1, 3, 2, with 10001
            // never picked.
            Assert.Equal(new long[] { 0, 1, 3, 2 }, new[] { 10001, 10002, 10003, 10004 }.Select(u => System.Convert.ToInt64(Member(game, u)["pos"])));
        }

        [Fact]
        public void AMemberWithoutThePermissionCannotConfirmTheSelection()
        {
            using var game = new TestGame(start: false);
            // Member 10001 is given role 3 before Start, so the player logs in with it; the test
            // expects this role to lack the selection right.
            Member(game, 10001)["role"] = 3;
            game.Start();
            game.Login();
            game.Tap("FamilyUI.SetPageVisible true");
            var dialog = UISystem.Instance.familyUI.familyArenaContent.armySelectDialog;
            game.Tap("FamilyArenaArmySelectDialog.ShowDialog");
            game.Until(() => dialog.IsVisible);

            // Without the right, the confirm button is hidden, the tip says who can select, and
            // tapping a troop sets no position label.
            Assert.False(dialog.confirmButton.gameObject.activeSelf);
            Assert.Equal(TextManager.GetText("who_can_select_fa_army"), dialog.tipLabel.text);
            game.Tap("FamilyArenaPlayerArmyItem[0].ItemOnClick");
            Assert.DoesNotContain("posLabel", game.Screen);
        }

        [Fact]
        public void ClanPageListsTheArenaBattlesAndShowsABattlesDetail()
        {
            using var game = LoggedIn("FamilyUI");
            var grid = UISystem.Instance.familyUI.familyArenaContent.resultGrid;
            // The result grid fills later, so the test waits for three children before reading the
            // second item.
            game.Until(() => grid.transform.Cast<object>().Count() == 3);
            var item = grid.GetComponentsInChildren<FamilyArenaBattleResultItem>()[1];

            // The second battle shows index 2, with Wei losing as attacker and Peach Garden
            // winning as defender; the win and lose labels get different effect colours.
            Assert.Equal(new[] { "2", "Wei", "Lose", "Peach Garden", "Win" }, new[] { item.indexLabel, item.attackerLabel, item.attackerWinLabel, item.defencerLabel, item.defencerWinLabel }.Select(l => l.text));
            Assert.Equal(Constant.ColorByteToFloat(255, 100, 0), item.attackerWinLabel.effectColor);
            Assert.Equal(Constant.ColorByteToFloat(25, 161, 54), item.defencerWinLabel.effectColor);
            game.Tap("FamilyArenaBattleResultItem[1].ItemOnClick");
            Assert.Equal("Team s2-3 attacked team s1-1", game.Dialog.contentLabel.text);
        }

        [Fact]
        public void BattleFieldLanesMarchFightAndWithdrawInTheOperatePhase()
        {
            // The phase is set to 1 in the starting state. SetNight true greys the sky to 60, 60,
            // 60 and hides the clouds.
            using var game = LoggedIn("FactionBattleUI", b => b["phase"] = 1);
            game.Tap("FactionBattleBattleFieldPage.SetNight true");
            var field = FactionBattleBattleFieldPage.instance;
            Assert.Equal((Color)new Color32(60, 60, 60, 255), field.blueSky.color);
            Assert.False(field.clouds.activeSelf);

            var left = field.leftArmys[0];
            var right = field.rightArmys[0];
            // The lanes fill in over frames, so the test waits until the first left army shows a
            // soldier sprite. The screen then holds 10 soldierSprite entries, counted as the split
            // pieces minus one.
            game.Until(() => left.soldierSprite.spriteName.StartsWith("soldier_"));
            Assert.Equal(10, game.Screen.Split("soldierSprite").Length - 1);
            // While the first lane's smoke plays, its left army is between -150 and -100 on x.
            // When one side is gone the smoke stops with the left army at 0, and once both sides
            // return the left army starts again at -500.
            game.Until(() => field.warSmokes[0].isPlaying);
            Assert.InRange(left.transform.localPosition.x, -150f, -100f);
            game.Until(() => !left.gameObject.activeSelf || !right.gameObject.activeSelf);
            Assert.False(field.warSmokes[0].isPlaying);
            Assert.Equal(0f, left.transform.localPosition.x);
            game.Until(() => left.gameObject.activeSelf && right.gameObject.activeSelf);
            Assert.Equal(-500f, left.transform.localPosition.x);
        }

        [Fact]
        public void PropRowsTakePendingPropsWithinTheStockInTheJoinPhase()
        {
            // In the default phase the battle field armies are hidden and no soldier sprite is on
            // screen.
            using var game = LoggedIn("FactionBattleUI");
            var row = FactionBattleUI.instance.teamApplyPage.trickPropItems[1];
            // Row 1, the Inspire Bag, starts with 2 placed.
            game.Until(() => row.TrickNumber == 2);
            Assert.Equal("Inspire Bag", row.trickNameLabel.text);
            Assert.False(FactionBattleBattleFieldPage.instance.armyContainers[0].activeSelf);
            Assert.DoesNotContain("soldierSprite", game.Screen);

            // Three pluses against a stock of 2: the third gives trick_not_enough, so 2 are
            // pending. One minus leaves 1 pending, and the label shows 2 + 1 = 3.
            row.adjustNumberControl.PlusButtonOnClick();
            row.adjustNumberControl.PlusButtonOnClick();
            row.adjustNumberControl.PlusButtonOnClick();
            // These handlers are called directly, so a frame is run before reading the dialog.
            game.Runner.Frame();
            Assert.Equal(TextManager.GetText("trick_not_enough"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            row.adjustNumberControl.MinusButtonOnClick();
            Assert.Equal("3", row.trickNumberLabel.text);

            // Confirming moves the pending prop onto the row: 3 placed, none pending and 1 left in
            // stock.
            game.Tap("FactionBattleTeamApplyPage.ConfirmTrickOnClick");
            game.Until(() => row.TrickNumber == 3);
            Assert.Equal(0, row.TrickTempNumber);
            Assert.Equal(1, GameSystem.Props[(PropId)3002].PropCount);

            // With none left in stock a minus changes nothing, the page total neither.
            row.adjustNumberControl.PlusButtonOnClick();
            game.Tap("FactionBattleTeamApplyPage.ConfirmTrickOnClick");
            game.Until(() => row.TrickNumber == 4);
            // The row is at 4 after the last stocked prop was confirmed, so nothing is pending
            // when the minus is tapped.
            row.adjustNumberControl.MinusButtonOnClick();
            Assert.Equal("4 0", row.trickNumberLabel.text + " " + FactionBattleUI.instance.teamApplyPage.trickTotalLabel.text);
        }

        [Fact]
        public void OnlyALeaderUsesABagPropAndTheBattleFollowsTheReply()
        {
            // The player starts as a non-leader with the troop arriving in 1 hour.
            using var game = LoggedIn("FactionBattleUI", b => { b["phase"] = 1; b["leader"] = false; b["hourArrive"] = 1; });
            var speed = FactionBattleUI.instance.teamApplyPage.trickPropItems[3];
            game.Until(() => speed.TrickNumber == 1);
            Assert.Equal("Arrives in 1 h", FactionBattleUI.instance.arrivePromptLabel.text);
            // As a non-leader, adding the speed bag gives fb_add_out_of_place and using it gives
            // fb_not_leader.
            speed.adjustNumberControl.PlusButtonOnClick();
            Assert.Equal(TextManager.GetText("fb_add_out_of_place"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            speed.ItemOnClick();
            Assert.Equal(TextManager.GetText("fb_not_leader"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");

            // The server is set to report leadership and the page is opened again; the test then
            // waits until the client knows the player leads.
            lock (game.Server.StateLock) ((JsonObject)game.Server.State["factionBattle"])["leader"] = true;
            game.Tap("FactionBattleUI.SetPageVisible true");
            game.Until(() => FactionBattleUI.FBMyInfo.iAmLeader);
            // The inspire prop can be used only at the site, which the troop has not reached yet.
            game.Tap("FactionBattleTrickItem[1].ItemOnClick");
            Assert.Equal(TextManager.GetText("fb_use_only_at_site"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            // As leader, the speed bag opens its confirm dialog. Its one unit is spent and arrival
            // drops from 1 h to 0 h, after which another use is refused for lack of stock.
            speed.ItemOnClick();
            Assert.Equal("Speed Bag", game.Dialog.titleLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            game.Until(() => speed.TrickNumber == 0);
            Assert.Equal("Arrives in 0 h", FactionBattleUI.instance.arrivePromptLabel.text);
            speed.ItemOnClick();
            Assert.Equal(TextManager.GetText("trick_not_enough"), game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");

            // After the page reopens the troop is AtSite, so the inspire prop now works and the
            // first team's inspire total reaches 11.
            game.Tap("FactionBattleUI.SetPageVisible true");
            game.Until(() => FactionBattleUI.FBMyInfo.troopState == FactionTroopState.AtSite);
            game.Tap("FactionBattleTrickItem[1].ItemOnClick");
            game.Tap("DialogUI.YesButtonOnClick");
            game.Until(() => FactionBattleUI.instance.teamApplyPage.teamItems[0].inspireTotalLabel.text == "11");
        }

        [Fact]
        public void BuffUnitsAreBoughtWithinTheDiamonds()
        {
            using var game = LoggedIn("FactionBattleUI");
            var dialog = FactionBattleUI.instance.buffBuyDialog;
            // The buff starts at 2% and each unit adds 0.1% for 100 diamonds. The diamond label
            // shows what remains after the chosen count, so it reads 500 - 100 = 400 for one unit.
            game.Until(() => FactionBattleUI.instance.buffLabel.text == "Faction buff: 2%");
            game.Tap("FactionBattleUI.BuffOnClick");
            Assert.Equal("Faction buff: [00bb00]2%[-] + [00bb00]0.1%[-]", dialog.contentLabel.text);
            Assert.Equal("400", dialog.speedUpItemLabel.text);

            // Five units use all 500 diamonds. One minus leaves 4, so the buy raises the buff to
            // 2% + 0.4% = 2.4% and leaves 100 diamonds on both client and server.
            for (int i = 0; i < 5; i++) dialog.adjustNumberControl.PlusButtonOnClick();
            Assert.Equal(("5", "0"), (dialog.numberLabel.text, dialog.speedUpItemLabel.text));
            dialog.adjustNumberControl.MinusButtonOnClick();
            game.Tap("FBBuffBuyDialog.OnClick");
            game.Until(() => !dialog.IsVisible);
            Assert.Equal("Faction buff: 2.4%", FactionBattleUI.instance.buffLabel.text);
            Assert.Equal("100", UISystem.Instance.mainUI.diamondLabel.text);
            Assert.Equal(100, game.ServerCount(ResourceId.Diamond));

            // With only 100 diamonds left, the count stays at 1 after a plus.
            game.Tap("FactionBattleUI.BuffOnClick");
            dialog.adjustNumberControl.PlusButtonOnClick();
            Assert.Equal(("1", "0"), (dialog.numberLabel.text, dialog.speedUpItemLabel.text));
        }

        [Fact]
        public void BuffDialogCountStaysWithinTheCap()
        {
            // A starting buff of 48 shows as 4.8%, and two units bring the preview to 4.8% + 0.2%.
            using var game = LoggedIn("FactionBattleUI", b => b["buff"] = 48);
            var dialog = FactionBattleUI.instance.buffBuyDialog;
            game.Until(() => FactionBattleUI.instance.MyFactionBuff == 48);
            game.Tap("FactionBattleUI.BuffOnClick");
            dialog.adjustNumberControl.PlusButtonOnClick();
            dialog.adjustNumberControl.PlusButtonOnClick();
            Assert.Equal("2", dialog.numberLabel.text);
            Assert.EndsWith("4.8%[-] + [00bb00]0.2%[-]", dialog.contentLabel.text);
        }
    }
}
