/*
 * Response model that reads only the email field from a JSON reply.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class ApplePayloadResponse
    {
        [JsonProperty("email")]
        public string Email{get;set;}
    }
}
