/*
 * JSON request body holding only a customer number.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class GetBrandsBody
	{
		[JsonProperty("customerNumber")]
		public string CustomerNumber { get; set; }
	}
}
