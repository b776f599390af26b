/*
 * Reads and writes JSON with the shared settings: null values are left out, and dates are
 * converted to local time.
 */
using Newtonsoft.Json;
using Wallet.Core.Interfaces;
using Wallet.Core.Json;

namespace Wallet.Core.Services
{
	public class JsonParser : IResponseParser
	{
		public T Parse<T>(string text)
		{
			return JsonConvert.DeserializeObject<T>(text, JsonSettings.Default);
		}

		public string Serialise(object value)
		{
			return JsonConvert.SerializeObject(value, JsonSettings.Default);
		}
	}
}
