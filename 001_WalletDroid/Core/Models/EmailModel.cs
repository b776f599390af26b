namespace Wallet.Core.Models
{
	/// <summary>A feedback message as it is sent to the ticket server.</summary>
	public class EmailModel
	{
		public string Name { get; set; }
		public string AppVersion { get; set; }
		public string FeedbackText { get; set; }
		public string DeviceModelName { get; set; }
		public string DevicePlatform { get; set; }
		public string EmailAddress { get; set; }
	}
}
