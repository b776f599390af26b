namespace Wallet.Core.Models
{
	public class Station
	{
		public string Name { get; set; }
		/// <summary>The station's CRS code.</summary>
		public string Code { get; set; }
	}
}
