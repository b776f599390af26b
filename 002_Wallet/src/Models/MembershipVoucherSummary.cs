namespace Wallet.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Counts active vouchers and gives the earliest expiry among them. If the JSON omits the
    /// expiry, ActiveEarliestExpiry stays DateTime.MinValue because DateTime is not nullable.
    /// </summary>
    public class MembershipVoucherSummary
    {
        /// <summary>
        /// Gets or sets the number of active records.
        /// </summary>
        [JsonProperty("activeRecords")]
        public int ActiveRecords { get; set; }

        /// <summary>
        /// Gets or sets the expiry date of the member voucher which will be expired first.
        /// </summary>
        [JsonProperty("activeEarliestExpiry")]
        public DateTime ActiveEarliestExpiry { get; set; }
    }
}
