/*
 * Declares three SendEvent overloads taking an event id alone, one named parameter, or a
 * dictionary of parameters.
 */
namespace Wallet.Helpers
{
	using System.Collections.Generic;

	public interface IFirebaseAnalytics
	{
		void SendEvent(string eventId);

		void SendEvent(string eventId, string paramName, string value);


		void SendEvent(string eventId, IDictionary<string, string> parameters);
	}
}
