using System;

namespace Wallet.Core.Interfaces
{
	public interface IEndpointBuilder
	{
		/// <summary>The server address of an API path such as "api/login".</summary>
		Uri Build(string path);
	}
}
