/*
 * Maps a store-locator result from JSON, where opening, phone and position arrive as text objects
 * and the position text parses into coordinates.
 */
namespace Wallet.Models
{
    using Newtonsoft.Json;
    using Plugin.Geolocator.Abstractions;
    using System.Globalization;

    public class TextData
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        public Plugin.Geolocator.Abstractions.Position GetPosition()
        {
            // Expects "lat,lon" text, so "3.5, 101.2" gives Position(3.5, 101.2); parts after the
            // second are ignored.
            var parts = this.Text?.Split(',');

            if (parts == null || parts.Length < 2)
            {
                // Null text or fewer than two parts gives 0,0 instead of throwing.
                return new Plugin.Geolocator.Abstractions.Position(0, 0);
            }

            // Invariant culture reads the dot as the decimal separator whatever the device locale.
            var lat = double.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            var lon = double.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
            return new Plugin.Geolocator.Abstractions.Position(lat, lon);
        }
    }

    public class GetSearchLocatorResponse
    {
        [JsonProperty("address")]
        public string Address { get; set; }

        [JsonProperty("opening1")]
        public TextData Opening1 { get; set; }

        [JsonProperty("phone")]
        public TextData Phone { get; set; }

        [JsonProperty("position")]
        public TextData Position { get; set; }

        [JsonProperty("distance")]
        public double Distance { get; set; }

        [JsonProperty("brandName")]
        public string BrandName { get; set; }
    }
}
