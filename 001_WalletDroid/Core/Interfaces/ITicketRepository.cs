using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface ITicketRepository
	{
		/// <summary>
		/// Loads the member's tickets: from the device's cache when loadFromCache is set,
		/// otherwise from the ticket server, kept on the device when isPersisted is set.
		/// </summary>
		Task<bool> Initialise(string email, bool isPersisted = true, bool loadFromCache = false);

		List<Ticket> GetTickets();

		List<Ticket> GetCurrentTickets();

		List<Ticket> GetPreviousTickets();

		List<Ticket> GetDelayRepayTickets();

		List<Ticket> GetTicketsByGroupId(string groupId);

		Ticket GetTicketByIssuerRef(string issuerRef, string direction, string origin, Ticket.TicketType type);
	}
}
