// Stand-in for Plugin.Geolocator: the phone's position comes from the setting WALLET_GEO_POSITION ("lat,lon"), else a point in Singapore.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position()
        {
        }

        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }

        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }

        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);

        Task<Position> GetLastKnownLocationAsync();
    }
}

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static bool IsSupported => true;

        public static IGeolocator Current { get; } = new SettingGeolocator();

        class SettingGeolocator : IGeolocator
        {
            const string DefaultPosition = "1.351616,103.808053";

            public double DesiredAccuracy { get; set; }

            public bool IsGeolocationAvailable => true;

            public bool IsGeolocationEnabled => true;

            /// <summary>
            /// Timeout, token and includeHeading are ignored and the position comes back at once,
            /// unlike the plugin, which waits for a fix from the device.
            /// </summary>
            public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
                => Task.FromResult(Read());

            public Task<Position> GetLastKnownLocationAsync() => Task.FromResult(Read());

            static Position Read()
            {
                var text = Environment.GetEnvironmentVariable("WALLET_GEO_POSITION");
                if (string.IsNullOrWhiteSpace(text))
                    text = DefaultPosition;
                var parts = text.Split(',');
                return new Position(double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture), double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture));
            }
        }
    }
}
