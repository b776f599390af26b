using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FormsHost;
using Wallet.Models.Network;
using Wallet.Scenes.Login;
using Wallet.Scenes.MyAccount;
using Wallet.Scenes.MyBenifits;
using Wallet.Scenes.MyPoints;
using Wallet.Scenes.MyTransactions;
using Wallet.Scenes.StoredValueAccountDetail;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// The seeded member signed in, as the login pages leave the session, on a fresh server.
    /// </summary>
    static class SignedIn
    {
        /// <summary>
        /// Without a seed edit the server reads seed.json as is; either way ServerUp stops any
        /// running server first, so each test starts on fresh server state.
        /// </summary>
        public static HomePage Start(PhoneSession session, Action<Newtonsoft.Json.Linq.JObject> seed = null)
        {
            if (seed == null)
                session.ServerUp();
            else
                session.ServerUp(seed);
            session.Start<BoardingLoginPage>();
            Task<LoginResponse> login = null;
            // The login task is created on the main loop, and Until keeps running that loop until
            // it completes, so the request and its continuations can progress.
            Phone.Loop.Invoke(() => login = WalletService.LoginTask("alice@example.com", "Passw0rd!", ""));
            session.Until(() => login != null && login.IsCompleted);
            Phone.Loop.Invoke(() =>
            {
                // Result is read only after IsCompleted; a faulted login throws here rather than
                // hanging.
                App.Instance.AppSettings.UserInfo = login.Result;
                App.Instance.ShowLoggedInHomePage();
            });
            var home = session.WaitFor<HomePage>();
            // The page appears before the member's name is filled in, so the test also waits for
            // the name.
            session.Until(() => session.Screen().Contains("ALICE TAN"), 10);
            return home;
        }

        /// <summary>
        /// Taps the first item whose line holds the text, then waits for page T.
        /// </summary>
        public static T Tap<T>(PhoneSession session, string text) where T : Xamarin.Forms.Page
        {
            // Settled gives 0 when the text never appears in time, and the assert then prints the
            // whole screen.
            int n = Settled(session, text);
            Assert.True(n > 0, text + " not on screen: " + session.Screen());
            session.Do("tap " + n);
            return session.WaitFor<T>(10);
        }

        /// <summary>
        /// Waits until the screen holds the text and has stopped changing (rows still loading move
        /// the others), then gives the number of the item that holds it.
        /// </summary>
        public static int Settled(PhoneSession session, string text, int seconds = 10)
        {
            // Holds the previous print; the loop stops only when two prints in a row match and the
            // text is found. Prints A, B, B with the text in B stop on the third pass.
            string last = null;
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
            {
                Phone.Loop.Run(() => false, TimeSpan.FromMilliseconds(400));
                Phone.Refresh();
                string screen = session.Screen();
                if (screen == last && session.Find(text) > 0)
                    break;
                last = screen;
            }
            // When time runs out, the number comes from the last screen as it is, which may be 0.
            return session.Find(text);
        }

        /// <summary>
        /// Opens a tab of the bottom bar by its title (the tap target follows the title).
        /// </summary>
        public static T Tab<T>(PhoneSession session, string title) where T : Xamarin.Forms.Page
        {
            // The bar takes taps 600 ms after it is built.
            session.Until(() => false, 1);
            var lines = session.Screen().Split('\n');
            int n = 0;
            // Every line is checked, so the last line ending with ". title" wins. For "7. My
            // Account" n is 7 and the tap goes to 8; int.Parse throws if the text before the first
            // dot is not a number.
            foreach (var line in lines)
                if (line.EndsWith(". " + title))
                    n = int.Parse(line.Substring(0, line.IndexOf('.')));
            Assert.True(n > 0, title + " tab not on screen");
            session.Do("tap " + (n + 1));
            return session.WaitFor<T>(10);
        }
    }

    /// <summary>
    /// xUnit gives every class in this collection the same PhoneSession and runs them one after
    /// another.
    /// </summary>
    [Collection("Phone")]
    public class AccountJobsTests
    {
        readonly PhoneSession session;

        public AccountJobsTests(PhoneSession session) => this.session = session;

        [Fact]
        public void Home_ShowsTheMembersCard_AndFlipsToTheOneTimeCode()
        {
            SignedIn.Start(session);
            // "[row]" marks a list row in the phone's print.
            Assert.Contains("[row]", session.Screen());

            // Tapping the card flips it to the one-time code; the tap settles for 1.5 s before
            // polling for the code.
            session.Do("tap " + session.Find("ALICE TAN"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("M00000001-"), 10), session.Screen());

            // With the server gone, the next turn to the code shows the error and the app keeps running.
            session.Do("tap " + session.Find("M00000001-"), 1500);
            // The server stops after the card is turned back, so the next flip's request fails.
            session.ServerDown();
            var printed = StoreJobsTests.Printed(session, "tap " + session.Find("ALICE TAN"));
            Assert.DoesNotContain("Exception", printed);
            Assert.Contains("Something went wrong", session.Screen());
        }

        [Fact]
        public void MyAccount_ShowsPointsAndExpiry_AndItsRowsOpenTheirPages()
        {
            SignedIn.Start(session);
            SignedIn.Tab<MyAccountPage>(session, "My Account");
            Assert.True(session.Until(() => session.Screen().Contains("1,200 Points"), 10), session.Screen());
            Assert.Contains("15 Jan 2027", session.Screen());

            SignedIn.Tap<MyPointsPage>(session, "My Points");
            Assert.True(session.Until(() => session.Screen().Contains("300 points expire on 31 Mar 2027"), 10), session.Screen());
            Assert.Contains("Birthday bonus", session.Screen());
            Assert.Contains("Purchase R-1001", session.Screen());
            // "Use points" opens the voucher list.
            Phone.Loop.Invoke(() => new MyPointsViewModel().BtnUsePoints_Clicked(null, null));
            session.WaitFor<VoucherListPage>(10);

            SignedIn.Tab<MyAccountPage>(session, "My Account");
            SignedIn.Tap<MyBenifitsPage>(session, "My Benefits");
            Assert.True(session.Until(() => session.Screen().Contains("Free alteration One free alteration each month"), 10), session.Screen());
        }

        [Fact]
        public void MyAccount_MemberWithoutAnyExpiry_ShowsTheSummary()
        {
            SignedIn.Start(session, seed =>
            {
                // The seeded member gets no point expiries and no expiry date, and the
                // points-and-voucher section is switched on with order 5, so the page must build
                // its summary without any expiry.
                seed["members"][0]["PointExpiries"] = new Newtonsoft.Json.Linq.JArray();
                seed["members"][0]["ExpiryDate"] = null;
                seed["mobileConfig"]["AppConfig"]["myAccountMenuTab"]["memberPointVoucherSection"] =
                    Newtonsoft.Json.Linq.JObject.Parse("{'ShowSection': true, 'OrderSection': 5}");
            });
            SignedIn.Tab<MyAccountPage>(session, "My Account");
            Assert.True(session.Until(() => session.Screen().Contains("Vouchers:"), 10), session.Screen());
            Assert.Contains("1,200 Points", session.Screen());
        }

        [Fact]
        public void StoredValue_ListsTheAccountsTransactions()
        {
            SignedIn.Start(session);
            SignedIn.Tab<MyAccountPage>(session, "My Account");
            // Waits until the stored-value row appears before Tap, which then also waits for the
            // screen to settle.
            session.Until(() => session.Find("Gift Card: MYR 80.50") > 0, 10);
            SignedIn.Tap<StoredValueAccountDetailPage>(session, "Gift Card: MYR 80.50");
            Assert.True(session.Until(() => session.Screen().Contains("SPEND Purchase -19.50"), 10), session.Screen());
            Assert.Contains("MYR 80.50", session.Screen());
        }

        [Fact]
        public void Purchases_ListTheMembersTransactions()
        {
            SignedIn.Start(session);
            SignedIn.Tab<MyAccountPage>(session, "My Account");
            SignedIn.Tap<MyTransactionsPage>(session, "My Purchases");
            // The whole row must match: date in capitals, currency and amount, store and points
            // earned.
            Assert.True(session.Until(() => session.Screen().Contains("[row] 20 NOV 2026 MYR 159.00 Urban Threads KLCC +159 pts"), 10), session.Screen());
            Assert.Contains("[row] 05 OCT 2026 MYR 89.90 Sole Street Mid Valley +89 pts", session.Screen());
        }

        [Fact]
        public void PurchaseItems_OpenFromTheirPurchase()
        {
            SignedIn.Start(session);
            SignedIn.Tab<MyAccountPage>(session, "My Account");
            SignedIn.Tap<MyTransactionsPage>(session, "My Purchases");
            SignedIn.Tap<MyTransactionsDetailPage>(session, "Urban Threads KLCC");
            Assert.True(session.Until(() => session.Screen().Contains("[row] T-shirt, white M 1 59.00"), 10), session.Screen());
            Assert.Contains("[row] Jeans, slim 32 1 100.00", session.Screen());
            // Items of the member's other purchases must not appear on this purchase's page.
            Assert.DoesNotContain("Running shoes", session.Screen());
        }

        [Fact]
        public void Header_ShowsTheMembersPoints_AndItsPointsBellAndBackOpenTheirPages()
        {
            SignedIn.Start(session);
            // The header prints the points as a bare 1200 on the item line right after the label,
            // unlike the "1,200 Points" of My Account.
            Assert.True(session.Until(() => Regex.IsMatch(session.Screen(), @"My points\n\d+\. 1200\n"), 10), session.Screen());

            // The points open My Account, its bell the messages, whose back returns there.
            session.Do("tap " + (SignedIn.Settled(session, "My points") + 2), 1000);
            session.WaitFor<MyAccountPage>(10);
            SignedIn.Tap<MessageInboxPage>(session, "[tap] (CustomImage)");
            Assert.True(session.Until(() => session.Screen().Contains("Double points weekend"), 10), session.Screen());
            // The back button on the messages page must lead to MyAccountPage, or WaitFor fails
            // the test.
            SignedIn.Tap<MyAccountPage>(session, "(Back_MenuButton)");
        }
    }
}
