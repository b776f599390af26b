using System;
using System.IO;
using FormsHost;
using AppSettings = Wallet.Models.AppSettings;
using Wallet.Scenes.Login;
using Wallet.Views.Pages;
using Xamarin.Essentials;
using Xunit;

namespace Wallet.Tests
{
    // One class, so the tests that point Preferences at their own file do not run at once.
    public class AppStartTests
    {
        [Fact]
        public void Session_IsKeptInPreferencesUntilCleared()
        {
            string preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("WALLET_PREFERENCES_FILE", preferences);
            var settings = AppSettings.Instance;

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

        [Fact]
        public void Start_WithNoServer_ShowsSplashThenBoardingLogin()
        {
            // Nothing listens on port 1, so every call fails the way it does offline; a fresh
            // device has no stored session.
            Environment.SetEnvironmentVariable("WALLET_API_URL", "http://127.0.0.1:1");
            string preferences = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("WALLET_PREFERENCES_FILE", preferences);
            Phone.Setup();
            object firstPage = null;
            string splash = null;
            Phone.Loop.Invoke(() =>
            {
                Phone.Start();
                firstPage = Phone.CurrentPage;
                splash = Phone.Show();
            });

            bool reached = Phone.Loop.Run(() =>
            {
                Phone.Refresh();
                return Phone.CurrentPage is BoardingLoginPage;
            }, TimeSpan.FromSeconds(60));

            Assert.IsType<StartupPage>(firstPage);
            Assert.Contains("Loading...", splash);
            Assert.True(reached, "first screen not reached: " + Phone.Show());
            Assert.Contains("[button] Sign in", Phone.Show());
            File.Delete(preferences);
        }
    }
}
