/*
 * Wraps the membershipSummary JSON object of a membership summary response.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class GetMembershipSummaryResponse
	{
		[JsonProperty("membershipSummary")]
		public MembershipSummary MembershipSummary { get; set; }
	}
}
