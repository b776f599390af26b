/*
 * Tests of the TicketStateManager singleton, observed through the notifications it sends on
 * Xamarin.Forms MessagingCenter. A helper logs in and loads tickets before each test. One test
 * activates a ticket, checks the notification sender, and checks that a reload from the server
 * keeps the activation. The other test points the manager at the member's email and processes
 * tickets twice, collecting every notification into a locked list, and expects each reminder
 * exactly once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Wallet.Core.Utilities;
using Xamarin.Forms;
using Xunit;

namespace WalletDroid.Tests
{
    [Collection("Core")]
    public class TicketStateManagerTests
    {
        private readonly CoreFixture _fixture;

        public TicketStateManagerTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        /// <summary>
        /// Logs in and reloads from the server first, since another test on the shared fixture may
        /// have left a stale token behind.
        /// </summary>
        private async Task<ITicketRepository> LoggedIn()
        {
            var container = _fixture.Container;
            Assert.Equal(LoginResult.Success, await container.Resolve<IUserService>().Login(CoreFixture.Email, CoreFixture.Password));
            var repository = container.Resolve<ITicketRepository>();
            Assert.True(await repository.Initialise(CoreFixture.Email));
            return repository;
        }

        [Fact]
        public async Task ActivateStoreAndFireNotification_ActivatesKeepsAndTellsTheApp()
        {
            var repository = await LoggedIn();
            var ticket = repository.GetTicketByIssuerRef("TTK10001", "Outward", "London Kings Cross", Ticket.TicketType.Current);
            // Precondition: the ticket must start activatable, so the checks after activation
            // prove a change of state.
            Assert.True(_fixture.Container.Resolve<IActivationService>().Update(ticket).Activatable);
            object sent = null;
            // A fresh object serves as the subscriber identity, so Unsubscribe removes only this
            // handler.
            var subscriber = new object();
            MessagingCenter.Subscribe<TicketHasBeenActivatedNotification>(subscriber, "HandleActivation", msg => sent = msg.Sender);

            TicketStateManager.Instance.ActivateStoreAndFireNotification(ticket);
            // Unsubscribing right away keeps the handler from outliving the test; Assert.Same
            // below relies on the message being delivered during the call.
            MessagingCenter.Unsubscribe<TicketHasBeenActivatedNotification>(subscriber, "HandleActivation");

            Assert.Same(ticket, sent);
            // A fresh load from the server keeps the activation made on the device.
            Assert.True(await repository.Initialise(CoreFixture.Email));
            var reloaded = repository.GetTicketByIssuerRef("TTK10001", "Outward", "London Kings Cross", Ticket.TicketType.Current);
            var result = _fixture.Container.Resolve<IActivationService>().Update(reloaded);
            // After the reload the ticket is activated, shows colour and barcode, and can no
            // longer be activated again.
            Assert.True(reloaded.IsActivated && result.Colour && result.Barcode && !result.Activatable);
        }

        [Fact]
        public async Task ProcessTicketsNow_SendsRemindersAndPromptsOnce()
        {
            await LoggedIn();
            // Each entry pairs the notification kind with the IssuerRef of the ticket that sent
            // it.
            var received = new List<(string, string)>();
            var subscriber = new object();
            MessagingCenter.Subscribe<ScheduleLocalNotificationForDepartureNotification>(subscriber, "ScheduleLocalNotificationForDepartureNotification", m => Add(received, "Schedule", m.Sender));
            MessagingCenter.Subscribe<TicketWithin20MinutesOfDepartureNotification>(subscriber, "TicketWithin20MinutesOfDepartureNotification", m => Add(received, "Within20", m.Sender));
            MessagingCenter.Subscribe<TicketValidButHasNotBeenActivatedNotification>(subscriber, "TicketValidButHasNotBeenActivatedNotification", m => Add(received, "Valid", m.Sender));
            // The finally block clears the monitored email and all three subscriptions even if
            // processing throws, so the singleton stops watching before other tests run.
            try
            {
                TicketStateManager.Instance.MonitorEmail(CoreFixture.Email);
                TicketStateManager.Instance.ProcessTicketsNow();
                // Processing runs twice, and the Single checks below require that the second pass
                // repeats no notification.
                TicketStateManager.Instance.ProcessTicketsNow();
            }
            finally
            {
                TicketStateManager.Instance.MonitorEmail(null);
                MessagingCenter.Unsubscribe<ScheduleLocalNotificationForDepartureNotification>(subscriber, "ScheduleLocalNotificationForDepartureNotification");
                MessagingCenter.Unsubscribe<TicketWithin20MinutesOfDepartureNotification>(subscriber, "TicketWithin20MinutesOfDepartureNotification");
                MessagingCenter.Unsubscribe<TicketValidButHasNotBeenActivatedNotification>(subscriber, "TicketValidButHasNotBeenActivatedNotification");
            }

            // Takes the same lock that the handlers use in Add.
            lock (received)
            {
                Assert.Single(received, ("Schedule", "TTK30001"));
                Assert.Single(received, ("Within20", "TTK40001"));
                Assert.Single(received, ("Valid", "TTK50001"));
                // TTK60001 must trigger none of the three kinds of notification.
                Assert.DoesNotContain(received, r => r.Item2 == "TTK60001");
            }
        }

        /// <summary>
        /// Handlers cast the sender to Ticket, so a sender of any other type would throw
        /// InvalidCastException.
        /// </summary>
        private static void Add(List<(string, string)> received, string kind, object sender)
        {
            lock (received)
                received.Add((kind, ((Ticket)sender).IssuerRef));
        }
    }
}
