/*
 * Drives the app through the seeded member's profile, preferences and account jobs, and checks
 * each outcome both on the printed screen and in the server's state. Member is shared by the other
 * test classes. Its LogIn can restart a freshly seeded server, starts the app on a fresh device
 * and walks the boarding, landing and login pages to the home page. Its Open overloads tap the
 * side menu and then a row. Item numbers are looked up with Find right before each command,
 * because commands refer to the screen as last printed. Several tests rely on the session's server
 * keeping what was saved across app starts.
 */
using System.Linq;
using Wallet.Scenes.Login;
using Wallet.Scenes.MyProfile;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// The seeded member logs in from the boarding page and opens side-menu entries.
    /// </summary>
    static class Member
    {
        /// <summary>
        /// Passing newServer: false keeps the running server and whatever it now holds, such as a
        /// changed password. The app still starts on a fresh device, so no stored session lets it
        /// skip the login form. The default password is the one the seeded member logs in with in
        /// these tests.
        /// </summary>
        public static void LogIn(PhoneSession session, string password = "Passw0rd!", bool newServer = true)
        {
            if (newServer)
                session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            LogInFromLanding(session, password);
        }

        /// <summary>
        /// Continues from the landing page. LogIn uses it, and so do tests that come back to the
        /// landing page after logging out in the same app run.
        /// </summary>
        public static void LogInFromLanding(PhoneSession session, string password = "Passw0rd!")
        {
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            session.WaitFor<Scenes.LoginWithAccount.LoginWithAccountPage>();
            // The first entry on the login form takes the e-mail. The password entry is the item
            // printed right after its PASSWORD caption, hence the + 1 on the next line.
            session.Do("type " + session.Find("[entry]") + " alice@example.com");
            session.Do("type " + (session.Find("PASSWORD") + 1) + " " + password);
            // The longer settle gives the login request time to reach the server and be answered
            // before the consent check reads the screen.
            session.Do("tap " + session.Find("[button] LOG IN"), 1500);
            // The consent question, when the server asks it, is accepted.
            if (session.Find("[button] OK") > 0)
                session.Do("tap " + session.Find("[button] OK"));
            session.WaitFor<HomePage>();
        }

        /// <summary>
        /// Taps the home page's menu button, then the side-menu line that contains "[row] "
        /// followed by the entry. The one-second settle covers the page change before WaitFor
        /// starts polling for T.
        /// </summary>
        public static T Open<T>(PhoneSession session, string entry) where T : Xamarin.Forms.Page
        {
            session.Do("tap " + session.Find("Home_MenuButton"));
            session.Do("tap " + session.Find("[row] " + entry), 1000);
            return session.WaitFor<T>();
        }

        /// <summary>
        /// For the pages the app keeps internal: waits for a page of that class name.
        /// </summary>
        public static void Open(PhoneSession session, string entry, string pageName)
        {
            session.Do("tap " + session.Find("Home_MenuButton"));
            session.Do("tap " + session.Find("[row] " + entry), 1000);
            // Compares the name of the current page's runtime type, with a ten-second limit, and
            // reports the screen print on failure. While no page is current, the null name does
            // not match and the wait goes on.
            Assert.True(session.Until(() => FormsHost.Phone.CurrentPage?.GetType().Name == pageName, 10), session.Screen());
        }
    }

    /// <summary>
    /// Every test in the Phone collection gets the same PhoneSession through its constructor, and
    /// xUnit runs a collection's tests one after another, so no two tests drive the phone at once.
    /// </summary>
    [Collection("Phone")]
    public class ProfileJobsTests
    {
        readonly PhoneSession session;

        public ProfileJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Waits until the first-name entry shows the seeded value, so the typing and reading that
        /// follow happen on a profile that has already been filled in.
        /// </summary>
        void OpenProfile()
        {
            Member.Open<MyProfilePage>(session, "My Profile");
            Assert.True(session.Until(() => session.Screen().Contains("[entry] : Alice"), 10), session.Screen());
        }

        [Fact]
        public void Profile_SavedChangeIsHeldByTheServer()
        {
            Member.LogIn(session);
            OpenProfile();
            // The address entry is the item after its caption. The saved value is checked after a
            // restart rather than in the server state.
            session.Do("type " + (session.Find("Address") + 1) + " 5 Jalan Bukit");
            session.Do("tap " + session.Find("[button] Save"), 1500);
            Assert.Contains("Your profile has been updated.", session.Screen());

            // A new start of the app reads the profile from the server again.
            session.StartApp(fresh: false);
            session.WaitFor<HomePage>();
            OpenProfile();
            Assert.Contains("[entry] : 5 Jalan Bukit", session.Screen());
        }

        [Fact]
        public void Profile_LeavingWithUnsavedChangesAsksToSaveThem()
        {
            Member.LogIn(session);
            // Fetched right after login and before any edit. The address checks after CANCEL and
            // after OK read from this object.
            var alice = session.ServerState.ByEmail("alice@example.com");
            OpenProfile();
            session.Do("type " + (session.Find("Address") + 1) + " 7 Jalan Baru");
            // Leaving through the menu while the address is edited must raise the save question;
            // LeaveForTheGame asserts the question is on screen before either button is tapped.
            LeaveForTheGame();
            // CANCEL drops the change and goes on.
            session.Do("tap " + session.Find("[button] CANCEL"), 1000);
            session.WaitFor<LuckyWheelGamePage>();
            Assert.Equal("12 Jalan Ampang", alice.Address1);

            // The profile is opened again, because CANCEL left it, and the same change is typed
            // for the OK path.
            OpenProfile();
            session.Do("type " + (session.Find("Address") + 1) + " 7 Jalan Baru");
            LeaveForTheGame();
            // OK saves the change, then goes on.
            session.Do("tap " + session.Find("[button] OK"), 1500);
            session.WaitFor<LuckyWheelGamePage>();
            Assert.Equal("7 Jalan Baru", alice.Address1);
        }

        [Fact]
        public void Profile_LeftOnce_HoldsNoLaterNavigationBack()
        {
            Member.LogIn(session);
            OpenProfile();
            // Leaving the profile for My Card lands back on the home page. The member then logs
            // out and logs in again within the same app run.
            Member.Open<HomePage>(session, "My Card");
            session.Do("tap " + session.Find("Home_MenuButton"));
            session.Do("tap " + session.Find("[row] Log Out"));
            // Yes confirms the log-out, which brings up the landing page that LogInFromLanding
            // expects.
            session.Do("tap " + session.Find("[button] Yes"), 1000);
            // Typing into the login form marks a profile change; the profile is no longer shown.
            Member.LogInFromLanding(session);
            // Reaching My Account shows that no save question from the profile left earlier stops
            // this navigation; WaitFor fails otherwise.
            Member.Open<MyAccountPage>(session, "My Account");
        }

        /// <summary>
        /// Opens the game from the side menu while the profile holds an unsaved change, and asserts
        /// that the save question appears.
        /// </summary>
        void LeaveForTheGame()
        {
            session.Do("tap " + session.Find("Home_MenuButton"));
            session.Do("tap " + session.Find("[row] Lucky Wheel"), 1000);
            Assert.Contains("Save the changes to your profile?", session.Screen());
        }

        [Fact]
        public void Profile_ChangedPasswordIsTheOneThatLogsIn()
        {
            Member.LogIn(session);
            OpenProfile();
            // Each of the three password entries is the item right after its caption. The current
            // password typed is the seeded one, so the change is accepted.
            session.Do("type " + (session.Find("Current password") + 1) + " Passw0rd!");
            session.Do("type " + (session.Find("New password") + 1) + " NewPass123");
            session.Do("type " + (session.Find("Confirm new password") + 1) + " NewPass123");
            session.Do("tap " + session.Find("[button] Save"), 1500);
            Assert.Contains("Your profile has been updated.", session.Screen());

            // On a fresh device, with the same server, the new password logs in.
            Member.LogIn(session, "NewPass123", newServer: false);
        }

        [Fact]
        public void Profile_BlankRequiredFieldOrMismatchedNewPasswordsStopTheSave()
        {
            Member.LogIn(session);
            OpenProfile();
            // Here the first-name entry is two items after its caption. It is given blank text so
            // that the required field is empty when Save is tapped.
            session.Do("type " + (session.Find("First name") + 2) + " ");
            session.Do("tap " + session.Find("[button] Save"), 1000);
            Assert.Contains("This field is required.", session.Screen());
            Assert.DoesNotContain("Your profile has been updated.", session.Screen());
            // The server's first name is still the seeded one, so nothing was saved.
            Assert.Equal("Alice", session.ServerState.ByEmail("alice@example.com").FirstName);

            // The first name is restored, so only the password mismatch can stop this second save.
            session.Do("type " + (session.Find("First name") + 2) + " Alice");
            session.Do("type " + (session.Find("Current password") + 1) + " Passw0rd!");
            session.Do("type " + (session.Find("New password") + 1) + " NewPass123");
            session.Do("type " + (session.Find("Confirm new password") + 1) + " Other1234");
            session.Do("tap " + session.Find("[button] Save"), 1500);
            Assert.Contains("The passwords do not match.", session.Screen());
            Assert.DoesNotContain("Your profile has been updated.", session.Screen());
            Assert.Equal("Passw0rd!", session.ServerState.ByEmail("alice@example.com").Password);
        }

        [Fact]
        public void Profile_AccountDeletionRequestGoesThroughFeedback()
        {
            Member.LogIn(session);
            OpenProfile();
            session.Do("tap " + session.Find("delete my account"));
            Assert.Contains("Send a request to delete your account?", session.Screen());
            session.Do("tap " + session.Find("[button] SEND"), 1500);
            Assert.Contains("We have received your request to delete your account.", session.Screen());
            // The server holds the request with the member's details.
            var request = session.ServerState.Feedback.Single();
            Assert.Contains(request, f => f.ItemCode == "email" && f.ItemValue == "alice@example.com");
            Assert.Contains(request, f => f.ItemCode == "subject" && f.ItemValue == "Account deletion");
        }

        [Fact]
        public void Profile_WrongCurrentPasswordIsRefusedAndNothingSaved()
        {
            Member.LogIn(session);
            OpenProfile();
            // An address change and a password change are submitted together, with a wrong current
            // password.
            session.Do("type " + (session.Find("Address") + 1) + " 9 Jalan Lain");
            session.Do("type " + (session.Find("Current password") + 1) + " Wrong1234");
            session.Do("type " + (session.Find("New password") + 1) + " NewPass123");
            session.Do("type " + (session.Find("Confirm new password") + 1) + " NewPass123");
            session.Do("tap " + session.Find("[button] Save"), 1500);
            Assert.Contains("The current password is incorrect", session.Screen());
            Assert.DoesNotContain("Your profile has been updated.", session.Screen());
            // The refused password change stops the profile save too.
            var alice = session.ServerState.ByEmail("alice@example.com");
            Assert.Equal("Passw0rd!", alice.Password);
            Assert.Equal("12 Jalan Ampang", alice.Address1);
        }

        [Fact]
        public void Preferences_AfterARestartAreShownAndSaved()
        {
            // Logging in stores the session on this device, and the restart below reuses it.
            Member.LogIn(session);
            // A new start with the stored session: neither login nor the profile page runs, the
            // start loads the profile that the preferences page reads.
            session.StartApp(fresh: false);
            session.WaitFor<HomePage>();
            // Uses the Open overload that matches the preferences page by its class name.
            Member.Open(session, "My Preferences", "MyPreferencesPage");
            // The consent's words open its content.
            session.Do("tap " + session.Find("[tap] I agree to receive news and offers"), 1000);
            Assert.Contains("We use your e-mail address", session.Screen());
            // back returns from the consent's content to the preferences page.
            session.Do("back", 1000);
            // Rows: E-mail (on), SMS, Phone call, Post; each row's switch follows it.
            Assert.Equal("[switch] on", Line(session.Find("[row] E-mail") + 1));
            Assert.Equal("[switch] off", Line(session.Find("[row] SMS") + 1));
            session.Do("tap " + (session.Find("[row] SMS") + 1));

            // Saving asks for the marketing consent first.
            session.Do("tap " + session.Find("[button] Save"), 1000);
            Assert.Contains("Please agree to receive news and offers.", session.Screen());
            // OK dismisses the message. The unchecked consent box, printed as "[button] [ ]", is
            // then ticked and Save is tapped again.
            session.Do("tap " + session.Find("[button] OK"));
            session.Do("tap " + session.Find("[button] [ ]"));
            session.Do("tap " + session.Find("[button] Save"), 1000);
            Assert.Contains("Your profile has been updated.", session.Screen());
            // The member's contact preferences on the server now hold "true" for SMS.
            Assert.Equal("true", session.ServerState.ByEmail("alice@example.com").ContactPreferences["sms"]);
        }

        /// <summary>
        /// Prints the screen anew and returns the line with that number, minus its numbered prefix
        /// and trimmed, or null when no line has that number. For example, "12. [switch] on" gives
        /// "[switch] on".
        /// </summary>
        string Line(int number)
        {
            foreach (var line in session.Screen().Split('\n'))
                if (line.StartsWith(number + "."))
                    return line.Substring(line.IndexOf(".") + 1).Trim();
            return null;
        }
    }
}
