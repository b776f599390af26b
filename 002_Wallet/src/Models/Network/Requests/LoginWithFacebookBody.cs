/*
 * Request body with one token, written to JSON under the key fbToken.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
    public class LoginWithFacebookBody
    {
        [JsonProperty("fbToken")]
        public string FacebookToken { get; set; }
    }
}
