/*
 * Walks both sign-up routes against a freshly seeded server. One is the single-page form reached
 * through Register, built from the server's config and content; the other is the three-step
 * sign-up reached from the landing page. Entries and boxes are found by offsetting from the
 * printed number of their caption or text, and the screen is printed again after each short
 * settle. Some tests seed the server with an edited config or content to check that the form still
 * builds. Outcomes are checked on screen, in App.Instance's settings and sign-up body, and in the
 * server's members and reset tickets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Wallet.Scenes.Login;
using Wallet.Scenes.LoginWithAccount;
using Wallet.Scenes.NewForgotPassword;
using Wallet.Scenes.NewSignUp;
using Wallet.Views;
using Wallet.Views.Customize;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Sign-up in the form that App.ProfileFormType
    /// picks (Demo in the server's config), and the multi-step sign-up.
    /// </summary>
    [Collection("Phone")]
    public class SignUpJobsTests
    {
        readonly PhoneSession session;

        public SignUpJobsTests(PhoneSession session) => this.session = session;

        void OpenSignUpForm()
        {
            // Start gives a fresh device, so the boarding page shows instead of a stored session's
            // home page.
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Register"));
            session.WaitFor<DynamicDemoSignUpPage>();
        }

        /// <summary>
        /// Types into the entry on the line after the caption (entries show no caption of their own).
        /// </summary>
        void Type(string caption, string text)
        {
            // A short settle, then a fresh print, so the next lookup numbers the form as it is
            // after this entry.
            session.Do("type " + (session.Find(caption) + 2) + " " + text, 100);
            session.Screen();
        }

        [Fact]
        public void SignUpForm_AnAddressInUseIsRefused_ThenFilled_CreatesTheMemberAndSignsIn()
        {
            // Each sign-up test starts its own server, because OpenSignUpForm does not.
            session.ServerUp();
            OpenSignUpForm();
            session.Screen();
            Type("FIRST NAME", "Carol");
            Type("LAST NAME", "Lim");
            Type("EMAIL", "alice@example.com");
            // The mobile picker and number entry carry their own captions, so they are found
            // directly rather than through Type's offset.
            session.Do("type " + session.Find("[picker] Mobile code") + " 0", 100);
            session.Screen();
            session.Do("type " + session.Find("[entry] MOBILE NUMBER") + " 187654321", 100);
            session.Screen();
            Type("PASSWORD", "Hello123");
            // Find returns the first line that contains the text, and the plain PASSWORD caption
            // is printed before this one, which is why Type("PASSWORD") above reached the first
            // password entry.
            session.Do("type " + (session.Find("CONFIRM PASSWORD") + 2) + " Hello123", 100);
            session.Screen();
            // Ticks the first unchecked box on the form.
            session.Do("tap " + session.Find("[button] [ ]"), 100);
            session.Screen();
            // The marketing consent of the server's sign-up content, then one of its channels.
            session.Do("tap " + (session.Find("I agree to receive news and offers.") - 1), 100);
            session.Screen();
            session.Do("tap " + (session.Find("[tap] email") - 1), 100);
            session.Screen();
            session.Do("tap " + session.Find("[button] SIGN UP"));
            session.Do("tap " + session.Find("[button] CONFIRM"), 1000);
            // An address in use is refused with the server's message, and the form stays.
            Assert.True(session.Until(() => session.Screen().Contains("already exists"), 10), session.Screen());
            session.Do("tap " + session.Find("[button] OK"), 1000);
            // The form is still current with its entries kept, so only the e-mail is changed
            // before signing up again.
            Assert.IsType<DynamicDemoSignUpPage>(FormsHost.Phone.CurrentPage);
            Type("EMAIL", "carol@example.com");
            session.Do("tap " + session.Find("[button] SIGN UP"));
            session.Do("tap " + session.Find("[button] CONFIRM"), 1000);

            session.WaitFor<HomePage>();
            Assert.True(App.Instance.AppSettings.IsUserLoggedIn());
            // The customer number the seeded server gave the new member.
            Assert.Equal("C000004", App.Instance.AppSettings.CustomerNumber);
            var member = session.ServerState.ByEmail("carol@example.com");
            // The ticked email channel is saved as "true" and the unticked SMS channel as "false".
            Assert.Equal("true", member.ContactPreferences["email"]);
            Assert.Equal("false", member.ContactPreferences["sms"]);
        }

        [Fact]
        public void SignUpForm_MarketingElementWithoutSubviewIds_ShowsTheForm()
        {
            // Removes SubviewIds from the SignUps entry whose Field is MarketAdBoxView; Single
            // fails the setup unless there is exactly one such entry.
            session.ServerUp(seed => ((JObject)seed["mobileConfig"]["AppConfig"]["SignUps"].Single(f => (string)f["Field"] == "MarketAdBoxView")).Remove("SubviewIds"));
            OpenSignUpForm();
            Assert.Contains("I agree to receive news and offers.", session.Screen());
        }

        [Fact]
        public void SignUpForm_EmptyField_StaysWithThePagesMessage()
        {
            session.ServerUp();
            OpenSignUpForm();
            // With nothing filled in, SIGN UP shows the required-field message and no logged-in
            // session is stored.
            session.Do("tap " + session.Find("[button] SIGN UP"));
            Assert.Contains("This field is required.", session.Screen());
            Assert.False(App.Instance.AppSettings.IsUserLoggedIn());
        }

        [Fact]
        public void SignUpForm_ContentWithoutConsentSection_StillBuildsTheForm()
        {
            // Replaces the whole sign-up content with an empty object.
            session.ServerUp(seed => seed["signUpContent"] = new Newtonsoft.Json.Linq.JObject());
            OpenSignUpForm();
            // The consent box falls back to the app's own texts, and the form is built to its end.
            Assert.Contains("[button] SIGN UP", session.Screen());
        }

        /// <summary>
        /// Landing, Sign up, the country on step 1, then step 2's details with the terms agreed.
        /// </summary>
        void MultiStepDetails(string email, string mobile, bool marketing)
        {
            // Used after the test has started a server. It ends after tapping step 2's NEXT, and
            // the caller waits for whichever page follows.
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("SIGN UP TO JOIN THE CLUB"));
            session.WaitFor<SignUpPageStep1>();

            // The country field opens a choice list. The pick is checked in the app's sign-up body
            // before step 2 is filled in.
            session.Do("tap " + session.Find("[tap] Malaysia"));
            session.Do("tap " + session.Find("[choice] Malaysia"));
            session.Do("tap " + session.Find("[button] NEXT"));
            session.WaitFor<SignUpPageStep2>();
            Assert.Equal("Malaysia", App.Instance.SignupBody.Country);
            session.Screen();
            Type("FIRST NAME", "Erin");
            Type("LAST NAME", "Goh");
            session.Do("type " + session.Find("[entry] MOBILE NUMBER") + " " + mobile, 100);
            session.Screen();
            Type("EMAIL", email);
            // The terms box is printed two items before its text.
            session.Do("tap " + (session.Find("Agree to terms") - 2), 100);
            session.Screen();
            if (marketing)
            {
                session.Do("tap " + (session.Find("I agree to receive news and offers.") - 1), 100);
                session.Screen();
            }
            // The one-second settle lets the details be checked before the caller waits for step 3
            // or the existing-member page.
            session.Do("tap " + session.Find("[button] NEXT"), 1000);
        }

        [Fact]
        public void MultiStepSignUp_NewMember_SetsAPasswordFromTheEmail_ThenLogsIn()
        {
            session.ServerUp();
            MultiStepDetails("erin@example.com", "165432109", marketing: true);
            session.WaitFor<SignUpPageStep3>();
            session.Do("tap " + session.Find("[button] CREATE ACCOUNT"));
            session.Do("tap " + session.Find("[button] CONFIRM"), 1000);
            session.WaitFor<SuccessfullySignUpPage>();
            Assert.Contains("erin@example.com", session.Screen());

            var member = session.ServerState.ByEmail("erin@example.com");
            Assert.Equal("true", member.ContactPreferences["email"]);
            // The confirmation e-mail's link sets the password, as its web page would.
            var ticket = session.ServerState.ResetTickets.Single(t => t.Value == member).Key;
            using (var http = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["ticket"] = ticket, ["password"] = "Erin2026!" });
                // The form is posted to the session's server address, and only the success status
                // is checked.
                Assert.True(http.PostAsync(session.Url + "/reset-password", form).Result.IsSuccessStatusCode);
            }

            session.Do("tap " + session.Find("[button] LOGIN"));
            session.WaitFor<LoginWithAccountPage>();
            session.Screen();
            session.Do("type " + session.Find("[entry]") + " erin@example.com", 100);
            session.Screen();
            session.Do("type " + (session.Find("PASSWORD") + 1) + " Erin2026!", 100);
            session.Do("tap " + session.Find("[button] LOG IN"), 1000);
            session.WaitFor<HomePage>();
            // The app is logged in as the member that the sign-up created.
            Assert.Equal(member.CustomerNumber, App.Instance.AppSettings.CustomerNumber);
        }

        [Fact]
        public void MultiStepSignUp_DoItLater_CreatesTheMember()
        {
            session.ServerUp();
            MultiStepDetails("erin@example.com", "165432109", marketing: true);
            session.WaitFor<SignUpPageStep3>();
            // Do it later skips setting a password, yet the member still exists on the server
            // afterwards.
            session.Do("tap " + session.Find("Do it later"));
            session.Do("tap " + session.Find("[button] CONFIRM"), 1000);
            session.WaitFor<SuccessfullySignUpPage>();
            Assert.NotNull(session.ServerState.ByEmail("erin@example.com"));
        }

        [Fact]
        public void MultiStepSignUp_Step2WithoutTheRequiredFields_StaysOnTheStep()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("SIGN UP TO JOIN THE CLUB"));
            session.WaitFor<SignUpPageStep1>();
            // Step 1 moves on without a country picked; the test then checks that step 2 with
            // empty fields does not.
            session.Do("tap " + session.Find("[button] NEXT"));
            session.WaitFor<SignUpPageStep2>();

            session.Do("tap " + session.Find("[button] NEXT"), 1000);
            Assert.Contains("This field is required.", session.Screen());
            Assert.IsType<SignUpPageStep2>(FormsHost.Phone.CurrentPage);
        }

        [Fact]
        public void MultiStepSignUp_KnownEmail_ShowsTheExistingMemberPage()
        {
            session.ServerUp();
            MultiStepDetails("alice@example.com", "100000001", marketing: false);
            // An e-mail already held by a seeded member leads to the existing-member page, and its
            // option opens password recovery.
            session.WaitFor<ExistingMemberPage>();
            session.Do("tap " + session.Find("[button] WITH EMAIL / MOBILE NUMBER"));
            session.WaitFor<NewForgotPasswordPage>();
        }
    }
}
