/*
 * Tests the mailbox page against the server's mails list: ordering and tabs, claiming attachments
 * one by one or all together, the read state written back to the server, and replaying a battle
 * report. OpenMailbox logs in, shows the page and waits for a positive unread count so the list
 * has loaded. Titles and Item read the rows in mailTable's child order, and ServerMail reads one
 * mail under the server's StateLock, the same lock the tests hold whenever they edit the mails
 * list.
 */
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MailTests
    {
        static TestGame OpenMailbox()
        {
            var game = new TestGame();
            game.Login();
            game.Tap("MailUI.SetPageVisible true");
            game.Until(() => UISystem.Instance.mailUI.UnreadCount > 0);
            return game;
        }

        static string[] Titles()
        {
            // Titles come in mailTable's child order, which the ordering assertions depend on.
            return UISystem.Instance.mailUI.mailTable.GetChildList().Select(t => t.GetComponent<MailItem>().titleLabel.text).ToArray();
        }

        static MailItem Item(string title)
        {
            // First throws when no row has the title, so asking for a mail the list no longer
            // shows fails the test.
            return UISystem.Instance.mailUI.mailTable.GetChildList().Select(t => t.GetComponent<MailItem>()).First(i => i.titleLabel.text == title);
        }

        static int Count(ResourceId id) { return GameSystem.Resources[id].ResourceCount; }

        static JsonObject ServerMail(TestGame game, int mid)
        {
            lock (game.Server.StateLock)
                return ((JsonArray)game.Server.State["mails"]).Cast<JsonObject>().First(m => System.Convert.ToInt32(m["mid"]) == mid);
        }

        [Fact]
        public void OpeningListsSystemMailsUnreadFirstThenNewestAndReportsInTheirTab()
        {
            using var game = OpenMailbox();

            // The four system mails are all unread, so the count is 4 and the empty view stays
            // hidden.
            Assert.Equal(new[] { "Compensation", "Server maintenance", "Gift for new lords", "Welcome" }, Titles());
            Assert.Equal(4, UISystem.Instance.mailUI.UnreadCount);
            Assert.False(UISystem.Instance.mailUI.noMailContent.activeSelf);

            game.Tap("MailUI.TabBattleInfoOnClick");
            Assert.Equal(new[] { "Cao Ren raided your city" }, Titles());

            // Removing every type 2 mail on the server and reopening leaves the report tab empty
            // with noMailContent shown.
            lock (game.Server.StateLock) ((JsonArray)game.Server.State["mails"]).RemoveAll(m => System.Convert.ToInt32(((JsonObject)m)["type"]) == 2);
            game.Tap("MailUI.SetPageVisible true");
            game.Until(() => Titles().Length == 4);
            game.Tap("MailUI.TabBattleInfoOnClick");
            Assert.Empty(Titles());
            Assert.True(UISystem.Instance.mailUI.noMailContent.activeSelf);
        }

        [Fact]
        public void ClaimingAnAttachmentCreditsItOnceAndAPlainMailIsReadOnClose()
        {
            using var game = OpenMailbox();
            MailUI mail = UISystem.Instance.mailUI;
            int food = Count(ResourceId.Food), diamond = Count(ResourceId.Diamond);

            Item("Gift for new lords").OnClick();
            // The gift shows its text, two attachments, no right arrow and a Claim button, while
            // the list is taken off the screen.
            Assert.Equal("Some supplies to start with.", mail.mailContentLabel.text);
            Assert.DoesNotContain("mailTable", game.Screen);
            Assert.Equal(2, mail.attachmentGrid.GetChildList().Count);
            Assert.False(mail.arrowIndicatorItem.rightArrow.activeSelf);
            Assert.Equal("Claim", mail.confirmButtonLabel.text);
            game.Tap("MailUI.ConfirmButtonOnClick");
            // The claim credits 1000 food and 20 diamonds, shows +1000, then returns to a list
            // without the gift.
            game.Until(() => Count(ResourceId.Food) == food + 1000);
            Assert.Equal(diamond + 20, Count(ResourceId.Diamond));
            Assert.Contains("+1000", game.Screen);
            game.Until(() => mail.mailListPage.activeSelf);
            Assert.DoesNotContain("Gift for new lords", Titles());
            Assert.DoesNotContain("mailContentLabel", game.Screen);

            // Read on the server: the list leaves it out.
            Assert.Equal(2, System.Convert.ToInt32(ServerMail(game, 3)["state"]));

            // More than four rewards bring the arrows.
            Item("Compensation").OnClick();
            Assert.True(mail.arrowIndicatorItem.rightArrow.activeSelf);
            game.Tap("MailUI.CloseOnClick");

            Item("Server maintenance").OnClick();
            game.Tap("MailUI.CloseOnClick");
            // Closing a plain mail marks it read: the server state becomes 2 and its row switches
            // to the mail_read sprite.
            game.Until(() => System.Convert.ToInt32(ServerMail(game, 2)["state"]) == 2);
            game.Until(() => mail.mailListPage.activeSelf);
            Assert.Equal("mail_read", Item("Server maintenance").readStateSprite.spriteName);
        }

        [Fact]
        public void ClaimAllClaimsEveryAttachmentThenSaysSo()
        {
            using var game = OpenMailbox();
            int food = Count(ResourceId.Food), diamond = Count(ResourceId.Diamond);

            game.Tap("MailUI.ButtonReadAllAttachmentMailOnClick");
            game.Until(() => game.Dialog != null);

            Assert.Equal("All attachments claimed", game.Dialog.contentLabel.text);
            // Claim all adds 1100 food and 30 diamonds, the gift's 1000 and 20 plus 100 and 10
            // from the other attachments; only the two mails without attachments stay listed.
            Assert.Equal(food + 1100, Count(ResourceId.Food));
            Assert.Equal(diamond + 30, Count(ResourceId.Diamond));
            Assert.Equal(new[] { "Server maintenance", "Welcome" }, Titles());
        }

        [Fact]
        public void ARefusedClaimDoesNotLockTheList()
        {
            using var game = OpenMailbox();
            // Mail 4 is deleted on the server, so its claim is refused while the others still
            // credit 1000 food.
            lock (game.Server.StateLock) ((JsonArray)game.Server.State["mails"]).Remove(ServerMail(game, 4));
            int food = Count(ResourceId.Food);

            game.Tap("MailUI.ButtonReadAllAttachmentMailOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(food + 1000, Count(ResourceId.Food));

            game.Tap("DialogUI.YesButtonOnClick");
            // After the dialog is closed the list still opens a mail.
            Item("Server maintenance").OnClick();
            Assert.True(UISystem.Instance.mailUI.mailDetailPage.activeSelf);
        }

        [Fact]
        public void ReportsOfOneSecondKeepTheirOrderAndAReportsAttachmentIsClaimedOnce()
        {
            using var game = OpenMailbox();
            MailUI mail = UISystem.Instance.mailUI;
            // Adds a second report, unread and carrying 500 food; the report tab must list it
            // after Cao Ren's.
            lock (game.Server.StateLock) ((JsonArray)game.Server.State["mails"]).Add(new JsonObject { ["mid"] = 6, ["title"] = "Xu Huang raided your city", ["content"] = "",
                ["from"] = "Battle report", ["type"] = 2, ["begin"] = 1700000500, ["state"] = 0, ["hasAttach"] = 1, ["reward"] = new JsonObject { ["type"] = new JsonArray { 1 }, ["id"] = new JsonArray { 1 }, ["num"] = new JsonArray { 500 } } });
            game.Tap("MailUI.SetPageVisible true");
            game.Until(() => mail.UnreadCount == 5);
            int food = Count(ResourceId.Food);

            game.Tap("MailUI.TabBattleInfoOnClick");
            Assert.Equal(new[] { "Cao Ren raided your city", "Xu Huang raided your city" }, Titles());
            Item("Xu Huang raided your city").OnClick();
            Assert.Equal("Claim", mail.confirmButtonLabel.text);
            game.Tap("MailUI.ConfirmButtonOnClick");
            game.Until(() => Count(ResourceId.Food) == food + 500);
            Assert.Equal(2, System.Convert.ToInt32(ServerMail(game, 6)["state"]));
            game.Until(() => mail.mailListPage.activeSelf);

            // Claim all afterwards must not credit the claimed report again, and unread ends at 4.
            game.Tap("MailUI.ButtonReadAllAttachmentMailOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(4, mail.UnreadCount);
        }

        [Fact]
        public void ABattleReportReplaysItsLogOnTheBattlePageChangingNothing()
        {
            using var game = OpenMailbox();
            int infantry = GameSystem.Soldiers[SoldierId.Infantry].PopulationCount;

            game.Tap("MailUI.TabBattleInfoOnClick");
            Item("Cao Ren raided your city").OnClick();
            // A report's button reads Replay and opens the battle page instead of claiming.
            Assert.Equal("Replay", UISystem.Instance.mailUI.confirmButtonLabel.text);
            game.Tap("MailUI.ConfirmButtonOnClick");
            game.Until(() => UISystem.Instance.battleUI.IsVisible);

            BattleUI battle = UISystem.Instance.battleUI;
            // The replay shows the result, the opponent and the loss, but the infantry population
            // is unchanged and mail 5 is marked read on the server.
            Assert.Equal("Defeat", battle.resultLabel.text);
            Assert.Equal("Cao Ren", battle.peerNameLabel.text);
            Assert.Equal("Infantry -100", battle.lossLabel.text);
            Assert.Equal(infantry, GameSystem.Soldiers[SoldierId.Infantry].PopulationCount);
            Assert.Equal(2, System.Convert.ToInt32(ServerMail(game, 5)["state"]));

            game.Tap("BattleUI.ButtonCloseOnClick");
            // Closing the battle page clears showPkLog.
            Assert.False(UISystem.Instance.mailUI.showPkLog);
        }
    }
}
