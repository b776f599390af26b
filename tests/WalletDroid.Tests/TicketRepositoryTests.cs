/*
 * Integration tests of the ticket repository, resolved from the shared "Core" fixture container.
 * One test logs in, loads the member's tickets from the server and then builds a second repository
 * that reads only the device cache. It then checks ticket counts, grouping, the previous and
 * delay-repay lists, and lookups by issuer reference. The other test plants a stale token and
 * expects loading to fail without any server response.
 */
using System.Linq;
using System.Threading.Tasks;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Repositories;
using Xunit;

namespace WalletDroid.Tests
{
    /// <summary>
    /// The "Core" collection shares one CoreFixture across test classes, so xUnit runs these tests
    /// one at a time against the same container and stored settings.
    /// </summary>
    [Collection("Core")]
    public class TicketRepositoryTests
    {
        private readonly CoreFixture _fixture;

        public TicketRepositoryTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task Initialise_LoadsTheMembersTicketsIntoSQLiteAndReadsThemBack()
        {
            var container = _fixture.Container;
            Assert.Equal(LoginResult.Success, await container.Resolve<IUserService>().Login(CoreFixture.Email, CoreFixture.Password));
            Assert.True(await container.Resolve<ITicketRepository>().Initialise(CoreFixture.Email));
            Assert.True(container.Resolve<IDatabaseService>().ReceivedResponse);

            // A repository of a new start of the app, reading only the device's cache.
            var cached = new TicketRepository(container.Resolve<IDatabaseService>(), container.Resolve<IActivationService>(), container.Resolve<ITimeService>());
            // isPersisted false with loadFromCache true reads back what the Initialise call above
            // stored, so this passes only after that call.
            Assert.True(await cached.Initialise(CoreFixture.Email, isPersisted: false, loadFromCache: true));

            Assert.Equal(8, cached.GetTickets().Count);
            var current = cached.GetCurrentTickets();
            Assert.Contains(current, t => t.IssuerRef == "TTK10001");
            // Single throws unless GRP2001 appears once among current tickets, so its two tickets
            // show as one entry with GroupingCount 2, while GetTicketsByGroupId still returns
            // both.
            var group = current.Single(t => t.GroupId == "GRP2001");
            Assert.Equal(2, group.GroupingCount);
            Assert.Equal("Leeds", group.GroupOrigin);
            Assert.Equal(2, cached.GetTicketsByGroupId("GRP2001").Count);
            // Sequence equality also checks order: TTK70001 must come before TTK60001.
            Assert.Equal(new[] { "TTK70001", "TTK60001" }, cached.GetPreviousTickets().Select(t => t.IssuerRef));
            Assert.Contains(cached.GetDelayRepayTickets(), t => t.IssuerRef == "TTK70001");
            Assert.NotNull(cached.GetTicketByIssuerRef("TTK20001", "Return", "Manchester Piccadilly", Ticket.TicketType.Current));
            // TTK60001 is a previous ticket, so a lookup asking for TicketType.Current finds
            // nothing; the type is part of the match.
            Assert.Null(cached.GetTicketByIssuerRef("TTK60001", "Outward", "York", Ticket.TicketType.Current));
        }

        [Fact]
        public async Task Initialise_FailsWithoutASession()
        {
            // Overwrites the saved session token with "stale", so loading has no valid session;
            // later tests log in again before loading.
            _fixture.Container.Resolve<IDatabaseService>().SetSetting(Wallet.Core.Services.UserService.TokenSetting, "stale");

            Assert.False(await _fixture.Container.Resolve<ITicketRepository>().Initialise(CoreFixture.Email));
            Assert.False(_fixture.Container.Resolve<IDatabaseService>().ReceivedResponse);
        }
    }
}
