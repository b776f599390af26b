/*
 * Checks stock lookup by product code. A scanned or keyed code opens the stock page, which lists
 * stores and their counts per size. A store row opens a map at the store's position, and an
 * unknown code is reported. Each test logs in on a freshly seeded server and opens Scan for Sizes
 * from the side menu; codes are entered by typing into the camera item. One test switches the
 * current culture to a comma decimal separator around the map tap and restores it afterwards.
 */
using System.Globalization;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class ScanJobsTests
    {
        readonly PhoneSession session;

        public ScanJobsTests(PhoneSession session) => this.session = session;

        [Fact]
        public void ScanForSizes_TypedCodeShowsStockByStore()
        {
            Member.LogIn(session);
            Member.Open<ScanForSizePage>(session, "Scan for Sizes");
            session.Do("type " + session.Find("[camera]") + " 8880001", 1500);
            session.WaitFor<StockInfoPage>();
            // The stock page fills in after it opens, so the wait is for a store row and not only
            // for the page.
            Assert.True(session.Until(() => session.Find("[row] Sole Street Penang") > 0, 10), session.Screen());
            var screen = session.Screen();
            Assert.Contains("Running shoes", screen);
            // Each store row shows, in brackets, its count for the size the page shows first.
            Assert.Contains("[row] Sole Street Mid Valley [ 4 ]", screen);
            Assert.Contains("[row] Sole Street Penang [ 1 ]", screen);

            // Another size lists the stores that hold that size.
            session.Do("tap " + session.Find("[tap] 40"));
            screen = session.Screen();
            Assert.Contains("[row] Sole Street Penang [ 2 ]", screen);
            Assert.DoesNotContain("Sole Street Mid Valley", screen);
        }

        [Fact]
        public void ScanForSizes_StoreRowOpensItsMap_OnAPhoneWithDecimalCommas()
        {
            Member.LogIn(session);
            // Find Us asks for the location permission that maps need.
            Member.Open<FindUsPage>(session, "Find Us");
            Member.Open<ScanForSizePage>(session, "Scan for Sizes");
            session.Do("type " + session.Find("[camera]") + " 8880001", 1500);
            session.WaitFor<StockInfoPage>();
            Assert.True(session.Until(() => session.Find("[row] Sole Street Penang") > 0, 10), session.Screen());
            // A copy of the invariant culture with only the decimal separator changed. The
            // original culture is restored in finally, so later tests sharing the session run
            // under it even when the wait fails.
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = comma;
            try
            {
                // The comma culture is in effect only while the row is tapped and the map page
                // opens.
                session.Do("tap " + session.Find("[row] Sole Street Penang"));
                session.WaitFor<MapPage>();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            // The store's own position (5.4371, 100.3097), not "5" and "4371".
            Assert.True(session.Find("[pin] Sole Street | ") > 0, session.Screen());
            Assert.Contains("(5.437", session.Screen());
        }

        [Fact]
        public void ScanForSizes_UnknownCodeIsReported_KeyboardEntryFindsTheProduct()
        {
            Member.LogIn(session);
            Member.Open<ScanForSizePage>(session, "Scan for Sizes");
            // A code the server does not know gives a message on the scanner instead of the stock
            // page.
            session.Do("type " + session.Find("[camera]") + " 0000000", 1500);
            Assert.Contains("Product not found", session.Screen());
            session.Do("tap " + session.Find("[button] OK"));

            // The keyboard icon offers an entry for the same code, and Check stock reaches the
            // stock page just as the scan does.
            session.Do("tap " + session.Find("ScanForSize_KeyboardIcon"));
            session.Do("type " + session.Find("[entry]") + " 8880001");
            session.Do("tap " + session.Find("[button] Check stock"), 1500);
            session.WaitFor<StockInfoPage>();
        }

        [Fact]
        public void ScanHistory_OpensFromTheScanner()
        {
            Member.LogIn(session);
            Member.Open<ScanForSizePage>(session, "Scan for Sizes");
            session.Do("tap " + session.Find("Scan history"));
            // The history page is matched by its class name, as the menu pages are in Member.Open.
            Assert.True(session.Until(() => FormsHost.Phone.CurrentPage?.GetType().Name == "ScanHistoryPage", 10), session.Screen());
            // The first commit's history view model reads no store: the page shows its empty state.
            Assert.Contains("No scans yet", session.Screen());
        }
    }
}
