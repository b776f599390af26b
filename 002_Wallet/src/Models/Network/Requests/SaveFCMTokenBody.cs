/*
 * Request body that ties a push token to a member number and profile token. It also carries the
 * device identifier, device description, OS name and OS version, all as strings under camelCase
 * keys.
 */
using Newtonsoft.Json;
namespace Wallet.Models.Network.Requests
{
	public class SaveFCMTokenBody
	{
		[JsonProperty("memberNumber")]
		public string MemberNumber { set; get; }
		[JsonProperty("profileToken")]
		public string ProfileToken { set; get; }
		[JsonProperty("pushToken")]
		public string PushToken { set; get; }
		[JsonProperty("deviceIdentifier")]
		public string DeviceIdentifier { set; get; }
		[JsonProperty("deviceInfo")]
		public string DeviceInfo { set; get; }
		[JsonProperty("deviceOS")]
		public string DeviceOS { set; get; }
		[JsonProperty("deviceOSVersion")]
		public string DeviceOSVersion { set; get; }
	}
}
