/*
 * Request body carrying a profile token and a customer number under PascalCase JSON keys.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class GetURLBody
	{
		[JsonProperty("ProfileToken")]
		public string ProfileToken { get; set; }
		[JsonProperty("CustomerNumber")]
		public string CustomerNumber { get; set; }
	}
}
