using Newtonsoft.Json;

namespace Wallet.Models
{
	/// <summary>
	/// The points account of a membership. A missing balance reads as zero.
	/// </summary>
	public class AccountSummary
	{
		[JsonProperty("balance")]
		public double balance { get; set; }
	}
}
