/*
 * Drives the ticket screens of the app on the phone after a fresh login: the current and expired
 * lists, group and detail screens, activation with its barcode and colour check, reminders set as
 * alarms and notifications, and refreshes that fail. Checks read the screen text from
 * PhoneApp.Screen, views and resource colours directly, and tickets and the seed from the services
 * in the global container. The tests' own reads and edits of Phone.Alarms and Phone.Notifications
 * take a lock on Phone.Alarms.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Views;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Wallet.Core.RSP;
using Wallet.Core.Utilities;
using Wallet.Droid;
using MessagingCenter = Xamarin.Forms.MessagingCenter;
using Xunit;
using Resource = Wallet.Droid.Resource;

namespace WalletDroid.Tests
{
    /// <summary>On the phone stand-in: ticket list, detail, activation, barcode, colours, reminders.</summary>
    [Collection("Core")]
    public class TicketJobsTests : PhoneTest
    {
        /// <summary>
        /// Resolved on each use, so it follows whatever the global container holds at that moment.
        /// </summary>
        private static ITicketRepository Tickets
        {
            get { return TinyIoCContainer.Current.Resolve<ITicketRepository>(); }
        }

        private static Color FirstCardColour()
        {
            // This is the first station bar among the current activity's views; its background
            // must be a ColorDrawable, or the cast throws.
            return ((Android.Graphics.Drawables.ColorDrawable)PhoneApp.Current.FindViewById<View>(Resource.Id.station_bar).Background).Color;
        }

        private static Color Colour(int id)
        {
            // Expected colours come from the same resources the app uses, through the application
            // context.
            return Android.App.Application.Context.Resources.GetColor(id);
        }

        private static string[] Reminders()
        {
            // Returns the big text of each notification shown, copied under the lock so the array
            // can be checked after the lock is released.
            lock (Phone.Alarms) return Phone.Notifications.Values.Select(n => n.BigText).ToArray();
        }

        [Fact]
        public void CurrentTicketsShowAsColouredCards()
        {
            PhoneApp.LogIn();

            var screen = PhoneApp.Screen;
            // Each card is one screen line whose cells are joined by " | ".
            Assert.Contains("From | Doncaster | To | London Kings Cross | Coach | H | Seat | 7", screen);
            Assert.Contains("From | York | To | Edinburgh | Coach | B | Seat | 22", screen);
            Assert.Contains("train ONLY", screen);
            Assert.Contains("From | Leeds | To | Manchester Piccadilly | 2 |", screen);
            // Cambridge's journey is one of the expired ones, so it is absent here.
            Assert.DoesNotContain("Cambridge", screen);
            Assert.Equal(Colour(Resource.Color.station_bar_active_bg), FirstCardColour());
        }

        [Fact]
        public void PullDownReloadsOrSaysItCannot()
        {
            PhoneApp.LogIn();

            // With the server reachable, a pull reloads without any toast.
            Assert.True(Phone.Pull());
            PhoneApp.Idle();
            Assert.Empty(Phone.Toasts);

            var url = Environment.GetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting);
            // The API setting is pointed away from the ticket server so the second pull fails. It
            // is restored in finally, and the cards already shown must stay.
            Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, "http://127.0.0.1:9");
            try
            {
                Phone.Pull();
                PhoneApp.Idle();
            }
            finally
            {
                Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, url);
            }
            Assert.Contains("Tickets could not be updated.", Phone.Toasts);
            Assert.Contains("From | Doncaster", PhoneApp.Screen);
        }

        [Fact]
        public void InfoIconShowsTheTermsAndConditions()
        {
            PhoneApp.LogIn();

            PhoneApp.Tap("t_and_c");

            Assert.Contains("[dialog] Terms and conditions | Valid on the date shown by any permitted route.", PhoneApp.Screen);
        }

        [Fact]
        public void GroupCardOpensTheTicketsOfTheGroup()
        {
            PhoneApp.LogIn();

            // The group card is the Leeds to Manchester Piccadilly row whose count cell is 2.
            PhoneApp.Tap(PhoneApp.Row("Leeds | To | Manchester Piccadilly | 2"));

            Assert.IsType<GroupedTicketsActivity>(PhoneApp.Current);
            Assert.Contains("ticket_totals_count: Viewing 2 tickets", PhoneApp.Screen);
            // The group screen lists one line per ticket, two in all.
            Assert.Equal(2, PhoneApp.Screen.Split('\n').Count(l => l.Contains("Manchester Piccadilly")));
        }

        [Fact]
        public void ExpiredTicketsListsOnlyPastOnesGreyedOut()
        {
            PhoneApp.LogIn();

            PhoneApp.Tap("menu_item_expired_tickets");

            var screen = PhoneApp.Screen;
            Assert.Contains("From | Cambridge | To | London Kings Cross", screen);
            Assert.Contains("From | York | To | Leeds", screen);
            Assert.DoesNotContain("Doncaster", screen);
            // Past cards use the passive bar colour instead of the active one.
            Assert.Equal(Colour(Resource.Color.station_bar_passive_bg), FirstCardColour());
        }

        [Fact]
        public void TicketDetailActivatesAfterConfirmingThenShowsTheBarcode()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap(PhoneApp.Row("Newcastle"));
            Assert.IsType<TicketDetailActivity>(PhoneApp.Current);
            Assert.Contains("DetailStationFrom: Newcastle", PhoneApp.Screen);
            Assert.Contains("-: £210.00", PhoneApp.Screen);

            // Activation asks first; after the positive answer the barcode is shown and the stored
            // ticket is marked activated.
            PhoneApp.Tap("DetailActivateButton");
            Assert.Contains("[dialog] Activate ticket?", PhoneApp.Screen);
            PhoneApp.Tap("positive");
            Assert.Contains("ticket_title_textview: TTK50001", PhoneApp.Screen);
            Assert.Contains("BarcodeViewImageView: (image 384x384)", PhoneApp.Screen);
            // The stored ticket is looked up by reference, direction, origin and type.
            Assert.True(Tickets.GetTicketByIssuerRef("TTK50001", "Outward", "Newcastle", Ticket.TicketType.Current).IsActivated);

            // From the barcode, info opens the detail titled Activated, and its barcode button
            // goes back to the barcode.
            PhoneApp.Tap("info");
            Assert.Contains("ToolbarTitle: Activated", PhoneApp.Screen);
            PhoneApp.Tap("DetailBarcodeButton");
            Assert.Contains("ticket_title_textview: TTK50001", PhoneApp.Screen);
        }

        [Fact]
        public void ColourCheckShowsTheColoursOfTheDaysSeed()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap(PhoneApp.Row("Newcastle"));
            PhoneApp.Tap("DetailActivateButton");
            PhoneApp.Tap("positive");

            PhoneApp.Tap("show_watermark_button");

            var ticket = Tickets.GetTicketByIssuerRef("TTK50001", "Outward", "Newcastle", Ticket.TicketType.Current);
            var seed = TinyIoCContainer.Current.Resolve<ISeedService>().GetCurrentSeed(DateTime.Now);
            Assert.NotEmpty(seed);
            var colours = TinyIoCContainer.Current.Resolve<TriColourBuilder>().WithSeed(seed).WithTicket(ticket).Build();
            // Colours are compared by their low 24 bits as six hex digits, so 0x12AB34 reads
            // "12AB34"; the first and third squares are checked.
            Assert.Contains("cvv_bg_imageview1: (colour #" + (colours[0] & 0xFFFFFF).ToString("X6") + ")", PhoneApp.Screen);
            Assert.Contains("cvv_bg_imageview3: (colour #" + (colours[2] & 0xFFFFFF).ToString("X6") + ")", PhoneApp.Screen);
            // The button is gone once the colours are shown.
            Assert.DoesNotContain("show_watermark_button", PhoneApp.Screen);
        }

        [Fact]
        public void PreviousTicketDetail_ShowsItExpiredWithoutActivation()
        {
            PhoneApp.LogIn();
            PhoneApp.Tap("menu_item_expired_tickets");

            PhoneApp.Tap(PhoneApp.Row("Cambridge"));

            // Opening a past ticket must not fail on the main loop, and the ticket offers neither
            // activation nor a barcode.
            Assert.Empty(Android.OS.Looper.MainLooper.Errors);
            Assert.Contains("DetailStationFrom: Cambridge", PhoneApp.Screen);
            Assert.DoesNotContain("DetailActivateButton", PhoneApp.Screen);
            Assert.DoesNotContain("DetailBarcodeButton", PhoneApp.Screen);
        }

        [Fact]
        public void RemindersAreSetTwentyMinutesBeforeAReservedTrainOncePerGroup()
        {
            PhoneApp.LogIn();

            var york = Tickets.GetTickets().Single(t => t.IssuerRef == "TTK30001");
            var group = Tickets.GetTicketsByGroupId("GRP2001");
            long[] alarms;
            // Alarm times are copied under the lock before the checks.
            lock (Phone.Alarms) alarms = Phone.Alarms.Select(a => a.TriggerAtMillis).ToArray();
            // The alarm's time keeps the milliseconds of the time it was set.
            Func<DateTime, bool> set = d => alarms.Any(a => Math.Abs(a - new DateTimeOffset(d.AddMinutes(-20)).ToUnixTimeMilliseconds()) < 1000);
            // The York ticket and the first ticket of group GRP2001 each have an alarm 20 minutes
            // before departure; the second ticket of the group has none.
            Assert.True(set(york.TravelDateFrom));
            Assert.True(set(group[0].TravelDateFrom));
            Assert.False(set(group[1].TravelDateFrom));
            // A reminder whose time has passed shows at once.
            Assert.Contains(Reminders(), r => r.Contains("from Doncaster to London Kings Cross is in 20 mins"));
        }

        [Fact]
        public void AlarmShowsTheReminderWhichOpensTheTicket()
        {
            PhoneApp.LogIn();
            lock (Phone.Alarms) Phone.Notifications.Clear();

            // FireAlarm is called until it returns false.
            while (Phone.FireAlarm())
            {
            }
            Assert.Contains(Reminders(), r => r == "Your journey from York to Edinburgh is in 20 mins. Activate ticket now.");
            lock (Phone.Alarms)
            {
                // Every reminder except York to Edinburgh's is removed, so that reminder is the
                // one left to open.
                foreach (var id in Phone.Notifications.Where(n => !n.Value.BigText.Contains("York to Edinburgh")).Select(n => n.Key).ToList()) Phone.Notifications.Remove(id);
            }
            Assert.True(Phone.OpenNotification());
            PhoneApp.Idle();

            Assert.IsType<TicketDetailActivity>(PhoneApp.Current);
            Assert.Contains("DetailStationTo: Edinburgh", PhoneApp.Screen);
        }

        [Fact]
        public void Alarm_ForAnActivatedTicketShowsNoReminder()
        {
            PhoneApp.LogIn();
            lock (Phone.Alarms) Phone.Notifications.Clear();
            // The ticket is activated before the alarms fire, so its alarm must bring no reminder.
            TicketStateManager.Instance.ActivateStoreAndFireNotification(Tickets.GetTickets().Single(t => t.IssuerRef == "TTK30001"));

            while (Phone.FireAlarm())
            {
            }

            Assert.DoesNotContain(Reminders(), r => r.Contains("York to Edinburgh"));
        }

        [Fact]
        public void NowValidPromptOpensTheTicket()
        {
            // Prompts are left open so the Doncaster one can be reached.
            PhoneApp.LogIn(dismissPrompts: false);
            Assert.Contains("[dialog] Ticket | Ticket for journey from Doncaster to London Kings Cross is now valid to be activated.", PhoneApp.Screen);
            // Other prompts are declined until the screen's last line is the Doncaster one; if
            // none is left to decline, Tap fails the test.
            while (!PhoneApp.Screen.TrimEnd().Split('\n').Last().Contains("Doncaster"))
            {
                PhoneApp.Tap("negative");
            }

            PhoneApp.Tap("positive");

            Assert.IsType<TicketDetailActivity>(PhoneApp.Current);
            Assert.Contains("DetailStationFrom: Doncaster", PhoneApp.Screen);
        }

        [Fact]
        public void ActivationClearsTheReminder()
        {
            PhoneApp.LogIn();
            // The Doncaster reminder from login must exist before activation removes it.
            Assert.Contains(Reminders(), r => r.Contains("from Doncaster"));

            PhoneApp.Tap(PhoneApp.Row("Doncaster"));
            PhoneApp.Tap("DetailActivateButton");
            PhoneApp.Tap("positive");

            Assert.DoesNotContain(Reminders(), r => r.Contains("from Doncaster"));
        }

        [Fact]
        public void RefreshAfterWrongPasswordsElsewhereShowsTheRecaptchaDialog()
        {
            PhoneApp.LogIn();
            var url = Environment.GetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting);
            using (var web = new System.Net.Http.HttpClient { BaseAddress = new Uri(url) })
            {
                try
                {
                    // Three wrong passwords are posted straight to the server's login endpoint,
                    // outside the app, before the app's own refresh.
                    for (var i = 0; i < 3; i++)
                    {
                        web.PostAsync("api/login", new System.Net.Http.StringContent("{\"Email\":\"" + CoreFixture.Email + "\",\"Password\":\"wrong\"}", System.Text.Encoding.UTF8, "application/json")).Result.Dispose();
                    }

                    Phone.Pull();
                    PhoneApp.Idle();

                    Assert.Contains("[dialog] Please try again | The security check failed.", PhoneApp.Screen);
                }
                finally
                {
                    // A correct login is posted in finally, whatever the outcome, before the next
                    // test uses the same account.
                    web.PostAsync("api/login", new System.Net.Http.StringContent("{\"Email\":\"" + CoreFixture.Email + "\",\"Password\":\"" + CoreFixture.Password + "\"}", System.Text.Encoding.UTF8, "application/json")).Result.Dispose();
                }
            }
        }

        [Fact]
        public void ListIsBuiltAgainWhenTicketsHaveLoaded()
        {
            PhoneApp.LogIn();
            // The card view is held so that a rebuilt list can be told apart from the old one.
            var card = PhoneApp.Current.FindViewById<View>(Resource.Id.station_bar);

            MessagingCenter.Send(new TicketsLoadedNotification(), "TicketsLoadedNotification");
            PhoneApp.Idle();

            // A different view object proves the list was built again, and it still shows the
            // Doncaster card.
            Assert.NotSame(card, PhoneApp.Current.FindViewById<View>(Resource.Id.station_bar));
            Assert.Contains("From | Doncaster", PhoneApp.Screen);
        }

        [Fact]
        public void DaysSeedIsLoadedOnceTheAppIsActive()
        {
            PhoneApp.LogIn();

            // The test never initialises the seed service itself; the app has loaded today's seed
            // by the end of login.
            Assert.NotEmpty(TinyIoCContainer.Current.Resolve<ISeedService>().GetCurrentSeed(DateTime.Now));
        }
    }
}
