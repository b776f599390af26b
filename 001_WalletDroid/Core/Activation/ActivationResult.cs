/*
 * Each ActivationService update creates a new one, and the matching rule fills it in; any flag the
 * rule leaves stays false, and the description stays null.
 */
namespace Wallet.Core.Activation
{
	public class ActivationResult : IActivationResult
	{
		public bool Colour { get; set; }
		public bool Expired { get; set; }
		public bool Used { get; set; }
		public bool Current { get; set; }
		public bool Activatable { get; set; }
		public bool Barcode { get; set; }
		public bool ClearReminder { get; set; }
		public bool AutoActivate { get; set; }
		public string ActivationDescription { get; set; }
	}
}
