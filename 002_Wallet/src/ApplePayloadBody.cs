/*
 * Request body carrying one value, sent under the JSON key id_token.
 */
using Newtonsoft.Json;
namespace Wallet
{
    public class ApplePayloadBody
    {
    
        [JsonProperty("id_token")]
        public string ID_Token { get; set; }
        public ApplePayloadBody()
        {
        }
    }
}
