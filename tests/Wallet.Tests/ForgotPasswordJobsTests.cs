using Wallet.Scenes.Login;
using Wallet.Scenes.LoginWithAccount;
using Wallet.Scenes.NewForgotPassword;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Jobs 21-23b of shared/gaps/002-jobs.md: forgot password by e-mail, and its result pages.
    /// </summary>
    [Collection("Phone")]
    public class ForgotPasswordJobsTests
    {
        readonly PhoneSession session;

        public ForgotPasswordJobsTests(PhoneSession session) => this.session = session;

        void RequestByEmail(string email)
        {
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            session.WaitFor<LoginWithAccountPage>();
            session.Do("tap " + session.Find("FORGOT PASSWORD"));
            session.WaitFor<NewForgotPasswordPage>();
            session.Do("type " + session.Find("[entry] :") + " " + email, 100);
            session.Do("tap " + session.Find("[button] CONTINUE"), 1000);
        }

        [Fact]
        public void ForgotPasswordByEmail_KnownAddress_ShowsTheResultPage()
        {
            session.ServerUp();
            RequestByEmail("alice@example.com");
            session.WaitFor<NewForgotPasswordFinalPage>();
        }

        [Fact]
        public void ForgotPasswordByEmail_UnknownAddress_ShowsRecordNotFound()
        {
            session.ServerUp();
            RequestByEmail("nobody@example.com");
            session.WaitFor<RecordNotFoundPage>(10);
        }
    }
}
