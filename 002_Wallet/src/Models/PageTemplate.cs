namespace Wallet.Models
{
	/// <summary>
	/// The values are explicit, so reordering members keeps their numbers.
	/// </summary>
	public enum PageTemplate
	{
		Login = 0, // Default
		SignUp = 1 // New Wallet Sign up
	}
}
