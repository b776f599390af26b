using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using FormsHost;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;

namespace Wallet.Tests
{
    /// <summary>
    /// Tests that start the app run one at a time and share one server address: the phone stand-in
    /// is static, and WalletService keeps the client it makes on first use.
    /// </summary>
    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneSession> { }

    public sealed class PhoneSession : IDisposable
    {
        WebApplication server;

        public string Url { get; }

        public PhoneSession()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("WALLET_API_URL", Url);
        }

        /// <summary>
        /// The loyalty server stand-in, freshly seeded, on the session's address.
        /// </summary>
        public void ServerUp()
        {
            ServerDown();
            server = WalletServer.Program.Build(new[] { "--urls", Url });
            server.StartAsync().Wait();
        }

        /// <summary>
        /// The server stand-in seeded from seed.json as changed by edit (another config, settings
        /// or member), on the session's address.
        /// </summary>
        public void ServerUp(Action<JObject> edit)
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            edit(seed);
            string file = Path.Combine(Path.GetTempPath(), "wallet-seed-" + Guid.NewGuid() + ".json");
            File.WriteAllText(file, seed.ToString());
            ServerDown();
            server = WalletServer.Program.Build(new[] { "--urls", Url, "--seed", file });
            server.StartAsync().Wait();
        }

        /// <summary>
        /// The running server's state (codes it would send by e-mail or SMS, members).
        /// </summary>
        public WalletServer.State ServerState => (WalletServer.State)server?.Services.GetService(typeof(WalletServer.State));

        public void ServerDown()
        {
            // Disposed too: each server watches its settings files, and the machine allows few watchers.
            var stopping = server;
            if (stopping != null)
                Task.Run(async () =>
                {
                    await stopping.StopAsync();
                    await stopping.DisposeAsync();
                }).Wait();
            server = null;
        }

        /// <summary>
        /// Starts the app on a fresh device (no stored session) and waits for page T.
        /// </summary>
        public T Start<T>() where T : Page
        {
            StartApp(fresh: true);
            return WaitFor<T>();
        }

        /// <summary>
        /// Starts the app on a fresh device and continues as a guest to the news page.
        /// </summary>
        public void StartAsGuest()
        {
            Start<Wallet.Scenes.Login.BoardingLoginPage>();
            Do("tap " + Find("Continue as guest"));
            WaitFor<Wallet.Views.NewsAndPromotionsPage>();
        }

        /// <summary>
        /// Creates and starts a new App on a new main loop (on a device with no stored session when
        /// fresh), and runs the loop until it has started.
        /// </summary>
        public void StartApp(bool fresh)
        {
            if (fresh)
            {
                string device = Path.Combine(Path.GetTempPath(), "wallet-test-" + Guid.NewGuid());
                Environment.SetEnvironmentVariable("WALLET_PREFERENCES_FILE", device + ".json");
                Environment.SetEnvironmentVariable("WALLET_FILES_DIR", device);
            }
            Phone.Setup();
            bool started = false;
            Phone.Loop.Invoke(() =>
            {
                Phone.Start();
                started = true;
            });
            Phone.Loop.Run(() => started, TimeSpan.FromSeconds(30));
        }

        /// <summary>
        /// Runs the main loop until page T is on screen.
        /// </summary>
        public T WaitFor<T>(int seconds = 30) where T : Page
        {
            bool reached = Until(() => Phone.CurrentPage is T, seconds);
            Assert.True(reached, typeof(T).Name + " not reached: " + Screen());
            return (T)Phone.CurrentPage;
        }

        /// <summary>
        /// Runs the main loop until the condition holds; false when it never does.
        /// </summary>
        public bool Until(Func<bool> condition, int seconds = 30)
        {
            return Phone.Loop.Run(() =>
            {
                Phone.Refresh();
                return condition();
            }, TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// The screen as the phone prints it; tap and type numbers refer to its last print.
        /// </summary>
        public string Screen()
        {
            string text = null;
            Phone.Loop.Invoke(() => text = Phone.Show());
            Phone.Loop.Run(() => text != null, TimeSpan.FromSeconds(5));
            return text;
        }

        /// <summary>
        /// Runs one phone command (tap N, type N text, back) on the screen as last printed, then
        /// lets the app settle for the given time.
        /// </summary>
        public void Do(string command, int settleMilliseconds = 500)
        {
            Phone.Loop.Invoke(() => Phone.Command(command));
            Phone.Loop.Run(() => false, TimeSpan.FromMilliseconds(settleMilliseconds));
            Phone.Refresh();
        }

        /// <summary>
        /// The number of the screen's first item whose line contains the text (0 when none).
        /// </summary>
        public int Find(string text)
        {
            var lines = Screen().Split('\n');
            foreach (var line in lines)
            {
                int dot = line.IndexOf(". ", StringComparison.Ordinal);
                if (dot > 0 && int.TryParse(line.Substring(0, dot), out int n) && line.Contains(text))
                    return n;
            }
            return 0;
        }

        public void Dispose() => ServerDown();
    }
}
