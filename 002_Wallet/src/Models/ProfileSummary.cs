/*
 * Customer profile as exchanged in JSON: number, title and name parts, Ic, dates of birth and
 * joining, mobile and its country code, email, remark, gender and nationality codes, and a list of
 * memberships.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class ProfileSummary
	{
		[JsonProperty("customerNumber")]
		public string CustomerNumber { get; set; }

		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		[JsonProperty("lastName")]
		public string LastName { get; set; }

		/// <summary>
		/// Here accountSummary is a plain string, unlike the AccountSummary object inside
		/// MembershipSummary.
		/// </summary>
		[JsonProperty("accountSummary")]
		public string AccountSummary { get; set; }

		[JsonProperty("ic")]
		public string Ic { get; set; }

		[JsonProperty("dob")]
		public DateTime? Dob { get; set; }

		[JsonProperty("joinDate")]
		public DateTime? JoinDate { get; set; }

		[JsonProperty("mobile")]
		public string Mobile { get; set; }

		[JsonProperty("mobileCountryCode")]
		public string MobileCountryCode { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("remark")]
		public string Remark { get; set; }

		[JsonProperty("genderCode")]
		public string GenderCode { get; set; }

		[JsonProperty("nationalityCode")]
		public string NationalityCode { get; set; }

		/// <summary>
		/// Each entry carries its own tier, points and vouchers.
		/// </summary>
		[JsonProperty("membershipSummaries")]
		public IList<MembershipSummary> MembershipSummaries { get; set; }
	}
}
