/*
 * Holds one identifier serialized under the JSON key "id".
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class ReadMessageBody
	{
		[JsonProperty(PropertyName="id")]
		public string ID {get;set;}
	}
}
