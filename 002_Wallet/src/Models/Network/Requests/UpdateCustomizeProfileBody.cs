/*
 * Request body wrapping a profile token and a CustomizeProfileResponse, which is sent under the
 * key "profile".
 */
using Wallet.Models.Network.Responses;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class UpdateCustomizeProfileBody
	{
		[JsonProperty("profileToken")]
		public string ProfileToken { get; set; }
		[JsonProperty("profile")]
		public CustomizeProfileResponse ProfileInfo { get; set; }
	}
}
