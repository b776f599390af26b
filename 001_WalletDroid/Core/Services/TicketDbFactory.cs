/*
 * Hands out one shared SQLite connection, opened lazily, and makes sure the Tickets and Settings
 * tables exist on each newly opened file.
 */
using SQLite.Net;
using SQLite.Net.Interop;
using Wallet.Core.Interfaces;

namespace Wallet.Core.Services
{
	/// <summary>Opens the ticket database at IConfiguration.databasePath once, on the registered SQLite platform.</summary>
	public class TicketDbFactory : ITicketDBFactory
	{
		private readonly ISQLitePlatform _platform;
		private readonly IConfiguration _configuration;
		private SQLiteConnection _connection;

		public TicketDbFactory(ISQLitePlatform platform, IConfiguration configuration)
		{
			_platform = platform;
			_configuration = configuration;
		}

		public SQLiteConnection Create()
		{
			lock (this)
			{
				// The path check makes a changed databasePath take effect on the next Create call.
				// The lock stops two threads from opening the connection at once.
				if (_connection == null || _connection.DatabasePath != _configuration.databasePath)
				{
					_connection = new SQLiteConnection(_platform, _configuration.databasePath);
					_connection.Execute("CREATE TABLE IF NOT EXISTS Tickets (Key TEXT PRIMARY KEY, Email TEXT, Json TEXT)");
					_connection.Execute("CREATE TABLE IF NOT EXISTS Settings (Name TEXT PRIMARY KEY, Value TEXT)");
				}
				return _connection;
			}
		}
	}
}
