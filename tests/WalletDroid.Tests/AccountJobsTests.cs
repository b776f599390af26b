/*
 * Runs the Android app's account flows on a simulated phone through the PhoneApp and Phone
 * helpers. Each test logs in or starts fresh, taps and types into views by id, and enters PINs. It
 * then checks the screen text, the current activity, toasts, or the IUserService resolved from the
 * TinyIoC container. Start(samePhone: true) relaunches over the stored data, which is how the
 * tests check what survives a restart: session, PIN and device name. Some tests point the API URL
 * setting at a local address to force a network failure and restore it in finally. The "Core"
 * collection keeps xUnit from running these tests alongside each other.
 */
using System;
using System.IO;
using Android.App;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Droid;
using Xunit;

namespace WalletDroid.Tests
{
    /// <summary>On the phone stand-in: session, PIN, device name, settings, side menu, logout.</summary>
    [Collection("Core")]
    public class AccountJobsTests : PhoneTest
    {
        /// <summary>
        /// Resolved on every access rather than cached, so each read uses the container as it is at
        /// that moment.
        /// </summary>
        private static IUserService Users
        {
            get { return TinyIoCContainer.Current.Resolve<IUserService>(); }
        }

        [Fact]
        public void StoredSessionWithAPinAsksForItAtLaunch()
        {
            PhoneApp.LogIn();
            PhoneApp.AddPin("2468");

            PhoneApp.Start(samePhone: true);
            Assert.Contains("TitleTextView: Enter your PIN", PhoneApp.Screen);
            // A wrong PIN leaves the app on the login screen; only the stored PIN opens the main
            // screen.
            PhoneApp.EnterPin("1111");
            Assert.IsType<LoginActivity>(PhoneApp.Current);
            PhoneApp.EnterPin("2468");

            Assert.IsType<MainActivity>(PhoneApp.Current);
        }

        [Fact]
        public void ForgottenPinGoesBackToThePasswordWhichRemovesThePin()
        {
            PhoneApp.LogIn();
            PhoneApp.AddPin("2468");
            PhoneApp.Start(samePhone: true);

            PhoneApp.Tap("PinForgottenButton");
            // The password screen comes up with the logged-in email already filled in, so only the
            // password is typed.
            Assert.Contains("email: " + CoreFixture.Email, PhoneApp.Screen);
            PhoneApp.Type("password", CoreFixture.Password);
            PhoneApp.Tap("login");

            Assert.IsType<MainActivity>(PhoneApp.Current);
            // Logging in with the password after forgetting the PIN also deletes the stored PIN.
            Assert.False(Users.HasPin());
        }

        [Fact]
        public void FirstLoginNamesTheDevice()
        {
            PhoneApp.LogIn();

            // The first login both records that the device has a name and stores the one given
            // during LogIn.
            Assert.True(Users.CheckDeviceName());
            Assert.Equal("Sam's phone", Users.GetDeviceName());
        }

        [Fact]
        public void TheDeviceIdAndATicketsNotificationIdAreTheSameAtEveryStart()
        {
            PhoneApp.Start();
            // Writes a fixed android_id file into the app's data directory after Start and before
            // the ids are read.
            File.WriteAllText(Path.Combine(PhoneApp.DataDir, "android_id"), "9774d56d682e549c");

            // Worked out in an earlier run: a hash that changes from one process to the next fails here.
            Assert.Equal("-1632659880", RalraRaWalletApplication.GetDeviceGuid());
            // The notification id is checked against a fixed value for a ticket with only its
            // GroupId set.
            Assert.Equal(1011261188, RalraRaWalletApplication.NotificationIdFromTicket(new Ticket { GroupId = "GRP2001" }));
        }

        [Fact]
        public void StoredSessionWithoutPinLoadsTheTicketsAndOpensTheList()
        {
            PhoneApp.LogIn();

            PhoneApp.Start(samePhone: true);
            // Prompts shown at launch are dismissed first so the ticket list is what is on screen.
            PhoneApp.DismissPrompts();

            Assert.IsType<MainActivity>(PhoneApp.Current);
            // Only one activity may remain, so the relaunch must not leave a login or PIN screen
            // under the main one.
            Assert.Single(Phone.Activities);
            Assert.Contains("Doncaster | To | London Kings Cross", PhoneApp.Screen);
        }

        [Fact]
        public void SideMenuOpensEachScreen()
        {
            PhoneApp.LogIn();

            PhoneApp.Tap("menu_item_expired_tickets");
            Assert.IsType<PreviousTicketsActivity>(PhoneApp.Current);
            PhoneApp.Tap("menu_item_setup");
            Assert.IsType<SettingsActivity>(PhoneApp.Current);
            PhoneApp.Tap("menu_item_delay_repay");
            Assert.IsType<DelayRepayActivity>(PhoneApp.Current);
            PhoneApp.Tap("menu_item_help");
            Assert.IsType<HelpActivity>(PhoneApp.Current);
            PhoneApp.Tap("menu_item_feedback");
            Assert.IsType<FeedbackActivity>(PhoneApp.Current);
            // All tickets returns to the main screen, and the single activity afterwards shows the
            // other screens did not stack up underneath it.
            PhoneApp.Tap("menu_item_all_tickets");

            Assert.IsType<MainActivity>(PhoneApp.Current);
            Assert.Single(Phone.Activities);
        }

