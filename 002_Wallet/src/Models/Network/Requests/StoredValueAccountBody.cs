/*
 * Request body pairing a profile token with a stored-value account number.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class StoredValueAccountBody
	{
		[JsonProperty("profileToken")]
		public string ProfileToken { get; set; }
		[JsonProperty("AccountNumber")]
		public string AccountNumber { get; set; }
	}
}
