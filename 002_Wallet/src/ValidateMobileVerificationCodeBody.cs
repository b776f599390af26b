/*
 * Request and response types for mobile verification code checks. Request fields default to empty
 * strings and PurposeType to "OTC", so unset values serialize as values rather than null.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class ValidateMobileVerificationCodeBody
    {
        [JsonProperty("PurposeType")]
        public string PurposeType { get; set; } = "OTC";

        [JsonProperty("MobileCountryCode")]
        public string MobileCountryCode { get; set; } = "";

        [JsonProperty("MobileNumber")]
        public string MobileNumber { get; set; } = "";

        [JsonProperty("VerificationCode")]
        public string VerificationCode { get; set; } = "";
    }

    /// <summary>
    /// isSuccess is false unless the JSON sets it; VerifyLink stays empty when the JSON omits it.
    /// </summary>
    public class ValidateMobileVerificationCodeResponse
    {
        [JsonProperty("isSuccess")]
        public bool isSuccess { get; set; }

        [JsonProperty("verifyLink")]
        public string VerifyLink { get; set; } = "";
    }
}
