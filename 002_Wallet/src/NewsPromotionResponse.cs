/*
 * Maps the header, subHeader and contentURL fields of a JSON item onto properties.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class NewsPromotionResponse
    {
        [JsonProperty("subHeader")]
        public string SubHeader { get; set; }

        [JsonProperty("header")]
        public string Header { get; set; }

        [JsonProperty("contentURL")]
        public string ContentURL { get; set; }
    }
}
