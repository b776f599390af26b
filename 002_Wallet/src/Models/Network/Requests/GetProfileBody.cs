/*
 * Request body with a profile token and a customer number, serialized under camelCase JSON keys.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
    public class GetProfileBody
    {
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }

        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }
    }
}
