/*
 * Test fixture that runs a game server and the game together, so each test gets a server, a
 * running game and its own persistent folder. Every instance shares one copy of the Assets tree,
 * made when the class is first used. The constructor starts the server and then points the copied
 * server setting at its HTTP port. Only after that does the game start, so the game picks up that
 * address. LoggedIn delays the start so a test can change the server's state first.
 */
using System;
using System.IO;
using System.Linq;
using UnityPlayer;
using UnityEngine;
using SimpleJson;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The servers' stand-in and the game as the Player starts them, on a fresh persistent folder.
    /// </summary>
    public sealed class TestGame : IDisposable
    {
        /// <summary>A copy of the checkout's Assets whose server setting names this test's server.</summary>
        public static readonly string projectRoot = CopyAssets();

        public readonly GameServer.GameServer Server;
        public readonly string Persistent;
        public GameRunner Runner;

        public TestGame(string persistent = null, RuntimePlatform? platform = null, bool start = true)
        {
            // If the caller passes a folder, Dispose deletes it too.
            Persistent = persistent ?? Directory.CreateTempSubdirectory("game-test").FullName;
            Server = new GameServer.GameServer(0, 0);
            Server.Start();
            // This must run before Start, because the game reads the address from the copied
            // Assets.
            File.WriteAllText(Path.Combine(projectRoot, "Assets", "Resources", "ServerSetting.txt"), "127.0.0.1:" + Server.HttpPort);
            if (start) Start(platform);
        }

        public void Start(RuntimePlatform? platform = null)
        {
            Runner = new GameRunner(Persistent, platform, projectRoot);
        }

        static string CopyAssets()
        {
            string root = Directory.CreateTempSubdirectory("game-root").FullName;
            string assets = Path.Combine(Engine.ProjectRoot, "Assets");
            foreach (var file in Directory.GetFiles(assets, "*", SearchOption.AllDirectories))
            {
                // The path is relative to the project root, not to Assets, so the copy keeps its
                // "Assets/..." prefix under root.
                string copy = Path.Combine(root, Path.GetRelativePath(Engine.ProjectRoot, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return root;
        }

        public void Until(Func<bool> condition, double seconds = 20)
        {
            // Fails the test with "timed out" if the condition is still false after the given
            // number of seconds.
            Assert.True(Runner.RunUntil(condition, seconds), "timed out");
        }

        public void Tap(string line)
        {
            Runner.Tap(line);
            // Runs one frame so the tap is handled before the caller checks the screen.
            Runner.Frame();
        }

        public string Screen { get { return Runner.Screen(); } }

        public void UntilLoginPage()
        {
            Until(() => GameManager.Instance.ServerListReceived && SceneManager.SceneMerged);
        }

        /// <summary>Starts from the login page and waits for the city page.</summary>
        public void Login()
        {
            UntilLoginPage();
            Tap("InitialUI.StartButtonOnClick");
            // Checks for null first, so the wait continues while no page is open.
            Until(() => UISystem.CurrentPage != null && UISystem.CurrentPage == UISystem.Instance.cityUI);
        }

        /// <summary>A game logged in, after seed changed the server's state.</summary>
        public static TestGame LoggedIn(Action<JsonObject> seed = null)
        {
            var game = new TestGame(start: false);
            // The seed runs before Start, so the game's first requests already see the changed
            // state.
            if (seed != null) seed(game.Server.State);
            game.Start();
            game.Login();
            return game;
        }

        public JsonObject ServerPlayer { get { return (JsonObject)Server.State["player"]; } }

        /// <summary>The row of that id in a section of the server's state.</summary>
        public JsonObject ServerRow(string section, long id)
        {
            // Reads under Server.StateLock, the same lock the server holds on its state.
            lock (Server.StateLock) return GameServer.PlayerState.Row(Server.State, section, id);
        }

        public long ServerCount(ResourceId id)
        {
            lock (Server.StateLock) return GameServer.PlayerState.Count(Server.State, (long)id);
        }

        public DialogUI Dialog
        {
            // Returns the DialogUI of the last active scene object that has one, or null if none
            // is open.
            get { return Engine.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<DialogUI>()).LastOrDefault(d => d != null); }
        }

        public void Dispose()
        {
            // Engine state is reset first, so the next test starts the game from a clean state.
            // The server is disposed after that.
            Engine.Reset(typeof(GameManager).Assembly);
            Server.Dispose();
            // An IOException while deleting is ignored, so a leftover folder does not fail the
            // test.
            try { Directory.Delete(Persistent, true); } catch (IOException) { }
        }
    }
}
