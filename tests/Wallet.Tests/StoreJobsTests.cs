using System;
using System.IO;
using FormsHost;
using Wallet.Scenes.Login;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class StoreJobsTests
    {
        readonly PhoneSession session;

        public StoreJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// A guest opens a menu entry from the side menu and waits for its page.
        /// </summary>
        T OpenMenu<T>(string entry) where T : Xamarin.Forms.Page
        {
            session.ServerUp();
            session.Start<BoardingLoginPage>();
            session.Do("tap " + session.Find("Continue as guest"));
            session.WaitFor<NewsAndPromotionsPage>();
            session.Do("tap " + session.Find("Home_MenuButton"));
            session.Do("tap " + session.Find("[row] " + entry));
            return session.WaitFor<T>();
        }

        [Fact]
        public void FindUs_ListsStoresNearestFirst_SearchAndBrandFilterNarrowIt()
        {
            OpenMenu<FindUsPage>("Find Us");
            Assert.True(session.Until(() => session.Find("[row] Urban Threads Pavilion") > 0, 10), session.Screen());
            // Nearest first, with the distance from the geolocator's position (Singapore).
            Assert.True(session.Find("Urban Threads Pavilion") < session.Find("Sole Street Penang"));
            Assert.Contains("306.77 km", session.Screen());

            session.Do("type " + session.Find("[entry]") + " Mid Valley");
            session.Do("tap " + (session.Find("[entry]") + 1), 1500);
            Assert.Equal(0, session.Find("Urban Threads"));
            Assert.NotEqual(0, session.Find("[row] Sole Street Mid Valley"));

            session.Do("type " + session.Find("[entry]") + " ");
            session.Do("type " + session.Find("[picker]") + " 1", 1500);
            Assert.NotEqual(0, session.Find("[row] Urban Threads KLCC"));
            Assert.Equal(0, session.Find("[row] Sole Street"));
        }

        [Fact]
        public void StoreDetail_CallsAndWhatsAppsTheStore_MapShowsItsPin()
        {
            OpenMenu<FindUsPage>("Find Us");
            Assert.True(session.Until(() => session.Find("[row] Sole Street Penang") > 0, 10), session.Screen());
            session.Do("tap " + session.Find("[row] Sole Street Penang"));
            session.WaitFor<FindUsDetailPage>();

            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                session.Do("tap " + session.Find("+6042224444"));
                session.Do("tap " + session.Find("60123000004"));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("call +6042224444", printed.ToString());
            Assert.Contains("whatsapp://send?phone=60123000004", printed.ToString());

            session.Do("tap " + session.Find("[tap] (Image)"));
            session.WaitFor<MapPage>();
            Assert.NotEqual(0, session.Find("[pin] Sole Street Penang | Gurney Plaza"));
        }

        [Fact]
        public void StoresOnAMap_FullMapPinsEveryListedStore()
        {
            OpenMenu<FindUsPage>("Find Us");
            Assert.True(session.Until(() => session.Find("[row] Sole Street Penang") > 0, 10), session.Screen());
            // The full-map icon sits on the map, after its pins.
            session.Do("tap " + (session.Find("[pin] Sole Street Penang") + 1));
            session.WaitFor<MapPage>();
            Assert.True(session.Find("[pin] Urban Threads Pavilion") > 0, session.Screen());
            Assert.NotEqual(0, session.Find("[pin] Sole Street Penang"));
        }
    }
}
