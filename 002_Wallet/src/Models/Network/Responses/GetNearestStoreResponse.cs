/*
 * One nearest-store result with brand code and name, store code, address and distance. Its JSON
 * keys mix PascalCase with camelCase (storeCode), and each is named by attribute.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class GetNearestStoreResponse
    {
        [JsonProperty("BrandCode")]
        public string BrandCode { get; set; }

        [JsonProperty("storeCode")]
        public string StoreCode { get; set; }

        [JsonProperty("BrandName")]
        public string BrandName { get; set; }

        [JsonProperty("Distance")]
        public double Distance { get; set; }

        [JsonProperty("Address")]
        public string Address { get; set; }
    }
}
