/*
 * Turns response text into a typed value, and turns values into request text.
 */
namespace Wallet.Core.Interfaces
{
	public interface IResponseParser
	{
		T Parse<T>(string text);

		string Serialise(object value);
	}
}
