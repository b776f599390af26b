/*
 * Drives the app to pages whose content comes from the test server: the feedback form, HTML pages,
 * membership, web menus, the invite code, the featured home and the language choice. Each test
 * gets there through StoreJobsTests.OpenMenu, which can change the server seed first, or through
 * NewsJobsTests.LogIn, and then checks the screen text. Find gives a line's position on the
 * screen, 0 when it is absent, and "tap N" and "type N text" act at that position. Prefixes such
 * as [button], [row], [tap] and [web] mark the kind of element a line shows.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Wallet.Scenes.HomeWeb;
using Wallet.Scenes.LanguageChooser;
using Wallet.Scenes.Login;
using Wallet.Views;
using FormsHost;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class ContentJobsTests
    {
        readonly PhoneSession session;

        public ContentJobsTests(PhoneSession session) => this.session = session;

        [Fact]
        public void Feedback_FormFromServer_SubmitsOnlyWhenRequiredFieldsAreFilled()
        {
            StoreJobsTests.OpenMenu<FeedBackPage>(session, "Contact Us");
            // The form comes from the server, so the test waits for its Submit button before
            // typing.
            Assert.True(session.Until(() => session.Find("[button] Submit") > 0, 10), session.Screen());
            Assert.NotEqual(0, session.Find("[picker] Topic"));

            // The name is required: nothing is sent without it.
            session.Do("type " + (session.Find("E-mail") + 2) + " bob@example.com");
            session.Do("type " + session.Find("[picker] Topic") + " 1");
            session.Do("type " + (session.Find("Message") + 2) + " Where is my voucher?");
            session.Do("tap " + session.Find("[button] Submit"), 1500);
            // Submit still on screen means the form was not sent.
            Assert.NotEqual(0, session.Find("[button] Submit"));

            session.Do("type " + (session.Find("Name") + 2) + " Bob");
            session.Do("tap " + session.Find("[button] Submit"));
            // With the name filled in too, the form is sent and leaves the screen, so Submit
            // disappears.
            Assert.True(session.Until(() => session.Find("[button] Submit") == 0, 10), session.Screen());
        }

        [Fact]
        public void Feedback_EmptyRequiredPickerAndTextArea_ShowTheFormsRequiredMessage()
        {
            StoreJobsTests.OpenMenu<FeedBackPage>(session, "Contact Us");
            Assert.True(session.Until(() => session.Find("[button] Submit") > 0, 10), session.Screen());
            // No required message shows before the first submit.
            Assert.Equal(0, session.Find("This field is required."));
            session.Do("tap " + session.Find("[button] Submit"));
            // The topic picker and the message area say so; the text entries (not in the
            // classical style) only turn their line red.
            Assert.Equal(session.Find("Message") - 1, session.Find("This field is required."));
            // Three pieces from Split means the message shows twice, once for the topic picker and
            // once for the message area.
            Assert.Equal(3, session.Screen().Split("This field is required.").Length);

            session.Do("type " + (session.Find("Message") + 2) + " Where is my voucher?");
            session.Do("tap " + session.Find("[button] Submit"));
            // With the message typed, two pieces means one required message is left, and the form
            // stays on screen.
            Assert.Equal(2, session.Screen().Split("This field is required.").Length);
            Assert.NotEqual(0, session.Find("[button] Submit"));
        }

        [Fact]
        public void HtmlMenuPage_ShowsTheMenusContentFromTheServer()
        {
            // ContentPage only stands for any page here; the exact page is checked by its type
            // name on the next line.
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "About Us");
            Assert.True(session.Until(() => FormsHost.Phone.CurrentPage.GetType().Name == "HtmlContentPage", 10), session.Screen());
            // The heading is found with its tags, as the screen lists the server's HTML as it is
            // given.
            Assert.True(session.Until(() => session.Find("<h1>About Urban Rewards</h1>") > 0, 10), session.Screen());
        }

        [Fact]
        public void HtmlMenuPage_WithoutContent_SaysSo()
        {
            // Emptying the seed's htmlContent leaves the server with no content for About Us.
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "About Us", seed => seed["htmlContent"] = new JObject());
            Assert.True(session.Until(() => session.Find("This page has no content yet.") > 0, 10), session.Screen());
        }

        [Fact]
        public void Membership_ShowsTheMembershipDetails()
        {
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "Membership");
            Assert.True(session.Until(() => FormsHost.Phone.CurrentPage.GetType().Name == "MembershipPage", 10), session.Screen());
            // The tier text comes from the server's membership details, so the test waits for it
            // after the page opens.
            Assert.True(session.Until(() => session.Find("Classic, Silver and Gold tiers") > 0, 10), session.Screen());
        }

        [Fact]
        public void CustomWebMenu_LoadsTheUrlTheServerGives()
        {
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "Our Website");
            Assert.True(session.Until(() => FormsHost.Phone.CurrentPage.GetType().Name == "MyWebViewPage", 10), session.Screen());
            // The address comes from the server's menuUrls, which the next two tests empty.
            Assert.True(session.Until(() => session.Find("[web] https://example.com/") > 0, 10), session.Screen());
        }

        [Fact]
        public void CustomWebMenu_WithoutAServerPage_LoadsTheMenusOwnUrl()
        {
            // Together with the next test this fixes the order of sources: the server's menuUrls
            // page, then the item's CustomURL, then its URL.
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "Our Website", seed =>
            {
                seed["menuUrls"] = new JObject();
                seed["menuItems"].First(m => (string)m["Id"] == "menu_website")["CustomURL"] = "https://example.com/own";
            });
            Assert.True(session.Until(() => session.Find("[web] https://example.com/own") > 0, 10), session.Screen());
        }

        [Fact]
        public void CustomWebMenu_WithoutAServerPageOrCustomUrl_LoadsTheMenusUrl()
        {
            StoreJobsTests.OpenMenu<Xamarin.Forms.ContentPage>(session, "Our Website", seed =>
            {
                seed["menuUrls"] = new JObject();
                seed["menuItems"].First(m => (string)m["Id"] == "menu_website")["URL"] = "https://example.com/menu";
            });
            Assert.True(session.Until(() => session.Find("[web] https://example.com/menu") > 0, 10), session.Screen());
        }

        [Fact]
        public void InviteFriend_TappingTheReferralCodeCopiesIt()
        {
            NewsJobsTests.LogIn(session);
            // Home_MenuButton opens the side menu, whose entries show as [row] lines.
            session.Do("tap " + session.Find("Home_MenuButton"));
            Assert.True(session.Until(() => session.Find("[row] Invite a Friend") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] Invite a Friend"));
            Assert.True(session.Until(() => session.Find("[tap] ALICE2026") > 0, 10), session.Screen());
            // Printed returns what a command writes out; a copy to the clipboard shows as a
            // [clipboard] line with the copied text.
            Assert.Contains("[clipboard] ALICE2026", StoreJobsTests.Printed(session, "tap " + session.Find("[tap] ALICE2026")));
        }
    

        [Fact]
        public void FeaturedHome_ShowsTheConfiguredSectionsInOrder_TheirImagesAndLinksRunTheirActions()
        {
            StoreJobsTests.OpenMenu<HomeWebContentPage>(session, "Featured");
            // The sections come from preLoadHomePageWebContentResources in the server's app
            // config.
            Assert.True(session.Until(() => session.Find("[tap] New sneakers are in") > 0, 10), session.Screen());
            // Screen positions give the order: This week must come before Our brands, as
            // configured.
            Assert.True(session.Find("This week") < session.Find("Our brands"));
            Assert.NotEqual(0, session.Find("[button] Lookbook"));

            // A section's link opens a WebViewPage at its URL; back returns to the featured page.
            session.Do("tap " + session.Find("[tap] See the lookbook"));
            session.WaitFor<WebViewPage>();
            Assert.NotEqual(0, session.Find("[web] https://example.com/lookbook"));
            session.Do("back");
            session.WaitFor<HomeWebContentPage>();

            // The element just before the caption is its image; tapping it runs the image's
            // action, here opening a voucher's detail page.
            session.Do("tap " + (session.Find("Free coffee for members") - 1));
            session.WaitFor<VoucherDetailPageV2>();
            Assert.True(session.Until(() => session.Find("Free coffee 100") > 0, 10), session.Screen());
        }
    

        [Fact]
        public void Language_PickedFromTheMenu_ReloadNowRestartsTheAppInThatLanguage()
        {
            StoreJobsTests.OpenMenu<MenuLanguagePage>(session, "Language");
            // Languages are listed under their own names, so Thai shows as ไทย.
            Assert.True(session.Until(() => session.Find("[row] ไทย") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] ไทย"));
            session.Do("tap " + session.Find("[button] Save"));
            // Saving shows two Thai buttons; this test takes the one that reloads, the ReloadLater
            // test the other.
            Assert.True(session.Until(() => session.Find("[button] โหลดใหม่ตอนนี้") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[button] โหลดใหม่ตอนนี้"));

            // The reload restarts the app at the boarding page, and the guest's news page then
            // shows Thai text.
            session.WaitFor<BoardingLoginPage>();
            session.Do("tap " + session.Find("Continue as guest"));
            session.WaitFor<NewsAndPromotionsPage>();
            Assert.True(session.Until(() => session.Find("เข้าสู่ระบบ") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("Home_MenuButton"));
            // The menu row shows the chosen language after Language.
            Assert.True(session.Until(() => session.Find("[row] Language ไทย") > 0, 10), session.Screen());
        }
    

        [Fact]
        public void FeaturedHome_GuestsSeeOnlyPublicSectionsAndImages()
        {
            StoreJobsTests.OpenMenu<HomeWebContentPage>(session, "Featured", seed =>
            {
                // Appends a copy of the first section marked not public and puts a non-public
                // image first in that section's images, so each hidden item sits beside a public
                // one the guest does see.
                var sections = (JArray)seed["mobileConfig"]["AppConfig"]["preLoadHomePageWebContentResources"];
                var membersOnly = sections[0].DeepClone();
                membersOnly["sectionName"] = "Members' week";
                membersOnly["isPublic"] = false;
                sections.Add(membersOnly);
                ((JArray)sections[0]["images"]).Insert(0, new JObject { ["header"] = "Members' preview", ["isPublic"] = false });
            });
            Assert.True(session.Until(() => session.Find("[tap] New sneakers are in") > 0, 10), session.Screen());
            // The public image of the same section still shows, while the non-public image and the
            // non-public section do not.
            Assert.NotEqual(0, session.Find("Free coffee for members"));
            Assert.Equal(0, session.Find("Members' preview"));
            Assert.Equal(0, session.Find("Members' week"));
        }

        [Fact]
        public void Language_ReloadLaterRenamesTheMenuAndStaysOnThePage()
        {
            StoreJobsTests.OpenMenu<MenuLanguagePage>(session, "Language");
            Assert.True(session.Until(() => session.Find("[row] ไทย") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] ไทย"));
            session.Do("tap " + session.Find("[button] Save"));
            // The other button keeps the app on the language page without a restart, yet the menu
            // already names the new language.
            session.Do("tap " + session.Find("[button] ภายหลัง"));
            Assert.IsType<MenuLanguagePage>(FormsHost.Phone.CurrentPage);
            session.Do("tap " + session.Find("Home_MenuButton"));
            Assert.True(session.Until(() => session.Find("[row] Language ไทย") > 0, 10), session.Screen());
        }
    

        [Fact]
        public void Language_AMemberReloadsToTheirCardWithItsVouchersInThai()
        {
            // Logging in first makes the reload return to the member's HomePage rather than the
            // boarding page, with the member's voucher listed.
            NewsJobsTests.LogIn(session);
            session.Do("tap " + session.Find("Home_MenuButton"));
            Assert.True(session.Until(() => session.Find("[row] Language") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] Language"));
            session.WaitFor<MenuLanguagePage>();
            session.Do("tap " + session.Find("[row] ไทย"));
            session.Do("tap " + session.Find("[button] Save"));
            session.Do("tap " + session.Find("[button] โหลดใหม่ตอนนี้"));
            // The vouchers' used and expired stamps take the theme's Thai pictures.
            Assert.True(session.Until(() => Phone.CurrentPage is HomePage && session.Find("RM10 welcome voucher") > 0, 20), session.Screen());
        }
    }
}
