namespace Wallet.Core.Models
{
	/// <summary>One train of a passenger's journey, with its seat reservation if any.</summary>
	public class Leg
	{
		public string Coach { get; set; }
		public string Seat { get; set; }
		public bool IsReserved { get; set; }
	}
}
