/*
 * Fetches the member's tickets from api/tickets with the session token. Status OK yields the list,
 * or an empty list for an empty body. Any other status, or no connection, yields null, which
 * callers treat as no answer.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	public class LiveTicketService : ServerClient, ITicketService
	{
		public LiveTicketService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser)
			: base(httpClientFactory, endpointBuilder, parser)
		{
		}

		public async Task<List<Ticket>> GetTickets(string token)
		{
			var answer = await Send<List<Ticket>>(HttpMethod.Get, "api/tickets", token: token).ConfigureAwait(false);
			return answer.Status == HttpStatusCode.OK ? answer.Value ?? new List<Ticket>() : null;
		}
	}
}
