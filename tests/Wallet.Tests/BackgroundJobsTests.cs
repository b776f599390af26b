/*
 * Checks work the app does off screen by what reaches the test server: tracked actions after a
 * login, a newer server theme being used and its download reported, a broken theme being reported
 * while the bundled one stays, and an exception report kept on the device being sent on the next
 * start. Server-side lists are read through Reached. Waits go through session.Until, which returns
 * whether its condition came true within the limit given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Wallet.Scenes.Login;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class BackgroundJobsTests
    {
        readonly PhoneSession session;

        public BackgroundJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Copies the list under the server state's lock, the one the server's routes hold while
        /// they change its data, so a test never enumerates a list while a request adds to it.
        /// </summary>
        List<JToken> Reached(List<JToken> list)
        {
            lock (session.ServerState.Lock)
                return list.ToList();
        }

        [Fact]
        public void Tracking_ALoginReachesTheServerWithTheMember()
        {
            NewsJobsTests.LogIn(session);
            // A login shows up as an action with code 2 and InteractionData "Login by Email" that
            // carries the member's customer number.
            Assert.True(session.Until(() => Reached(session.ServerState.TrackedActions).Any(a => (int)a["ActionCode"] == 2
                && (string)a["CustomerNumber"] == "C000001" && (string)a["InteractionData"] == "Login by Email"), 10));
            // The start is tracked too; actions the settings don't allow are not sent.
            Assert.Contains(Reached(session.ServerState.TrackedActions), a => (int)a["ActionCode"] == 0);
            Assert.DoesNotContain(Reached(session.ServerState.TrackedActions), a => (int)a["ActionCode"] > 2);
        }

        /// <summary>
        /// The server's config names a newer theme version and serves it under the name the app
        /// asks for; the theme is the bundled one with another welcome text, or the given content.
        /// </summary>
        void ServerWithNewerTheme(string content = null)
        {
            string bundled;
            // Loads the theme bundled in the app's assembly, so the served theme differs from it
            // only in its welcome text.
            using (var stream = typeof(App).Assembly.GetManifestResourceStream("Wallet.Resources.Jsons.Themes.Default.json"))
            using (var reader = new StreamReader(stream))
                bundled = reader.ReadToEnd();
            session.ServerUp(seed =>
            {
                seed["mobileConfig"]["AppConfig"]["ThemeVersion"] = "50100";
                // The key joins the theme name and the version set above, giving the path
                // /theme/Default.50100 that the download test waits for; Replace matches the
                // quoted JSON value exactly, so only a string that is just Welcome changes.
                seed["themes"]["Default.50100"] = new JObject
                {
                    ["themeName"] = "Default",
                    ["themeJSONContent"] = content ?? bundled.Replace("\"Welcome\"", "\"Welcome to the new season\"")
                };
            });
        }

        [Fact]
        public void ThemeDownload_ANewerServerThemeIsUsedAndTheDownloadReported()
        {
            ServerWithNewerTheme();
            session.Start<BoardingLoginPage>();
            Assert.True(session.Until(() => session.Find("Welcome to the new season") > 0, 10), session.Screen());
            // The download is reported as an exception log whose RequestApi is the theme's path.
            Assert.True(session.Until(() => Reached(session.ServerState.ExceptionLogs).Any(r => (string)r["RequestApi"] == "/theme/Default.50100"), 10));
        }

        [Fact]
        public void ExceptionReport_ABrokenThemeIsReported_TheBundledThemeStaysInUse()
        {
            ServerWithNewerTheme("not a theme");
            session.Start<BoardingLoginPage>();
            // Continue as guest on the boarding page shows the app went on with the bundled theme
            // after the served one failed.
            Assert.True(session.Until(() => session.Find("Continue as guest") > 0, 10), session.Screen());
            // The ?. with == true counts a log without a message as no match; the second argument
            // lists every log received, shown when the wait fails.
            Assert.True(session.Until(() => Reached(session.ServerState.ExceptionLogs).Any(r => ((string)r["ExceptionMessage"])?.Contains("parsing") == true), 10),
                string.Join("\n", Reached(session.ServerState.ExceptionLogs)));
        }
    

        [Fact]
        public void ExceptionReport_OneKeptOnTheDeviceIsSentOnTheNextStart()
        {
            session.ServerUp();
            // One base path serves both as the preferences file, with .json added, and as the
            // files directory.
            string device = Path.Combine(Path.GetTempPath(), "wallet-test-" + Guid.NewGuid());
            Environment.SetEnvironmentVariable("WALLET_PREFERENCES_FILE", device + ".json");
            Environment.SetEnvironmentVariable("WALLET_FILES_DIR", device);
            var kept = new JObject { ["ExceptionMessage"] = "Kept from the last run" };
            // The report is stored under ExceptionReport as a JSON string, not a nested object.
            File.WriteAllText(device + ".json", new JObject { ["ExceptionReport"] = kept.ToString() }.ToString());

            // Unlike the fresh start in AppStartTests, this start must find the preferences
            // written above.
            session.StartApp(fresh: false);
            Assert.True(session.Until(() => Reached(session.ServerState.ExceptionLogs).Any(r => (string)r["ExceptionMessage"] == "Kept from the last run"), 10));
            // Once sent, the report is gone from the preferences file, so a later start does not
            // send it again.
            Assert.DoesNotContain("Kept from the last run", File.ReadAllText(device + ".json"));
        }
    }
}
