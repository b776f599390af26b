/*
 * Starts the app through the shared PhoneSession with the server down or up and checks which pages
 * follow, then checks that a signed-in session is written to Preferences and removed again. The
 * first two tests go through the screen text and the shown page type; the third works on
 * AppSettings directly.
 */
using System;
using System.IO;
using Wallet.Scenes.Login;
using Wallet.Views.Pages;
using Xamarin.Essentials;
using Xunit;
using AppSettings = Wallet.Models.AppSettings;

namespace Wallet.Tests
{
    /// <summary>
    /// xUnit gives every class in the Phone collection the same PhoneSession and runs the
    /// collection's tests one after another, so no two tests drive the phone at once.
    /// </summary>
    [Collection("Phone")]
    public class AppStartTests
    {
        readonly PhoneSession session;

        public AppStartTests(PhoneSession session) => this.session = session;

        [Fact]
        public void Start_WithNoServer_ShowsSplashThenBoardingLogin()
        {
            // With the server down, the app still opens on StartupPage showing Loading..., and
            // only later reaches the boarding login page.
            session.ServerDown();
            session.StartApp(fresh: true);
            Assert.IsType<StartupPage>(FormsHost.Phone.CurrentPage);
            Assert.Contains("Loading...", session.Screen());

            session.WaitFor<BoardingLoginPage>(60);
            Assert.Contains("[button] Sign in", session.Screen());
        }

        [Fact]
        public void Start_WithServer_ShowsBoardingLoginThenLanding()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            // Find gives the position of a screen line and "tap N" acts on the element at that
            // position.
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            Assert.Contains("LOG IN WITH EXISTING ACCOUNT", session.Screen());
        }

        [Fact]
        public void Session_IsKeptInPreferencesUntilCleared()
        {
            string preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            // Points Preferences at a new file of its own, so this test starts with no stored
            // session and its file is removed at the end; it is set before AppSettings.Instance is
            // read here.
            Environment.SetEnvironmentVariable("WALLET_PREFERENCES_FILE", preferences);
            var settings = AppSettings.Instance;

            // Setting UserInfo is what puts Token and CustomerNumber into Preferences, which the
            // next asserts read back.
            settings.UserInfo = new LoginResponse { Token = "T1", CustomerNumber = "C1", MemberNumber = "M1" };
            Assert.True(settings.IsUserLoggedIn());
            Assert.Equal("T1", Preferences.Get("Token", null));
            Assert.Equal("C1", Preferences.Get("CustomerNumber", null));

            settings.ClearSessionData();
            Assert.False(settings.IsUserLoggedIn());
            Assert.Null(Preferences.Get("Token", null));
            Assert.Null(settings.UserInfo);
            File.Delete(preferences);
        }
    }
}
