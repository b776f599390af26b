using System;
using System.Collections.Generic;

namespace Wallet.Core.Models
{
	/// <summary>
	/// A rail ticket of the member as the ticket server sends it, with the group fields filled in
	/// by TicketGroupBuilder and the activation state kept on the device.
	/// </summary>
	public class Ticket
	{
		public enum TicketType
		{
			Previous,
			Current,
			Upcoming,
			Archived,
			Rail
		}

		public string IssuerRef { get; set; }
		public string Direction { get; set; }
		public string OrigDesc { get; set; }
		public string DestDesc { get; set; }
		public string OrigCRS { get; set; }
		public string DestCRS { get; set; }

		/// <summary>Tickets bought together share a group; the list shows one card for them.</summary>
		public string GroupId { get; set; }
		public int GroupingCount { get; set; }
		public string GroupOrigin { get; set; }
		public string GroupDestination { get; set; }

		public bool IsReserved { get; set; }
		public bool IsOpen { get; set; }
		public bool IsMandatory { get; set; }
		public bool IsAdvanced { get; set; }

		public DateTime TravelDateFrom { get; set; }
		public DateTime TravelDateUntil { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime ExpiryDate { get; set; }

		public string TicketDesc { get; set; }
		public string TicketPortion { get; set; }
		public string ClassDesc { get; set; }
		public string RailCardDesc { get; set; }
		public string RouteDesc { get; set; }
		public string TicketPrice { get; set; }
		/// <summary>Price in pence.</summary>
		public string Value { get; set; }
		public List<string> Validity { get; set; } = new List<string>();
		public List<Passenger> Passengers { get; set; } = new List<Passenger>();
		public string BarcodeLarge { get; set; }
		public string TermsAndConditions { get; set; }

		public bool IsActivated { get; set; }
		public DateTime? ActivatedDate { get; set; }
		public bool HasScheduledLocalNotificationForDepartureMessageNotification { get; set; }

		/// <summary>Identifies the ticket the way the app looks it up: issuer reference, direction and origin.</summary>
		public string Key
		{
			get { return IssuerRef + "|" + Direction + "|" + (OrigDesc ?? "").Trim(); }
		}

		/// <summary>Start of the day after ExpiryDate: the ticket is valid until then.</summary>
		public DateTime ValidUntil
		{
			get { return ExpiryDate.Date.AddDays(1); }
		}

		/// <summary>
		/// From when the ticket can be activated: 20 minutes before departure for a reserved or
		/// train-only ticket, otherwise from the start of its first valid day.
		/// </summary>
		public DateTime ActivationFrom
		{
			get { return IsReserved || IsMandatory ? TravelDateFrom.AddMinutes(-20) : StartDate.Date; }
		}
	}
}
