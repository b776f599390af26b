/*
 * Checks the lucky wheel for a logged-in member, reached through Member.LogIn and Member.Open; the
 * game starts with ten spins. One spin takes a spin away at once and ends in either a prize dialog
 * or a no-prize dialog. A second tap while the wheel still turns spends nothing.
 */
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class GameJobsTests
    {
        readonly PhoneSession session;

        public GameJobsTests(PhoneSession session) => this.session = session;

        [Fact]
        public void LuckyWheel_SpinTurnsTheWheelAndShowsTheResult()
        {
            Member.LogIn(session);
            Member.Open<LuckyWheelGamePage>(session, "Lucky Wheel");
            // The count is read only after the SPIN label is listed, which shows the game has
            // loaded.
            Assert.True(session.Until(() => session.Find("[game] SPIN") > 0, 10), session.Screen());
            Assert.Contains("[game] You have 10 more spins.", session.Screen());

            session.Do("tap " + session.Find("[game] SPIN"));
            Assert.Contains("[game] You have 9 more spins.", session.Screen());
            // The wheel turns to the piece the game picked, then the dialog gives the outcome.
            Assert.True(session.Until(() => session.Screen().Contains("You won a prize!") || session.Screen().Contains("No prize this time."), 15), session.Screen());
        }

        [Fact]
        public void LuckyWheel_TapWhileTheWheelTurnsSpendsNoSpin()
        {
            Member.LogIn(session);
            Member.Open<LuckyWheelGamePage>(session, "Lucky Wheel");
            Assert.True(session.Until(() => session.Find("[game] SPIN") > 0, 10), session.Screen());
            // With taps 200 apart, the second lands while the wheel still turns; 9 spins left
            // means only the first tap counted.
            session.Do("tap " + session.Find("[game] SPIN"), 200);
            session.Do("tap " + session.Find("[game] SPIN"), 200);
            Assert.Contains("[game] You have 9 more spins.", session.Screen());
        }
    }
}
