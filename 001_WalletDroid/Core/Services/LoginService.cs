/*
 * Signs in at api/login with e-mail and password, and registers the device's name at api/device
 * with the session token.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	public class LoginService : ServerClient, ILoginService
	{
		public LoginService(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser)
			: base(httpClientFactory, endpointBuilder, parser)
		{
		}

		public async Task<LoginResponse> Login(string email, string password)
		{
			var answer = await Send<LoginResponse>(HttpMethod.Post, "api/login", new LoginRequest { Email = email, Password = password }).ConfigureAwait(false);
			// Returns null only for no connection or a status other than OK or Unauthorized. For
			// example, the 429 that comes with a reCAPTCHA demand also gives null, so callers see
			// it as no answer rather than a refusal.
			if (answer.Status == null || (answer.Status != HttpStatusCode.OK && answer.Status != HttpStatusCode.Unauthorized))
			{
				return null;
			}
			// A refused login comes back as an answer without a token.
			return answer.Value ?? new LoginResponse();
		}

		public async Task<bool> AddDeviceName(string token, string deviceGuid, string deviceDescription)
		{
			var request = new DeviceNameRequest { DeviceGuid = deviceGuid, DeviceDescription = deviceDescription };
			var answer = await Send<object>(HttpMethod.Post, "api/device", request, token).ConfigureAwait(false);
			// True only on status OK; the body is ignored.
			return answer.Status == HttpStatusCode.OK;
		}
	}
}
