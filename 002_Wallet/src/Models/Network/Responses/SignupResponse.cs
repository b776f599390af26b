/*
 * Sign-up result with a customer number, a token and the token expiry. The expiry is a
 * non-nullable DateTime, so a JSON null there fails deserialization.
 */
using Newtonsoft.Json;
using System;
namespace Wallet.Models.Network.Responses
{
    public class SignupResponse
    {
        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        [JsonProperty("tokenExpiryDate")]
        public DateTime TokenExpiryDate { get; set; }

    }
}
