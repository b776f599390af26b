/*
 * URL setting with a request timeout in seconds, defaulting to an empty URL and 120.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
    public class UrlConfig
    {
        [JsonProperty("url")]
        public string Url { get; set; } = "";
        [JsonProperty("requestTimeOut")]
        public int RequestTimeOut { get; set; } = 120; //Seconds
    }
}
