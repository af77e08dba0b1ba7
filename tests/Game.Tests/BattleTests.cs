/*
 * Drives the battle pages through a TestGame that taps UI handlers by name, waits on conditions
 * and reads both the UI and the test server's state, then asserts the exact labels, counts and
 * server values each flow should leave. The static helpers re-read the UISystem and GameSystem
 * singletons on every use, so each check sees the live client state. The flows are a city raid,
 * buying action points with diamonds, robber fights and sweeps, relic fights and sweeps, and the
 * tutorial battle. Two small rules are also checked: the red colour of a required resource and
 * vassal tax growth. Each test builds its own logged-in game inside a using block, so the game is
 * disposed when the test ends.
 */
using System;
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        static PreBattleUI Pre { get { return UISystem.Instance.preBattleUI; } }
        static BattleUI Battle { get { return UISystem.Instance.battleUI; } }
        /// <summary>
        /// Client-side count read from GameSystem; the server's own values are checked separately,
        /// as with ServerPlayer in the raid test.
        /// </summary>
        static int Count(ResourceId id) { return GameSystem.Resources[id].ResourceCount; }

        /// <summary>Taps to close the once-only help tip the page opens with.</summary>
        static void CloseTip(TestGame game)
        {
            // Waits for the dialog to exist before tapping its Yes button.
            game.Until(() => game.Dialog != null);
            game.Tap("DialogUI.YesButtonOnClick");
        }

        /// <summary>
        /// Starts the fight and blocks until the result panel is active, so callers can read the
        /// result labels right after.
        /// </summary>
        static void Fight(TestGame game)
        {
            game.Tap("BattleUI.ButtonFightOnClick");
            game.Until(() => Battle.resultPanel.activeSelf);
        }

        [Fact]
        public void ARaidFindsACityAndTheTroopsSentWinIt()
        {
            using var game = TestGame.LoggedIn();
            // Food is read before the raid so the reward can be checked as a difference rather
            // than as an absolute count.
            int food = Count(ResourceId.Food);

            // Selects the raid battle type before searching; the tip text asserted next is the
            // raid one.
            game.Tap("PreBattleUI.BattleType Invade");
            game.Tap("PreBattleUI.ButtonSearchOnClick");
            Assert.Equal("Search for a city to raid; a beaten city becomes your vassal and pays tribute.", game.Dialog.contentLabel.text);
            CloseTip(game);
            // The time is taken after the tip is closed, so the 2.1 s check below covers only the
            // search animation up to the enemy appearing.
            float searched = Time.time;
            Assert.True(Pre.magnifierTween.enabled);
            game.Until(() => Pre.enemyNameLabel.text == "Zhang Bao");

            Assert.True(Time.time - searched >= 2.1f, "the search animation plays first");
            Assert.Equal("No clan", Pre.familyLabel.text);
            // The enemy details come from the test server's starting state, so each label is
            // compared to an exact string.
            Assert.Equal("245", Pre.fightingForceLabel.text);
            Assert.Equal("550/1400", Pre.taxSliderValueLabel.text);
            Assert.Equal("Julu Town(Lv.5)", Pre.rewardVassalNameLabel.text);
            Assert.Equal("Tower attack +15%", Pre.towerValueLabel.text);
            Assert.Equal("head_icon_25", Pre.headIconItem.iconSprite.spriteName);
            Assert.Equal("400", Pre.rewardResources[0].numberLabel.text);
            // The third reward slot stays hidden for this city.
            Assert.False(Pre.rewardResources[2].gameObject.activeSelf);
            Assert.Contains("Infantry", Pre.enemyArmyTable.GetComponentsInChildren<ArmySimpleInfoItem>().Select(i => i.nameLabel.text));
            // Robber rows belong to the robber mode and must not show in a raid.
            Assert.DoesNotContain("RobberDetailItem", game.Screen);

            // Attacking hides the pre-battle page and opens the battle page, with no result shown
            // until Fight.
            game.Tap("PreBattleUI.ButtonAttackOnClick");
            Assert.False(Pre.IsVisible);
            Assert.DoesNotContain("resultLabel", game.Screen);
            Assert.Equal("Infantry 150 (Zhang Bao), Archer 60", Battle.peerArmyLabel.text);
            Fight(game);

            Assert.Equal("Victory", Battle.resultLabel.text);
            // Losses come off the player's soldiers: 134 infantry remain after losing 66, so the
            // raid started with 200.
            Assert.Equal("Infantry -66, Archer -39, Cavalry -16", Battle.lossLabel.text);
            Assert.Equal(134, GameSystem.Soldiers[SoldierId.Infantry].PopulationCount);
            // AP is checked on the client here and on the test server below, so the spend must
            // have reached the server.
            Assert.Equal(32, Player.AP);
            // The 400 food shown in the first reward slot is added to the count read before the
            // raid.
            Assert.Equal(food + 400, Count(ResourceId.Food));
            Assert.Equal(2, Battle.rewardGrid.GetChildList().Count);
            Assert.Equal(32, Convert.ToInt32(game.ServerPlayer["ap"]));
            // Any entry in Engine.Exceptions fails the test, with all entries joined into the
            // message.
            Assert.True(Engine.Exceptions.Count == 0, string.Join("\n", Engine.Exceptions));
        }

        [Fact]
        public void WithTooLittleApTheAttackOffersApForDiamonds()
        {
            // The starting state sets the player's AP to 5, too low for the attack, so the attack
            // offers AP instead.
            using var game = TestGame.LoggedIn(state => ((JsonObject)state["player"])["ap"] = 5);
            game.Tap("PreBattleUI.BattleType Invade");
            game.Tap("PreBattleUI.ButtonSearchOnClick");
            CloseTip(game);
            game.Until(() => Pre.enemyNameLabel.text == "Zhang Bao");

            // The first attack opens a dialog with a No button; declining must buy nothing,
            // leaving 500 diamonds and 5 AP.
            game.Tap("PreBattleUI.ButtonAttackOnClick");
            Assert.True(game.Dialog.noButton.activeSelf);
            game.Tap("DialogUI.NoButtonOnClick");
            Assert.Equal(500, Count(ResourceId.Diamond));
            Assert.Equal(5, Player.AP);

            // The second attack is accepted: one purchase costs 10 diamonds and adds 100 AP, so AP
            // goes from 5 to 105 and diamonds from 500 to 490.
            game.Tap("PreBattleUI.ButtonAttackOnClick");
            Assert.Equal("Buy action points?\nYou can buy 3 more times today", game.Dialog.contentLabel.text);
            Assert.Equal("10 diamonds", game.Dialog.yesLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            // Waits for AP to reach 105, since the purchase does not finish within the tap.
            game.Until(() => Player.AP == 105);

            Assert.Equal(490, Count(ResourceId.Diamond));
            // After one purchase the next costs 20 diamonds, twice the first.
            Assert.Equal(1, Player.APBuyTimes);
            Assert.Equal(20, Player.BuyAPYuanBaoCost());
            // Buying AP must not start the attack, so the pre-battle page stays open.
            Assert.True(Pre.IsVisible, "no fight without a new tap");
        }

        [Fact]
        public void ApCannotBeBoughtPastTheVipAllowanceOrTheDiamonds()
        {
            // Starts with apBuyTimes at 3, the allowance the previous test's dialog offers when
            // nothing has been bought yet.
            using var game = TestGame.LoggedIn(state =>
            {
                ((JsonObject)state["player"])["apBuyTimes"] = 3;
            });
            // ConfirmBuyAPResult is called directly with true, as if the buy dialog had been
            // confirmed, without going through an attack.
            Pre.ConfirmBuyAPResult(true);
            Assert.Equal("No purchases left today; a higher VIP level gives more", game.Dialog.contentLabel.text);
            // Accepting the no-purchases-left dialog leads to the recharge page.
            game.Tap("DialogUI.YesButtonOnClick");
            Assert.True(UISystem.Instance.rechargeUI.IsVisible);

            // Resetting the buy count and dropping diamonds to 5, below the 10 a first purchase
            // costs, reaches the other refusal.
            Player.APBuyTimes = 0;
            GameSystem.SetResourceCount(ResourceId.Diamond, 5);
            Pre.ConfirmBuyAPResult(true);
            Assert.Equal("Not enough diamonds", game.Dialog.contentLabel.text);
        }
    
        /// <summary>
        /// Lists each army row of a robber item as "name count" in child order, so a test can
        /// compare the whole army and its order at once.
        /// </summary>
        static string[] ArmyOf(RobberDetailItem item)
        {
            return item.armyTable.GetChildList().Select(t => t.GetComponent<ArmySimpleInfoItem>()).Select(i => i.nameLabel.text + " " + i.countLabel.text).ToArray();
        }

        [Fact]
        public void RobbersAreListedBossFirstAndAreBeatenOrSwept()
        {
            using var game = TestGame.LoggedIn();
            game.Tap("PreBattleUI.BattleType AttackRobber");
            game.Tap("PreBattleUI.ButtonSearchOnClick");
            CloseTip(game);
            // The robber army table fills after the search, so the test waits until it has rows.
            game.Until(() => ArmyOf(PreBattleUI.currentRobberItem).Length > 0);

            Assert.Equal("Yellow Turban Zhang Jiao", PreBattleUI.currentRobberItem.nameLabel.text);
            // The boss is the first item, and its hero row sits between the two soldier rows.
            Assert.Equal(new[] { "Cavalry 500", "Zhang Jiao Lv.10", "Infantry 300" }, ArmyOf(PreBattleUI.currentRobberItem));
            Assert.Equal("x50", PreBattleUI.currentRobberItem.reward2.countLabel.text);
            Assert.Equal("Rename Card", PreBattleUI.currentRobberItem.reward1.nameLabel.text);
            // The raid's enemy name label must not appear in robber mode.
            Assert.DoesNotContain("enemyNameLabel", game.Screen);
            // Only the right arrow shows on the first item; after moving one item along, the left
            // arrow shows.
            Assert.True(Pre.arrowIndicatorItem.rightArrow.activeSelf);

            // A drag of -300 on the scroll view makes the next robber the current item.
            game.Tap("drag PreBattleUI.robberDetailScrollView -300");
            Assert.Equal("Robber Zhang Bao", PreBattleUI.currentRobberItem.nameLabel.text);
            Assert.Equal("Food", PreBattleUI.currentRobberItem.reward1.nameLabel.text);
            Assert.True(Pre.arrowIndicatorItem.leftArrow.activeSelf);
            game.Tap("PreBattleUI.ButtonAttackOnClick");
            Fight(game);
            Assert.Equal("Victory", Battle.resultLabel.text);
            // Beating a robber leaves 37 AP; the sweep later takes this to 32.
            Assert.Equal(37, Player.AP);
            // The beaten robber leaves the list, so only the boss and the next robber remain.
            Assert.Equal(new[] { "Yellow Turban Zhang Jiao", "Robber Zhang Liang" },
                         Pre.robberDetailList.GetChildList().Select(t => t.GetComponent<RobberDetailItem>().nameLabel.text));
            game.Tap("BattleUI.ButtonCloseOnClick");

            // A new search reopens the list on the boss, which the sweep refuses.
            game.Tap("PreBattleUI.ButtonSearchOnClick");
            game.Tap("PreBattleUI.ButtonSweepOnClick");
            Assert.Equal("The robber boss can't be swept", game.Dialog.contentLabel.text);
            game.Tap("DialogUI.YesButtonOnClick");
            // Counts are read after the refusal, so the sweep's rewards can be checked as
            // differences.
            int money = Count(ResourceId.Money), food = Count(ResourceId.Food);
            game.Tap("drag PreBattleUI.robberDetailScrollView -300");
            game.Tap("PreBattleUI.ButtonSweepOnClick");
            // The sweep has finished once a sweep card is spent, 3 to 2. By then 500 money and 200
            // food are added, 5 AP is spent (37 to 32) and the swept robber leaves the list, so
            // only the boss remains.
            game.Until(() => Count(ResourceId.SweepCard) == 2);
            Assert.Equal(money + 500, Count(ResourceId.Money));
            Assert.Equal(food + 200, Count(ResourceId.Food));
            // The 500 money also shows in the reward grid as an x500 attachment.
            Assert.Contains("rewardGrid/MailAttachmentItem(Clone)/countLabel: x500", game.Screen);
            Assert.Equal(32, Player.AP);
            Assert.Single(Pre.robberDetailList.GetChildList());
        }

        [Fact]
        public void WithNoRobberAliveTheSearchSaysSo()
        {
            using var game = TestGame.LoggedIn(state =>
            {
                // Marks every robber in the server state as won, so the search finds none alive.
                foreach (JsonObject robber in (JsonArray)state["robbers"]) robber["isWin"] = 1;
            });
            game.Tap("PreBattleUI.BattleType AttackRobber");
            game.Tap("PreBattleUI.ButtonSearchOnClick");
            // No help tip opens here; the first dialog is the no-robbers message.
            game.Until(() => game.Dialog != null);

            Assert.Equal("There are no robbers at your city", game.Dialog.contentLabel.text);
            // The dialog has only a Go button, and the pre-battle page closes instead of staying
            // open on an empty list.
            Assert.Equal("Go", game.Dialog.yesLabel.text);
            Assert.DoesNotContain("noLabel", game.Screen);
            Assert.False(Pre.IsVisible);
        }
    
        /// <summary>
        /// Opens the relic page, waits for its current tile and taps Fight, which opens the
        /// pre-battle page on that tile's enemy; the caller disposes the game it returns.
        /// </summary>
        static TestGame ExploreRelic()
        {
            var game = TestGame.LoggedIn();
            game.Tap("RemainExplorationUI.SetPageVisible true");
            game.Until(() => UISystem.Instance.remainExplorationUI.currentItem != null);
            game.Tap("RemainExplorationUI.ButtonFightOnClick");
            return game;
        }

        [Fact]
        public void SweepingARelicEnemyClearsItsTileWithOneRewardDialog()
        {
            using var game = ExploreRelic();
            RemainExplorationUI relic = UISystem.Instance.remainExplorationUI;
            Assert.True(Pre.IsVisible);
            Assert.Equal("Robber Zhang Bao", PreBattleUI.currentRobberItem.nameLabel.text);
            // Stone and resource id 101 are read before the sweep so the rewards can be checked as
            // differences.
            int stone = Count(ResourceId.Stone), card = Count((ResourceId)101);

            game.Tap("PreBattleUI.ButtonSweepOnClick");
            // The spent sweep card marks the end of the sweep. Exactly one active RewardDialog
            // must then be among the scene objects, not one per reward.
            game.Until(() => Count(ResourceId.SweepCard) == 2);
            Assert.Single(Engine.SceneObjects(), g => g.activeInHierarchy && g.GetComponent<RewardDialog>() != null);
            Assert.Equal(stone + 200, Count(ResourceId.Stone));
            Assert.Equal(card + 1, Count((ResourceId)101));
            // The relic's won-enemy label reads 2 after this sweep.
            Assert.Equal("2", relic.winEnemyLabel.text);

            // Confirming the reward returns to the relic page with the tile cleared: no enemy JSON
            // is left and the lighting effect is on.
            game.Tap("RewardDialog.ConfirmButtonOnClick");
            game.Until(() => relic.topEmptyInfo.activeSelf);
            Assert.Same(relic, UISystem.CurrentPage);
            Assert.False(Pre.IsVisible);
            Assert.Null(relic.currentItem.EnemyJson);
            Assert.True(relic.lightingFX.activeSelf);
        }

        [Fact]
        public void BeatingARelicEnemyClearsItsTile()
        {
            using var game = ExploreRelic();
            game.Tap("PreBattleUI.ButtonAttackOnClick");
            Fight(game);

            Assert.Equal("Victory", Battle.resultLabel.text);
            Assert.True(UISystem.Instance.remainExplorationUI.topEmptyInfo.activeSelf);
            // The server's relic state is read under StateLock while the game runs; its winEnemy
            // must be 2, matching the label checked after the battle closes.
            lock (game.Server.StateLock) Assert.Equal(2, Convert.ToInt32(((JsonObject)game.Server.State["relic"])["winEnemy"]));
            game.Tap("BattleUI.ButtonCloseOnClick");
            Assert.Same(UISystem.Instance.remainExplorationUI, UISystem.CurrentPage);
            Assert.Contains("winEnemyLabel: 2", game.Screen);
        }

        [Fact]
        public void TheRelicBossCannotBeSwept()
        {
            // Relic step 3 puts the enemy that the test expects to be refused as the boss on the
            // current tile.
            using var game = TestGame.LoggedIn(state => ((JsonObject)state["relic"])["step"] = 3);
            game.Tap("RemainExplorationUI.SetPageVisible true");
            game.Until(() => UISystem.Instance.remainExplorationUI.currentItem != null);
            game.Tap("RemainExplorationUI.ButtonFightOnClick");
            game.Tap("PreBattleUI.ButtonSweepOnClick");

            Assert.Equal("The relic boss can't be swept", game.Dialog.contentLabel.text);
            // The refusal spends no sweep card, so the count stays at 3.
            Assert.Equal(3, Count(ResourceId.SweepCard));
        }

        [Fact]
        public void TheTutorialOpensItsFightAndMovesOnWithItsEnd()
        {
            // The tutorial starts from the saved state "13;2;0"; the first Next opens the battle
            // page against Zhang Jiao directly.
            using var game = TestGame.LoggedIn(state => state["tutorial"] = "13;2;0");
            int money = Count(ResourceId.Money);
            game.Tap("TutorialUI.NextButtonOnClick");
            Assert.True(Battle.IsVisible);
            Assert.Equal("Zhang Jiao", Battle.peerNameLabel.text);
            while (TutorialManager.CurrentIndex < TutorialManager.Index_StartFightVSZhangJiao) game.Tap("TutorialUI.NextButtonOnClick");
            // The loop above taps Next until the tutorial reaches its start-fight step, and only
            // then is Fight tapped.
            Fight(game);

            Assert.Equal("Victory", Battle.resultLabel.text);
            // The tutorial fight pays 500 money, leaves 42 AP and moves the tutorial to its
            // end-battle step, showing the tutorial_23 text.
            Assert.Equal(money + 500, Count(ResourceId.Money));
            Assert.Equal(42, Player.AP);
            Assert.Equal(TutorialManager.Index_EndBattle, TutorialManager.CurrentIndex);
            Assert.Equal(TextManager.GetText("tutorial_23"), UISystem.Instance.tutorialUI.contentLabel.text);
            // The new tutorial state reaches the server later, so the wait polls it under
            // StateLock until it reads "23;2;0".
            game.Until(() => { lock (game.Server.StateLock) return "23;2;0".Equals(game.Server.State["tutorial"]); });
        }

        [Fact]
        public void ARequiredResourceTurnsRedWhileThePlayerHasLess()
        {
            using var game = TestGame.LoggedIn();
            // Reuses the first reward slot of the pre-battle page as a RequiredResourceItem for
            // diamonds.
            RequiredResourceItem item = Pre.rewardResources[0];
            item.Resource = GameSystem.Resources[ResourceId.Diamond];
            // With the default 500 diamonds, a requirement of 600 turns the number red.
            item.RequiredAmount = 600;
            Assert.Equal(Color.red, item.numberLabel.color);

            // Adding 100 brings diamonds to 600, meeting the requirement, and the label returns to
            // its normal colour without the item being set again.
            GameSystem.ChangeResourceCount(ResourceId.Diamond, 100);
            Assert.Equal(item.normalColor, item.numberLabel.color);
        }

        [Fact]
        public void AVassalsTributeGrowsPerWholeMinuteUpToItsStore()
        {
            using var game = TestGame.LoggedIn();
            double now = GameSystem.GetCurrentServerTime();
            // Tax started 150 s ago; taxStartTime is in milliseconds while the server time is in
            // seconds, hence the factor of 1000.
            var vassal = new Vassal { taxLevel = 1, vassalResourceId = ResourceId.Food, taxStartTime = (long)((now - 150) * 1000) };

            // 150 s is two whole minutes (the last 30 s do not count), so the tax is 2 × (10 + 2)
            // = 24.
            Assert.Equal((10 + 2) * 2, vassal.CurrentTaxCount);
            Assert.Equal(600 + 200, vassal.MaxResourceCount);
            // Ten hours back is 600 whole minutes, far more than the store holds, so the count is
            // capped at the 800 maximum.
            vassal.taxStartTime = (long)((now - 36000) * 1000);
            Assert.Equal(800, vassal.CurrentTaxCount);
        }
    }
}
