using System.Collections.Generic;
using Wallet.Helpers;
using Xunit;

namespace Wallet.Tests
{
    public class StaticDataSourceHelperTests
    {
        [Fact]
        public void BringCountryToTop_MovesSingaporeFirstWithItsPrefix()
        {
            var countries = StaticDataSourceHelper.GetCountryAndCode();
            var picker = new Dictionary<string, string>();
            var display = new List<string>();

            // Only Singapore moves. It leaves countries and goes into the picker and display list
            // formatted as name and prefix, e.g. "Singapore (+65)", while the passed "Malaysia"
            // stays.
            StaticDataSourceHelper.BringCountryToTop("Malaysia", countries, picker, display, "{0} (+{1})");

            Assert.Equal(new[] { "Singapore (+65)" }, display);
            Assert.Equal("65", picker["Singapore (+65)"]);
            Assert.False(countries.ContainsKey("Singapore"));
            Assert.True(countries.ContainsKey("Malaysia"));
        }
    }
}
