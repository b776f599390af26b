/*
 * Redemption result: a success flag, an error message and voucher details. VoucherInfo's two
 * numbers default to "", so they are non-null when their keys are absent. VoucherInfo itself stays
 * null if missing.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Responses
{
    public class RedeemResponse
    {
        [JsonProperty("IsSuccess")]
        public bool IsSuccess { get; set; }

        [JsonProperty("ErrorMessage")]
        public string ErrorMessage { get; set; }

        [JsonProperty("VoucherInfo")]
        public VoucherInfo VoucherInfo { get; set; }
    }

    public class VoucherInfo
    {
        [JsonProperty("VoucherNumber")]
        public string VoucherNumber { get; set; } = "";

        [JsonProperty("ReferenceNumber")]
        public string ReferenceNumber { get; set; } = "";
    }
}
