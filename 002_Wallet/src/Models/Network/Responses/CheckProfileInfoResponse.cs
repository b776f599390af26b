/*
 * Response model that Newtonsoft.Json fills with a customer number, an email address and a mobile
 * number, all as plain strings.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class CheckProfileInfoResponse
    {
        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }

        [JsonProperty("emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty("mobileNumber")]
        public string MobileNumber { get; set; }
    }
}
