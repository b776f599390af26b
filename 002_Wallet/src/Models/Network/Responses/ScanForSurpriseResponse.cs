/*
 * Response carrying one boolean read from the success key.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class ScanForSurpriseResponse
    {
        [JsonProperty("success")]
        public bool Success { get; set; }
    }
}
