/*
 * Walks the app from its first start through the tutorial and a failed then a successful password
 * login, ending on the device name screen.
 */
using System;
using System.IO;
using System.Threading;
using Android.App;
using Android.OS;
using Xunit;

namespace WalletDroid.Tests
{
    /// <summary>The app on the phone stand-in: first run, tutorial, login form, password login.</summary>
    [Collection("Core")]
    public class AppStartTests
    {
        private readonly CoreFixture _core;

        public AppStartTests(CoreFixture core)
        {
            _core = core;
        }

        [Fact]
        public void FirstRunShowsTutorialThenLoginAndAPasswordLoginAsksForTheDeviceName()
        {
            // The phone makes this thread its main loop; the test runner gets its own context back at the end.
            var runnerContext = SynchronizationContext.Current;
            // AppStartTests does not derive from PhoneTest, so it restores the runner's context
            // itself, in finally so that a failed assertion still gives it back.
            try
            {
                StartToDeviceName();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(runnerContext);
            }
        }

        private static void StartToDeviceName()
        {
            // PhoneApp.Start uses a fresh data folder and clears the app's static state, and the
            // first screen must then be the tutorial.
            PhoneApp.Start();
            Assert.IsType<Wallet.Droid.TutorialActivity>(Phone.Current);

            Assert.True(Phone.Tap("introduction_screen_button"));
            // The main loop is run until idle after the tap so the next screen is current before
            // it is checked.
            Looper.MainLooper.RunUntilIdle();
            Assert.IsType<Wallet.Droid.LoginActivity>(Phone.Current);
            Assert.Contains("login: Log in", Phone.Describe());

            Phone.Type("email", CoreFixture.Email);
            Phone.Type("password", "wrong");
            Phone.Tap("login");
            Looper.MainLooper.RunUntilIdle();
            Assert.Contains("[dialog] Login failed | The email address or password is not right.", Phone.Describe());
            Phone.Tap("positive");
            Assert.Contains("password: (Password)", Phone.Describe());

            Phone.Type("password", CoreFixture.Password);
            Phone.Tap("login");
            Looper.MainLooper.RunUntilIdle();
            Assert.IsType<Wallet.Droid.ManageDeviceNameActivity>(Phone.Current);
            Assert.Contains("edit_device_name", Phone.Describe());
            // Errors caught on the main loop fail the test even when every screen looked right.
            Assert.Empty(Looper.MainLooper.Errors);
        }
    }
}
