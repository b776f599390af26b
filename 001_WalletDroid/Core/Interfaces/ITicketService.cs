using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	public interface ITicketService
	{
		/// <summary>The tickets of the member whose session token is given; null without an answer.</summary>
		Task<List<Ticket>> GetTickets(string token);
	}
}