        [Fact]
        public void LogoutShowsTheLoginFormAndForgetsTheSession()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_setup");

            // Logging out from settings must leave the login screen as the only activity.
            PhoneApp.Tap("menu_item_logout");
            Assert.IsType<LoginActivity>(PhoneApp.Current);
            Assert.Single(Phone.Activities);

            // Relaunching over the same data must not restore the session that logout dropped.
            PhoneApp.Start(samePhone: true);
            Assert.IsType<LoginActivity>(PhoneApp.Current);
            Assert.Contains("login: Log in", PhoneApp.Screen);
        }

        [Fact]
        public void AwayForMoreThan15SecondsAsksForThePin()
        {
            PhoneApp.LogIn();
            PhoneApp.AddPin("2468");

            // Coming back cancels a timer started in the next 3 s as a screen change: stay a while first.
            System.Threading.Thread.Sleep(3100);
            PhoneApp.Idle();
            // Twenty seconds away is past the 15-second limit named by the test, so the PIN prompt
            // must appear on return.
            Phone.Away(20);
            PhoneApp.Idle();
            Assert.Contains("TitleTextView: Enter your PIN", PhoneApp.Screen);
            PhoneApp.EnterPin("2468");
            Assert.DoesNotContain("Enter your PIN", PhoneApp.Screen);

            System.Threading.Thread.Sleep(3100);
            PhoneApp.Idle();
            // Ten seconds away is under that limit, so no PIN prompt may appear this time.
            Phone.Away(10);
            PhoneApp.Idle();
            Assert.DoesNotContain("Enter your PIN", PhoneApp.Screen);
        }

        [Fact]
        public void SettingsShowTheDeviceNameWhichCanBeChanged()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_setup");
            // With no PIN stored the settings button offers to add one.
            Assert.Contains("SettingsManagePinButton: Add a PIN", PhoneApp.Screen);

            PhoneApp.Tap("SettingsDeviceNameButton");
            Assert.Contains("txt_device_name: Sam's phone", PhoneApp.Screen);
            PhoneApp.Tap("btn_edit");
            PhoneApp.Type("edit_device_name", "Work phone");
            PhoneApp.Tap("menu_save");

