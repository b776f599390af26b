using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using TicketServer;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Repositories;
using Wallet.Core.RSP;
using Wallet.Core.Services;
using Wallet.Droid.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WalletDroid.Tests
{
    /// <summary>
    /// The ticket server stand-in on a free loopback port, and the global container filled with
    /// Wallet.Core's services the way the app's Bootstrapper registers them, on a fresh database.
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

            var container = TinyIoCContainer.Current;
            container.Register<IConfiguration, LiveConfiguration>().AsSingleton();
            container.Register<ISQLitePlatform, SQLitePlatformAndroid>();
            container.Register<IHttpClientProxyFactory, HttpClientProxyFactory>();
            container.Register<IEndpointBuilder, EndpointBuilderService>();
            container.Register<IResponseParser, JsonParser>();
            container.Register<ITicketService, LiveTicketService>();
            container.Register<IDatabaseService, UpdatedDatabaseService>();
            container.Register<ITimeService, TimeService>();
            container.Register<ITicketDBFactory, TicketDbFactory>();
            container.Register<ILoginService, LoginService>();
            container.Register<IFeedbackService, FeedbackService>();
            container.Register<IDelayRepayService, DelayRepayService>();
            container.Register<ISeedService, SeedService>();
            container.Register<IStationService, StationService>();
            container.Register<TriColourBuilder>();
            container.RegisterMultiple<IActivationRule>(new[] { typeof(PreActivatedRule), typeof(AutoActivatableRule), typeof(ActivatableRule), typeof(ActivatedRule), typeof(UsedRule), typeof(ExpiredRule) });
            container.Register<IActivationService, ActivationService>();
            container.Register<IUserService, UserService>();
            container.Register<ITicketRepository, TicketRepository>();
            container.Register<ICipher, AESCipherBc>();
            container.Register<IFeedbackBuilder>(new PlainFeedbackBuilder());
            container.Register<IPseudoRNG, PseudoRNGImplementation>();

            DatabasePath = Path.Combine(Path.GetTempPath(), "trainwallet-" + Guid.NewGuid().ToString("N") + ".db3");
            container.Resolve<IConfiguration>().databasePath = DatabasePath;
        }

        public async Task DisposeAsync()
        {
            await _server.StopAsync();
            await _server.DisposeAsync();
        }
    }

    /// <summary>Until the app's FeedbackBuilderService compiles here (it reads the Android build model).</summary>
    internal class PlainFeedbackBuilder : IFeedbackBuilder
    {
        public EmailModel Build(string message, UserAttributes currentUser)
        {
            return new EmailModel { Name = currentUser.FirstName, FeedbackText = message, EmailAddress = currentUser.Email, DevicePlatform = "Android" };
        }
    }

    [CollectionDefinition("Core")]
    public class CoreCollection : ICollectionFixture<CoreFixture>
    {
    }
}
