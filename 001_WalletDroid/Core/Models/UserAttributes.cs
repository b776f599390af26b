/*
 * The current member's first name and e-mail, as the feedback builder receives them.
 */
namespace Wallet.Core.Models
{
	public class UserAttributes
	{
		public string FirstName { get; set; }
		public string Email { get; set; }
	}
}
