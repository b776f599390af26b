/*
 * Open-ID login request body pairing a media code with a token.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class LoginWithOpenIdBody
    {

        [JsonProperty("mediaCode")]
        public string MediaCode { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }

        public LoginWithOpenIdBody()
        {
         
        }
    }
}
