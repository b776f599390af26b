/*
 * Stores each member's tickets as JSON rows keyed by ticket Key, and settings as name/value rows,
 * through the factory's shared connection. Update fetches tickets with the stored session token
 * and merges in state kept only on the device. Load remembers the e-mail that later Save calls use
 * for new rows. Each database access locks the connection object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Core.Building;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Core.Services
{
	/// <summary>
	/// Keeps the member's tickets and the app's settings in SQLite, and brings the tickets up to
	/// date from the ticket server.
	/// </summary>
	public class UpdatedDatabaseService : IDatabaseService
	{
		private readonly ITicketDBFactory _dbFactory;
		private readonly ITicketService _ticketService;
		private readonly IResponseParser _parser;
		private string _email;

		public UpdatedDatabaseService(ITicketDBFactory dbFactory, ITicketService ticketService, IResponseParser parser)
		{
			_dbFactory = dbFactory;
			_ticketService = ticketService;
			_parser = parser;
		}

		public bool ReceivedResponse { get; private set; }

		public async Task<List<Ticket>> Update(string email, bool persist)
		{
			var token = GetSetting(UserService.TokenSetting);
			// Without a stored token the server is not asked, so ReceivedResponse is false, just
			// as for a failed fetch.
			var tickets = string.IsNullOrEmpty(token) ? null : await _ticketService.GetTickets(token).ConfigureAwait(false);
			ReceivedResponse = tickets != null;
			if (tickets == null)
			{
				return null;
			}

			// What only the device knows about a ticket stays: its activation and its reminder.
			var known = Load(email).ToDictionary(t => t.Key);
			foreach (var ticket in tickets)
			{
				Ticket local;
				if (known.TryGetValue(ticket.Key, out local))
				{
					// Example: the server sends not activated with no date, and the device holds
					// activated at 09:00, so the merged ticket is activated at 09:00. A date sent
					// by the server wins over the local one.
					ticket.IsActivated |= local.IsActivated;
					ticket.ActivatedDate = ticket.ActivatedDate ?? local.ActivatedDate;
					ticket.HasScheduledLocalNotificationForDepartureMessageNotification |= local.HasScheduledLocalNotificationForDepartureMessageNotification;
				}
			}
			TicketGroupBuilder.Build(tickets);

			if (persist)
			{
				var db = _dbFactory.Create();
				lock (db)
				{
					db.RunInTransaction(() =>
					{
						// Deleting the member's rows in the same transaction as the inserts drops
						// tickets the server no longer returns, while keeping the table whole if
						// an insert fails.
						db.Execute("DELETE FROM Tickets WHERE Email = ?", email);
						foreach (var ticket in tickets)
						{
							db.Execute("INSERT OR REPLACE INTO Tickets (Key, Email, Json) VALUES (?, ?, ?)", ticket.Key, email, _parser.Serialise(ticket));
						}
					});
				}
			}
			return tickets;
		}

		public List<Ticket> Load(string email)
		{
			// Save uses this e-mail for tickets that have no row yet.
			_email = email;
			var db = _dbFactory.Create();
			List<TicketRow> rows;
			lock (db)
				rows = db.Query<TicketRow>("SELECT Json FROM Tickets WHERE Email = ?", email);
			return TicketGroupBuilder.Build(rows.Select(r => _parser.Parse<Ticket>(r.Json)).ToList());
		}

		public void Save(Ticket ticket)
		{
			var db = _dbFactory.Create();
			lock (db)
			{
				// Key is the primary key, so the update finds the row whatever e-mail it was
				// stored under. When no row matches and Load has never run, the ticket is not
				// stored.
				if (db.Execute("UPDATE Tickets SET Json = ? WHERE Key = ?", _parser.Serialise(ticket), ticket.Key) == 0 && _email != null)
				{
					db.Execute("INSERT INTO Tickets (Key, Email, Json) VALUES (?, ?, ?)", ticket.Key, _email, _parser.Serialise(ticket));
				}
			}
		}

		public string GetSetting(string key)
		{
			var db = _dbFactory.Create();
			lock (db)
				return db.Query<SettingRow>("SELECT Value FROM Settings WHERE Name = ?", key).Select(r => r.Value).FirstOrDefault();
		}

		public void SetSetting(string key, string value)
		{
			var db = _dbFactory.Create();
			lock (db)
			{
				// A null value removes the setting, so GetSetting then returns null.
				if (value == null)
				{
					db.Execute("DELETE FROM Settings WHERE Name = ?", key);
				}
				else
				{
					db.Execute("INSERT OR REPLACE INTO Settings (Name, Value) VALUES (?, ?)", key, value);
				}
			}
		}

		/// <summary>
		/// Each row type maps only the one column its query selects, matched by property name.
		/// </summary>
		private class TicketRow
		{
			public string Json { get; set; }
		}

		private class SettingRow
		{
			public string Value { get; set; }
		}
	}
}
