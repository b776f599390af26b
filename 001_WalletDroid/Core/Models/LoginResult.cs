namespace Wallet.Core.Models
{
	public enum LoginResult
	{
		Success,
		/// <summary>The server refused the e-mail and password.</summary>
		Failed,
		/// <summary>No usable answer from the server.</summary>
		UnknownError
	}
}
