/*
 * Supplies the HttpClient that each ServerClient call sends its request through.
 */
using System.Net.Http;

namespace Wallet.Core.Interfaces
{
	public interface IHttpClientProxyFactory
	{
		HttpClient Create();
	}
}
