/*
 * Exercises the licence flow. A key is entered on the LicenseScreen reached from the settings
 * menu, with the server URL pointed at a LicenseServerProcess. A driver started with true must
 * show the same licence id on every start. LicenseInfo.Validate checks a key's form. Without a
 * licence, the trial checks stay false. NetworkManager.PHP must read a local HTTP listener's
 * replies. The key test changes shared state, the settings' server URL and Config.Profile, and
 * restores both in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Launcher;
using Elder.Core;
using Elder.Core.Interface;
using Elder.Core.Network;
using Elder.Core.Properties;
using Elder.Core.Services;
using Elder.Core.Storage;
using Elder.License;
using Microsoft.Xna.Framework.Input;
using Screens;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class LicenseTests
    {
        /// <summary>
        /// Five groups of five letters or digits, the form that Validate accepts according to the
        /// Theory below.
        /// </summary>
        const string WellFormedKey = "abcde-12345-fghij-67890-klmno";

        static SpinListBase Menu(object screen) =>
            (SpinListBase)screen.GetType().GetField("menuList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);

        /// <summary>
        /// The licence file is expected at S3344 inside the storage named GameStorage.
        /// </summary>
        static string LicenceFile => Path.Combine(new StorageManager("GameStorage").Path, "S3344");

        /// <summary>
        /// Maps a key character to its XNA key: '-' becomes OemMinus, digits become an offset from
        /// D0 (so '7' gives D7), and letters are looked up by their upper-case enum name.
        /// </summary>
        static Keys KeyOf(char c) =>
            c == '-' ? Keys.OemMinus : char.IsDigit(c) ? Keys.D0 + (c - '0') : (Keys)Enum.Parse(typeof(Keys), char.ToUpperInvariant(c).ToString());

        [Theory]
        [InlineData("", 3356, 0)]
        [InlineData("abc12", 3356, 0)]
        [InlineData(WellFormedKey, 3352, 1)]
        public void EveryKeyEndsInTheFailureNoticeWithNoLicenceFileThenTheTitleScreens(string key, int notice, int requests)
        {
            using (var server = new LicenseServerProcess())
            using (var driver = new GameDriver())
            {
                Settings settings = GameManager.Instance.Settings;
                string url = settings.License_ServerUrl;
                Session profile = Config.Profile;
                settings.License_ServerUrl = server.Url;
                Config.Profile = new Session { Id = "licence-test" };
                try
                {
                    driver.Press(Keys.Enter);
                    for (int i = 0; i < 4; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    NavigationScreen settingsMenu = driver.Top<NavigationScreen>();
                    // Entry 4 of the settings menu must be enabled; the next four Down presses
                    // reach it, and Enter opens the licence screen.
                    Assert.NotEqual(ItemFlags.Disabled, Menu(settingsMenu).ItemStates[4]);
                    for (int i = 0; i < 4; i++) driver.Press(Keys.Down, 5);
                    driver.Press(Keys.Enter);
                    Assert.NotNull(driver.Top<LicenseScreen>());

                    foreach (char c in key) driver.Press(KeyOf(c), 2);
                    Assert.NotNull(driver.Top<LicenseScreen>()); // typing a or b does not submit
                    driver.Press(Keys.Enter);

                    Assert.Equal(Tuple.Create("S" + notice, NotificationType.Error), driver.Notifications().Last());
                    // Refused is expected to return the number of requests the server turned away,
                    // which must match the expected count.
                    Assert.Equal(requests, server.Refused(requests));
                    Assert.False(File.Exists(LicenceFile));
                    Assert.False(Config.aqq());
                    Assert.Null(driver.Top<LicenseScreen>());
                    // After the failure, the stack must end with a CaptionScreen and then a
                    // TitleScreen2.
                    Assert.IsType<CaptionScreen>(driver.Screens.Screens[driver.Screens.Screens.Count - 2]);
                    Assert.IsType<TitleScreen2>(driver.Screens.Screens.Last());
                }
                finally
                {
                    settings.License_ServerUrl = url;
                    Config.Profile = profile;
                }
            }
        }

        [Fact]
        public void CidShowsTheSameLicenceIdOnEveryStartAndAPlainStartShowsNone()
        {
            string id;
            using (var driver = new GameDriver(true))
            {
                // Exactly one notification, of type ElderLicense, whose text is five groups of
                // four upper-case hex digits. The second start must repeat the same id, and a
                // driver created without true shows none.
                var shown = Assert.Single(driver.Notifications());
                Assert.Equal(NotificationType.ElderLicense, shown.Item2);
                id = shown.Item1;
                Assert.Matches("^[0-9A-F]{4}(-[0-9A-F]{4}){4}$", id);
            }
            using (var driver = new GameDriver(true))
                Assert.Equal(id, Assert.Single(driver.Notifications()).Item1);
            using (var driver = new GameDriver())
                Assert.Empty(driver.Notifications());
        }

        [Theory]
        [InlineData("ABCDE-12345-FGHIJ-67890-KLMNO", true)]
        [InlineData(null, false)]
        [InlineData("ABCDE-12345-FGHIJ-67890", false)]
        [InlineData("ABCDE-12345-FGHIJ-67890-KLMNO\n", false)]
        public void ValidateChecksTheKeysForm(string key, bool valid)
        {
            // Each case uses a fresh LicenseInfo with an unused file name. A null key, a key
            // missing its last group, and a key with a trailing newline all fail.
            Assert.Equal(valid, new LicenseInfo(Path.GetTempPath(), "no-licence-" + Guid.NewGuid().ToString("N")).Validate(key));
        }

        [Fact]
        public void WithoutALicenceTheTrialChecksStayFalseAndEntry3IsDisabled()
        {
            string folder = Path.Combine(Path.GetTempPath(), "licence-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var licence = new LicenseInfo(folder, "S3344");
                Assert.False(licence.IsLicensed);
                Assert.True(licence.Validate(WellFormedKey));
                Assert.False(licence.IsLicensed); // the local check alone licenses nothing

                // A 64-byte file holding a fixed byte pattern, which is not a licence, must also
                // leave IsLicensed false.
                File.WriteAllBytes(Path.Combine(folder, "S3344"), Enumerable.Range(0, 64).Select(i => (byte)(i * 37)).ToArray());
                Assert.False(new LicenseInfo(folder, "S3344").IsLicensed);
            }
            finally
            {
                Directory.Delete(folder, true);
            }

            using (var driver = new GameDriver())
            {
                driver.Press(Keys.Enter);
                Assert.False(Config.aqq());
                Assert.False(Config.IsPageLoaded());
                // Without a licence, Config.aqq() and Config.IsPageLoaded() are false and entry 3
                // of the title menu is disabled.
                Assert.Equal(ItemFlags.Disabled, Menu(driver.Top<TitleScreen2>()).ItemStates[3]);
            }
        }

        [Fact]
        public async Task PhpReadsEachReplyAndFreesItsConnectionForTheNextCall()
        {
            // Binding to port 0 gets a free port from the system; the probe is stopped so that
            // HttpListener can take the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var script = new HttpListener();
            script.Prefixes.Add(url);
            script.Start();
            // A background thread answers every request with "reply" and a set content length,
            // then closes the response. GetContext throws after Stop, which ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = script.GetContext();
                        byte[] reply = Encoding.UTF8.GetBytes("reply");
                        context.Response.ContentLength64 = reply.Length;
                        context.Response.OutputStream.Write(reply, 0, reply.Length);
                        context.Response.Close();
                    }
                }
                catch { } // stopped
            }) { IsBackground = true }.Start();
            try
            {
                // One call more than the two connections a host gets at a time
                for (int i = 0; i < 3; i++)
                {
                    Task<string> call = Task.Run(() => NetworkManager.PHP(url, "a", "b"));
                    // Racing each call against a ten-second delay turns a call that never returns
                    // into a failed assertion instead of a hung test.
                    Assert.Same(call, await Task.WhenAny(call, Task.Delay(10000)));
                    Assert.Equal("reply", await call);
                }
            }
            finally
            {
                script.Stop();
            }
        }
    }
}
