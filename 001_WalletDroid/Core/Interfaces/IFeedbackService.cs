/*
 * Sends a feedback message and reports whether the server accepted it.
 */
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface IFeedbackService
	{
		Task<bool> Send(EmailModel email);
	}
}
