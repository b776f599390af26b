using System;
using System.IO;
using FormsHost;
using Wallet.Scenes.Login;
using Wallet.Views.Pages;
using Xunit;

namespace Wallet.Tests
{
    public class AppStartTests
    {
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
