/*
 * Checks that ActivationService, given six rules and a clock fixed for each row, turns one ticket
 * into the expected set of state flags. Each row sets the clock in minutes from TravelDay and
 * marks the ticket train-only, activated or neither. It then compares the names of the true flags,
 * joined in a fixed order, with the expected string.
 */
using System;
using System.Linq;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Xunit;

namespace WalletDroid.Tests
{
    public class ActivationServiceTests
    {
        /// <summary>
        /// A clock whose Now the test sets, so each row's time is exact.
        /// </summary>
        private class FixedTime : ITimeService
        {
            public DateTime Now { get; set; }
        }

        /// <summary>
        /// Midnight of the travel day: the ticket's start and expiry dates both equal it, and
        /// departure is ten hours later.
        /// </summary>
        private static readonly DateTime TravelDay = new DateTime(2026, 3, 10);

        // Each row lands in one rule: minutes from the start of the travel day (10:00 departure).
        [Theory]
        [InlineData(-60, false, false, "Current")]                                   // PreActivated
        [InlineData(9 * 60, false, false, "Current Activatable")]                    // Activatable
        [InlineData(9 * 60, true, false, "Current")]                                 // PreActivated: train-only, too early
        [InlineData(9 * 60 + 45, true, false, "Current Colour Barcode ClearReminder AutoActivate")]  // AutoActivatable
        [InlineData(11 * 60, false, true, "Current Colour Barcode ClearReminder")]   // Activated
        [InlineData(25 * 60, false, true, "Used ClearReminder")]                     // Used
        [InlineData(25 * 60, false, false, "Expired ClearReminder")]                 // Expired
        public void Update_DecidesTheTicketsStateFromItsDatesAndActivation(int minutes, bool trainOnly, bool activated, string expected)
        {
            // The clock is TravelDay plus the row's minutes: 9 * 60 + 45 gives 09:45, fifteen
            // minutes before the 10:00 departure, and 25 * 60 gives 01:00 the next day.
            var service = new ActivationService(
                new IActivationRule[] { new PreActivatedRule(), new AutoActivatableRule(), new ActivatableRule(), new ActivatedRule(), new UsedRule(), new ExpiredRule() },
                new FixedTime { Now = TravelDay.AddMinutes(minutes) });
            // Train-only sets both IsMandatory and IsReserved; an activated ticket gets an
            // ActivatedDate of 09:00, otherwise none.
            var ticket = new Ticket
            {
                StartDate = TravelDay,
                ExpiryDate = TravelDay,
                TravelDateFrom = TravelDay.AddHours(10),
                IsMandatory = trainOnly,
                IsReserved = trainOnly,
                IsActivated = activated,
                ActivatedDate = activated ? TravelDay.AddHours(9) : (DateTime?)null
            };

            var result = service.Update(ticket);

            // The flags are listed in this fixed order, so the expected strings must name them in
            // the same order.
            var flags = new (bool, string)[]
            {
                (result.Current, "Current"), (result.Activatable, "Activatable"), (result.Colour, "Colour"), (result.Barcode, "Barcode"),
                (result.Used, "Used"), (result.Expired, "Expired"), (result.ClearReminder, "ClearReminder"), (result.AutoActivate, "AutoActivate")
            };
            Assert.Equal(expected, string.Join(" ", flags.Where(f => f.Item1).Select(f => f.Item2)));
            // Every state must also give a non-empty description.
            Assert.False(string.IsNullOrEmpty(result.ActivationDescription));
        }
    }
}
