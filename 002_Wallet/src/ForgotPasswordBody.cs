/*
 * Forgot-password request body holding an email, a mobile number with its country code, and an
 * NRIC, each under its camelCase JSON key.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class ForgotPasswordBody
    {
        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("mobileNumber")]
        public string MobileNumber { get; set; }

        [JsonProperty("mobileNumberCountryCode")]
        public string MobileNumberCountryCode { get; set; }

        [JsonProperty("nric")]
        public string Nric { get; set; }
    }
}
