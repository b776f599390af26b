/*
 * Contract for a host that can hand out the fragment listing previous tickets.
 */
using Wallet.Droid.Fragments;

namespace Wallet.Droid.Interfaces
{
	public interface IDelayRepayHost
	{
		TicketListFragment GetPreviousTickets ();
	}
}
