using Wallet.Scenes.Login;
using Wallet.Views.Pages;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class AppStartTests
    {
        readonly PhoneSession session;

        public AppStartTests(PhoneSession session) => this.session = session;

        [Fact]
        public void Start_WithNoServer_ShowsSplashThenBoardingLogin()
        {
            session.ServerDown();
            session.StartApp(fresh: true);
            Assert.IsType<StartupPage>(FormsHost.Phone.CurrentPage);
            Assert.Contains("Loading...", session.Screen());

            session.WaitFor<BoardingLoginPage>(60);
            Assert.Contains("[button] Sign in", session.Screen());
        }

        [Fact]
        public void Start_WithServer_ShowsBoardingLoginThenLanding()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            Assert.Contains("LOG IN WITH EXISTING ACCOUNT", session.Screen());
        }
    }
}
