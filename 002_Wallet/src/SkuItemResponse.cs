/*
 * Response item of eight string properties, f1 through f8, each bound to a JSON key of the same
 * name. MyTransactionsDetailViewModel.GetData returns a list of these.
 */
using Newtonsoft.Json;
namespace Wallet
{
    public class SkuItemResponse
    {
        [JsonProperty("f1")]
        public string f1 { get; set; }

        [JsonProperty("f2")]
        public string f2 { get; set; }

        [JsonProperty("f3")]
        public string f3 { get; set; }

        [JsonProperty("f4")]
        public string f4 { get; set; }

        [JsonProperty("f5")]
        public string f5 { get; set; }

        [JsonProperty("f6")]
        public string f6 { get; set; }

        [JsonProperty("f7")]
        public string f7 { get; set; }

        [JsonProperty("f8")]
        public string f8 { get; set; }
    }
}
