/*
 * Drives the Facebook page through a TestGame whose server state under "facebook" is edited before
 * Start, then checks page objects, the rendered Screen text, the shares and invites FacebookSdk
 * records in Sent, and the flags the server stores. Open is the shared setup: it seeds the bound
 * account and today's invite count, logs in, shows the page and waits until it has settled. Page
 * reads the live FacebookUI from UISystem, so it only means something after Start. Task reads one
 * share task's flag back from the server state, which shows what the client actually uploaded.
 */
using System;
using System.Linq;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FacebookTests
    {
        static FacebookUI Page { get { return UISystem.Instance.facebookUI; } }

        /// <summary>
        /// Returns the live server-side object, so writes made through it before game.Start change
        /// what the client loads at login.
        /// </summary>
        static JsonObject Fb(TestGame game) { return (JsonObject)game.Server.State["facebook"]; }

        static int Task(TestGame game, int id)
        {
            // Single throws unless exactly one share task has the id, so a missing or duplicated
            // task fails the test instead of yielding a default.
            return ((JsonArray)Fb(game)["shareTask"]).Cast<JsonObject>().Where(t => Convert.ToInt32(t["taskid"]) == id).Select(t => Convert.ToInt32(t["flag"])).Single();
        }

        /// <summary>Logs in with the account already bound (when bound) and opens the page on its invite tab.</summary>
        static TestGame Open(bool bound = true, int invitedToday = 0)
        {
            // start: false lets the server state be edited before the client loads it; Start and
            // then Login follow once the seeds are in place.
            var game = new TestGame(start: false);
            if (bound) Fb(game)["account"] = "fb100001";
            ((JsonObject)Fb(game)["dailyInvite"])["count"] = invitedToday;
            game.Start();
            game.Login();
            game.Tap("FacebookUI.SetPageVisible true");
            // The wait depends on the case: bound, the invite list must be in the hierarchy and
            // its loading object hidden; unbound, the invite tab must stay hidden because
            // activation comes first.
            game.Until(() => game.Runner.Settled() && (bound ? Page.inviteLoaded.activeInHierarchy && !Page.inviteLoading.activeSelf : !Page.inviteFriend.activeSelf));
            return game;
        }

        [Fact]
        public void BindingLogsInBindsShowsTheRewardAndOpensTheInviteTab()
        {
            using var game = Open(bound: false);
            Assert.True(Page.facebookActivate.activeSelf);
            Assert.False(Page.shareReward.activeSelf);
            Assert.Contains("fbActivateRewardList0/countLabel: x100", game.Screen);
            Assert.NotNull(Page.activityAtlasSprites[0].atlas);

            // One tap covers the SDK login, the bind request and the reward; waiting for
            // RewardDialog on Screen waits for all three.
            game.Tap("FacebookUI.ButtonActivateFacebookOnClick");
            game.Until(() => game.Screen.Contains("RewardDialog"));

            Assert.Equal("fb100001", Fb(game)["account"]);
            Assert.Equal(600, GameSystem.Resources[ResourceId.Diamond].ResourceCount);
            Assert.Equal(52, Player.AP);
            // After binding, the activation view gives way to the invite tab, which is already
            // filled with the SDK's friends.
            Assert.False(Page.facebookActivate.activeSelf);
            Assert.True(Page.inviteFriend.activeSelf);
            Assert.Contains("inviteFriendItems2/nameLabel: Zhang Fei", game.Screen);
        }

        [Fact]
        public void AFailedLoginLeavesTheInviteTabUsable()
        {
            using var game = new TestGame(start: false);
            Fb(game)["account"] = "fb100001";
            game.Start();
            game.Login();
            // The first SDK login on this opening fails, so the list never loads; the tab click
            // below must log in again and fill it.
            FacebookSdk.FailNextLogin = true;
            game.Tap("FacebookUI.SetPageVisible true");
            // The wait is on the loading object, not the list, because after a failed login the
            // list does not appear.
            game.Until(() => !Page.inviteLoading.activeSelf);
            Assert.DoesNotContain("nameLabel: Zhuge Liang", game.Screen);

            game.Tap("FacebookUI.TabInviteFriendOnClick");
            game.Until(() => game.Screen.Contains("nameLabel: Zhuge Liang"));
        }

        [Fact]
        public void SelectedFriendsAreInvitedCountedAndTheDailyRewardClaimed()
        {
            using var game = Open(invitedToday: 6);
            // Ticking the checkbox and then calling its change handler selects every row;
            // unticking Zhang Fei's toggle afterwards leaves four friends selected.
            game.Tap("FacebookUI.selectAllCheckbox true");
            game.Tap("FacebookUI.SelectAllValueChanged");
            var zhangFei = Page.inviteFriendItems.First(i => i.nameLabel.text == "Zhang Fei");
            zhangFei.selectToggle.value = false;
            game.Tap("FacebookUI.ButtonSendInvitationOnClick");
            game.Until(() => Page.gainInviteSucceedRewardActivate.activeSelf);

            // All four selected friends go out in one SDK call; with 6 already invited the
            // progress reads 6 + 4 = 10 of 10, which turned the claim button on.
            Assert.Equal("invite:fb100003,fb100004,fb100005,fb100006", FacebookSdk.Sent.Single());
            Assert.Contains("inviteProgressLabel: Invitations today: 10/10", game.Screen);

            game.Tap("FacebookUI.ButtonGainInviteRewardOnClick");
            game.Until(() => Page.gainInviteSucceedRewardInActivate.activeSelf);
            // Claiming swaps the button to its inactive object, shows +10, changes the progress
            // text and stores the day's flag as true on the server.
            Assert.Equal(52, Player.AP);
            Assert.Contains("changeNumberLabel: +10", game.Screen);
            Assert.Contains("inviteProgressLabel: Today's invitation reward is claimed", game.Screen);
            Assert.True((bool)((JsonObject)Fb(game)["dailyInvite"])["flag"]);
        }

        [Fact]
        public void AnOpenTaskIsSharedThenClaimedOnceAndAnUnreachedOneIsRefused()
        {
            using var game = Open();
            game.Tap("FacebookUI.TabShareBonusOnClick");
            Assert.Contains("FBShareTaskItem_20/titleLabel: Reach city level 3", game.Screen);
            // Task 20 is reached and can be shared; task 19 still shows 0/1.
            Assert.Contains("FBShareTaskItem_19/progressLabel: 0/1", game.Screen);
            var item = Page.shareRewardTable.GetComponentsInChildren<FBShareTaskItem>().ToDictionary(i => i.FBTaskData.ID);

            // Clicking the unreached task 19 still records one SDK share but leaves its server
            // flag at 0.
            item[19].OnClick();
            game.Until(game.Runner.Settled);
            Assert.Single(FacebookSdk.Sent);
            Assert.Equal(0, Task(game, 19));

            // Task 20 takes three clicks: the share sets its flag to 1 and relabels it Claim, the
            // claim sets 2 and credits 1000 wood shown in the reward grid, and a third click does
            // nothing.
            item[20].OnClick();
            game.Until(() => item[20].activeLabel.text == "Claim");
            Assert.Equal(1, Task(game, 20));

            item[20].OnClick();
            game.Until(() => item[20].hasGain.activeSelf);
            Assert.Equal(2, Task(game, 20));
            Assert.Equal(4000, GameSystem.Resources[ResourceId.Wood].ResourceCount);
            Assert.Contains("rewardGrid/MailAttachmentItem(Clone)/countLabel: x1000", game.Screen);

            item[20].OnClick();
            // Sent stays at two, the shares of tasks 19 and 20, so a claimed task is not shared
            // again and keeps hasGain shown.
            Assert.Equal(2, FacebookSdk.Sent.Count);
            Assert.True(item[20].hasGain.activeSelf);
        }

        [Fact]
        public void TheAtlasIsLoadedAgainAtEveryOpening()
        {
            using var game = Open();
            game.Tap("FacebookUI.ButtonCloseOnClick");
            // Closing the page drops the atlas, so reopening must load it again; the share task
            // items get their sprites later, hence the separate wait.
            Assert.Null(Page.activityAtlasSprites[0].atlas);

            game.Tap("FacebookUI.SetPageVisible true");
            game.Until(() => Page.IsVisible);
            Assert.NotNull(Page.activityAtlasSprites[0].atlas);
            game.Until(() => Page.shareRewardTable.GetComponentInChildren<FBShareTaskItem>().DynamicSprites[0].atlas != null);
        }

        [Fact]
        public void RowsParkedForAShorterFriendListComeBackForALongerOne()
        {
            using var game = Open();
            var friends = FacebookSdk.Friends.ToList();
            // Removing friends 2 to 4 leaves two rows under wrapContent; the other rows are moved
            // out from under it.
            FacebookSdk.Friends.RemoveRange(2, 3);
            game.Tap("FacebookUI.TabInviteFriendOnClick");
            Assert.Equal(2, Page.wrapContent.transform.Cast<object>().Count());

            FacebookSdk.Friends = friends;
            game.Tap("FacebookUI.TabInviteFriendOnClick");
            var rows = Page.inviteFriendItems.Where(i => i.transform.parent == Page.wrapContent.transform);
            // Restoring the full list must bring every friend back as a row. Names are compared
            // sorted, since row order is not under test; f[1] is the entry field that matches the
            // row's name label.
            Assert.Equal(friends.Select(f => f[1]).OrderBy(n => n), rows.Select(i => i.nameLabel.text).OrderBy(n => n));
        }

        [Fact]
        public void TheCityHeroAndPresetPagesSharesLandInTheShareTaskState()
        {
            using var game = new TestGame(start: false);
            // Seeds the condition counts before Start: 21 for condition 1 and 5 for each other
            // one, values under which tasks 18 to 20 can be shared.
            foreach (JsonObject c in (JsonArray)Fb(game)["condition"]) c["count"] = Convert.ToInt32(c["conditionid"]) == 1 ? 21 : 5;
            game.Start();
            game.Login();
            game.Tap("HeroUI.HeroOnClick 2");
            foreach (var (page, task) in new[] { ("CityDetailUI", 20), ("HeroDetailUI", 19), ("HeroGroupUI", 18) })
            {
                game.Tap(page + ".ButtonFacebookShareOnClick");
                // Each share waits for the client's own ShareTaskStateDict to reach 1, then checks
                // that the server stored the same flag.
                game.Until(() => Facebook.ShareTaskStateDict.TryGetValue(task, out int state) && state == 1);
                Assert.Equal(1, Task(game, task));
            }
            // Afterwards no share task is left pending and the SDK has recorded exactly the three
            // shares.
            Assert.Null(Facebook.SharingTaskData);
            Assert.Equal(3, FacebookSdk.Sent.Count);
        }
    }
}
