/*
 * Posts a feedback message to api/feedback without a session token. It reports success only on
 * status OK, and a body that fails to parse counts as a failure.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	public class FeedbackService : ServerClient, IFeedbackService
	{
		public FeedbackService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser)
			: base(httpClientFactory, endpointBuilder, parser)
		{
		}

		public async Task<bool> Send(EmailModel email)
		{
			var answer = await Send<object>(HttpMethod.Post, "api/feedback", email).ConfigureAwait(false);
			return answer.Status == HttpStatusCode.OK;
		}
	}
}
