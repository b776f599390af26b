/*
 * Data holder serialized by Newtonsoft.Json, pairing a profile token and member number under fixed
 * camelCase JSON keys.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network
{
    public class GetMessagesBody
    {
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }
        [JsonProperty("memberNumber")]
        public string MemberNumber { get; set; }
    }
}
