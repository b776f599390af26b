/*
 * Registers the app's service implementations in the TinyIoC container and then sets the database
 * file path on the configuration object. Register has to run before any code resolves these
 * interfaces from TinyIoCContainer.Current. IConfiguration is registered as a singleton, so the
 * path assigned at the end is the value that later resolvers of IConfiguration see.
 */
using Android.App;
using System.IO;
using AndroidNet = Android.Net;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Repositories;
using Wallet.Core.RSP;
using Wallet.Core.Services;
using Wallet.Core.Utilities;
using Wallet.Droid.Services;
using Wallet.Droid.Utilities;
using Xamarin.Forms;

namespace Wallet.Droid
{
    internal static class Bootstrapper
    {
        /// <summary>
        /// Fills the shared container in place and returns nothing. The configuration is resolved
        /// only after all the registrations are in.
        /// </summary>
        public static void Register()
        {
            var container = TinyIoCContainer.Current;

            // AsSingleton makes every Resolve<IConfiguration> return one instance, which the
            // databasePath assignment below depends on.
            container.Register<IConfiguration, LiveConfiguration>().AsSingleton();

            container.Register<ISQLitePlatform, SQLitePlatformAndroid>();

            container.Register<IHttpClientProxyFactory, HttpClientProxyFactory>();

            container.Register<IEndpointBuilder, EndpointBuilderService>();

            container.Register<IResponseParser, JsonParser>();
            
            container.Register<ITicketService, LiveTicketService>();

            container.Register<IDatabaseService, UpdatedDatabaseService>();

            container.Register<ITimeService, TimeService>();

            container.Register<IFeedbackBuilder, FeedbackBuilderService>();

            container.Register<ITicketDBFactory, TicketDbFactory>();

            container.Register<ILoginService, LoginService>();

            container.Register<IFeedbackService, FeedbackService>();

            container.Register<IDelayRepayService, DelayRepayService>();

            container.Register<ISeedService, SeedService>();

            container.Register<IStationService, StationService>();

            container.Register<TriColourBuilder>();

            // All six rule types go in under one interface, so resolving the collection of
            // IActivationRule yields each of them.
            container.RegisterMultiple<IActivationRule>(new[] { typeof(PreActivatedRule), typeof(AutoActivatableRule), typeof(ActivatableRule), typeof(ActivatedRule), typeof(UsedRule), typeof(ExpiredRule) });

            container.Register<IActivationService, ActivationService>();
            
            container.Register<IResponseParser, JsonParser>();

            container.Register<IUserService, UserService>();

            container.Register<ITicketRepository, TicketRepository>();

            container.Register<ITicketRepositoryFactory, TicketRepositoryFactory>();

            container.Register<ICipher, AESCipherBc>();

            container.Register<IPseudoRNG, PseudoRNGImplementation>();

            // FilesDir is the application's private files directory, so the database file lives in
            // app-private storage.
            var dataFolder = Android.App.Application.Context.FilesDir.AbsolutePath;

            var dbPath = Path.Combine(dataFolder, "trainwallet.db3");

            // This resolves the same singleton that other services receive, so setting
            // databasePath here reaches them.
            var config = container.Resolve<IConfiguration>();

            config.databasePath = dbPath;
        }
    }
}
