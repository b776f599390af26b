/*
 * JSON reply holding one URL under the "url" key.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
    public class UrlResponse
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
