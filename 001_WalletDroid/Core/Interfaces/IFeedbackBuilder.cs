/*
 * Builds the feedback message from the member's text and their details.
 */
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface IFeedbackBuilder
	{
		EmailModel Build(string message, UserAttributes currentUser);
	}
}
