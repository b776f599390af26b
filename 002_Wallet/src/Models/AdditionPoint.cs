/*
 * Holds a named point value from JSON, stored as text.
 */
namespace Wallet.Models
{
    using Newtonsoft.Json;

    public class AdditionPoint
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("point")]
        public string Point { get; set; }

        public string ConvertPoint()
        {
            // Keeps the text before the first dot: "120.75" gives "120", and text with no dot
            // comes back whole.
            var originPoints = this.Point.Split('.');
            return originPoints[0];
        }
    }
}
