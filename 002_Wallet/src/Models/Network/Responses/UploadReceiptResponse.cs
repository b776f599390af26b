/*
 * Upload result giving the receipt name and its status, both read from PascalCase JSON keys.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Responses
{
    public class UploadReceiptResponse
    {
        [JsonProperty("ReceiptName")]
        public string ReceiptName { get; set; }

        [JsonProperty("ReceiptStatus")]
        public string ReceiptStatus { get; set; }
    }
}
