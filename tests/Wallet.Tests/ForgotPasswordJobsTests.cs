/*
 * Drives the phone app through its forgot-password flows against a test server and checks both
 * what the screen lists and what the server recorded. OpenForgotPassword walks from the boarding
 * page to the new forgot-password page. RequestByEmail and RequestByMobile call it and then fill
 * in and submit the form, so each request begins again from the boarding page. Every test calls
 * ServerUp first, then reads reset tickets, verification codes and member passwords from
 * session.ServerState. Find gives the line of a label in the screen dump, or 0 when the label is
 * absent, so a field listed right after its label is reached by adding one.
 */
using System.Collections.Generic;
using System.Net.Http;
using Wallet.CustomWebView;
using Wallet.Scenes.Login;
using Wallet.Scenes.LoginWithAccount;
using Wallet.Scenes.NewForgotPassword;
using Wallet.Scenes.NewSignUp;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Forgot password by e-mail or by mobile with a
    /// one-time code, and the result pages.
    /// </summary>
    [Collection("Phone")]
    public class ForgotPasswordJobsTests
    {
        /// <summary>
        /// The one PhoneSession shared by the "Phone" collection; xUnit runs that collection's
        /// tests one at a time, so no other test drives the phone while this one runs.
        /// </summary>
        readonly PhoneSession session;

        public ForgotPasswordJobsTests(PhoneSession session) => this.session = session;

        void OpenForgotPassword()
        {
            // Each tap is followed by WaitFor on the page it should open, because Find reads the
            // current screen and would otherwise search the previous page for the next label.
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            session.WaitFor<LoginWithAccountPage>();
            session.Do("tap " + session.Find("FORGOT PASSWORD"));
            session.WaitFor<NewForgotPasswordPage>();
        }

        void RequestByEmail(string email)
        {
            OpenForgotPassword();
            // On this page the e-mail entry is the one labelled ":". The number after a command is
            // a pause in milliseconds, and it is longer after CONTINUE because that tap sends the
            // request.
            session.Do("type " + session.Find("[entry] :") + " " + email, 100);
            session.Do("tap " + session.Find("[button] CONTINUE"), 1000);
        }

        void RequestByMobile(string number)
        {
            OpenForgotPassword();
            session.Do("tap " + session.Find("[tap] MOBILE"));
            // Typing a number into a picker selects by zero-based index, so 0 picks the first
            // mobile code.
            session.Do("type " + session.Find("[picker] Mobile code") + " 0", 100);
            session.Screen();
            session.Do("type " + session.Find("[entry] MOBILE NUMBER") + " " + number, 100);
            session.Do("tap " + session.Find("[button] CONTINUE"), 1000);
        }

        /// <summary>
        /// Types the code into the page's six one-digit boxes.
        /// </summary>
        void TypeOtp(string code)
        {
            int first = session.Find("[entry]");
            for (int i = 0; i < code.Length; i++)
                session.Do("type " + (first + i) + " " + code[i], 100);
        }

        [Fact]
        public void ForgotPasswordByEmail_TheEmailedLinkSetsTheNewPassword_ThenLogin()
        {
            session.ServerUp();
            RequestByEmail("alice@example.com");
            session.WaitFor<NewForgotPasswordFinalPage>();

            // The member opens the e-mail's link in a browser and sets a new password there.
            var ticket = Assert.Single(session.ServerState.ResetTickets).Key;
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["ticket"] = ticket, ["password"] = "Fresh123!" });
            // The POST goes to the test server at session.Url without passing through the app;
            // .Result waits for the reply, so the password is set before the app's login is tried.
            using (var browser = new HttpClient())
                Assert.True(browser.PostAsync(session.Url + "/reset-password", form).Result.IsSuccessStatusCode);

            // Back from the result page to the login page.
            session.Do("tap " + session.Find("[button] BACK TO LOGIN"), 1000);
            session.WaitFor<LoginWithAccountPage>();
            session.Do("type " + session.Find("[entry]") + " alice@example.com", 100);
            // On this page the password entry is the line right after the PASSWORD label.
            session.Do("type " + (session.Find("PASSWORD") + 1) + " Fresh123!", 100);
            session.Do("tap " + session.Find("[button] LOG IN"));
            session.WaitFor<HomePage>();
        }

        [Fact]
        public void OldForgotPasswordPage_TheEmailedPasswordLogsIn()
        {
            session.ServerUp();
            // On a guest session, a Login push action opens the older LoginPage, whose link leads
            // to ForgotPasswordPage instead of the new flow.
            session.StartAsGuest();
            session.Do("push Action=Login", 1000);
            session.WaitFor<LoginPage>();
            session.Do("tap " + session.Find("Forgot password?"));
            session.WaitFor<ForgotPasswordPage>();
            session.Do("type " + session.Find("[entry]") + " alice@example.com", 100);
            // This taps the line after the e-mail entry, which sends the request; Until then polls
            // for up to 10 for the confirmation, and the screen dump is the failure message.
            session.Do("tap " + (session.Find("[entry]") + 1), 1000);
            Assert.True(session.Until(() => session.Find("Password has been sent to your email.") > 0, 10), session.Screen());

            // The password the e-mail holds.
            string password = session.ServerState.ByEmail("alice@example.com").Password;
            // The seeded password differs from the new one, so this shows that the request
            // replaced the password on the server.
            Assert.NotEqual("Passw0rd!", password);
            session.Do("tap " + session.Find("[button] Back to login"), 1000);
            session.WaitFor<LoginPage>();
            session.Do("type " + session.Find("[entry]") + " alice@example.com", 100);
            // The old login page labels its field "Password" in mixed case, unlike the new page.
            session.Do("type " + (session.Find("Password") + 1) + " " + password, 100);
            session.Do("tap " + session.Find("[button] Log in"));
            session.WaitFor<HomePage>();
        }

        [Fact]
        public void ForgotPasswordByEmail_UnknownAddress_ShowsRecordNotFound()
        {
            session.ServerUp();
            RequestByEmail("nobody@example.com");
            // An unknown address leads to a result page, not to a message on the form.
            session.WaitFor<RecordNotFoundPage>(10);
        }

        [Fact]
        public void ForgotPassword_EmptyOrInvalidEntries_AreNotSent()
        {
            session.ServerUp();
            // An address without a domain fails the form's own check. With the mobile tab left
            // empty, CONTINUE gives a second message. The page type and the empty code list then
            // show that no mobile request reached the server.
            RequestByEmail("alice");
            Assert.Contains("Invalid email.", session.Screen());
            session.Do("tap " + session.Find("[tap] MOBILE"));
            session.Do("tap " + session.Find("[button] CONTINUE"), 1000);
            Assert.Contains("Please input your mobile information.", session.Screen());
            Assert.IsType<NewForgotPasswordPage>(FormsHost.Phone.CurrentPage);
            Assert.Empty(session.ServerState.VerificationCodes);
        }

        [Fact]
        public void ForgotPasswordByMobile_TheTextedCode_OpensThePasswordPage_ThenLogin()
        {
            session.ServerUp();
            RequestByMobile("123456789");
            session.WaitFor<OtpPage>();
            // The server keeps codes by customer number, and the typed mobile number belongs to
            // that customer in the seed.
            string first = session.ServerState.VerificationCodes["C000001"];
            // A new code replaces the old one under the same key, so the two reads differ.
            session.Do("tap " + session.Find("Send a new OTP"), 1000);
            string code = session.ServerState.VerificationCodes["C000001"];
            Assert.NotEqual(first, code);

            // A wrong code keeps the code page, with the server's message.
            TypeOtp(code == "111111" ? "222222" : "111111");
            Assert.True(session.Until(() => session.Find("The verification code is incorrect") > 0, 10), session.Screen());
            Assert.IsType<OtpPage>(FormsHost.Phone.CurrentPage);

            TypeOtp(code);
            var web = session.WaitFor<HybridWebViewPageCS>(10);
            Assert.Contains("/reset-password?ticket=", session.Screen());

            // The password page's script tells the app when the password is set.
            FormsHost.Phone.Loop.Invoke(() => ((MyHybridWebView)web.Content).InvokeAction("done"));
            session.WaitFor<LoginWithAccountPage>();
        }

        [Fact]
        public void ResultPages_TryAgainContactUsAndCreateAccount()
        {
            session.ServerUp();
            RequestByEmail("alice@example.com");
            session.WaitFor<NewForgotPasswordFinalPage>();
            // Trying again sends another password link.
            session.Do("tap " + session.Find("[button] TRY AGAIN"), 1000);
            // Two tickets now exist: one from the first request and one from the retry.
            Assert.Equal(2, session.ServerState.ResetTickets.Count);
            // The "We sent an email" text is a tap target; it opens the feedback page with the
            // member's address already filled in.
            session.Do("tap " + session.Find("[tap] We sent an email"));
            session.WaitFor<FeedBackPage>();
            Assert.True(session.Until(() => session.Find("[entry] : alice@example.com") > 0, 10), session.Screen());

            // RequestByMobile starts again from the boarding page. This number has no account, so
            // the result page offers sign-up.
            RequestByMobile("111111111");
            session.WaitFor<RecordNotFoundPage>(10);
            Assert.Contains("No account found", session.Screen());
            session.Do("tap " + session.Find("[button] CREATE ACCOUNT"));
            session.WaitFor<SignUpPageStep1>();
        }
    }
}
