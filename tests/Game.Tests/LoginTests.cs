/*
 * Covers the way from the login page into the city and what the login brings: server choice,
 * unpacking the packaged art, network errors with their retry dialog, logging in again after a
 * lost connection, the Pomelo client's disconnect callback, global settings and tutorial progress
 * from the login reply, and Android device calls. Each test starts a TestGame, waits for the login
 * page or calls Login, and shapes the case by stopping or restarting the game server or by
 * installing On handlers. Results are read from UISystem pages, files under game.Persistent and
 * the calls AndroidJavaClass records.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginShowsThePlayersStateOnTheCityPage()
        {
            using var game = new TestGame();
            game.UntilLoginPage();
            // Picks server 2 before starting; the city page must then show this player's name,
            // resources and level.
            game.Tap("InitialUI.SelectServer 2");
            game.Tap("InitialUI.StartButtonOnClick");
            game.Until(() => UISystem.CurrentPage == UISystem.Instance.cityUI);

            Assert.Contains("playerNameLabel: Liu Bei", game.Screen);
            Assert.Contains("foodLabel: 5000", game.Screen);
            Assert.Contains("diamondLabel: 500", game.Screen);
            Assert.Contains("cityLevelLabel: Lv.3", game.Screen);
            // Once the city is current, both the initial page and the loading page are out of the
            // hierarchy.
            Assert.False(InitialUI.Instance.pageGameObject.activeInHierarchy);
            Assert.False(EnterGameLoadUI.Instance.loadingPage.activeInHierarchy);
        }

        [Fact]
        public void ADamagedArtZipIsUnpackedAgainBeforeEntering()
        {
            using var game = new TestGame();
            game.UntilLoginPage();
            string zip = Path.Combine(game.Persistent, "ArtBundles.zip");
            // Appending to the zip changes its length and deleting one bundle leaves the folder
            // incomplete; start must copy the zip again, so its length matches the packaged one,
            // and unpack it.
            File.AppendAllText(zip, "damaged");
            File.Delete(Path.Combine(game.Persistent, "UI", "Common.unity3d"));

            game.Tap("InitialUI.StartButtonOnClick");
            game.Until(() => UISystem.CurrentPage == UISystem.Instance.cityUI);

            Assert.Equal(new FileInfo(Path.Combine(Application.streamingAssetsPath, "ArtBundles.zip")).Length, new FileInfo(zip).Length);
            Assert.True(File.Exists(Path.Combine(game.Persistent, "UI", "Common.unity3d")));
        }

        [Fact]
        public void AStoppedGameServerEndsInADialogThatTriesAgain()
        {
            using var game = new TestGame();
            game.UntilLoginPage();
            // With the game server stopped, start ends in the network_error dialog, whose Yes
            // button tries the whole connection again.
            game.Server.StopGameServer();

            game.Tap("InitialUI.StartButtonOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(TextManager.GetText("network_error"), game.Dialog.contentLabel.text);

            // A server that closes the connection before the handshake's reply ends the same way.
            game.Server.On("sys.handshake", body => { game.Server.StopGameServer(); return null; });
            game.Server.StartGameServer();
            game.Tap("DialogUI.YesButtonOnClick");
            game.Until(() => game.Dialog != null);
            Assert.Equal(TextManager.GetText("network_error"), game.Dialog.contentLabel.text);

            // With an Ok handshake and a running server, the same Yes button reaches the city.
            game.Server.On("sys.handshake", body => GameServer.GameServer.Ok());
            game.Server.StartGameServer();
            game.Tap("DialogUI.YesButtonOnClick");
            game.Until(() => UISystem.CurrentPage == UISystem.Instance.cityUI);
        }

        [Fact]
        public void ALostConnectionLogsInAgainAndDropsTheUnsavedCrafting()
        {
            using var game = new TestGame();
            game.Login();
            game.Tap("WorkshopUI.SetPageVisible true");
            // One plus press in the workshop leaves an unsaved change, which opens the save
            // dialog.
            game.Tap("AdjustNumberControl.PlusButtonOnClick");
            Assert.True(UISystem.Instance.saveDialog.pageGameObject.activeInHierarchy);
            var grid = UISystem.Instance.workshopUI.equipmentGrid;
            int rows = grid.GetChildList().Count;

            // Restarting the server drops the connection; the client must log in again by itself,
            // empty newEquips and return to the city.
            game.Server.StopGameServer();
            game.Server.StartGameServer();
            game.Until(() => WorkShop.Instance.newEquips.Count == 0 && UISystem.CurrentPage == UISystem.Instance.cityUI);
            Assert.False(UISystem.Instance.saveDialog.pageGameObject.activeInHierarchy);
            // Bricks are back at 20 and the grid has its earlier row count, so the unsaved craft
            // left nothing behind; the stock label must not show 22.
            Assert.Equal(20, GameSystem.GetResourceCount(ResourceId.Brick));
            game.Tap("WorkshopUI.SetPageVisible true");
            Assert.Equal(rows, grid.GetChildList().Count);
            Assert.Contains("numberLabel: Stock: 20", game.Screen);
            Assert.DoesNotContain("Stock: 22", game.Screen);
        }

        [Fact]
        public void TheGameServerClientTellsOfALostConnection()
        {
            using var game = new TestGame(start: false);
            string lost = null;
            // The client takes two error callbacks; only the second records the lost connection
            // the test waits for.
            var client = new AdvancedPomeloClient(game.Server.Host, game.Server.TcpPort, error => { }, error => lost = error);
            Assert.True(client.connect(new SimpleJson.JsonObject(), data => { }));

            game.Server.StopGameServer();
            // SpinWait polls for up to 5000 ms, since the callback arrives asynchronously.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => lost != null, 5000));
        }

        [Fact]
        public void GlobalSettingsReachConstantAndTurnOnTheOutLog()
        {
            using var game = new TestGame(start: false);
            var global = (SimpleJson.JsonObject)game.Server.State["global"];
            // Longs are used because SimpleJson parses JSON integers as long.
            global["apMax"] = 120L;
            global["outLogSwitch"] = 1L;
            game.Start();
            game.Login();

            Assert.Equal(120, Constant.AP_MAX);
            // A warning logged after login, followed by one frame, must appear in outLog.html,
            // which shows outLogSwitch turned that log on.
            Debug.LogWarning("after the switch");
            game.Runner.Frame();
            Assert.Contains("after the switch", File.ReadAllText(Path.Combine(game.Persistent, "outLog.html")));
        }

        [Fact]
        public void TheTutorialStepComesFromTheLoginAndIsUploaded()
        {
            using var game = new TestGame(start: false);
            // The first number of the tutorial string sets the current step; after Next the client
            // uploads 5;2;0, changing only that number.
            game.Server.State["tutorial"] = "4;2;0";
            game.Start();
            game.Login();
            Assert.Equal(4, TutorialManager.CurrentIndex);
            Assert.True(UISystem.Instance.tutorialUI.IsVisible);
            Assert.Equal("Build a Field on this lot.", UISystem.Instance.tutorialUI.contentLabel.text);

            game.Tap("TutorialUI.NextButtonOnClick");
            game.Until(() => !TutorialManager.IsUploading);
            Assert.Equal("5;2;0", game.Server.State["tutorial"]);

            // Step 5 speeds up building the field, which is built already: the next login moves on.
            game.Start();
            game.Login();
            Assert.Equal(6, TutorialManager.CurrentIndex);
        }

        [Fact]
        public void OnAndroidTheDeviceCopiesTheDataAndPauseSchedulesTheReminders()
        {
            // An empty persistent folder: the device's copier puts the packaged data there.
            using var game = new TestGame(platform: RuntimePlatform.Android);
            game.Login();
            // The empty folder makes the client ask the device to copy the asset bundles.
            Assert.Contains(AndroidJavaClass.Calls, c => c.EndsWith("startCopyAssetBundles(True)"));
            AndroidJavaClass.Calls.Clear();
            // Pausing schedules three repeating notifications and one-shot ones whose texts
            // include building_name_7, the AP-full message and the new-version message.
            Engine.SendApplicationPause(true);
            var calls = AndroidJavaClass.Calls;
            Assert.Equal(3, calls.Count(c => c.Contains(".SetRepeatingNotification(")));
            Assert.Contains(calls, c => c.Contains(".SetNotification(") && c.Contains(TextManager.GetText("building_name_7")));
            Assert.Contains(calls, c => c.Contains(".SetNotification(") && c.Contains(TextManager.GetText("notification_ap_full")));
            Assert.Contains(calls, c => c.Contains(".SetNotification(") && c.Contains(TextManager.GetText("notification_new_version")));

            AndroidJavaClass.Calls.Clear();
            // Resuming makes exactly one device call, CancelAll.
            Engine.SendApplicationPause(false);
            Assert.Single(AndroidJavaClass.Calls);
            Assert.EndsWith("UnityNotificationManager.CancelAll()", AndroidJavaClass.Calls[0]);

            game.Start();
            game.Login();
            // After a second Start and Login, pausing makes no notification call at all.
            Engine.SendApplicationPause(true);
            Assert.DoesNotContain(AndroidJavaClass.Calls, c => c.Contains("Notification"));
        }
    }
}
