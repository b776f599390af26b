using System;
using System.Net.Http;
using Wallet.Core.Interfaces;

namespace Wallet.Core.Services
{
	/// <summary>Hands out one HttpClient for all calls to the ticket server.</summary>
	public class HttpClientProxyFactory : IHttpClientProxyFactory
	{
		private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public HttpClient Create()
		{
			return Client;
		}
	}
}
