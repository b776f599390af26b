/*
 * Checks that BringCountryToTop takes Malaysia out of the map GetCountryAndCode returns and makes
 * it the only display entry, formatted with its dialling code, with the picker map keying that
 * text to the code.
 */
using System.Collections.Generic;
using Wallet.Helpers;
using Xunit;

namespace Wallet.Tests
{
    public class StaticDataSourceHelperTests
    {
        [Fact]
        public void BringCountryToTop_MovesTheNamedCountryFirstWithItsPrefix()
        {
            var countries = StaticDataSourceHelper.GetCountryAndCode();
            var picker = new Dictionary<string, string>();
            var display = new List<string>();

            StaticDataSourceHelper.BringCountryToTop("Malaysia", countries, picker, display, "{0} (+{1})");

            Assert.Equal(new[] { "Malaysia (+60)" }, display);
            Assert.Equal("60", picker["Malaysia (+60)"]);
            Assert.False(countries.ContainsKey("Malaysia"));
            // The other countries stay in the map; only the named one is removed.
            Assert.True(countries.ContainsKey("Singapore"));
        }
    }
}
