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
    /// Jobs 21-23b of shared/gaps/002-jobs.md: forgot password by e-mail or by mobile with a
    /// one-time code, and the result pages.
    /// </summary>
    [Collection("Phone")]
    public class ForgotPasswordJobsTests
    {
        readonly PhoneSession session;

        public ForgotPasswordJobsTests(PhoneSession session) => this.session = session;

        void OpenForgotPassword()
        {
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
            session.Do("type " + session.Find("[entry] :") + " " + email, 100);
            session.Do("tap " + session.Find("[button] CONTINUE"), 1000);
        }

        void RequestByMobile(string number)
        {
            OpenForgotPassword();
            session.Do("tap " + session.Find("[tap] MOBILE"));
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
        public void ForgotPasswordByEmail_KnownAddress_ShowsTheResultPage_ThenBackToLogin()
        {
            session.ServerUp();
            RequestByEmail("alice@example.com");
            session.WaitFor<NewForgotPasswordFinalPage>();
            session.Do("tap " + session.Find("[button] BACK TO LOGIN"), 1000);
            session.WaitFor<LoginWithAccountPage>();
        }

        [Fact]
        public void ForgotPasswordByEmail_UnknownAddress_ShowsRecordNotFound()
        {
            session.ServerUp();
            RequestByEmail("nobody@example.com");
            session.WaitFor<RecordNotFoundPage>(10);
        }

        [Fact]
        public void ForgotPassword_EmptyOrInvalidEntries_AreNotSent()
        {
            session.ServerUp();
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
            string first = session.ServerState.VerificationCodes["C000001"];
            session.Do("tap " + session.Find("Send a new OTP"), 1000);
            string code = session.ServerState.VerificationCodes["C000001"];
            Assert.NotEqual(first, code);

            // A wrong code keeps the code page.
            TypeOtp(code == "111111" ? "222222" : "111111");
            session.Do("show", 1000);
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
            string first = session.ServerState.VerificationCodes["C000001"];
            session.Do("tap " + session.Find("[button] TRY AGAIN"), 1000);
            Assert.NotEqual(first, session.ServerState.VerificationCodes["C000001"]);
            session.Do("tap " + session.Find("[tap] We sent an email"));
            session.WaitFor<FeedBackPage>();
            Assert.True(session.Until(() => session.Find("[entry] : alice@example.com") > 0, 10), session.Screen());

            RequestByMobile("111111111");
            session.WaitFor<RecordNotFoundPage>(10);
            Assert.Contains("No account found", session.Screen());
            session.Do("tap " + session.Find("[button] CREATE ACCOUNT"));
            session.WaitFor<SignUpPageStep1>();
        }
    }
}