            // The new name must show on screen and also be the one the user service returns.
            Assert.Contains("txt_device_name: Work phone", PhoneApp.Screen);
            Assert.Equal("Work phone", Users.GetDeviceName());
        }

        [Fact]
        public void AddPinSaysWhenTheConfirmationDoesNotMatch()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_setup");
            PhoneApp.Tap("SettingsManagePinButton");

            PhoneApp.EnterPin("1234");
            PhoneApp.EnterPin("1243");
            // A mismatched confirmation shows a toast and saves nothing.
            Assert.Contains("Those PINs didn't match, please try again.", Phone.Toasts);
            Assert.False(Users.HasPin());
            // After the toast the first PIN is kept, so one matching entry completes it.
            PhoneApp.EnterPin("1234");

            Assert.Contains("SettingsManagePinButton: Change or remove PIN", PhoneApp.Screen);
            // LoginWithPin takes the digits as an int array, and the saved PIN must pass it.
            Assert.True(Users.LoginWithPin(new[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void DoneOnTheLastPinFieldEntersThePinOnce()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_setup");
            PhoneApp.Tap("SettingsManagePinButton");
            var last = PhoneApp.Current.FindViewById<Android.Widget.EditText>(Resource.Id.FourthDigitEditText);

            // Done is posted to the main looper while the fields are still empty; the looper must
            // record no errors from it.
            new Android.OS.Handler().Post(() => last.OnEditorAction(Android.Views.InputMethods.ImeAction.Done));
            PhoneApp.Idle();
            Assert.Empty(Android.OS.Looper.MainLooper.Errors);
            PhoneApp.Type("FirstDigitEditText", "1");
            PhoneApp.Type("SecondDigitEditText", "2");
            PhoneApp.Type("ThirdDigitEditText", "3");
            // The last digit is set and Done is sent in one posted action, the way a keyboard
            // would send them.
            new Android.OS.Handler().Post(() => { last.Text = "4"; last.OnEditorAction(Android.Views.InputMethods.ImeAction.Done); });
            PhoneApp.Idle();
            // This entry is the confirmation. Reaching the saved PIN with no re-prompt on screen
            // shows that Done submitted the first PIN only once.
            PhoneApp.EnterPin("1234");

            Assert.True(Users.HasPin());
            Assert.DoesNotContain("Enter the new PIN again", PhoneApp.Screen);
        }

        [Fact]
        public void ChangePinAfterTheOldOne()
        {
            PhoneApp.LogIn();
            PhoneApp.AddPin("1234");
            PhoneApp.Tap("menu_item_setup");
            PhoneApp.Tap("SettingsManagePinButton");

            PhoneApp.Tap("change");
            // The old PIN comes first, then the new one twice, and afterwards only the new PIN is
            // accepted.
            PhoneApp.EnterPin("1234");
            PhoneApp.EnterPin("5678");
            PhoneApp.EnterPin("5678");

            Assert.True(Users.LoginWithPin(new[] { 5, 6, 7, 8 }));
            Assert.False(Users.LoginWithPin(new[] { 1, 2, 3, 4 }));
        }

        [Fact]
        public void RemovePinAfterEnteringIt()
        {
            PhoneApp.LogIn();
            PhoneApp.AddPin("1234");
            PhoneApp.Tap("menu_item_setup");
            PhoneApp.Tap("SettingsManagePinButton");

            PhoneApp.Tap("remove");
            // Entering the current PIN after choosing remove deletes it and returns to settings.
            PhoneApp.EnterPin("1234");

            Assert.IsType<SettingsActivity>(PhoneApp.Current);
            Assert.Contains("SettingsManagePinButton: Add a PIN", PhoneApp.Screen);
            Assert.False(Users.HasPin());
        }

        [Fact]
        public void LoginForm_RejectsBlankOrMalformedInputAndReportsAnUnreachableServer()
        {
            PhoneApp.Start();
            PhoneApp.Tap("introduction_screen_button");

            // Tapping login with empty fields must show the missing-details dialog, and so must a
            // malformed email.
            PhoneApp.Tap("login");
            Assert.Contains("[dialog] Missing details", PhoneApp.Screen);
            PhoneApp.Tap("positive");
            PhoneApp.Type("email", "sam.traveller@");
            PhoneApp.Type("password", CoreFixture.Password);
            PhoneApp.Tap("login");
            Assert.Contains("[dialog] Missing details", PhoneApp.Screen);
            PhoneApp.Tap("positive");

            var url = Environment.GetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting);
            // Points the API setting at a local address the test expects to be unreachable, after
            // the form is already valid.
            Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, "http://127.0.0.1:9");
            try
            {
                PhoneApp.Type("email", CoreFixture.Email);
                PhoneApp.Tap("login");
            }
            finally
            {
                // Restores the earlier value, possibly null, so later tests in the collection
                // reach the usual server.
                Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, url);
            }
            // The failure shows a dialog and the app stays on the login screen.
            Assert.Contains("[dialog] Login failed | Something went wrong.", PhoneApp.Screen);
            Assert.IsType<LoginActivity>(PhoneApp.Current);
        }

        [Fact]
        public void DeviceName_NotSavedWhileTheServerCannotBeReached()
        {
            PhoneApp.Start();
            PhoneApp.Tap("introduction_screen_button");
            PhoneApp.Type("email", CoreFixture.Email);
            PhoneApp.Type("password", CoreFixture.Password);
            PhoneApp.Tap("login");
            // The device name screen is already open after the first login, so the name is typed
            // straight in.
            PhoneApp.Type("edit_device_name", "Sam's phone");

            var url = Environment.GetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting);
            Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, "http://127.0.0.1:9");
            try
            {
                PhoneApp.Tap("menu_save");
            }
            finally
            {
                Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, url);
            }

            // When the save fails the dialog shows, the screen stays, and no device name is
            // recorded.
            Assert.Contains("[dialog] Device name not saved", PhoneApp.Screen);
            Assert.IsType<ManageDeviceNameActivity>(PhoneApp.Current);
            Assert.False(Users.CheckDeviceName());
        }

        [Fact]
        public void DeviceName_NamedAtALaterStartStillLoadsTheStations()
        {
            PhoneApp.Start();
            PhoneApp.Tap("introduction_screen_button");
            PhoneApp.Type("email", CoreFixture.Email);
            PhoneApp.Type("password", CoreFixture.Password);
            PhoneApp.Tap("login");
            // Leaving the device name screen by Back leaves the account without a name for the
            // next start.
            Phone.Back();
            PhoneApp.Idle();

            // At the relaunch the device name screen comes up again, and naming the device then
            // must still let the station list load.
            PhoneApp.Start(samePhone: true);
            PhoneApp.Type("edit_device_name", "Sam's phone");
            PhoneApp.Tap("menu_save");
            PhoneApp.DismissPrompts();
            PhoneApp.Tap("menu_item_delay_repay");
            PhoneApp.Tap(PhoneApp.Row("Cambridge"));
            PhoneApp.Type("editText", "Cambridge");

            Assert.Contains("title: Choose the station you travelled to", PhoneApp.Screen);
        }

        [Fact]
        public void DeviceName_CancelledAtFirstLoginClosesTheApp()
        {
            PhoneApp.Start();
            PhoneApp.Tap("introduction_screen_button");
            PhoneApp.Type("email", CoreFixture.Email);
            PhoneApp.Type("password", CoreFixture.Password);
            PhoneApp.Tap("login");
            Assert.IsType<ManageDeviceNameActivity>(PhoneApp.Current);

            // Back on the device name screen at first login must close the app, leaving no current
            // activity.
            Phone.Back();
            PhoneApp.Idle();

            Assert.Null(PhoneApp.Current);
        }
    }
}
