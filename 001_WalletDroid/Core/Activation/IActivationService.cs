/*
 * Works out what the app may show and do with a ticket now.
 */
using Wallet.Core.Models;

namespace Wallet.Core.Activation
{
	public interface IActivationService
	{
		IActivationResult Update(Ticket ticket);
	}
}
