/*
 * Response wrapping a single HTML content string read from the content key.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class HtmlContentResponse
    {
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
