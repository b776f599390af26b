/*
 * JSON request body pairing a customer number with a brand code.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class GetStoreDetailBody
	{
		[JsonProperty("customerNumber")]
		public string CustomerNumber { get; set; }

		[JsonProperty("brandCode")]
		public string BrandCode { get; set; }
	}
}
