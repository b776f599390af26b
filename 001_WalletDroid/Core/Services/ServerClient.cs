using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Wallet.Core.Interfaces;
using Wallet.Core.Notifications;
using Xamarin.Forms;

namespace Wallet.Core.Services
{
	/// <summary>The services' way to the ticket server: JSON over HTTP, with the session token when there is one.</summary>
	public abstract class ServerClient
	{
		private readonly IHttpClientProxyFactory _httpClientFactory;
		private readonly IEndpointBuilder _endpointBuilder;
		protected readonly IResponseParser Parser;

		protected ServerClient(IHttpClientProxyFactory httpClientFactory, IEndpointBuilder endpointBuilder, IResponseParser parser)
		{
			_httpClientFactory = httpClientFactory;
			_endpointBuilder = endpointBuilder;
			Parser = parser;
		}

		/// <summary>The status and parsed body of the answer; a null status when the server could not be reached.</summary>
		protected async Task<(HttpStatusCode? Status, T Value)> Send<T>(HttpMethod method, string path, object body = null, string token = null)
		{
			try
			{
				var request = new HttpRequestMessage(method, _endpointBuilder.Build(path));
				if (body != null)
				{
					request.Content = new StringContent(Parser.Serialise(body), Encoding.UTF8, "application/json");
				}
				if (!string.IsNullOrEmpty(token))
				{
					request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
				}
				using (var response = await _httpClientFactory.Create().SendAsync(request).ConfigureAwait(false))
				{
					if (response.StatusCode == HttpStatusCode.TooManyRequests)
					{
						// The server takes no more requests for this member until a reCAPTCHA is passed.
						MessagingCenter.Send(new ErrorNotification { Error = ErrorNotification.ErrorType.Recaptcha }, "ErrorNotification");
						return (response.StatusCode, default(T));
					}
					var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					var value = string.IsNullOrWhiteSpace(text) ? default(T) : Parser.Parse<T>(text);
					return (response.StatusCode, value);
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is Newtonsoft.Json.JsonException)
			{
				Console.WriteLine("Ticket server call {0} failed: {1}", path, e.Message);
				return (null, default(T));
			}
		}
	}
}
