/*
 * Carries a search text, a brand code and a latitude/longitude pair, serialized under JSON keys
 * equal to the property names.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class SearchLocatorBody
	{
		[JsonProperty("SearchValue")]
		public string SearchValue { get; set; }

		[JsonProperty("BrandCode")]
		public string BrandCode { get; set; }

		[JsonProperty("Latitude")]
		public double Latitude { get; set; }

		[JsonProperty("Longitude")]
		public double Longitude { get; set; }
	}
}
