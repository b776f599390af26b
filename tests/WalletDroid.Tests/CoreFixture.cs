using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using TicketServer;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Droid;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WalletDroid.Tests
{
    /// <summary>
    /// The ticket server stand-in on a free loopback port, and the global container filled with
    /// Wallet.Core's services registered by the app's Bootstrapper, on a fresh database.
    /// </summary>
    public sealed class CoreFixture : IAsyncLifetime
    {
        public const string Email = "sam.traveller@example.com";
        public const string Password = "Platform9";

        private WebApplication _server;
        public string DatabasePath { get; private set; }

        public TinyIoCContainer Container
        {
            get { return TinyIoCContainer.Current; }
        }

        public async Task InitializeAsync()
        {
            _server = TicketServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await _server.StartAsync();
            Environment.SetEnvironmentVariable(LiveConfiguration.ApiUrlSetting, _server.Urls.First());

            // The phone's application context, where Bootstrapper finds the files folder.
            new Android.App.Application(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
            Bootstrapper.Register();

            DatabasePath = Path.Combine(Path.GetTempPath(), "trainwallet-" + Guid.NewGuid().ToString("N") + ".db3");
            TinyIoCContainer.Current.Resolve<IConfiguration>().databasePath = DatabasePath;
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
            File.Delete(DatabasePath);
        }
    }

    [CollectionDefinition("Core")]
    public class CoreCollection : ICollectionFixture<CoreFixture>
    {
    }
}
