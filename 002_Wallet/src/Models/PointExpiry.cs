/*
 * A point balance with its nullable expiry date, plus an Index that has no JSON attribute.
 */
using System;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class PointExpiry
	{
		[JsonProperty("expiry")]
		public DateTime? Expiry { get; set; }

		[JsonProperty("balance")]
		public double Balance { get; set; }

        public int Index { get; set; }
	}

}
