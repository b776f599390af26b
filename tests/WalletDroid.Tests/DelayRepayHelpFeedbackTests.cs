/*
 * Drives delay repay, help, feedback and analytics through the app on the phone, each test
 * starting from a fresh PhoneApp.LogIn. Screens are checked as text from PhoneApp.Screen, where a
 * row's cells are joined by " | ". The stored delay repay ticket and the station choices are also
 * checked in the services held by the global container.
 */
using System.Linq;
using Android.App;
using Android.OS;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Droid;
using Webtrends.Analytics;
using Xunit;

namespace WalletDroid.Tests
{
    /// <summary>On the phone stand-in: delay repay, help, feedback, analytics.</summary>
    [Collection("Core")]
    public class DelayRepayHelpFeedbackTests : PhoneTest
    {
        [Fact]
        public void DelayRepayListsRecentPastJourneysWithTheirPrice()
        {
            PhoneApp.LogIn();

            PhoneApp.Tap("menu_item_delay_repay");

            var screen = PhoneApp.Screen;
            // Rows are matched in parts: the route at the start, and the departure time and price
            // at the end.
            Assert.Contains("Cambridge | London Kings Cross |", screen);
            Assert.Contains("| 08:15 | £89.20", screen);
            Assert.Contains("York | Leeds |", screen);
            // Doncaster's journey is not among the past journeys listed.
            Assert.DoesNotContain("Doncaster", screen);
        }

        [Fact]
        public void MissingStationsArePickedFromTheServersList()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_delay_repay");

            // Row turns the text into that row's "row N" label, which is what Tap takes.
            PhoneApp.Tap(PhoneApp.Row("Cambridge"));
            Assert.IsType<DelayRepayPickerActivity>(PhoneApp.Current);
            Assert.Contains("title: Choose the station you left from", PhoneApp.Screen);
            // Each typed name answers one picker question, the first for the origin and the second
            // for the destination, after which the app is back on the claim form.
            PhoneApp.Type("editText", "Cambridge");
            Assert.Contains("title: Choose the station you travelled to", PhoneApp.Screen);
            PhoneApp.Type("editText", "London Kings Cross");

            Assert.IsType<DelayRepayActivity>(PhoneApp.Current);
            Assert.Contains("submit_button: Submit claim", PhoneApp.Screen);
            Assert.Empty(Looper.MainLooper.Errors);
            // The choices are stored on the ticket: its origin and destination codes must match
            // the codes the station service gives for the two names.
            var ticket = TinyIoCContainer.Current.Resolve<ITicketRepository>().GetDelayRepayTickets().Single(t => t.IssuerRef == "TTK70001");
            var stations = TinyIoCContainer.Current.Resolve<IStationService>().GetStations();
            Assert.Equal(stations.Single(s => s.Name == "Cambridge").Code, ticket.OrigCRS);
            Assert.Equal(stations.Single(s => s.Name == "London Kings Cross").Code, ticket.DestCRS);
        }

        [Fact]
        public void ClaimNeedsHalfAnHourAndGetsTheServersReference()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_delay_repay");
            PhoneApp.Tap(PhoneApp.Row("York | Leeds"));

            // The delay is typed as hours:minutes. 0:20 is 20 minutes, under the 30-minute floor,
            // so only a toast appears, while 0:45 passes.
            PhoneApp.Type("delay_period", "0:20");
            PhoneApp.Tap("submit_button");
            Assert.Contains("A claim needs a delay of at least 30 minutes.", Phone.Toasts);
            PhoneApp.Type("delay_period", "0:45");
            PhoneApp.Tap("submit_button");
            // The reference is DR followed by digits, whatever number the server gives.
            Assert.Matches(@"\[dialog\] Delay repay \| Your claim was sent. Reference: DR\d+", PhoneApp.Screen);
            PhoneApp.Tap("positive");

            Assert.IsType<MainActivity>(PhoneApp.Current);
            // A second claim for the same journey is refused.
            PhoneApp.Tap("menu_item_delay_repay");
            PhoneApp.Tap(PhoneApp.Row("York | Leeds"));
            PhoneApp.Type("delay_period", "1:00");
            PhoneApp.Tap("submit_button");
            Assert.Contains("Your claim could not be sent.", PhoneApp.Screen);
        }

        [Fact]
        public void HelpArticleShowsItsPage()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_help");
            Assert.Contains("row 3: Delay Repay", PhoneApp.Screen);

            PhoneApp.Tap("row 3");

            Assert.Contains("webView: file:///android_asset/help/delayrepay.html | Delay Repay", PhoneApp.Screen);
        }

        [Fact]
        public void FeedbackNeedsBothFieldsThenIsSent()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_feedback");

            PhoneApp.Type("FeedbackText", "The colour check is clear.");
            PhoneApp.Tap("menu_send_feedback");
            // With the name still empty, sending opens no dialog.
            Assert.Empty(Phone.Dialogs);
            PhoneApp.Type("NameText", "Sam");
            PhoneApp.Tap("menu_send_feedback");
            Assert.Contains("[dialog] Thank you | Your feedback has been sent.", PhoneApp.Screen);
            // The thank-you dialog is closed with its neutral button, which leads back to the
            // ticket list.
            PhoneApp.Tap("neutral");

            Assert.IsType<MainActivity>(PhoneApp.Current);
        }

        [Fact]
        public void ScreensReportToAnalytics()
        {
            // The collector is one shared instance, so calls from earlier tests are cleared before
            // this login and the Settings screen.
            WebtrendsDataCollector.Instance.Calls.Clear();

            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_setup");

            var calls = WebtrendsDataCollector.Instance.Calls;
            // Each screen reports both its start and its end; MainActivity's end must be recorded
            // once Setup is tapped.
            Assert.Contains(calls, c => c.StartsWith("OnActivityStart") && c.Contains("MainActivity"));
            Assert.Contains(calls, c => c.StartsWith("OnActivityEnd") && c.Contains("MainActivity"));
            Assert.Contains(calls, c => c.StartsWith("OnScreenView") && c.Contains("Settings"));
        }
    }
}
