/*
 * Drives the app's first screens end to end, from launch through the intro slides, boarding, guest
 * browsing and the update prompt. Each test raises the session's server, sometimes editing its
 * seed JSON through the ServerUp callback first. It then launches the app on an expected page,
 * acts through text commands, and checks the screen text or App.Instance state. Seed edits must
 * happen in that callback, before Start, to affect what the app loads at launch. All tests share
 * the "Phone" collection, so xUnit runs them one at a time against the one session and the global
 * App.Instance.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Wallet.Scenes.Introduction;
using Wallet.Scenes.Login;
using Wallet.Views;
using Wallet.Views.Customize;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Splash and load, intro slides, boarding and
    /// landing, browsing as a guest, the update prompt.
    /// </summary>
    [Collection("Phone")]
    public class StartJobsTests
    {
        /// <summary>
        /// Shared by every test in the "Phone" collection, so state left on the phone or server by
        /// one test is what the next test starts from unless it restarts.
        /// </summary>
        readonly PhoneSession session;

        public StartJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Reaches the AppConfig object under mobileConfig in the seed and edits it in place; the
        /// cast throws if either key is missing or AppConfig is not an object.
        /// </summary>
        static JObject AppConfig(JObject seed) => (JObject)seed["mobileConfig"]["AppConfig"];

        [Fact]
        public void Start_LoadsTheServersSettingsConfigAndPublicMenus()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();

            // These checks read App.Instance after Start has returned, so they only hold once the
            // launch load has completed.
            Assert.Contains("Malaysia", App.Instance.AppSettings.MobileSettings.CountryCodes);
            Assert.NotEmpty(App.Instance.SignUpFields);
            Assert.Equal("The password is incorrect.", Helpers.Message.LoginWrongCredentials);
            Assert.Contains(App.Instance.MenuItems, m => m.Id == "menu_news");
            // As a guest, the news menu is present but the points menu is not.
            Assert.DoesNotContain(App.Instance.MenuItems, m => m.Id == "menu_points");
        }

        [Fact]
        public void IntroV4_NextThenGetStarted_OpensBoarding()
        {
            session.ServerUp(seed =>
            {
                AppConfig(seed)["AllowShowingInstructionPage"] = true;
                // Two section slides, each with a header and a skip button; the screen shows
                // headers in upper case, as the next assertion expects.
                AppConfig(seed)["preLoadInstructionPages"] = JArray.Parse(
                    "[{'IsPageSection': true, 'PageSectionHeader': 'Collect points', 'PageSectionSkipButton': true},"
                    + " {'IsPageSection': true, 'PageSectionHeader': 'Redeem rewards', 'PageSectionSkipButton': true}]");
            });
            session.Start<IntroductionPageV4>();
            Assert.Contains("COLLECT POINTS", session.Screen());

            // NEXT moves to the second slide, whose button reads GET STARTED instead, and that
            // button leads on to boarding.
            session.Do("tap " + session.Find("[button] NEXT"));
            Assert.Contains("REDEEM REWARDS", session.Screen());
            session.Do("tap " + session.Find("[button] GET STARTED"));
            session.WaitFor<BoardingLoginPage>();
        }

        [Fact]
        public void IntroV4_SlideWithoutHeading_ShowsItsDescription()
        {
            session.ServerUp(seed =>
            {
                AppConfig(seed)["AllowShowingInstructionPage"] = true;
                // One slide with a description and no header, to check that the description text
                // is what appears.
                AppConfig(seed)["preLoadInstructionPages"] = JArray.Parse(
                    "[{'IsPageSection': true, 'PageSectionDescription': 'Collect points as you shop', 'PageSectionSkipButton': true}]");
            });
            session.Start<IntroductionPageV4>();
            // Until polls the condition with a limit of 10; the second Assert argument puts the
            // current screen text into the failure message.
            Assert.True(session.Until(() => session.Screen().Contains("Collect points as you shop"), 10), session.Screen());
        }

        [Fact]
        public void IntroV2_Skip_OpensBoarding_AndFirstTimeIntroShowsOnce()
        {
            session.ServerUp(seed =>
            {
                AppConfig(seed)["AllowShowingInstructionPage"] = true;
                AppConfig(seed)["AllowShowingInstructionPageFirstTime"] = true;
                // AllowShowingInstructionPageFirstTime together with two ContentURL pages brings
                // up the V2 intro.
                AppConfig(seed)["preLoadInstructionPages"] = JArray.Parse("[{'ContentURL': ''}, {'ContentURL': ''}]");
            });
            session.Start<IntroductionPageV2>();
            session.Do("tap " + session.Find("[button] SKIP"));
            session.WaitFor<BoardingLoginPage>();

            // Restarting without a fresh state must go straight to boarding, which shows the
            // first-time intro is not shown again after SKIP.
            session.StartApp(fresh: false);
            session.WaitFor<BoardingLoginPage>();
        }

        [Fact]
        public void Boarding_Register_OpensTheSignUpFormOfTheProfileFormType()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Register"));
            session.WaitFor<DynamicDemoSignUpPage>();
            // The sign-up form must include a confirm-password field.
            Assert.Contains("CONFIRM PASSWORD", session.Screen());
        }

        [Fact]
        public void Landing_ContinueAsGuest_BrowsesThePublicHomeAndMenu()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            // Without a tag prefix Find matches plain screen text rather than a button label.
            session.Do("tap " + session.Find("CONTINUE AS GUEST"));
            session.WaitFor<NewsAndPromotionsPage>();
            Assert.True(session.Until(() => session.Screen().Contains("Year-end sale"), 10), session.Screen());

            session.Do("tap " + session.Find("(Home_MenuButton)"));
            var menu = session.Screen();
            // A guest's menu offers Log In and has no account entry.
            Assert.Contains("[row] Log In", menu);
            Assert.DoesNotContain("My Account", menu);
        }

        [Fact]
        public void NewerVersionInSettings_PromptsForTheUpdate_OkOpensTheStore()
        {
            // Sets the Android version in the server settings to one the test expects to be newer
            // than the app's.
            session.ServerUp(seed => seed["settings"]["versionAndroid"] = "9.0");
            session.Start<BoardingLoginPage>();
            Assert.True(session.Until(() => session.Screen().Contains("!! New version"), 10), session.Screen());

            session.Do("tap " + session.Find("[button] OK"));
            Assert.DoesNotContain("!! New version", session.Screen());
            // Tapping OK also clears the App's needCheckingUpdate flag, besides closing the
            // prompt.
            Assert.False(App.Instance.needCheckingUpdate);
        }
    }
}
