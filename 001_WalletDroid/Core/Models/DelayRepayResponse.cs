namespace Wallet.Core.Models
{
	public class DelayRepayResponse
	{
		public bool Success { get; set; }
		/// <summary>The claim reference the server gives an accepted claim.</summary>
		public string Reference { get; set; }
	}
}
