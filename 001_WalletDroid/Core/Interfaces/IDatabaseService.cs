using System.Collections.Generic;
using System.Threading.Tasks;
using Wallet.Core.Models;

namespace Wallet.Core.Interfaces
{
	/// <summary>The device's store: the member's tickets and a few settings, in SQLite.</summary>
	public interface IDatabaseService
	{
		/// <summary>Whether the last update got an answer from the ticket server.</summary>
		bool ReceivedResponse { get; }

		/// <summary>
		/// Fetches the member's tickets from the server with the stored session, keeping the
		/// activation state already on the device; stores them when persist is set. Null when the
		/// server gave none.
		/// </summary>
		Task<List<Ticket>> Update(string email, bool persist);

		List<Ticket> Load(string email);

		void Save(Ticket ticket);

		string GetSetting(string key);

		/// <summary>Stores a setting; a null value removes it.</summary>
		void SetSetting(string key, string value);
	}
}
