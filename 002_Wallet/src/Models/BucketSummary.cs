/*
 * Balance bucket read from JSON: name, balance, earned, transfers in and out, refunds, used and
 * expiry. The amounts and the date are nullable, so a missing field stays null instead of zero.
 */
using System;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class BucketSummary
	{
		[JsonProperty("name")]
		public string Name { get; set; }

		[JsonProperty("balance")]
		public double? Balance { get; set; }

		[JsonProperty("earned")]
		public double? Earned { get; set; }

		[JsonProperty("transferIn")]
		public double? TransferIn { get; set; }

		[JsonProperty("transferOut")]
		public double? TransferOut { get; set; }

		[JsonProperty("refund")]
		public double? Refund { get; set; }

		[JsonProperty("used")]
		public double? Used { get; set; }

		[JsonProperty("expiryDate")]
		public DateTime? ExpiryDate { get; set; }
	}
}
