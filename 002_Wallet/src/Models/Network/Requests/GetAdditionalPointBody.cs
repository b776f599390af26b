/*
 * Request body that Newtonsoft.Json serializes with a profile token, a customer number and a
 * member number under camelCase keys.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
    public class GetAdditionalPointBody
    {
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }

        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }

        [JsonProperty("memberNumber")]
        public string MemberNumber { get; set; }

    }
}
