using System.Collections.Generic;
using System.Linq;
using Wallet.Core.Models;

namespace Wallet.Core.Building
{
	/// <summary>
	/// Fills in the group fields of tickets bought together (one GroupId): how many there are,
	/// and where the group's journey starts and ends, taken from its earliest ticket.
	/// </summary>
	public static class TicketGroupBuilder
	{
		public static List<Ticket> Build(List<Ticket> tickets)
		{
			foreach (var group in tickets.GroupBy(t => string.IsNullOrEmpty(t.GroupId) ? t.Key : t.GroupId))
			{
				var members = group.OrderBy(t => t.TravelDateFrom).ToList();
				var first = members[0];
				foreach (var ticket in members)
				{
					ticket.GroupId = group.Key;
					ticket.GroupingCount = members.Count;
					ticket.GroupOrigin = first.OrigDesc;
					ticket.GroupDestination = first.DestDesc;
				}
			}
			return tickets;
		}
	}
}
