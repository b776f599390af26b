/*
 * Broadcast receiver that responds to the alarm intent by looking up a current ticket and showing
 * a notification for it. The ticket is found from three string extras: issuer reference, direction
 * and origin. These use the same key strings as the extras TicketDetailActivity reads. If no
 * current ticket matches, no notification is shown.
 */
using System;
using Android.App;
using Android.Content;
using Wallet.Core;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.Utilities;

namespace Wallet.Droid.Receivers
{
    [Android.Content.BroadcastReceiver]
    [IntentFilter(new[] { AlarmReceiver.ALARM_TRIGGER })]
    public class AlarmReceiver : BroadcastReceiver
    {
        public const string ALARM_TRIGGER = "EC_NOTIFIC_ALARM";
        // Resolved from the container on every access rather than held in a field.
        protected ITicketRepository TicketRepository { get { return TinyIoC.TinyIoCContainer.Current.Resolve<ITicketRepository>(); } }

        public override void OnReceive(Context ctx, Intent aIntent)
        {
            System.Console.WriteLine("NOTIFICATION - Alarm Received, so set notification event Now: " + DateTime.UtcNow);
            var ticketRef = aIntent.GetStringExtra("ticketIssuerRef");
            var direction = aIntent.GetStringExtra("ticketDirection");
            var origin = aIntent.GetStringExtra("ticketOrigin");
            // Only tickets of type Current are searched, whichever ticket the alarm was set for.
            var ticket = TicketRepository.GetTicketByIssuerRef(ticketRef, direction, origin, Ticket.TicketType.Current);
            if (ticket != null)
            {
                RalraRaWalletApplication.ShowNotificationForTicket(ticket);
            }
        }
    }
}
