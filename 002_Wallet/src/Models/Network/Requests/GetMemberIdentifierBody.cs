/*
 * Request body pairing a profile token with a customer number, which is sent under the key
 * "customerNO".
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class GetMemberIdentifierBody
	{
		[JsonProperty("profileToken")]
		public string ProfileToken { get; set; }
		[JsonProperty("customerNO")]
		public string CustomerNumber { get; set; }
	}
}
