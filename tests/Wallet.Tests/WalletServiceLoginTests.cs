using System;
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Refit;
using Wallet.Models.Network;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// WalletService keeps the client it builds on first use, from the base URL the app has then;
    /// the tests that start the phone share one collection and the session's one server address.
    /// </summary>
    [Collection("Phone")]
    public class WalletServiceLoginTests
    {
        readonly PhoneSession session;

        public WalletServiceLoginTests(PhoneSession session) => this.session = session;

        [Fact]
        public void LoginTask_RightPasswordSignsIn_WrongPasswordIsRefused()
        {
            // The loyalty server stand-in on the session's address, seeded with alice@example.com.
            session.ServerUp();
            session.StartApp(fresh: true);
            Task<LoginResponse> signedIn = null, refused = null;
            Phone.Loop.Invoke(() =>
            {
                signedIn = WalletService.LoginTask("alice@example.com", "Passw0rd!", "");
                refused = WalletService.LoginTask("alice@example.com", "wrong", "");
            });
            Phone.Loop.Run(() => signedIn != null && signedIn.IsCompleted && refused.IsCompleted, TimeSpan.FromSeconds(30));

            Assert.Equal("C000001", signedIn.Result.CustomerNumber);
            Assert.False(string.IsNullOrEmpty(signedIn.Result.Token));
            var error = Assert.IsType<ApiException>(refused.Exception?.InnerException);
            Assert.Equal(1001, WalletService.GetErrorCode(error).ErrorCode);
        }
    }
}
