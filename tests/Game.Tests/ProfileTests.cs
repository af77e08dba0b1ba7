/*
 * Drives the player profile page and the name, clan emblem and chat pages through a logged-in
 * TestGame, tapping UI handlers by name and waiting with Until for replies from the local game
 * server. The helpers read the server's stored clan member list and open a profile in one step.
 * Each test can then check both the client's labels and the server's state after a request. Tests
 * that need another starting state change the seed data in the callback passed to LoggedIn, before
 * the client loads it.
 */
using System;
using System.Linq;
using SimpleJson;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        /// <summary>
        /// Resolved through UISystem.Instance on every access rather than stored, so it always
        /// reads the profile page of the current UI singleton.
        /// </summary>
        static PlayerInfoUI Info { get { return UISystem.Instance.playerInfoUI; } }

        /// <summary>
        /// Reads the server's own members array, not the client's copy, so a count taken after a
        /// request shows what the server kept.
        /// </summary>
        static JsonArray Members(TestGame game) { return (JsonArray)((JsonObject)game.ServerPlayer["family"])["members"]; }

        /// <summary>
        /// Finds the member whose uid matches and returns its role as an int. First throws when no
        /// member has that uid, so pass only seeded uids. In the clan tests below, 1 is the leader,
        /// 2 a vice leader and 3 a member.
        /// </summary>
        static int Role(TestGame game, int uid)
        {
            return Convert.ToInt32(Members(game).Cast<JsonObject>().First(m => Convert.ToInt32(m["uid"]) == uid)["role"]);
        }

        /// <summary>
        /// The handler gets its arguments as one space-separated string: type, uid, then the page
        /// the profile is opened from. The wait needs both the network mask gone and a filled name
        /// label, because the labels are only set once the server's reply has arrived.
        /// </summary>
        static void Open(TestGame game, string type, int uid, string from = "FromRanking")
        {
            game.Tap("PlayerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId " + type + " " + uid + " " + from);
            game.Until(() => !NetworkWaitingMask.IsShowing && Info.playerNameLabel.text != "");
        }

        /// <summary>
        /// Confirms whichever dialog is open.
        /// </summary>
        static void Yes(TestGame game)
        {
            game.Tap("DialogUI.YesButtonOnClick");
        }

        /// <summary>
        /// The expected six values pair up as rank and value for fighting, buildings and heroes, in
        /// the same order as the label array beside them. Opened from the ranking, the PK button
        /// stays hidden while chatting to the player is offered.
        /// </summary>
        [Fact]
        public void ARankedPlayersProfileShowsTheServersData()
        {
            using var game = TestGame.LoggedIn();
            Open(game, "rankInfo", 10005);

            Assert.Equal("Cao Ren", Info.playerNameLabel.text);
            Assert.Equal("Cao Ren Town", Info.cityNameLabel.text);
            Assert.Equal("city level 5", Info.cityLevelLabel.text);
            Assert.Equal("Prefect", Info.positionLabel.text);
            Assert.Equal("VIP 3", Info.vipLabel.text);
            Assert.Equal("Clan: Wei", Info.playerFamilyLabel.text);
            Assert.Equal("Yan Puyang", Info.locationLabel.text);
            Assert.Equal(new[] { "No.12", "15400", "No.30", "2210", "???", "96" },
                new[] { Info.fightingRankLabel, Info.fightingLabel, Info.buildingRankLabel, Info.buildingLabel, Info.herosRankLabel, Info.herosLabel }.Select(l => l.text));
            Assert.False(Info.pkButton.activeSelf);
            Assert.True(Info.chatToHimButton.activeSelf);
        }
    
        /// <summary>
        /// Opened from the clan page, a clanmate's profile offers PK. activeInHierarchy also
        /// requires the button's parents to be active. The challenge hides the profile, and the
        /// pre-battle page records FromFamily as its type.
        /// </summary>
        [Fact]
        public void AChallengeFromAClanmatesProfileReachesTheBattlePageWithHisArmiesAndItsResult()
        {
            using var game = TestGame.LoggedIn();
            Open(game, "family", 10003, "FromFamily");
            Assert.True(Info.pkButton.activeInHierarchy);
            game.Tap("PlayerInfoUI.ButtonPKOnClick");
            BattleUI battle = UISystem.Instance.battleUI;
            // The battle page only becomes visible after the server answers, so the test waits
            // instead of asserting at once.
            game.Until(() => battle.IsVisible);

            Assert.False(Info.IsVisible);
            Assert.Equal(PKType.FromFamily, UISystem.Instance.preBattleUI.PkType);
            Assert.Equal("Infantry 150 (Zhang Fei), Archer 60", battle.peerArmyLabel.text);
            // The result panel appears only once the fight's outcome has come back, hence the
            // second wait.
            game.Tap("BattleUI.ButtonFightOnClick");
            game.Until(() => battle.resultPanel.activeSelf);
            Assert.Equal("Victory", battle.resultLabel.text);
            Assert.Equal("Zhang Fei", battle.peerNameLabel.text);
        }

        /// <summary>
        /// Only the player's own profile shows a UID. Chatting is not offered to oneself.
        /// </summary>
        [Fact]
        public void OwnProfileShowsTheUidAndChangesTheHeadIconOnTheServer()
        {
            using var game = TestGame.LoggedIn();
            Open(game, "mine", 10001);
            Assert.Equal("UID: 10001", Info.uidLabel.text);
            Assert.Equal("Governor", Info.positionLabel.text);
            Assert.False(Info.chatToHimButton.activeSelf);

            game.Tap("PlayerInfoUI.ButtonChangeHeadIconOnClick");
            Assert.True(UISystem.Instance.headIconChoosingUI.IsVisible);
            game.Tap("PlayerInfoUI.ChangeMyIcon 5");
            // Waiting on the client's head icon id first ensures the request finished before the
            // server copy is compared.
            game.Until(() => Player.HeadIconId == 5);
            // Converted to long because the JSON value may come back as a different integral type
            // than the literal 5.
            Assert.Equal(5L, Convert.ToInt64(game.ServerPlayer["icon"]));
            Assert.Equal("head_icon_5", Info.playerHeadIconItem.iconSprite.spriteName);
            Assert.False(UISystem.Instance.headIconChoosingUI.IsVisible);

            // Setting, notice and VIP buttons each switch the current page. Only the VIP step is
            // checked to hide the profile.
            game.Tap("PlayerInfoUI.ButtonSettingOnClick");
            Assert.True(Info.settingContent.IsVisible);
            game.Tap("PlayerInfoUI.ButtonNoticeOnClick");
            Assert.Same(UISystem.Instance.noticeUI, UISystem.CurrentPage);
            game.Tap("PlayerInfoUI.VipInfoOnClick");
            Assert.False(Info.IsVisible);
            Assert.Same(UISystem.Instance.vipUI, UISystem.CurrentPage);
        }

        /// <summary>
        /// Opened with a clan id, the page shows the clan's data. None of the member actions (kick,
        /// PK, settings) is shown.
        /// </summary>
        [Fact]
        public void TheClansProfileAndAViceLeaderWhoMayExpelButNotAppoint()
        {
            using var game = TestGame.LoggedIn();
            game.Tap("PlayerInfoUI.EnterMeWithFamilyId 1");
            game.Until(() => Info.familyNameLabel.text == "Peach Garden");
            // The member count label reads 4/20 here. After the expulsion below, the server list
            // holds 3.
            Assert.Equal(new[] { "Brothers in arms", "Guan Yu", "2", "4/20", "5", "No.4", "22800", "???", "310", "Clan ID: 1" },
                new[] { Info.familyDeclarationLabel, Info.familyOwnerNameLabel, Info.familyLevelLabel, Info.familyMemberCountLabel, Info.familyCityCountLabel,
                        Info.familyFightingRankLabel, Info.familyFightingLabel, Info.familyHerosRankLabel, Info.familyHerosLabel, Info.familyIdLabel }.Select(l => l.text));
            Assert.Equal("family_icon_3", Info.familyIconContent.iconSprite.spriteName);
            Assert.False(Info.kickFamilyMemberButton.activeInHierarchy || Info.pkButton.activeInHierarchy || Info.settingButton.activeInHierarchy);

            // With the default seed, the logged-in player may expel clanmate 10003 but may neither
            // appoint nor hand the clan over.
            Open(game, "family", 10003, "FromFamily");
            Assert.True(Info.kickFamilyMemberButton.activeSelf);
            Assert.False(Info.familyAppointButton.activeSelf);
            Assert.False(Info.transferFamilyOwnerButton.activeSelf);
            game.Tap("PlayerInfoUI.ButtonKickFamilyMemberOnClick");
            Assert.Equal("Expel this member from the clan?", game.Dialog.contentLabel.text);
            Yes(game);
            // Waits for the result dialog that follows the confirmed request. Its text, and the
            // server's count dropping from 4 to 3, prove the expulsion went through.
            game.Until(() => game.Dialog != null);
            Assert.Equal("The member has left the clan.", game.Dialog.contentLabel.text);
            Assert.Equal(3, Members(game).Count);
        }

        [Fact]
        public void TheLeaderDemotesAViceLeaderAndHandsTheClanOver()
        {
            // The seed is changed before login: the first two members get roles 1 and 2, which
            // lets the logged-in player demote and hand over.
            using var game = TestGame.LoggedIn(state =>
            {
                var members = (JsonArray)((JsonObject)((JsonObject)state["player"])["family"])["members"];
                ((JsonObject)members[0])["role"] = 1;
                ((JsonObject)members[1])["role"] = 2;
            });
            game.Tap("FamilyUI.SetPageVisible true");
            Open(game, "family", 10002, "FromFamily");
            Assert.Equal("Make member", Info.familyAppointButtonLabel.text);
            game.Tap("PlayerInfoUI.ButtonFamilyAppointOnClick");
            Yes(game);
            // The server role changes first (2 to 3), then the profile closes. The background tap
            // dismisses the result dialog before the client's member copy is checked.
            game.Until(() => Role(game, 10002) == 3);
            game.Until(() => !Info.IsVisible);
            game.Tap("DialogUI.BackgroundOnClick");
            // The client's own copy of the member is awaited separately from the server's, since
            // the two update at different times.
            game.Until(() => Player.Family.GetMember(10002).role == FamilyRole.Member);
            Open(game, "family", 10002, "FromFamily");
            // After the demotion, the same button offers the opposite action.
            Assert.Equal("Make vice leader", Info.familyAppointButtonLabel.text);

            Open(game, "family", 10004, "FromFamily");
            Assert.Equal("Make vice leader", Info.familyAppointButtonLabel.text);
            game.Tap("PlayerInfoUI.ButtonFamilyTransferFamilyOwnerOnClick");
            Assert.Equal("Hand the clan over to this member? You become a member.", game.Dialog.contentLabel.text);
            Yes(game);
            // The handover is checked on both sides: 10004 becomes 1 on the server and the former
            // leader becomes 3. Then the client's role drops to Member, and the appoint permission
            // is gone.
            game.Until(() => Role(game, 10004) == 1);
            Assert.Equal(3, Role(game, 10001));
            game.Until(() => Player.FamilyRole == FamilyRole.Member);
            Assert.False(UISystem.Instance.familyUI.CheckHasPermission(FamilyPermission.appoint));
        }

        /// <summary>
        /// The vassals page lists the server's two vassals. Killing robbers updates both the row
        /// and the server. Setting a vassal free from its profile removes it from both lists and
        /// closes the profile.
        /// </summary>
        [Fact]
        public void TheVassalsPageListsTheVassalsKillsTheirRobbersAndSetsOneFreeFromItsProfile()
        {
            using var game = TestGame.LoggedIn();
            var vassals = UISystem.Instance.vassalsUI.vassals;
            game.Tap("VassalsUI.SetPageVisible true");
            game.Until(() => vassals.Count == 2);
            Assert.Contains("VassalItem(Clone)/nameLabel: Sun Quan", game.Screen);
            Assert.Contains("VassalItem(Clone)/taxLabel: 1400/1400", game.Screen);

            game.Tap("VassalItem[0].KillRobberOnClick");
            game.Until(() => game.Screen.Contains("VassalItem(Clone)/robberCountLabel: 3"));
            // The read takes the server's StateLock so it does not race the server's own updates
            // to State.
            lock (game.Server.StateLock) Assert.Equal(3, Convert.ToInt32(((JsonObject)((JsonArray)game.Server.State["vassals"])[0])["robberCount"]));

            game.Tap("VassalItem[0].ItemOnClick");
            game.Until(() => Info.playerNameLabel.text == "Sun Ce");
            Assert.True(Info.bootOutButton.activeSelf);
            // Only the vassal's profile shows the boot-out button. Confirming it shrinks the
            // client list from 2 to 1.
            game.Tap("PlayerInfoUI.ButtonBootOutOnClick");
            Yes(game);
            game.Until(() => vassals.Count == 1);
            Assert.Equal("Sun Quan", vassals[0].playerName);
            Assert.Single((JsonArray)game.Server.State["vassals"]);
            game.Until(() => !Info.IsVisible);
        }

        /// <summary>
        /// A rename card opens the naming page with its own title.
        /// </summary>
        [Fact]
        public void ARenameCardRenamesWithARandomNameButNotWithATooShortOne()
        {
            using var game = TestGame.LoggedIn();
            InputNameUI input = UISystem.Instance.inputNameUI;
            Assert.False(input.IsVisible);
            game.Tap("InputNameUI.RenameType UseRenameCard");
            game.Tap("InputNameUI.SetPageVisible true");
            Assert.Equal("Enter a new name", input.titleLabel.text);

            // One character breaks the 2-to-7 rule, so the confirm shows a dialog and sends
            // nothing.
            game.Tap("InputNameUI.playerNameInput X");
            game.Tap("InputNameUI.ButtonConfirmOnClick");
            Assert.Equal("A name has 2 to 7 characters.", game.Dialog.contentLabel.text);
            Yes(game);

            // Each tap fetches another random name from the server. The second replaces the first,
            // and the player's name stays unchanged until confirm.
            game.Tap("InputNameUI.ButtonRandomNameOnClick");
            game.Until(() => input.playerNameInput.value == "Ma Chao");
            game.Tap("InputNameUI.ButtonRandomNameOnClick");
            game.Until(() => input.playerNameInput.value == "Pang De");
            Assert.Equal("Liu Bei", Player.PlayerName);
            game.Tap("InputNameUI.ButtonConfirmOnClick");
            game.Until(() => Player.PlayerName == "Pang De");
            // The card is consumed on success, leaving a count of 0.
            Assert.Equal(0, GameSystem.Props[PropId.RenamingProp].PropCount);
            Assert.Equal("Pang De", game.ServerPlayer["nick"]);
            Assert.Equal("Your name has changed.", game.Dialog.contentLabel.text);
            Assert.False(input.IsVisible);
            Assert.Equal("Pang De", UISystem.Instance.mainUI.playerNameLabel.text);
        }

        /// <summary>
        /// With the seeded tutorial state, the naming page cannot be closed for a first name.
        /// Confirming a name moves the tutorial on to index 9.
        /// </summary>
        [Fact]
        public void TheFirstNameRenamesAndGoesOnWithTheTutorial()
        {
            using var game = TestGame.LoggedIn(state => state["tutorial"] = "8;2;0");
            game.Tap("InputNameUI.RenameType NewName");
            game.Tap("InputNameUI.SetPageVisible true");
            game.Tap("InputNameUI.ButtonCloseOnClick");
            Assert.True(UISystem.Instance.inputNameUI.IsVisible);

            // The quotes keep the space inside the name, so it arrives as one argument.
            game.Tap("InputNameUI.playerNameInput \"Xu Shu\"");
            game.Tap("InputNameUI.ButtonConfirmOnClick");
            game.Until(() => Player.PlayerName == "Xu Shu");
            Assert.Equal(9, TutorialManager.CurrentIndex);
            Assert.Equal("Xu Shu", game.ServerPlayer["nick"]);
            Assert.False(UISystem.Instance.inputNameUI.IsVisible);
        }

        /// <summary>
        /// The server refuses a name already in use. Its message is shown, and the player's name is
        /// left as it was.
        /// </summary>
        [Fact]
        public void ATakenNameShowsTheServersMessage()
        {
            using var game = TestGame.LoggedIn();
            game.Tap("InputNameUI.RenameType NewName");
            game.Tap("InputNameUI.playerNameInput \"Guan Yu\"");
            game.Tap("InputNameUI.ButtonConfirmOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal("This name is already taken.", game.Dialog.contentLabel.text);
            Assert.Equal("Liu Bei", Player.PlayerName);
        }

        /// <summary>
        /// A two-character emblem is refused. Dismissing the dialog leaves only the first character
        /// in the input, and a second confirm accepts it.
        /// </summary>
        [Fact]
        public void AClanEmblemTakesOneCharacter()
        {
            using var game = TestGame.LoggedIn();
            InputFamilyIconStringUI input = UISystem.Instance.inputFamilyIconStringUI;
            game.Tap("InputFamilyIconStringUI.SetPageVisible true");
            game.Tap("InputFamilyIconStringUI.playerNameInput AB");
            game.Tap("InputFamilyIconStringUI.ButtonConfirmOnClick");
            Assert.Equal("The emblem takes one character.", game.Dialog.contentLabel.text);
            game.Tap("DialogUI.BackgroundOnClick");
            Assert.Equal("A", input.playerNameInput.value);

            game.Tap("InputFamilyIconStringUI.ButtonConfirmOnClick");
            Assert.Equal("A", UISystem.Instance.familyUI.SelectedFamilyIconString);
            // Choosing a text emblem also sets the selected icon id to this fixed value.
            Assert.Equal(999999, UISystem.Instance.familyUI.SelectedFamilyIconId);
            Assert.False(input.IsVisible);
        }

        /// <summary>
        /// Sends to everyone, sends to a player chosen from a profile, and receives a pushed
        /// message. Each is checked in the server's stored list and in the chat rows.
        /// </summary>
        [Fact]
        public void ChatSendsTheTextToEveryoneOrTheChosenPlayerAndShowsEachPushedMessage()
        {
            using var game = TestGame.LoggedIn();
            WorldChatUI chat = UISystem.Instance.worldChatUI;
            game.Tap("WorldChatUI.SetToPageShowState");
            game.Tap("WorldChatUI.chatInput \"Hello all\"");
            game.Tap("WorldChatUI.ButtonSendOnClick");
            // The input clearing marks the send as done.
            game.Until(() => chat.chatInput.value == "");
            // A send with empty input stores nothing; the server list below holds only two
            // messages.
            game.Tap("WorldChatUI.ButtonSendOnClick");
            Open(game, "rankInfo", 10005);
            // Chatting from the profile switches to the chat page and makes 10005 the target for
            // the next send.
            game.Tap("PlayerInfoUI.ButtonChatToHimOnClick");
            Assert.Same(chat, UISystem.CurrentPage);
            game.Tap("WorldChatUI.chatInput Hi");
            game.Tap("WorldChatUI.ButtonSendOnClick");
            game.Until(() => chat.chatAgentItems[1].CommonChatData != null);
            // Simulates another player's message arriving through the server's onChat push.
            game.Server.Push("onChat", new JsonObject { ["uid"] = 10002, ["nick"] = "Guan Yu", ["content"] = "Welcome", ["chatType"] = 0 });
            game.Until(() => chat.chatAgentItems[2].CommonChatData != null);

            // A world message is stored with toUid 0; the targeted one carries 10005.
            lock (game.Server.StateLock) Assert.Equal(new[] { "Hello all to 0", "Hi to 10005" }, ((JsonArray)game.Server.State["chat"]).Cast<JsonObject>().Select(m => m["content"] + " to " + m["toUid"]));
            // The player's own messages render as myWorld rows, and the pushed one as a world row.
            Assert.Equal(new[] { "myWorld Hello all", "myWorld Hi", "world Welcome" }, chat.chatAgentItems.Take(3).Select(a => a.CommonChatItem.Kind + " " + a.CommonChatItem.contentLabel.text));
            Assert.Contains("nameLabel: Guan Yu", game.Screen);
            // Only three messages exist, so the fourth row stays inactive.
            Assert.False(chat.chatAgentItems[3].gameObject.activeSelf);

            // Reopening the page clears the target, so the third message is stored with toUid 0
            // again.
            game.Tap("WorldChatUI.SetToPageShowState");
            Assert.Equal("", chat.chatTargetLabel.text);
            game.Tap("WorldChatUI.chatInput Back");
            game.Tap("WorldChatUI.ButtonSendOnClick");
            game.Until(() => chat.chatInput.value == "");
            lock (game.Server.StateLock) Assert.Equal(0L, Convert.ToInt64(((JsonObject)((JsonArray)game.Server.State["chat"])[2])["toUid"]));
        }

        /// <summary>
        /// A row's kind follows the chat type of the data assigned to it. A row hidden by one agent
        /// is taken up and reparented by the next agent that needs that kind.
        /// </summary>
        [Fact]
        public void ChatRowsFollowTheMessagesKindAndAreReused()
        {
            using var game = TestGame.LoggedIn();
            WorldChatUI chat = UISystem.Instance.worldChatUI;
            ChatAgentItem agent = chat.chatAgentItems[0];
            agent.CommonChatData = new CommonChatData { uid = 10002, name = "Guan Yu", content = "Hello", chatType = ChatType.world };
            CommonChatItem worldRow = agent.CommonChatItem;
            Assert.Equal(ChatType.world, worldRow.Kind);
            Assert.Equal("Hello", worldRow.contentLabel.text);

            var mine = new CommonChatData { uid = 10001, name = "Liu Bei", content = "Hi", chatType = ChatType.world };
            // A message from the player's own uid has its chatType rewritten to myWorld on the
            // data object itself. The agent then swaps to a myWorld row and hides the world row.
            agent.CommonChatData = mine;
            Assert.Equal(ChatType.myWorld, mine.chatType);
            Assert.Equal(ChatType.myWorld, agent.CommonChatItem.Kind);
            Assert.False(worldRow.gameObject.activeSelf);

            // The hidden world row is reused for the next world message. It is reactivated and
            // moved under the new agent's root.
            chat.chatAgentItems[1].CommonChatData = new CommonChatData { uid = 10003, name = "Zhang Fei", content = "Yes", chatType = ChatType.world };
            Assert.Same(worldRow, chat.chatAgentItems[1].CommonChatItem);
            Assert.True(worldRow.gameObject.activeSelf);
            Assert.Same(chat.chatAgentItems[1].root, worldRow.transform.parent);
            Assert.Equal("Zhang Fei", worldRow.nameLabel.text);
        }

        /// <summary>
        /// The seed gives the player a clan with id 0 and no members. Such a player sees "Clan:
        /// none" on another clanless player's profile and may still chat with them.
        /// </summary>
        [Fact]
        public void AClanlessPlayerMayChatWithAnotherClanlessPlayer()
        {
            using var game = TestGame.LoggedIn(state => ((JsonObject)state["player"])["family"] = new JsonObject
                { ["id"] = 0, ["name"] = "", ["arenaState"] = 0, ["members"] = new JsonArray() });
            Open(game, "rankInfo", 10007);
            Assert.Equal("Clan: none", Info.playerFamilyLabel.text);
            Assert.True(Info.chatToHimButton.activeSelf);
        }
    }
}
