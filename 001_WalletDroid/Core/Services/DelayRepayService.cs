/*
 * Files a Delay Repay claim. It builds the request from the ticket's reference, direction, station
 * codes and departure time, plus the delay. It then posts the request to api/delayrepay with the
 * session token stored under UserService.TokenSetting, and returns the server's answer.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	/// <summary>Claims compensation for a delayed journey on a ticket.</summary>
	public class DelayRepayService : ServerClient, IDelayRepayService
	{
		private readonly IDatabaseService _database;

		public DelayRepayService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser, IDatabaseService database)
			: base(httpClientFactory, endpointBuilder, parser)
		{
			_database = database;
		}

		public async Task<DelayRepayResponse> Submit(Ticket ticket, int delayMinutes)
		{
			var request = new DelayRepayRequest
			{
				IssuerRef = ticket.IssuerRef,
				Direction = ticket.Direction,
				OrigCRS = ticket.OrigCRS,
				DestCRS = ticket.DestCRS,
				TravelDate = ticket.TravelDateFrom,
				DelayMinutes = delayMinutes
			};
			var answer = await Send<DelayRepayResponse>(HttpMethod.Post, "api/delayrepay", request, _database.GetSetting(UserService.TokenSetting)).ConfigureAwait(false);
			// Any other status, an empty body or no connection becomes an unsuccessful response
			// with no reference, so a completed call never returns null.
			if (answer.Status == HttpStatusCode.OK && answer.Value != null)
			{
				return answer.Value;
			}
			return new DelayRepayResponse { Success = false };
		}
	}
}
