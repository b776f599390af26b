/*
 * Keeps the member's tickets in memory and answers the app's ticket lists from them. Initialise
 * fills the list either from the device store or through a server update, and after a persisted
 * server load it notifies the app and calls TicketStateManager.Instance.ProcessTicketsNow. The
 * current and previous queries rerun the activation rules at the present time, so a ticket moves
 * from current to previous as time passes, with no reload. Those two lists show one card per
 * group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Wallet.Core.Utilities;
using Xamarin.Forms;

namespace Wallet.Core.Repositories
{
	/// <summary>
	/// The member's tickets in memory, loaded from the ticket server or the device's cache, and
	/// sorted into the lists the app shows by what the activation rules say of each now.
	/// </summary>
	public class TicketRepository : ITicketRepository
	{
		/// <summary>How long after travel a delay can still be claimed.</summary>
		private const int DelayRepayDays = 28;

		private readonly IDatabaseService _database;
		private readonly IActivationService _activation;
		private readonly ITimeService _time;
		private List<Ticket> _tickets = new List<Ticket>();

		public TicketRepository(IDatabaseService database, IActivationService activation, ITimeService time)
		{
			_database = database;
			_activation = activation;
			_time = time;
		}

		public async Task<bool> Initialise(string email, bool isPersisted = true, bool loadFromCache = false)
		{
			if (string.IsNullOrEmpty(email))
			{
				return false;
			}
			if (loadFromCache)
			{
				// No server call is made here, and the result is true whatever the cache held.
				_tickets = _database.Load(email);
				return true;
			}
			var tickets = await _database.Update(email, isPersisted);
			// A null list means the server gave no answer, and the tickets already held are kept.
			if (tickets == null)
			{
				return false;
			}
			_tickets = tickets;
			// Only a persisted load sends the notification and reprocesses ticket state; a fetch
			// that is not persisted just replaces the list.
			if (isPersisted)
			{
				MessagingCenter.Send(new TicketsLoadedNotification(), "TicketsLoadedNotification");
				TicketStateManager.Instance.ProcessTicketsNow();
			}
			return true;
		}

		public List<Ticket> GetTickets()
		{
			// Returns a new list, but the Ticket objects in it are the ones held here.
			return _tickets.ToList();
		}

		public List<Ticket> GetCurrentTickets()
		{
			// Filtering happens per ticket before grouping. For example, if a return's outbound
			// leg was used yesterday and its return leg travels tomorrow, the current list shows
			// the return leg and the previous list shows the outbound leg.
			return OneCardPerGroup(_tickets.Where(IsCurrent)).OrderBy(t => t.TravelDateFrom).ToList();
		}

		public List<Ticket> GetPreviousTickets()
		{
			return OneCardPerGroup(_tickets.Where(t => !IsCurrent(t))).OrderByDescending(t => t.TravelDateFrom).ToList();
		}

		public List<Ticket> GetDelayRepayTickets()
		{
			var now = _time.Now;
			// Keeps priced tickets that travelled in the last 28 days. At 10:00 on the 29th, a
			// ticket from 10:00 on the 1st still counts, but one from 09:59 does not. Grouped
			// tickets are listed one by one.
			return _tickets
				.Where(t => t.TravelDateFrom <= now && t.TravelDateFrom >= now.AddDays(-DelayRepayDays) && !string.IsNullOrEmpty(t.Value))
				.OrderByDescending(t => t.TravelDateFrom)
				.ToList();
		}

		public List<Ticket> GetTicketsByGroupId(string groupId)
		{
			return _tickets.Where(t => t.GroupId == groupId).OrderBy(t => t.TravelDateFrom).ToList();
		}

		public Ticket GetTicketByIssuerRef(string issuerRef, string direction, string origin, Ticket.TicketType type)
		{
			IEnumerable<Ticket> tickets = _tickets;
			// Current and Upcoming both keep the current tickets, and Previous and Archived keep
			// the rest. Rail, or any other value, searches every ticket.
			switch (type)
			{
				case Ticket.TicketType.Current:
				case Ticket.TicketType.Upcoming:
					tickets = tickets.Where(IsCurrent);
					break;
				case Ticket.TicketType.Previous:
				case Ticket.TicketType.Archived:
					tickets = tickets.Where(t => !IsCurrent(t));
					break;
			}
			// Origins are compared after trimming, ordinally, so case matters; a null origin
			// matches an empty one.
			return tickets.FirstOrDefault(t => t.IssuerRef == issuerRef && t.Direction == direction
				&& string.Equals((t.OrigDesc ?? "").Trim(), (origin ?? "").Trim(), StringComparison.Ordinal));
		}

		private bool IsCurrent(Ticket ticket)
		{
			// The pre-activation, activatable, auto-activatable and activated-but-valid rules
			// count as current. Used, expired, or no matching rule count as previous.
			return _activation.Update(ticket).Current;
		}

		private static IEnumerable<Ticket> OneCardPerGroup(IEnumerable<Ticket> tickets)
		{
			// A ticket with no GroupId falls back to its own Key and forms its own card. In each
			// group, the earliest departure stands for the group.
			return tickets.GroupBy(t => t.GroupId ?? t.Key).Select(g => g.OrderBy(t => t.TravelDateFrom).First());
		}
	}
}
