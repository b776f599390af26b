/*
 * Drives the app's login flows against a test server and checks the page reached and whether
 * App.Instance.AppSettings holds a logged-in member. OpenLoginWithAccount starts at the boarding
 * page and opens the e-mail login form. LogIn fills in and submits that form without waiting, so
 * each test then waits for the page it expects. ServerUp starts each test's server, and its
 * optional lambda first changes the seed, for example to lock a member or raise the minimum age.
 * Guest tests start with StartAsGuest and reach login from a push action, a member-only tab or the
 * header.
 */
using Wallet.Models.Network;
using Wallet.Scenes.ContactConsentAgreement;
using Wallet.Scenes.Login;
using Wallet.Scenes.LoginWithAccount;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Log in, Apple and Facebook sign-in, contact
    /// consent, log out, session expiry, a guest sent to log in.
    /// </summary>
    [Collection("Phone")]
    public class LoginJobsTests
    {
        /// <summary>
        /// Shared with the other test classes of the "Phone" collection, which run one at a time.
        /// </summary>
        readonly PhoneSession session;

        public LoginJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Boarding, Sign in, then "log in with existing account".
        /// </summary>
        void OpenLoginWithAccount()
        {
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            session.WaitFor<LoginWithAccountPage>();
        }

        void LogIn(string email, string password)
        {
            session.Screen();
            session.Do("type " + session.Find("[entry]") + " " + email, 100);
            session.Screen();
            // The password entry is the line after the PASSWORD label; the 1000 pause after LOG IN
            // leaves time for the server's reply.
            session.Do("type " + (session.Find("PASSWORD") + 1) + " " + password, 100);
            session.Do("tap " + session.Find("[button] LOG IN"), 1000);
        }

        [Fact]
        public void LoginByEmail_RightPassword_OpensTheMemberHome()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            LogIn("alice@example.com", "Passw0rd!");

            session.WaitFor<HomePage>();
            Assert.True(App.Instance.AppSettings.IsUserLoggedIn());
            // C000001 is the customer number the seed gives this member.
            Assert.Equal("C000001", App.Instance.AppSettings.CustomerNumber);
        }

        [Fact]
        public void LoginByEmail_EmptyFieldOrWrongPassword_StaysWithTheMessage()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            // With both fields empty, only the e-mail message appears; the password message
            // appears once the e-mail is filled in, so the form checks the e-mail first.
            session.Do("tap " + session.Find("[button] LOG IN"));
            Assert.Contains("Please input your email.", session.Screen());

            session.Do("type " + session.Find("[entry]") + " alice@example.com", 100);
            session.Do("tap " + session.Find("[button] LOG IN"));
            Assert.Contains("Please input your password.", session.Screen());

            LogIn("alice@example.com", "wrong");
            // The server refuses the wrong password, so the page stays and no login is stored.
            Assert.True(session.Until(() => session.Screen().Contains("The password is incorrect."), 10), session.Screen());
            Assert.IsType<LoginWithAccountPage>(FormsHost.Phone.CurrentPage);
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void LoginByEmail_UnknownOrLockedAccount_ShowsTheirMessages()
        {
            // The lambda locks the second seeded member, whose login later shows the locked
            // message. An unknown address gets the general message, not one that names the address
            // as unknown.
            session.ServerUp(seed => seed["members"][1]["Status"] = "LOCKED");
            OpenLoginWithAccount();
            LogIn("nobody@example.com", "Whatever1");
            Assert.True(session.Until(() => session.Screen().Contains("Please enter the e-mail and password of your account."), 10), session.Screen());

            LogIn("ben@example.com", "Secret123");
            Assert.True(session.Until(() => session.Screen().Contains("This account is locked. Please contact us."), 10), session.Screen());
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void LoginByMobile_CodeAndNumber_OpensTheMemberHome()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            session.Do("tap " + session.Find("[tap] MOBILE"));
            // Picker index 0 picks the first mobile code; on this form the password entry is the
            // one labelled ":".
            session.Do("type " + session.Find("[picker] Mobile code") + " 0", 100);
            session.Screen();
            session.Do("type " + session.Find("[entry] MOBILE NUMBER") + " 123456789", 100);
            session.Screen();
            session.Do("type " + session.Find("[entry] :") + " Passw0rd!", 100);
            session.Do("tap " + session.Find("[button] LOG IN"), 1000);

            session.WaitFor<HomePage>();
            Assert.Equal("C000001", App.Instance.AppSettings.CustomerNumber);
        }

        [Fact]
        public void LoginAskingForANewPassword_ChangesIt_ThenOpensTheMemberHome()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            // The seed asks this member for a new password, so the change page opens before any
            // login is stored.
            LogIn("dora@example.com", "Temp1234");
            session.WaitFor<ChangePasswordPage>();
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());

            // "newpass" breaks both the length rule and the capital-letter rule, so both messages
            // show.
            session.Do("type " + session.Find("[entry]") + " newpass", 100);
            session.Do("type " + (session.Find("CONFIRM NEW PASSWORD") + 1) + " newpass", 100);
            session.Do("tap " + session.Find("[button] SUBMIT"));
            var weak = session.Screen();
            Assert.Contains("At least 8 characters", weak);
            Assert.Contains("At least 1 capital letter", weak);

            // This time the password is strong, but its confirmation differs by one digit, which
            // only the match rule refuses.
            session.Do("type " + session.Find("[entry]") + " Newpass1!", 100);
            session.Do("type " + (session.Find("CONFIRM NEW PASSWORD") + 1) + " Newpass2!", 100);
            session.Do("tap " + session.Find("[button] SUBMIT"));
            Assert.Contains("Your passwords must match", session.Screen());

            // Only the confirmation is retyped, because the first entry still holds Newpass1!.
            session.Do("type " + (session.Find("CONFIRM NEW PASSWORD") + 1) + " Newpass1!", 100);
            session.Do("tap " + session.Find("[button] SUBMIT"), 1000);
            Assert.True(session.Until(() => session.Screen().Contains("SUCCESS"), 10), session.Screen());
            session.Do("tap " + session.Find("[button] VIEW ALL REWARDS"), 1000);
            session.WaitFor<HomePage>();
            // Signed in again with the new password, which the server no longer asks to change.
            Assert.True(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void SignInWithApple_TheSignInPageNeverCallsBack_StaysSignedOut()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("SIGN IN WITH APPLE"), 1000);
            // The Apple sign-in opens a web sheet on the test server's /apple/signin path; since
            // that page never calls back, nothing is stored.
            Assert.Contains("[web] " + session.Url + "/apple/signin", session.Screen());

            // The sheet's close icon.
            session.Do("tap " + session.Find("(CachedImage)"), 1000);
            Assert.DoesNotContain("/apple/signin", session.Screen());
            Assert.IsType<LandingPage>(FormsHost.Phone.CurrentPage);
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void FacebookLogin_OnTheLoginPageOfALoginAction_NoTokenStaysSignedOut()
        {
            session.ServerUp();
            session.StartAsGuest();
            // A notification's login action opens the login page that has the Facebook button.
            session.Do("push Action=Login", 1000);
            session.WaitFor<LoginPage>();
            int facebook = session.Find("[button] Log in with Facebook");
            // Find gives 0 for an absent label, so a nonzero value proves the Facebook button is
            // shown.
            Assert.NotEqual(0, facebook);
            session.Do("tap " + facebook, 1000);
            // Without a Facebook token, the tap leaves both the page and the stored login
            // unchanged.
            Assert.IsType<LoginPage>(FormsHost.Phone.CurrentPage);
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void MemberWithoutConsent_JoinsNow_AndTheServerKeepsTheConsent()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            LogIn("ben@example.com", "Secret123");
            session.WaitFor<ContactConsentAgreementPage>();
            // With the default seed, the consent page does not ask for a birth date.
            Assert.False(App.Instance.PreSignResponse.RequireUpdateDOB);

            session.Do("tap " + session.Find("JOIN NOW"), 1000);
            session.WaitFor<HomePage>();
            PreSignResponse after = null;
            // PreSignIn is called again on the app's loop; the async lambda sets after once the
            // call returns, and Until polls for that for up to 5.
            FormsHost.Phone.Loop.Invoke(async () => after = await WalletService.PreSignIn());
            Assert.True(session.Until(() => after != null, 5));
            // A false value shows that the server kept the consent given by JOIN NOW.
            Assert.False(after.RequireAgreeContactConsent);
        }

        [Fact]
        public void MemberAskedForABirthDate_PicksMonthAndYear_AndJoinsNow()
        {
            // A minimum age of 21 makes the consent page ask for the month and year of birth.
            session.ServerUp(seed => seed["minAgeRestriction"] = 21);
            OpenLoginWithAccount();
            LogIn("ben@example.com", "Secret123");
            session.WaitFor<ContactConsentAgreementPage>();
            Assert.Contains("You must be at least 21 years old to join.", session.Screen());

            // Picker values are zero-based indexes, so month index 3 is April and year index 10 is
            // the eleventh entry.
            session.Do("type " + session.Find("[picker] Month and year of birth-*") + " 3", 100);
            session.Do("type " + session.Find("[picker] Month and year of birth:") + " 10", 100);
            session.Do("tap " + session.Find("[button] JOIN NOW"), 1000);
            session.WaitFor<HomePage>();
            // April of the picker's 11th year, 31 years ago.
            var dob = session.ServerState.Members[1].Dob.Value;
            // Members[1] is the member who logged in. Year index 10 falls 31 years back when the
            // list starts at the minimum age: Now.Year - 21 - 10 = Now.Year - 31.
            Assert.Equal((System.DateTime.Now.Year - 31, 4), (dob.Year, dob.Month));
        }

        [Fact]
        public void LogOut_FromTheMenu_ClearsTheSessionAndShowsLogin()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            LogIn("alice@example.com", "Passw0rd!");
            session.WaitFor<HomePage>();

            session.Do("tap " + session.Find("(Home_MenuButton)"));
            session.Do("tap " + session.Find("[row] Log Out"));
            // The "!!" line is how the screen dump lists the confirmation dialog.
            Assert.Contains("!! Log out: Do you want to log out?", session.Screen());
            session.Do("tap " + session.Find("[button] Yes"), 1000);

            session.WaitFor<LandingPage>();
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void ExpiredSession_OnStart_AsksToLogInAgain()
        {
            session.ServerUp();
            OpenLoginWithAccount();
            LogIn("alice@example.com", "Passw0rd!");
            session.WaitFor<HomePage>();

            // A new server knows no token: the stored session has expired.
            session.ServerUp();
            // The second ServerUp leaves a server with no record of the stored token.
            // StartApp(fresh: false) keeps the app's stored login, so the start-up check finds it
            // expired.
            session.StartApp(fresh: false);
            Assert.True(session.Until(() => session.Screen().Contains("Your session has expired. Please log in again."), 15), session.Screen());
            session.Do("show", 500);
            // A tap outside the sheet (when the backdrop takes one) must not close it unanswered.
            int outside = session.Find("[tap] (StackLayout)");
            // Find returns 0 when no backdrop tap target is listed, and in that case the tap is
            // skipped.
            if (outside > 0)
                session.Do("tap " + outside, 500);
            // OK is the answer that closes the sheet, and it leads to the landing page with the
            // login cleared.
            session.Do("tap " + session.Find("[button] OK"), 1000);

            session.WaitFor<LandingPage>();
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void Guest_MemberOnlyTab_AsksToLogIn_ThenOpensTheTab()
        {
            session.ServerUp();
            session.StartAsGuest();

            // The tab bar takes taps 600 ms after it is built; the tab's label, then its touch overlay.
            session.Do("show", 700);
            // The touch overlay is the line after the tab's label, so the label's line plus one is
            // tapped.
            session.Do("tap " + (session.Find("My Vouchers") + 1));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            session.WaitFor<LoginWithAccountPage>();
            LogIn("alice@example.com", "Passw0rd!");
            // After login, the app opens the tab the guest asked for instead of the home page.
            session.WaitFor<VoucherListPage>();
        }

        [Fact]
        public void Guest_HeaderLogin_OpensTheLoginOptions()
        {
            session.ServerUp();
            session.StartAsGuest();

            // The header's login button: its label, under a touch overlay.
            Assert.Contains("Log in", session.Screen());
            // The first BoxView tap target is the header's login overlay.
            session.Do("tap " + session.Find("[tap] (BoxView)"));
            session.WaitFor<LandingPage>();
        }
    }
}
