/*
 * Reads the device position through the cross-platform Geolocator plugin and computes great-circle
 * distances in kilometres. GetLocation prefers the last known position, asks for a new fix only
 * when there is none and geolocation is usable, and returns null otherwise.
 */
using System;
using System.Threading.Tasks;

using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace Wallet.Helpers
{
    public class LocationHelper
    {
        public static bool IsLocationAvailable()
        {
            if (!CrossGeolocator.IsSupported)
                return false;

            return CrossGeolocator.Current.IsGeolocationAvailable && CrossGeolocator.Current.IsGeolocationEnabled;
        }
        public static async Task<Position> GetLocation(){
            IGeolocator locator = CrossGeolocator.Current;
            locator.DesiredAccuracy = 50;
            var position = await locator.GetLastKnownLocationAsync();

            if (position != null)
            {
                return position;
            }

            if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                return null;

            // Waits up to 20 seconds for a fresh fix.
            return await locator.GetPositionAsync(TimeSpan.FromSeconds(20), null, true);
        }
		public static double distanceBetween2Positons(Position pos1, Position pos2){
            return distance(pos1.Latitude, pos1.Longitude, pos2.Latitude, pos2.Longitude);
		}
        /// <summary>
        /// Uses the spherical law of cosines. The central angle in degrees is multiplied by 60 for
        /// nautical miles, by 1.1515 for statute miles, then by 1.609344 for kilometres. Two points
        /// one degree of latitude apart on one meridian give 60 × 1.1515 × 1.609344 ≈ 111.19 km.
        /// </summary>
        public static double distance(double lat1, double lon1, double lat2, double lon2) 
        {
            double theta = lon1 - lon2;
            double dist = Math.Sin(deg2rad(lat1)) * Math.Sin(deg2rad(lat2)) + Math.Cos(deg2rad(lat1)) * Math.Cos(deg2rad(lat2)) * Math.Cos(deg2rad(theta));
            // Clamped because rounding can push the cosine slightly past ±1, where Math.Acos would
            // return NaN.
            dist = Math.Max(-1.0, Math.Min(1.0, dist));
            dist = Math.Acos(dist);
            dist = rad2deg(dist);
            dist = dist * 60 * 1.1515;
            dist = dist * 1.609344; // kilometers
            return Math.Round(dist, 2);
        }
        private static double deg2rad(double deg) 
        {
            return (deg * Math.PI / 180.0);
        }

        private static double rad2deg(double rad) 
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
