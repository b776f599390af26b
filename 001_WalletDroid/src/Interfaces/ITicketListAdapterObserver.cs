/*
 * Callback contract through which a ticket list reports which ticket the user tapped.
 */
using Wallet.Core.Models;

namespace Wallet.Droid.Interfaces
{
	public interface ITicketListAdapterObserver
	{
		void TicketClick(Ticket aTicket);
	}
}
