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
    /// the tests that start the phone share one collection, and this one runs first in it.
    /// </summary>
    [Collection("Phone")]
    public class WalletServiceLoginTests
    {
        [Fact]
        public void LoginTask_RightPasswordSignsIn_WrongPasswordIsRefused()
        {
            // The loyalty server stand-in on a free loopback port, seeded with alice@example.com.
            var server = WalletServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            server.StartAsync().Wait();
            try
            {
                Environment.SetEnvironmentVariable("WALLET_API_URL", server.Urls.First());
                Phone.Setup();
                Task<LoginResponse> signedIn = null, refused = null;
                Phone.Loop.Invoke(() =>
                {
                    Phone.Start();
                    signedIn = WalletService.LoginTask("alice@example.com", "Passw0rd!", "");
                    refused = WalletService.LoginTask("alice@example.com", "wrong", "");
                });
                Phone.Loop.Run(() => signedIn != null && signedIn.IsCompleted && refused.IsCompleted, TimeSpan.FromSeconds(30));

                Assert.Equal("C000001", signedIn.Result.CustomerNumber);
                Assert.False(string.IsNullOrEmpty(signedIn.Result.Token));
                var error = Assert.IsType<ApiException>(refused.Exception?.InnerException);
                Assert.Equal(1001, WalletService.GetErrorCode(error).ErrorCode);
            }
            finally
            {
                Task.Run(() => server.StopAsync()).Wait();
            }
        }
    }
}
