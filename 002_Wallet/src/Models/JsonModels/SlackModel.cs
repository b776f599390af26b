/*
 * Wraps a single message string, serialized under the JSON key "text".
 */
using Newtonsoft.Json;

namespace Wallet.Models.JsonModels
{
	public class SlackModel
	{
		[JsonProperty("text")]
		public string Text { get; set; }
	}
}
