using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Wallet.Core.Notifications;
using Wallet.Core.Utilities;
using Xamarin.Forms;
using Xunit;

namespace WalletDroid.Tests
{
    /// <summary>Base of the tests that drive the phone: its main loop takes the thread's context, given back after each test.</summary>
    public abstract class PhoneTest : IDisposable
    {
        private readonly SynchronizationContext _runnerContext = SynchronizationContext.Current;

        public void Dispose()
        {
            SynchronizationContext.SetSynchronizationContext(_runnerContext);
        }
    }

    /// <summary>
    /// Drives the app on the phone stand-in as a user does: start (a new process on a phone), tap, type, log in.
    /// Use it from tests of the "Core" collection, whose fixture runs the ticket server.
    /// </summary>
    internal static class PhoneApp
    {
        public static string DataDir { get; private set; }

        public static Activity Current
        {
            get { return Phone.Current; }
        }

        public static string Screen
        {
            get { return Phone.Describe(); }
        }

        /// <summary>Starts the app on a new phone, or again on the last one (its data kept).</summary>
        public static void Start(bool samePhone = false)
        {
            if (!samePhone || DataDir == null)
            {
                DataDir = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            }
            // What a new process would not have: the ticket monitor, the last app's subscriptions, its static state.
            TicketStateManager.Instance.MonitorEmail(null);
            if (Phone.Application != null)
            {
                MessagingCenter.Unsubscribe<TicketValidButHasNotBeenActivatedNotification>(Phone.Application, "TicketValidButHasNotBeenActivatedNotification");
                MessagingCenter.Unsubscribe<ScheduleLocalNotificationForDepartureNotification>(Phone.Application, "ScheduleLocalNotificationForDepartureNotification");
                MessagingCenter.Unsubscribe<TicketWithin20MinutesOfDepartureNotification>(Phone.Application, "TicketWithin20MinutesOfDepartureNotification");
                MessagingCenter.Unsubscribe<ErrorNotification>(Phone.Application, "ErrorNotification");
                MessagingCenter.Unsubscribe<TicketHasBeenActivatedNotification>(Phone.Application, "HandleActivation");
            }
            ClearStatic("Wallet.Droid.RalraRaWalletApplication", "_monitorEmailStarted", false);
            ClearStatic("Wallet.Droid.RalraRaWalletApplication", "_currentActivity", null);
            ClearStatic("Wallet.Droid.RalraRaWalletApplication", "_deviceGuid", null);
            ClearStatic("Wallet.Droid.BaseActivity", "_startedScreenCount", 0);
            ((IList)StaticValue("Wallet.Droid.RalraRaWalletApplication", "_Within20MinsPending")).Clear();
            ((IList)StaticValue("Wallet.Droid.RalraRaWalletApplication", "_ValidButNotActivated")).Clear();
            ClearStatic("Wallet.Droid.Utilities.UserDefaults", "_prefs", null);
            ClearStatic("Wallet.Droid.Utilities.UserDefaults", "_editor", null);
            Looper.MainLooper.Errors.Clear();
            Phone.Start(typeof(Wallet.Droid.LoginActivity).Assembly, DataDir);
            Idle();
        }

        private static FieldInfo Static(string type, string field)
        {
            return typeof(Wallet.Droid.LoginActivity).Assembly.GetType(type).GetField(field, BindingFlags.NonPublic | BindingFlags.Static);
        }

        private static void ClearStatic(string type, string field, object value)
        {
            Static(type, field).SetValue(null, value);
        }

        private static object StaticValue(string type, string field)
        {
            return Static(type, field).GetValue(null);
        }

        public static void Idle()
        {
            Looper.MainLooper.RunUntilIdle(100);
        }

        public static void Tap(string name)
        {
            Assert.True(Phone.Tap(name), "nothing to tap: " + name + "\n" + Screen);
            Idle();
        }

        public static void Type(string name, string text)
        {
            Assert.True(Phone.Type(name, text), "nothing to type into: " + name + "\n" + Screen);
            Idle();
        }

        public static void EnterPin(string pin)
        {
            var fields = new[] { "FirstDigitEditText", "SecondDigitEditText", "ThirdDigitEditText", "FourthDigitEditText" };
            for (int i = 0; i < 4; i++)
            {
                Type(fields[i], pin.Substring(i, 1));
            }
        }

        /// <summary>Closes the "ticket now valid" prompts that a login brings.</summary>
        public static void DismissPrompts()
        {
            while (Screen.Contains("is now valid to be activated."))
            {
                Tap("negative");
            }
        }

        /// <summary>"row N" of the list row on screen that shows this text.</summary>
        public static string Row(string text)
        {
            var line = Screen.Split('\n').First(l => l.StartsWith("row ") && l.Contains(text));
            return line.Substring(0, line.IndexOf(':'));
        }

        /// <summary>First run on a new phone: tutorial, password login, device name, then the ticket list.</summary>
        public static void LogIn(bool dismissPrompts = true)
        {
            Start();
            Tap("introduction_screen_button");
            Type("email", CoreFixture.Email);
            Type("password", CoreFixture.Password);
            Tap("login");
            Type("edit_device_name", "Sam's phone");
            Tap("menu_save");
            if (dismissPrompts) DismissPrompts();
            Assert.IsType<Wallet.Droid.MainActivity>(Current);
        }

        /// <summary>A PIN added through Setup, then back on the ticket list.</summary>
        public static void AddPin(string pin)
        {
            Tap("menu_item_setup");
            Tap("SettingsManagePinButton");
            EnterPin(pin);
            EnterPin(pin);
            Tap("menu_item_all_tickets");
        }
    }
}
