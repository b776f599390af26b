using Wallet.Scenes.Login;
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
        public void NewsCarousel_ShowsEveryBrandsHomeNews_NextGoesToTheFollowingOne()
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("Continue as guest"));
            session.WaitFor<NewsAndPromotionsPage>();
            Assert.True(session.Until(() => session.Find("Year-end sale") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("Carousel_Nav_Right"));
            Assert.NotEqual(0, session.Find("New sneakers are in"));
            Assert.Equal(0, session.Find("App-only: free delivery"));
        }

        [Fact]
        public void MobileExclusives_ShowsOnlyTheAppOnlyOffers()
        {
            StoreJobsTests.OpenMenu<MobileExclusivesPage>(session, "Mobile Exclusives");
            Assert.True(session.Until(() => session.Find("App-only: free delivery") > 0, 10), session.Screen());
            Assert.Equal(0, session.Find("Year-end sale"));
        }
    }
}
