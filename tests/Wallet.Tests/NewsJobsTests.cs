/*
 * Checks the news carousel, the mobile-exclusives page, the message inbox, push-notification
 * actions and news articles. LogIn is internal and static, so other test classes can call it; it
 * starts the server, signs in the seeded e-mail member and waits for the home menu button. Guest
 * tests reach their page through StoreJobsTests.OpenMenu, which can take a seed change. Find
 * matches text within a line, and its result also indexes Screen().Split('\n'), which the badge
 * check relies on.
 */
using Wallet.Scenes.Login;
using Wallet.Scenes.NewsListing;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class NewsJobsTests
    {
        readonly PhoneSession session;

        public NewsJobsTests(PhoneSession session) => this.session = session;

        [Fact]
        public void NewsCarousel_ShowsEveryBrandsHomeNews_NextShowsEachInTurn()
        {
            // No auto-slide while the arrow is tapped.
            session.ServerUp(seed => seed["mobileConfig"]["AppConfig"]["CarouselAutoSlideInterval"] = 600);
            session.StartAsGuest();
            // Once the carousel lists its news, five taps of the right arrow go once round the
            // three items and then two more, which shows that the order wraps.
            Assert.True(session.Until(() => session.Find("Year-end sale") > 0, 10), session.Screen());
            // The page moves an end item to the other end; the carousel keeps the shown one.
            foreach (var news in new[] { "New sneakers are in", "Back to school", "Year-end sale", "New sneakers are in", "Back to school" })
            {
                session.Do("tap " + session.Find("Carousel_Nav_Right"));
                // Each item has up to 2 to appear, and the failure message names the one that is
                // missing.
                Assert.True(session.Until(() => session.Find(news) > 0, 2), news + " not shown: " + session.Screen());
            }
            // The app-only offer never appears in the carousel.
            Assert.Equal(0, session.Find("App-only: free delivery"));
        }

        [Fact]
        public void MobileExclusives_ShowsOnlyTheAppOnlyOffers()
        {
            StoreJobsTests.OpenMenu<MobileExclusivesPage>(session, "Mobile Exclusives");
            Assert.True(session.Until(() => session.Find("App-only: free delivery") > 0, 10), session.Screen());
            // The general year-end news is left out of this page.
            Assert.Equal(0, session.Find("Year-end sale"));
        }

        /// <summary>
        /// Alice logs in by e-mail from the welcome screen and reaches her home page.
        /// </summary>
        internal static void LogIn(PhoneSession session)
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("[button] Sign in"));
            session.WaitFor<LandingPage>();
            session.Do("tap " + session.Find("LOG IN WITH EXISTING ACCOUNT"));
            // This helper waits for the PASSWORD label rather than for the page type, and it gives
            // the home page up to 20 to appear.
            Assert.True(session.Until(() => session.Find("PASSWORD") > 0, 10), session.Screen());
            session.Do("type " + session.Find("[entry]") + " alice@example.com");
            session.Do("type " + (session.Find("PASSWORD") + 1) + " Passw0rd!");
            session.Do("tap " + session.Find("[button] LOG IN"));
            Assert.True(session.Until(() => session.Find("Home_MenuButton") > 0, 20), session.Screen());
        }

        [Fact]
        public void Inbox_TappingAMessageExpandsAndReadsIt_BadgeGoesDown_ItsButtonRunsTheAction()
        {
            LogIn(session);
            session.Do("tap " + session.Find("Home_MenuButton"));
            Assert.True(session.Until(() => session.Find("[row] Messages") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] Messages"));
            session.WaitFor<MessageInboxPage>();
            Assert.True(session.Until(() => session.Find("[row] Welcome to Urban Rewards") > 0 && session.Find("[row] Double points weekend") > 0, 10), session.Screen());
            // The header's unread badge, above the page's title.
            int badge = session.Find("[row] Double points weekend") - 2;
            Assert.EndsWith(". 2", session.Screen().Split('\n')[badge]);

            session.Do("tap " + session.Find("[row] Double points weekend"));
            // Expanding a message marks it read, so the count drops to 1, and the expanded message
            // shows its date.
            Assert.True(session.Until(() => session.Screen().Split('\n')[badge].EndsWith(". 1"), 10), session.Screen());
            Assert.Contains("12/05/2026", session.Screen());

            session.Do("tap " + session.Find("[row] Welcome to Urban Rewards"));
            // The two leading spaces restrict the match to the action's indented line under the
            // expanded message.
            Assert.True(session.Until(() => session.Find("  [tap] See the store") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("  [tap] See the store"));
            session.WaitFor<FindUsDetailPage>();
            Assert.True(session.Until(() => session.Find("Sole Street Penang") > 0, 10), session.Screen());
        }

        [Fact]
        public void PushNotification_OpensTheScreenOfItsAction()
        {
            LogIn(session);
            // A code that no store has leaves the store list shown, and nothing fails.
            Assert.DoesNotContain("Exception", StoreJobsTests.Printed(session, "push Action=FindUs StoreCode=S999", "show"));
            Assert.IsType<StoreLocatorPage>(FormsHost.Phone.CurrentPage);

            session.Do("push Action=FindUs StoreCode=S002");
            session.WaitFor<FindUsDetailPage>();
            Assert.True(session.Until(() => session.Find("Urban Threads Pavilion") > 0, 10), session.Screen());

            session.Do("push Action=Message");
            session.WaitFor<MessageInboxPage>();

            // The brand code opens that brand's news page, which lists the sneakers news.
            session.Do("push Action=BrandsNews BrandCode=SS");
            session.WaitFor<NewsAndPromotionsPage>();
            Assert.True(session.Until(() => session.Find("New sneakers are in") > 0, 10), session.Screen());
        }

        [Fact]
        public void NewsListing_ArticleButtonRunsItsAction()
        {
            LogIn(session);
            session.Do("tap " + session.Find("Home_MenuButton"));
            Assert.True(session.Until(() => session.Find("[row] Latest News") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] Latest News"));
            // Each row lists the article's date before its title.
            Assert.True(session.Until(() => session.Find("[row] 2026-12-03 New sneakers are in") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] 2026-12-03 New sneakers are in"));
            Assert.True(session.Until(() => session.Find("[button] MORE FROM SOLE STREET") > 0, 10), session.Screen());
            Assert.NotEqual(0, session.Find("The spring collection at Sole Street"));
            session.Do("tap " + session.Find("[button] MORE FROM SOLE STREET"));
            session.WaitFor<NewsAndPromotionsPage>();
            Assert.True(session.Until(() => session.Find("New sneakers are in") > 0, 10), session.Screen());
            // Because the year-end news is absent, the page opened by the button is not the full
            // news list.
            Assert.Equal(0, session.Find("Year-end sale"));
        }
    

        [Fact]
        public void NewsArticle_GetTheVoucherOpensTheVoucherDetails()
        {
            StoreJobsTests.OpenMenu<NewsListingPage>(session, "Latest News");
            Assert.True(session.Until(() => session.Find("[row] 2026-12-01 Year-end sale") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] 2026-12-01 Year-end sale"));
            Assert.True(session.Until(() => session.Find("[button] GET THE VOUCHER") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[button] GET THE VOUCHER"));
            session.WaitFor<VoucherDetailPageV2>();
            Assert.True(session.Until(() => session.Find("Free coffee") > 0, 10), session.Screen());
            Assert.NotEqual(0, session.Find("[button] LOGIN TO REDEEM"));
        }
    

        [Fact]
        public void NewsArticle_MembersOnlyActionIsGreyedForGuestsAndDoesNothing()
        {
            StoreJobsTests.OpenMenu<NewsListingPage>(session, "Latest News", seed =>
            {
                // The first article on the first listing page becomes members-only, with its own
                // denied label, which the button shows in capitals.
                var article = seed["newsListing"]["menu_newslisting_page1"][0];
                article["isActionMemberAccessed"] = true;
                article["actionAccessDeniedLabel"] = "Log in to get the voucher";
            });
            Assert.True(session.Until(() => session.Find("[row] 2026-12-01 Year-end sale") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] 2026-12-01 Year-end sale"));
            Assert.True(session.Until(() => session.Find("[button] LOG IN TO GET THE VOUCHER") > 0, 10), session.Screen());
            // The greyed button is tapped anyway, and after a 1500 pause the page is still
            // NewsDetailPage.
            session.Do("tap " + session.Find("[button] LOG IN TO GET THE VOUCHER"), 1500);
            Assert.IsType<NewsDetailPage>(FormsHost.Phone.CurrentPage);
        }
    }
}
