using SQLite.Net;

namespace Wallet.Core.Interfaces
{
	public interface ITicketDBFactory
	{
		/// <summary>The connection to the database at IConfiguration.databasePath.</summary>
		SQLiteConnection Create();
	}
}
