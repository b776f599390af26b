/*
 * Request body with a latitude, a longitude and a distance as doubles, each under a lowercase JSON
 * key.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
    public class GetNearestStoreBody
    {
        [JsonProperty("latitude")]
        public double Latitude { get; set; }

        [JsonProperty("longitude")]
        public double Longitude { get; set; }

        [JsonProperty("distance")]
        public double Distance { get; set; }
    }
}
