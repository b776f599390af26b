using System;
using System.Collections.Generic;
using System.Threading;
using TinyIoC;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Xamarin.Forms;

namespace Wallet.Core.Utilities
{
	/// <summary>
	/// Watches the tickets of the member being monitored, once a minute, and tells the app through
	/// MessagingCenter when a departure reminder is due to be set, when a ticket can be activated,
	/// when a reserved train leaves within 20 minutes, and when a ticket has been activated.
	/// </summary>
	public class TicketStateManager
	{
		private static readonly TimeSpan Period = TimeSpan.FromMinutes(1);

		public static TicketStateManager Instance { get; } = new TicketStateManager();

		private readonly object _lock = new object();
		private readonly HashSet<string> _prompted = new HashSet<string>();
		private string _email;
		private Timer _timer;

		private TicketStateManager()
		{
		}

		private static TinyIoCContainer Container
		{
			get { return TinyIoCContainer.Current; }
		}

		/// <summary>Starts watching the member's tickets now; null stops it.</summary>
		public void MonitorEmail(string email)
		{
			lock (_lock)
			{
				if (_timer != null)
				{
					_timer.Dispose();
					_timer = null;
				}
				if (_email != email)
				{
					_prompted.Clear();
				}
				_email = string.IsNullOrEmpty(email) ? null : email;
				if (_email != null)
				{
					_timer = new Timer(state => ProcessTicketsNow(), null, TimeSpan.Zero, Period);
				}
			}
		}

		public void ProcessTicketsNow()
		{
			lock (_lock)
			{
				if (_email == null)
				{
					return;
				}
				var repository = Container.Resolve<ITicketRepository>();
				var activation = Container.Resolve<IActivationService>();
				var now = Container.Resolve<ITimeService>().Now;
				foreach (var ticket in repository.GetTickets())
				{
					var result = activation.Update(ticket);
					if (!result.Current)
					{
						continue;
					}
					// A reminder is set once, for a departure that is today or later.
					if (!ticket.IsActivated && !ticket.HasScheduledLocalNotificationForDepartureMessageNotification && ticket.TravelDateFrom.Date >= now.Date)
					{
						ticket.HasScheduledLocalNotificationForDepartureMessageNotification = true;
						Container.Resolve<IDatabaseService>().Save(ticket);
						MessagingCenter.Send(new ScheduleLocalNotificationForDepartureNotification { Sender = ticket }, "ScheduleLocalNotificationForDepartureNotification");
					}
					if (result.AutoActivate)
					{
						ActivateStoreAndFireNotification(ticket);
					}
					else if (result.Activatable && _prompted.Add(ticket.Key))
					{
						if (ticket.IsReserved && now < ticket.TravelDateFrom)
						{
							MessagingCenter.Send(new TicketWithin20MinutesOfDepartureNotification { Sender = ticket }, "TicketWithin20MinutesOfDepartureNotification");
						}
						else
						{
							MessagingCenter.Send(new TicketValidButHasNotBeenActivatedNotification { Sender = ticket }, "TicketValidButHasNotBeenActivatedNotification");
						}
					}
				}
			}
		}

		/// <summary>Marks the ticket activated now, keeps that on the device and tells the app.</summary>
		public void ActivateStoreAndFireNotification(Ticket ticket)
		{
			ticket.IsActivated = true;
			ticket.ActivatedDate = Container.Resolve<ITimeService>().Now;
			Container.Resolve<IDatabaseService>().Save(ticket);
			MessagingCenter.Send(new TicketHasBeenActivatedNotification { Sender = ticket }, TicketHasBeenActivatedNotification.Message);
		}
	}
}
