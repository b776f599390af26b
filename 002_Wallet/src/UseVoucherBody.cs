/*
 * JSON request and response shapes for using a voucher, plus a profile request body with no
 * members of its own.
 */
using Newtonsoft.Json;
namespace Wallet
{
	public class GetUserInfoBody : Models.Network.Requests.GetProfileBody
	{
		public GetUserInfoBody()
		{
		}
	}

    public class UseVoucherBody
    {
        [JsonProperty("voucherNumber")]
        public string VoucherNumber { get; set; }
        [JsonProperty("locationCode")]
        public string LocationCode { get; set; }
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }
        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }
        [JsonProperty("receiptNumber")]
        public string ReceiptNumber { get; set; }
        [JsonProperty("profileToken")]
        public string ProfileToken { get; set; }
    }

    /// <summary>
    /// HomeViewModel.UseVoucher passes IsSuccessfull to the view.
    /// </summary>
    public class UseVoucherResponse
    {
        [JsonProperty("isSuccessfull")]
        public bool IsSuccessfull { get; set; }
    }
}
