/*
 * One membership as read from JSON: account and chance summaries, type, tier, number, validity
 * dates, status, join location, point expiries and history, and voucher summary. The dates are
 * nullable, so absent values stay null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class MembershipSummary
	{
		[JsonProperty("accountSummary")]
		public AccountSummary AccountSummary { get; set; }

		/// <summary>
		/// Chances use the BucketSummary shape, so they have the same nullable balance, earned,
		/// transfer, refund, used and expiry fields.
		/// </summary>
		[JsonProperty("chanceSummary")]
		public BucketSummary ChanceSummary { get; set; }

		[JsonProperty("type")]
		public string Type { get; set; }

		[JsonProperty("tier")]
		public string Tier { get; set; }

		[JsonProperty("memberNo")]
		public string MemberNo { get; set; }

		[JsonProperty("validFrom")]
		public DateTime? ValidFrom { get; set; }

		[JsonProperty("expiryDate")]
		public DateTime? ExpiryDate { get; set; }

		[JsonProperty("status")]
		public string Status { get; set; }

		[JsonProperty("joinLocationCode")]
		public string JoinLocationCode { get; set; }

		[JsonProperty("joinLocationName")]
		public string JoinLocationName { get; set; }

		[JsonProperty("lastPeriodStartDate")]
		public DateTime? LastPeriodStartDate { get; set; }
		//Supports multiple (batch) point expiry
		[JsonProperty("pointsExpiry")]
		public IList<PointExpiry> PointExpiries { get; set; }

		[JsonProperty("pointsHistory")]
		public IList<PointHistory> PointsHistory { get; set; }

		[JsonProperty("voucherSummary")]
		public MembershipVoucherSummary MembershipVoucherSummary { get; set; }
	}
}
