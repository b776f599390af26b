/*
 * Maps one stored-value account from JSON: its name, its amount in a given currency, and its
 * account number.
 */
namespace Wallet.Models
{
    using Newtonsoft.Json;

    public class MemberStoredValueAccount
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("amount")]
        public double Amount { get; set; }

        [JsonProperty("currency")]
        public string Currency { get; set; }

        [JsonProperty("accountNumber")]
        public string AccountNumber { get; set; }
    }
}
