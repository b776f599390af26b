/*
 * Declares reading the current CultureInfo and setting a new one.
 */
using System.Globalization;

namespace Wallet
{
	public interface ILocale
	{
		CultureInfo GetCurrentCultureInfo();
		void SetLocale(CultureInfo ci);
	}
}
