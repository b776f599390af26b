using Wallet.Scenes.Login;
using Wallet.Scenes.NewSignUp;
using Wallet.Views;
using Wallet.Views.Customize;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Jobs 17 and 20 of shared/gaps/002-jobs.md: sign-up in the form that App.ProfileFormType
    /// picks (Demo in the server's config), and the multi-step sign-up.
    /// </summary>
    [Collection("Phone")]
    public class SignUpJobsTests
    {
        readonly PhoneSession session;

        public SignUpJobsTests(PhoneSession session) => this.session = session;

        void OpenSignUpForm()
        {
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Register"));
            session.WaitFor<DynamicDemoSignUpPage>();
        }

        /// <summary>
        /// Types into the entry on the line after the caption (entries show no caption of their own).
        /// </summary>
        void Type(string caption, string text)
        {
            session.Do("type " + (session.Find(caption) + 2) + " " + text, 100);
            session.Screen();
        }

        [Fact]
        public void SignUpForm_Filled_CreatesTheMemberAndSignsIn()
        {
            session.ServerUp();
            OpenSignUpForm();
            session.Screen();
            Type("FIRST NAME", "Carol");
            Type("LAST NAME", "Lim");
            Type("EMAIL", "carol@example.com");
            session.Do("type " + session.Find("[picker] Mobile code") + " 0", 100);
            session.Screen();
            session.Do("type " + session.Find("[entry] MOBILE NUMBER") + " 187654321", 100);
            session.Screen();
            Type("PASSWORD", "Hello123");
            session.Do("type " + (session.Find("CONFIRM PASSWORD") + 2) + " Hello123", 100);
            session.Screen();
            session.Do("tap " + session.Find("[button] [ ]"), 100);
            session.Screen();
            session.Do("tap " + session.Find("[button] SIGN UP"));
            session.Do("tap " + session.Find("[button] CONFIRM"), 1000);

            session.WaitFor<HomePage>();
            Assert.True(App.Instance.AppSettings.IsUserLoggedIn());
            Assert.Equal("C000004", App.Instance.AppSettings.CustomerNumber);
        }

        [Fact]
        public void SignUpForm_EmptyField_StaysWithThePagesMessage()
        {
            session.ServerUp();
            OpenSignUpForm();
            session.Do("tap " + session.Find("[button] SIGN UP"));
            Assert.Contains("This field is required.", session.Screen());
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void MultiStepSignUp_CountryThenDetails()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("SIGN UP TO JOIN THE CLUB"));
            session.WaitFor<SignUpPageStep1>();

            session.Do("tap " + session.Find("[tap] Malaysia"));
            session.Do("tap " + session.Find("[choice] Malaysia"));
            session.Do("tap " + session.Find("[button] NEXT"));
            session.WaitFor<SignUpPageStep2>();
            Assert.Equal("Malaysia", App.Instance.SignupBody.Country);
            Assert.Contains("FIRST NAME", session.Screen());
        }
    }
}
