/*
 * Tests store finding as a guest, through Find Us, the store locator and brand pages. Each test
 * goes through OpenMenu, which raises the server, starts as a guest, opens the side menu and taps
 * an entry. From there the test searches, filters and taps through lists, detail pages and maps.
 * Find returns a position in the screen dump that the tests treat as 0 when there is no match, so
 * comparing positions checks order and adding 1 reaches the element just after a match. Printed
 * captures console output to check the call and link actions; both helpers are internal static so
 * other test classes can reuse them with their own session.
 */
using System;
using System.IO;
using FormsHost;
using Newtonsoft.Json.Linq;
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
        T OpenMenu<T>(string entry) where T : Xamarin.Forms.Page => OpenMenu<T>(session, entry);

        /// <summary>
        /// With no seed callback the server starts from its default seed. The helper waits up to
        /// the limit of 10 for the menu row and fails with the screen dump if the row never
        /// appears. It returns the page WaitFor finds, so callers can go on from it.
        /// </summary>
        internal static T OpenMenu<T>(PhoneSession session, string entry, Action<JObject> seed = null) where T : Xamarin.Forms.Page
        {
            if (seed == null)
                session.ServerUp();
            else
                session.ServerUp(seed);
            session.StartAsGuest();
            session.Do("tap " + session.Find("Home_MenuButton"));
            // The row is looked up again before the tap because the menu may still be filling when
            // it opens.
            Assert.True(session.Until(() => session.Find("[row] " + entry) > 0, 10), session.Screen());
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
            // The distance text is fixed, so it changes if the store coordinates or the geolocator
            // position change.
            Assert.Contains("306.77 km", session.Screen());

            // Types the search text into the first entry on screen, then taps the element right
            // after that entry to run the search.
            session.Do("type " + session.Find("[entry]") + " Mid Valley");
            session.Do("tap " + (session.Find("[entry]") + 1), 1500);
            // A 0 here means no store of the other brand is left anywhere on screen after the
            // search.
            Assert.Equal(0, session.Find("Urban Threads"));
            Assert.NotEqual(0, session.Find("[row] Sole Street Mid Valley"));

            // Typing a single space replaces the search text so the list widens again, and
            // choosing picker value 1 then narrows it to one brand's stores.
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

            // Both numbers are tapped inside one capture, so the call and the WhatsApp link must
            // each show up in the same printed text.
            var printed = Printed(session, "tap " + session.Find("+6042224444"), "tap " + session.Find("60123000004"));
            Assert.Contains("call +6042224444", printed);
            Assert.Contains("whatsapp://send?phone=60123000004", printed);

            // The map page labels its pin as store name and address separated by " | ".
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
            // Passing the screen as the message shows which pins were drawn if the other brand's
            // store is missing.
            Assert.True(session.Find("[pin] Urban Threads Pavilion") > 0, session.Screen());
            Assert.NotEqual(0, session.Find("[pin] Sole Street Penang"));
        }

        /// <summary>
        /// Runs the commands and gives what the phone printed meanwhile (dialer, browser).
        /// </summary>
        internal static string Printed(PhoneSession session, params string[] commands)
        {
            // Console.SetOut is process-wide, so anything written while the commands run lands in
            // this capture, not only the phone's output.
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                foreach (var command in commands)
                    session.Do(command);
            }
            finally
            {
                // Restored in finally so that a failing command does not leave console output
                // swallowed for later tests.
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void StoreLocator_BrandOpensItsStoresWithMapAndDistance()
        {
            OpenMenu<StoreLocatorPage>("Stores");
            // The brand tiles are logos, in the server's order: Urban Threads, Sole Street.
            Assert.True(session.Until(() => session.Find("BrandCell_Layout") > 0, 10), session.Screen());
            // Adding 1 to the first tile's position taps the element after it, which the test
            // expects to be the second brand.
            session.Do("tap " + (session.Find("BrandCell_Layout") + 1));
            session.WaitFor<StoreDetailPage>();
            Assert.True(session.Until(() => session.Find("[row] Gurney Plaza") > 0, 10), session.Screen());
            Assert.NotEqual(0, session.Find("[pin] Sole Street | Lot G-12"));
            // The detail page must list only the chosen brand's stores, with none of the other
            // brand on screen.
            Assert.Equal(0, session.Find("Urban Threads"));
            // The expected distance is fixed text, like the one on the Find Us list.
            Assert.Contains("597.55 km", session.Screen());
        }

        [Fact]
        public void Brands_DetailOpensBrandNewsStoresAndWebsite()
        {
            OpenMenu<BrandsPage>("Brands");
            Assert.True(session.Until(() => session.Find("BrandCell_Layout") > 0, 10), session.Screen());
            // Without an offset this taps the first brand tile.
            session.Do("tap " + session.Find("BrandCell_Layout"));
            session.WaitFor<BrandDetailPage>();
            Assert.True(session.Until(() => session.Find("Urban Threads makes everyday clothing.") > 0, 10), session.Screen());

            // The lookbook tap prints the brand's website address rather than opening a page
            // inside the app.
            Assert.Contains("https://example.com/urban-threads", Printed(session, "tap " + session.Find("BrandDetail_Lookbook")));

            session.Do("tap " + session.Find("BrandDetail_StoreImage"));
            // The store image leads to Find Us limited to this brand, which the following
            // assertions check.
            session.WaitFor<FindUsPage>();
            Assert.True(session.Until(() => session.Find("[row] Urban Threads KLCC") > 0, 10), session.Screen());
            Assert.Equal(0, session.Find("[row] Sole Street"));
            // Back must return to the brand detail page so the news image can be tried next.
            session.Do("back");
            session.WaitFor<BrandDetailPage>();

            session.Do("tap " + session.Find("BrandDetail_NewsImage"));
            session.WaitFor<NewsAndPromotionsPage>();
            // Either news item is accepted, since the test only needs one of this brand's items to
            // have loaded.
            Assert.True(session.Until(() => session.Find("Year-end sale") > 0 || session.Find("App-only: free delivery") > 0, 10), session.Screen());
            // The other brand's news item must not appear on this brand's news list.
            Assert.Equal(0, session.Find("New sneakers are in"));
        }
    }
}
