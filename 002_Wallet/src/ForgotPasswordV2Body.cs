/*
 * Request body whose Email and mobile fields default to empty strings and whose PurposeType
 * defaults to "OTC", so unset fields serialize as values rather than null.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class ForgotPasswordV2Body
    {
        [JsonProperty("Email")]
        public string Email { get; set; } = "";

        [JsonProperty("PurposeType")]
        public string PurposeType { get; set; } = "OTC";

        [JsonProperty("MobileCountryCode")]
        public string MobileCountryCode { get; set; } = "";

        [JsonProperty("MobileNumber")]
        public string MobileNumber { get; set; } = "";
    }
}
