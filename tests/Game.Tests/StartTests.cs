/*
 * Covers the start sequence: the retried server address query and server list, the device id step
 * on iPhone, unpacking the packaged art zip into the persistent folder, and downloading and
 * verifying hot data. Tests that change the packaged zip edit it in place and write its earlier
 * bytes back in finally, so a failing assertion still leaves it intact for later tests. The hot
 * data tests serve a version-2 text bundle in which one text is altered, so "Level 3" on screen
 * proves the downloaded texts are in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartRetriesTheServerAddressThenListsTheServers()
        {
            using var game = new TestGame(start: false);
            game.Server.FailServerAddressOnce = true;
            game.Start();
            // The handler is attached right after Start, and the expected list begins with Init.
            var states = new List<GameManager.State>();
            GameManager.Instance.Event_StateChanged += states.Add;

            game.Until(() => GameManager.Instance.ServerListReceived);

            Assert.Equal(new[] { GameManager.State.Init, GameManager.State.Launch, GameManager.State.Login }, states);
            Assert.True(Time.time >= 2f, "the failed query is sent again after 2 s");
            Assert.True(GameManager.Instance.gameLaunchUI.pageObject.activeInHierarchy);
            Assert.Contains("Server 1 open", game.Screen);
            Assert.Contains("Server 2 busy", game.Screen);
        }

        [Fact]
        public void OnIPhoneAFailedDeviceIdReplaceIsAskedAgain()
        {
            using var game = new TestGame(start: false);
            int asked = 0;
            // Fails the first request and succeeds on the second, so 2 calls mean exactly one
            // retry.
            game.Server.OnHttp("/idfa", query => ++asked == 1 ? GameServer.GameServer.Fail("busy") : GameServer.GameServer.Ok());
            game.Start(RuntimePlatform.IPhonePlayer);

            game.Until(() => GameManager.Instance.ServerListReceived);
            Assert.Equal(2, asked);
        }

        [Fact]
        public void FirstRunUnpacksTheArtZipOnceWhileTheLoadingPageFollows()
        {
            // A zip with many entries, so that unpacking takes some frames.
            string packaged = Path.Combine(TestGame.projectRoot, "Assets", "StreamingAssets", "ArtBundles.zip");
            // Kept so finally can write the packaged zip back after the entries are added.
            byte[] placeholder = File.ReadAllBytes(packaged);
            using (var zip = ZipFile.Open(packaged, ZipArchiveMode.Update))
                for (int i = 0; i < 3000; i++) zip.CreateEntry("UI/Blank" + i + ".unity3d");
            try
            {
                using var game = new TestGame();
                var labels = new HashSet<string>();
                var sliders = new HashSet<float>();
                // Each frame records the loading text and, during unpacking only, the slider
                // value, until the scene has merged.
                game.Until(() =>
                {
                    labels.Add(EnterGameLoadUI.Instance.loadingInfoLabel.text);
                    if (GameManager.Phase == GamePhase.UnzipLocalData) sliders.Add(EnterGameLoadUI.Instance.slider.value);
                    return SceneManager.SceneMerged;
                });

                Assert.Contains(TextManager.GetText("loading_text_" + (int)GamePhase.UnzipLocalData), labels);
                // A slider value strictly between 0 and 1 shows that progress was reported during
                // unpacking, not only at its ends.
                Assert.Contains(sliders, v => v > 0 && v < 1);
                // Blank2999 is the last entry added, so its presence shows that unpacking
                // finished.
                Assert.True(File.Exists(Path.Combine(game.Persistent, "UI", "Blank2999.unity3d")));
                Assert.Equal("2", File.ReadAllText(Path.Combine(game.Persistent, "ArtAssetsVersion.txt")));
                // The copied zip's write time is kept; an unchanged time after the second start
                // shows it was not copied again.
                var copied = File.GetLastWriteTimeUtc(Path.Combine(game.Persistent, "ArtBundles.zip"));

                game.Start();
                game.UntilLoginPage();
                Assert.Equal(copied, File.GetLastWriteTimeUtc(Path.Combine(game.Persistent, "ArtBundles.zip")));
            }
            finally
            {
                File.WriteAllBytes(packaged, placeholder);
            }
        }

        [Fact]
        public void AnArtZipThatFailsToUnpackEndsInTheReinstallDialog()
        {
            string packaged = Path.Combine(TestGame.projectRoot, "Assets", "StreamingAssets", "ArtBundles.zip");
            byte[] placeholder = File.ReadAllBytes(packaged);
            using (var zip = ZipFile.Open(packaged, ZipArchiveMode.Update))
            using (var writer = new StreamWriter(zip.CreateEntry("UI/Zz.unity3d").Open())) writer.Write(new string('a', 1000));
            // The last entry's data starts with a block type that deflate does not have: an empty file is written.
            byte[] bytes = File.ReadAllBytes(packaged);
            // The first match is the name in the local file header, which comes before the central
            // directory. The two bytes before it hold the extra field length. Adding the 13-byte
            // name length and that extra length lands on the first byte of the entry's data, whose
            // bits 1 and 2 the OR sets.
            int nameOffset = bytes.AsSpan().IndexOf("UI/Zz.unity3d"u8);
            bytes[nameOffset + 13 + BitConverter.ToUInt16(bytes, nameOffset - 2)] |= 6;
            File.WriteAllBytes(packaged, bytes);
            try
            {
                using var game = new TestGame();
                game.UntilLoginPage();
                game.Tap("InitialUI.StartButtonOnClick");
                game.Until(() => game.Dialog != null || UISystem.CurrentPage == UISystem.Instance.cityUI);
                // One more frame lets the dialog settle before the check that exactly one dialog
                // is active.
                game.Runner.Frame();

                Assert.Equal(TextManager.GetText("verify_art_file_failed"), game.Dialog.contentLabel.text);
                Assert.Single(Engine.SceneObjects(), g => g.activeInHierarchy && g.GetComponent<DialogUI>() != null);
            }
            finally
            {
                File.WriteAllBytes(packaged, placeholder);
            }
        }

        /// <summary>
        /// Copies the packaged text bundle into dataFolder/version, replacing the "Lv.{0}" text
        /// with "Level {0}", and returns the copy's path. The replacement works on the file read as
        /// text.
        /// </summary>
        static string HotTextBundle(string dataFolder, int version)
        {
            string folder = Directory.CreateDirectory(Path.Combine(dataFolder, version.ToString())).FullName;
            string packaged = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "DataClass", "TextDatas.unity3d"));
            string bundle = Path.Combine(folder, "TextDatas.unity3d");
            File.WriteAllText(bundle, packaged.Replace("\"Lv.{0}\"", "\"Level {0}\""));
            return bundle;
        }

        [Fact]
        public void HotDataIsDownloadedVerifiedAndInstalled()
        {
            using var game = new TestGame(start: false);
            game.Server.DataFolder = Directory.CreateTempSubdirectory("game-data").FullName;
            string bundle = HotTextBundle(game.Server.DataFolder, 2);
            // The server announces version 2, which makes the client download and verify the
            // bundle before login.
            game.Server.SetDataVersion(2);
            game.Start();

            game.Login();

            // The installed bundle must match the served one, and the version file records 2.
            Assert.Equal(File.ReadAllText(bundle), File.ReadAllText(Path.Combine(game.Persistent, "DataClass", "TextDatas.unity3d")));
            Assert.Equal("2", File.ReadAllText(Path.Combine(game.Persistent, "AssetBundleVersion.txt")));
            Assert.Contains("cityLevelLabel: Level 3", game.Screen);

            // A damaged art zip is unpacked again; the installed data stays for the next start.
            File.AppendAllText(Path.Combine(game.Persistent, "ArtBundles.zip"), "damaged");
            game.Start();
            game.Login();
            game.Start();
            game.Login();
            Assert.Contains("cityLevelLabel: Level 3", game.Screen);
        }

        [Fact]
        public void HotDataWithAWrongMd5IsNotInstalledButDownloadedAgain()
        {
            using var game = new TestGame(start: false);
            game.Server.DataFolder = Directory.CreateTempSubdirectory("game-data").FullName;
            string bundle = HotTextBundle(game.Server.DataFolder, 2);
            string good = File.ReadAllText(bundle);
            game.Server.SetDataVersion(2);
            game.Start();

            // The verify file has been read once the version is known; the zip is fetched a frame later.
            game.Until(() => AssetManager.SERVER_DATA_VERSION == 2);
            // One appended space changes the bundle after its checksum was read, so the download
            // fails verification.
            File.AppendAllText(bundle, " ");
            game.Until(() => game.Dialog != null);

            Assert.Equal(TextManager.GetText("verify_server_data_failed"), game.Dialog.contentLabel.text);
            // A failed check installs nothing: no version file is written, and the packaged texts
            // stay.
            Assert.False(File.Exists(Path.Combine(game.Persistent, "AssetBundleVersion.txt")));
            Assert.DoesNotContain("Level {0}", File.ReadAllText(Path.Combine(game.Persistent, "DataClass", "TextDatas.unity3d")));

            // With the good bytes back, the client's next try passes verification and installs
            // without further taps.
            File.WriteAllText(bundle, good);
            game.Until(() => File.Exists(Path.Combine(game.Persistent, "AssetBundleVersion.txt")));
            Assert.Equal(good, File.ReadAllText(Path.Combine(game.Persistent, "DataClass", "TextDatas.unity3d")));
        }

        [Fact]
        public void AFailedHotDataDownloadIsTriedAgain()
        {
            using var game = new TestGame(start: false);
            game.Server.DataFolder = Directory.CreateTempSubdirectory("game-data").FullName;
            string folder = Path.GetDirectoryName(HotTextBundle(game.Server.DataFolder, 2));
            game.Server.SetDataVersion(2);
            game.Start();

            // Without its folder the data server answers the zip with "not found".
            game.Until(() => AssetManager.SERVER_DATA_VERSION == 2);
            // The folder is moved away only until the error dialog shows, then back. A later login
            // showing "Level 3" proves the download was tried again.
            Directory.Move(folder, folder + "-away");
            game.Until(() => game.Dialog != null);
            Directory.Move(folder + "-away", folder);

            game.Login();
            Assert.Contains("cityLevelLabel: Level 3", game.Screen);
        }
    }
}
