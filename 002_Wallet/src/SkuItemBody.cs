/*
 * Request body identifying one receipt by profile token, date, location code and receipt number;
 * Date serializes as "TransactionDate".
 */
using Newtonsoft.Json;
using System;

namespace Wallet
{
    public class SkuItemBody
    {
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }
        [JsonProperty("TransactionDate")]
        public DateTime Date { get; set; }
        [JsonProperty("LocationCode")]
        public string LocationCode { get; set; }
        [JsonProperty("ReceiptNo")]
        public string ReceiptNo { get; set; }
    }
}
