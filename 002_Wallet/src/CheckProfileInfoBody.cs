/*
 * Request body with four string fields (Email, MobileCountryCode, MobileNumber, MemberNumber),
 * each serialized under its own name; unset fields stay null.
 */
using Newtonsoft.Json;
using Wallet.Models.Network.Requests;
namespace Wallet
{
    public class CheckProfileInfoBody
    {
        [JsonProperty("Email")]
        public string Email { get; set; }
        [JsonProperty("MobileCountryCode")]
        public string MobileCountryCode { get; set; }
        [JsonProperty("MobileNumber")]
        public string MobileNumber { get; set; }
        [JsonProperty("MemberNumber")]
        public string MemberNumber { get; set; }
    }
}
