// Stand-in for the phone's Xamarin.Forms platform: main-thread loop, timers, device services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Wallet.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FormsHost
{
    /// <summary>
    /// The main thread: runs posted work, timer ticks and async continuations one at a time on the
    /// thread that calls Run.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        Thread thread;
        bool stopped;

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
                d(state);
            else
                Post(d, state);
        }

        public void Invoke(Action action)
        {
            if (!queue.IsAddingCompleted)
                queue.Add(action);
        }

        public void Stop()
        {
            stopped = true;
            Invoke(() => { });
        }

        /// <summary>
        /// Runs queued work until Stop, or until done holds or the time is up; true when done.
        /// </summary>
        public bool Run(Func<bool> done = null, TimeSpan? timeout = null)
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            var end = DateTime.UtcNow + (timeout ?? Timeout.InfiniteTimeSpan);
            while (!stopped)
            {
                if (done != null && done())
                    return true;
                var wait = timeout == null ? 100 : (int)Math.Max(0, Math.Min(100, (end - DateTime.UtcNow).TotalMilliseconds));
                if (timeout != null && wait == 0)
                    return false;
                if (queue.TryTake(out var action, wait))
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        // An exception from queued work is printed and the loop goes on, where an
                        // unhandled exception on a phone's main thread ends the app.
                        Console.WriteLine("! " + e.GetType().Name + ": " + e.Message); if (Environment.GetEnvironmentVariable("HOST_TRACE") != null) Console.WriteLine(e.StackTrace);
                    }
                }
            }
            return done != null && done();
        }

        class TimerEntry
        {
            public DateTime Due;
            public long Seq;
            public TimeSpan Interval;
            public Func<bool> Callback;
            public Timer Timer;
        }

        readonly SortedSet<TimerEntry> timers = new SortedSet<TimerEntry>(Comparer<TimerEntry>.Create(
            (a, b) => a.Due != b.Due ? a.Due.CompareTo(b.Due) : a.Seq.CompareTo(b.Seq)));
        long timerSeq;

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Schedule(new TimerEntry { Interval = interval, Callback = callback });

        void Schedule(TimerEntry entry)
        {
            long seq;
            lock (timers)
            {
                entry.Due = DateTime.UtcNow + entry.Interval;
                entry.Seq = seq = ++timerSeq;
                timers.Add(entry);
            }
            entry.Timer = new Timer(_ => Invoke(() => RunTimersUpTo(entry, seq)), null, entry.Interval, Timeout.InfiniteTimeSpan);
        }

        // As on a phone, timers run in the order they fall due, those due together in the order they were started.
        void RunTimersUpTo(TimerEntry last, long seq)
        {
            while (true)
            {
                TimerEntry first;
                lock (timers)
                {
                    if (last.Seq != seq || !timers.Contains(last))
                        return;
                    first = timers.Min;
                    timers.Remove(first);
                }
                first.Timer?.Dispose();
                if (first.Callback())
                    Schedule(first);
                if (first == last)
                    return;
            }
        }
    }

    class LoopTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;

        public LoopTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        protected override void EnableTimer()
        {
            // Ticks come from a fixed 16 ms timer posted to the loop, not from the display's frame
            // callbacks as on Android.
            timer = new Timer(_ => loop.Invoke(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    /// <summary>
    /// The device services Xamarin.Forms asks the platform for, on an Android-like phone.
    /// </summary>
    /// <summary>
    /// The app's isolated storage (where Forms caches downloaded images): a folder in the temp folder.
    /// </summary>
    class PhoneStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "wallet-phone-storage");

        static string Full(string path) => Path.Combine(root, path ?? "");

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    public class PhonePlatformServices : IPlatformServices
    {
        readonly MainLoop loop;
        static readonly HttpClient http = new HttpClient();

        public PhonePlatformServices(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired => !loop.IsMainThread;
        /// <summary>
        /// Always light here, where the Android platform follows the phone's theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => loop.Invoke(action);
        public Ticker CreateTicker() => new LoopTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Header: return 19;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            return await http.GetStreamAsync(uri, cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

        /// <summary>
        /// Only prints the address, where the Android platform would open it in another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("(open " + uri + ")");
        public void StartTimer(TimeSpan interval, Func<bool> callback) => loop.StartTimer(interval, callback);
        public void QuitApplication() => loop.Stop();

        /// <summary>
        /// Text measures as 8 by 20 units a character; other views take what they are offered.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // An Android renderer measures the drawn text; here a Label, Button or Entry with
            // "Pay" measures 24 by 20, 100 characters under a width constraint of 300 give 300 by
            // 20, an infinite constraint caps nothing, and a view with no such text measures 0 by
            // 0.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text;
            double width = text == null ? 0 : Math.Min(text.Length * 8, double.IsInfinity(widthConstraint) ? double.MaxValue : widthConstraint);
            return new SizeRequest(new Size(width, text == null ? 0 : 20));
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.Width * ScalingFactor, Phone.Height * ScalingFactor);
        public override Size ScaledScreenSize => new Size(Phone.Width, Phone.Height);
        /// <summary>
        /// Fixed at 2, where Android reads the display's density, so the pixel size is always twice
        /// the scaled size.
        /// </summary>
        public override double ScalingFactor => 2;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, where the Android provider fills in the system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The app's own device interface, as the Android project implements it.
    /// </summary>
    class PhoneDevice : IDevice
    {
        public string GetIdentifier() => "formshost-0001";
        public string GetOSVersion() => "10";
        public string GetDeviceModel() => "FormsHost";
        public string GetFCMToken() => null;
        public string GetAppVersion() => "1.0.0";
        public string GetPackageName() => "com.velridex.calverio";
        public string getRegion() => "US";
        public bool OpenAppStore(string urlString)
        {
            Console.WriteLine("(open " + urlString + ")");
            return true;
        }
        public void RequestLoginFacebook() => Console.WriteLine("(Facebook sign-in is not available)");
        public string FacebookAccessToken() => null;
        public bool IsGrantedLocationPermission() => true;
        public bool IsGrantedCameraPermission() => true;
        public void ShowNotification(string code, string title, string content, int index = 0) => Console.WriteLine("(notification " + title + ": " + content + ")");
        public bool GetApplicationNotificationSettings() => true;
        public void OpenAppNotificationSettings() => Console.WriteLine("(open notification settings)");
        public void SetBadgeNumber(int number) { }
        public void ClearAllCookies() { }
        public bool IsWhatsAppInstalled() => false;
    }
}
