/*
 * Tests of the user service, resolved from the shared fixture container. The tests cover password
 * login against the ticket server, an UnknownError result when the API address is unreachable,
 * adding, checking and removing a PIN, and saving a device name on the server.
 */
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Xunit;

namespace WalletDroid.Tests
{
    [Collection("Core")]
    public class UserServiceTests
    {
        private readonly CoreFixture _fixture;

        public UserServiceTests(CoreFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task Login_ChecksThePasswordOnTheTicketServer()
        {
            var users = _fixture.Container.Resolve<IUserService>();

            // A wrong password gives Failed before the right one succeeds, and a second Resolve
            // then reports the logged-in email.
            Assert.Equal(LoginResult.Failed, await users.Login(CoreFixture.Email, "wrong"));
            Assert.Equal(LoginResult.Success, await users.Login(CoreFixture.Email, CoreFixture.Password));
            Assert.Equal(CoreFixture.Email, _fixture.Container.Resolve<IUserService>().Email);
        }

        [Fact]
        public async Task Login_WithoutTheServerIsAnUnknownError()
        {
            // Keeps the current API URL to restore later, then points login at a local port with
            // no ticket server; this works only because the URL is read when login runs.
            var url = System.Environment.GetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting);
            System.Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, "http://127.0.0.1:9");
            try
            {
                Assert.Equal(LoginResult.UnknownError, await _fixture.Container.Resolve<IUserService>().Login(CoreFixture.Email, CoreFixture.Password));
            }
            finally
            {
                // Restoring in finally keeps the server URL for later tests even if the assert
                // fails; a null saved value removes the variable.
                System.Environment.SetEnvironmentVariable(Wallet.Core.LiveConfiguration.ApiUrlSetting, url);
            }
        }

        [Fact]
        public void Pin_AddedLoggedInWithAndRemoved()
        {
            var users = _fixture.Container.Resolve<IUserService>();
            // Only the email is set, with no server login, before the PIN calls.
            users.Email = CoreFixture.Email;

            users.AddPin(new[] { 1, 9, 8, 4 });

            Assert.True(users.HasPin());
            // A PIN that differs in the last digit is rejected, while the exact digits succeed.
            Assert.False(users.LoginWithPin(new[] { 1, 9, 8, 5 }));
            Assert.True(users.LoginWithPin(new[] { 1, 9, 8, 4 }));
            users.RemovePin();
            Assert.False(users.HasPin());
            // Once removed, the old PIN no longer logs in.
            Assert.False(users.LoginWithPin(new[] { 1, 9, 8, 4 }));
        }

        [Fact]
        public async Task DeviceName_SavedOnTheServerAndKeptOnTheDevice()
        {
            var users = _fixture.Container.Resolve<IUserService>();
            Assert.Equal(LoginResult.Success, await users.Login(CoreFixture.Email, CoreFixture.Password));

            // Runs after a successful login. A true result is followed by reading the name back
            // through CheckDeviceName and GetDeviceName.
            Assert.True(await users.AddDeviceName("12345", "Sam's phone"));

            Assert.True(users.CheckDeviceName());
            Assert.Equal("Sam's phone", users.GetDeviceName());
        }
    }
}
