/*
 * Request body for a voucher redemption, carrying member, device, location and profile token
 * details plus a list of voucher entries. Newtonsoft.Json serializes each field under the
 * camel-case name in its attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Wallet
{
    public class RedeemVoucherBody
    {
        [JsonProperty("memberNumber")]
		public string MemberNumber { get; set; }

		[JsonProperty("deviceId")]
		public string DeviceId { get; set; }

		[JsonProperty("deviceType")]
		public string DeviceType { get; set; }

		[JsonProperty("voucherDetails")]
		public IList<IssuedVoucherBody> VoucherDetails { get; set; }

		[JsonProperty("locationCode")]
		public string LocationCode { get; set; }

		[JsonProperty("profileToken")]
		public string ProfileToken { get; set; }
	}

	/// <summary>
	/// One entry in VoucherDetails, pairing a voucher code with its text.
	/// </summary>
	public class IssuedVoucherBody
	{
		[JsonProperty("voucherCode")]
		public string VoucherCode { get; set; }

		[JsonProperty("voucherText")]
		public string VoucherText { get; set; }
	}
}
