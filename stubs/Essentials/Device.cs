// Stand-in for Xamarin.Essentials device state: this phone is an Android device, online, on mains power, with a fixed display.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Internet
    }

    public static class Connectivity
    {
        /// <summary>
        /// Always Internet in this stub, unlike Xamarin.Essentials, which reports the device's
        /// actual network access.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android, whatever the host, unlike Xamarin.Essentials, which reports the platform
        /// the app runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static string Name => Environment.MachineName;

        /// <summary>
        /// A fixed string here, where Xamarin.Essentials reports the operating system's own
        /// version.
        /// </summary>
        public static string VersionString => "10.0";

        public static Version Version => new Version(VersionString);
    }

    public enum DisplayOrientation
    {
        Unknown,
        Portrait,
        Landscape
    }

    public enum DisplayRotation
    {
        Unknown,
        Rotation0,
        Rotation90,
        Rotation180,
        Rotation270
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }

        public double Height { get; }

        public double Density { get; }

        public DisplayOrientation Orientation { get; }

        public DisplayRotation Rotation { get; }
    }

    public static class DeviceDisplay
    {
        // A 360x640 dp portrait phone screen at density 3.
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 1920, 3, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    }

    public enum EnergySaverStatus
    {
        Unknown,
        On,
        Off
    }

    public static class Battery
    {
        public static EnergySaverStatus EnergySaverStatus => EnergySaverStatus.Off;
    }

    public static class Clipboard
    {
        /// <summary>
        /// Only prints the text in this stub; Xamarin.Essentials puts it on the system clipboard.
        /// </summary>
        public static Task SetTextAsync(string value)
        {
            Console.WriteLine("[clipboard] " + value);
            return Task.CompletedTask;
        }
    }
}
