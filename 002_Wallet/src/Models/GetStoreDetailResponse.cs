/*
 * JSON response pairing a brand name with its list of store items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class GetStoreDetailResponse
	{
		[JsonProperty("brandName")]
		public string BrandName { get; set; }

		[JsonProperty("storeItemModels")]
		public IList<StoreItemModel> StoreItemModels { get; set; }
	}
}
