namespace Wallet.Core.Interfaces
{
	public interface IConfiguration
	{
		bool isUAT { get; }

		string databasePath { get; set; }

		/// <summary>Base address of the ticket server.</summary>
		string apiUrl { get; }
	}
}
