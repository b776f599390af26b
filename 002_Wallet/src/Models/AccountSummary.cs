using Newtonsoft.Json;

namespace Wallet.Models
{
	/// <summary>
	/// The points account of a membership. A missing balance stays null.
	/// </summary>
	public class AccountSummary
	{
		[JsonProperty("balance")]
		public double? balance { get; set; }
	}
}
