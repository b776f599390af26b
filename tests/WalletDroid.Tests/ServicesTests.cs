/*
 * Calls Wallet.Core's services straight from the container, against the ticket server run by the
 * shared fixture. It covers the day's seed and the colours built from it, a delay repay claim,
 * feedback, and an Aztec code read back with ZXing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.RSP;
using Xunit;
using ZXing;
using ZXing.Common;

namespace WalletDroid.Tests
{
    /// <summary>
    /// The Core collection shares one fixture, so these tests use the same server and database as
    /// the phone tests.
    /// </summary>
    [Collection("Core")]
    public class ServicesTests
    {
        private readonly CoreFixture _fixture;

        public ServicesTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task ValidationColours_FollowTheDaysSeedFromTheServer()
        {
            var seeds = _fixture.Container.Resolve<ISeedService>();
            // Seeds are loaded from the server first; a date five days on has none, so an empty
            // seed comes back.
            await seeds.Initialise();
            var seed = seeds.GetCurrentSeed(DateTime.Now);
            Assert.NotEmpty(seed);
            Assert.Empty(seeds.GetCurrentSeed(DateTime.Now.AddDays(5)));
            var ticket = new Ticket { IssuerRef = "TTK10001" };

            var colours = _fixture.Container.Resolve<TriColourBuilder>().WithSeed(seed).WithTicket(ticket).Build();

            // There are three colours, each within 24-bit RGB. The same seed and ticket give the
            // same colours again, and another seed gives different ones.
            Assert.Equal(3, colours.Length);
            Assert.All(colours, c => Assert.InRange(c, 0, 0xFFFFFF));
            Assert.Equal(colours, _fixture.Container.Resolve<TriColourBuilder>().WithSeed(seed).WithTicket(ticket).Build());
            Assert.NotEqual(colours, _fixture.Container.Resolve<TriColourBuilder>().WithSeed(new byte[] { 1, 2, 3 }).WithTicket(ticket).Build());
        }

        [Fact]
        public async Task DelayRepay_ClaimGetsAReferenceOnce()
        {
            var container = _fixture.Container;
            // The claim is made after a real login as the fixture's user.
            Assert.Equal(LoginResult.Success, await container.Resolve<IUserService>().Login(CoreFixture.Email, CoreFixture.Password));
            var stations = container.Resolve<IStationService>();
            Assert.True(await stations.Initialise());
            var ticket = new Ticket
            {
                IssuerRef = "TTK70001", Direction = "Outward", TravelDateFrom = DateTime.Now.AddDays(-1),
                OrigCRS = stations.GetStations().Single(s => s.Name == "Cambridge").Code,
                DestCRS = stations.GetStations().Single(s => s.Name == "London Kings Cross").Code
            };

            var claim = await container.Resolve<IDelayRepayService>().Submit(ticket, 45);
            // The same journey is claimed twice, and only the first claim gets a reference.
            var again = await container.Resolve<IDelayRepayService>().Submit(ticket, 45);

            Assert.True(claim.Success);
            Assert.StartsWith("DR", claim.Reference);
            Assert.False(again.Success);
        }

        [Fact]
        public async Task Feedback_SentToTheServer()
        {
            var users = _fixture.Container.Resolve<IUserService>();
            // Feedback is sent with the email set on the service, without a login.
            users.Email = CoreFixture.Email;

            Assert.True(await users.SendFeedback("Sam", "The barcode scanned first time."));
        }

        [Fact]
        public void GenerateAztecCode_DrawsACodeThatReadsBack()
        {
            const int size = 192;
            var pixels = new Shared().GenerateAztecCode(size, size, "TTK10001/Outward/KGX-YRK");

            // Each ARGB32 pixel takes four bytes, so a 192-wide image of 147456 bytes is 192 rows
            // high.
            var height = pixels.Length / 4 / size;
            var source = new RGBLuminanceSource(pixels, size, height, RGBLuminanceSource.BitmapFormat.ARGB32);
            var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = new[] { BarcodeFormat.AZTEC } } };
            // A failed decode gives null Text, which fails the equality check rather than
            // throwing.
            Assert.Equal("TTK10001/Outward/KGX-YRK", reader.Decode(source)?.Text);
        }
    }
}
