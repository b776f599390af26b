/*
 * Location record from the server whose position arrives as one comma-separated string. Helpers
 * read coordinates from that string, measure the distance to a device position and fill a text
 * template. CalculateDistance builds on the two coordinate getters. IsWithInLocation relies on
 * CalculateDistance returning -1 when the position cannot be used.
 */
using System;
using System.Linq;
using System.Globalization;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;

namespace Wallet.Models.Network.Responses
{
    public class GeoFencingLocationResponse
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("position")]
        public string Position { get; set; }

        [JsonProperty("isEnable")]
        public bool IsEnable { get; set; }

        [JsonProperty("startDate")]
        public string StartDate { get; set; }

        [JsonProperty("endDate")]
        public string EndDate { get; set; }

        /// <summary>
        /// Takes the second comma-separated part of Position as the longitude. An empty Position
        /// returns 0. A missing second part or unparsable text is caught and also gives 0.
        /// </summary>
        public double GetLongtitude()
        {
            if (string.IsNullOrEmpty(Position)) { return 0; }
            var position = Position?.Split(',');
            double value = 0;
            try
            {
                // Invariant culture makes '.' the decimal separator whatever the device locale, so
                // "1.3,103.8" yields 103.8 here.
                value = Double.Parse(position[1], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Takes the first part as the latitude, e.g. 1.3 from "1.3,103.8", with the same fallback
        /// to 0.
        /// </summary>
        public double GetLangitude()
        {
            if (string.IsNullOrEmpty(Position)) { return 0; }
            var position = Position?.Split(',');
            double value = 0;
            try
            {
                value = Double.Parse(position[0], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                value = 0;
            }
            return value;
        }

        public bool IsWithInLocation(Plugin.Geolocator.Abstractions.Position curPos, Double maxDistance)
        {
            double currentDistance = this.CalculateDistance(curPos);
            // -1 marks a position that could not be read, so such locations never count as inside.
            if (currentDistance == -1) { return false; }
            // The comparison is inclusive: a distance exactly equal to maxDistance counts as
            // inside, and both values are in kilometres.
            if (currentDistance <= maxDistance) { return true; }

            return false;
        }

        public Double CalculateDistance(Plugin.Geolocator.Abstractions.Position curPos)
        {
            double longtitude = GetLongtitude();
            double langitude = GetLangitude();
            // Both coordinates being 0 is taken to mean the position was empty or unparsable, so a
            // real point at 0,0 is treated the same way.
            if (longtitude == 0 && langitude == 0) { return -1; }

            var center = new Location(curPos.Latitude, curPos.Longitude);
            // Distance in kilometres rounded to two decimals, so 1.234 becomes 1.23 before
            // IsWithInLocation compares it.
            return Math.Round(Xamarin.Essentials.Location.CalculateDistance(new Location(langitude, longtitude), center, DistanceUnits.Kilometers), 2);

        }

        /// <summary>
        /// Substitutes only the placeholders whose value is non-empty, each step working on the
        /// previous result. If nothing was substituted the result is "" rather than the template.
        /// E.g. "{Name} ({Phone})" with Name "A" and an empty Phone gives "A ({Phone})".
        /// </summary>
        public string GetReportString(string format)
        {
            var result = "";
            if (format.Contains("{Name}") && !string.IsNullOrEmpty(Name))
            {
                result = (string.IsNullOrEmpty(result) ? format : result).Replace("{Name}", Name);
            }
            if (format.Contains("{Phone}") && !string.IsNullOrEmpty(Phone))
            {
                result = (string.IsNullOrEmpty(result) ? format : result).Replace("{Phone}", Phone);
            }
            if (format.Contains("{Address}") && !string.IsNullOrEmpty(Address))
            {
                result = (string.IsNullOrEmpty(result) ? format : result).Replace("{Address}", Address);
            }
            return result;
        }
    }
}
