/*
 * Joins the configured server address and an API path with exactly one slash between them,
 * whatever slashes either end carries; the address is read again on every call.
 */
using System;
using Wallet.Core.Interfaces;

namespace Wallet.Core.Services
{
	public class EndpointBuilderService : IEndpointBuilder
	{
		private readonly IConfiguration _configuration;

		public EndpointBuilderService(IConfiguration configuration)
		{
			_configuration = configuration;
		}

		public Uri Build(string path)
		{
			return new Uri(_configuration.apiUrl.TrimEnd('/') + "/" + path.TrimStart('/'));
		}
	}
}
