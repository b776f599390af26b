/*
 * Shows the detail view for one ticket, identified by issuer reference, direction and origin
 * passed as intent extras. The ticket type is also passed as an extra and defaults to Current. The
 * ticket is fetched and its activation state is updated through the activation service. Ticket and
 * result then go to a detail fragment that replaces the layout's placeholder.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using TinyIoC;
using Wallet.Core;
using Wallet.Core.Activation;
using Wallet.Core.Models;
using Wallet.Droid.Fragments;
using Wallet.Droid.Interfaces;
using FragmentActivity = Android.Support.V4.App.FragmentActivity;


namespace Wallet.Droid
{
    [Activity(Label = "@string/menu_ticket_detail",
        Theme = "@style/AppTheme",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TicketDetailActivity : BaseActivity
    {
        /// <summary>
        /// Extra keys that callers must use; their strings match the keys AlarmReceiver reads.
        /// </summary>
        public const string TicketIssuerReference = "ticketIssuerRef";
        public const string TicketValid = "ticketValid";    
        public const string TicketDirection = "ticketDirection";    
        public const string TicketOrigin = "ticketOrigin";    

        Ticket _ticket;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            string ticketRef = Intent.GetStringExtra(TicketIssuerReference);
            // The type travels as an int and is cast back; a missing extra gives Current.
            var valid = (Ticket.TicketType)Intent.GetIntExtra(TicketValid, (int)Ticket.TicketType.Current);
            var direction = Intent.GetStringExtra(TicketDirection);
            var origin = Intent.GetStringExtra(TicketOrigin);
            
            _ticket = TicketRepository.GetTicketByIssuerRef(ticketRef, direction, origin, valid);
			// Falls back to a Current ticket when nothing matches the requested type, for example
			// when a non-Current type was asked for.
			if (_ticket == null) { 
				_ticket = TicketRepository.GetTicketByIssuerRef(ticketRef, direction, origin, Ticket.TicketType.Current);
			}

			// Runs before the fragment is built, because the fragment receives the result when it
			// is created.
			IActivationResult result = TinyIoCContainer.Current.Resolve<ActivationService>().Update(_ticket);

			TicketDetailFragment fragment = TicketDetailFragment.NewInstance(_ticket, result);
			
			var tx = SupportFragmentManager.BeginTransaction();
			tx.Replace(Resource.Id.TicketDetailFragmentLayout,fragment
				,"TicketDetailFragment");
			tx.Commit();
        }
    }  
}
