/*
 * JSON payload with a count; a missing "count" key leaves it at zero.
 */
using Newtonsoft.Json;


namespace Wallet.Models
{
    public class NumberUnreadMsgResponse
    {
		[JsonProperty("count")]
		public int Count { get; set; }
    }
}
