/*
 * Extends GetProfileBody with the scanned QR code text and the member number.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class ScanForSubpriseBody : GetProfileBody
	{
		[JsonProperty("scannedQRCode")]
		public string ScannedQRCode { get; set; }
		[JsonProperty("memberNumber")]
		public string MemberNumber { get; set; }

	}
}
