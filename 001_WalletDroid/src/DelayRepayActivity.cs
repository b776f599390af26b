/*
 * Hosts the delay-repay flow: a list fragment of delay-repay tickets and, after a tap, a detail
 * fragment for the chosen ticket. A ticket missing its origin or destination code first goes
 * through DelayRepayPickerActivity for each missing code in turn. The ticket is held in
 * _pendingTicket across each round trip, and the detail opens only once both codes are set.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views.Animations;
using Android.Views;

using Common.Droid.SimpleSlideMenu;

using Wallet.Droid.Fragments;
using Wallet.Droid.Interfaces;
using Wallet.Droid.Adapters;
using Wallet.Core.Models;

namespace Wallet.Droid
{
    [Activity(Label = "@string/menu_delay_repay",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        Theme = "@style/AppTheme")]
    public class DelayRepayActivity : BaseActivity, ITicketListAdapterObserver, IDelayRepayHost
    {
        /// <summary>
        /// The ticket being completed across picker round trips; OnActivityResult writes the chosen
        /// codes into it.
        /// </summary>
        private Ticket _pendingTicket;

        protected override void PreSetContentView()
        {
            // Must run before the content view is set, so that the progress spinner used by
            // ShowLoading can appear.
            RequestWindowFeature(WindowFeatures.IndeterminateProgress);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            DelayRepayFragment frag = new DelayRepayFragment();
            this.SupportFragmentManager.BeginTransaction().Add(Resource.Id.main_content, frag, "delayList").Commit();
        }

        public void TicketClick(Ticket ticket)
        {
            TryLaunchDetail(ticket);
        }

        private void TryLaunchDetail(Ticket ticket)
        {
            _pendingTicket = ticket;
            // Origin is asked for first. A ticket missing both codes goes to the origin picker,
            // then the destination picker, then the detail, and each step re-enters here from
            // OnActivityResult.
            if (string.IsNullOrEmpty(ticket.OrigCRS))
            {
                var intent = new Intent(this, typeof(DelayRepayPickerActivity));
                intent.PutExtra(DelayRepayPickerActivity.DIRECTION, DelayRepayPickerActivity.REQUEST_ORIGIN);
                this.StartActivityForResult(intent, DelayRepayPickerActivity.REQUEST_ORIGIN);
            }
            else if (string.IsNullOrEmpty(ticket.DestCRS))
            {
                var intent = new Intent(this, typeof(DelayRepayPickerActivity));
                intent.PutExtra(DelayRepayPickerActivity.DIRECTION, DelayRepayPickerActivity.REQUEST_DEST);
                this.StartActivityForResult(intent, DelayRepayPickerActivity.REQUEST_DEST);
            }
            else
            {
                var frag = new DelayRepayDetailFragment()
                {
                    DelayedTicket = _pendingTicket
                };
                // The list is removed and the transaction is put on the back stack, so Back brings
                // the list back.
                var previous = this.SupportFragmentManager.FindFragmentByTag("delayList");
                this.SupportFragmentManager.BeginTransaction()
                    .Remove(previous)
                    .AddToBackStack(null)
                    .Replace(Resource.Id.main_content, frag, "delayDetail")
                    .Commit();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // A cancelled picker or a missing pending ticket ends the flow here. The picker
            // returns the chosen code as the result intent's Action.
            if (resultCode == Result.Ok && _pendingTicket != null)
            {
                if (requestCode == DelayRepayPickerActivity.REQUEST_ORIGIN)
                {
                    _pendingTicket.OrigCRS = data.Action;
                }
                else if (requestCode == DelayRepayPickerActivity.REQUEST_DEST)
                {
                    _pendingTicket.DestCRS = data.Action;
                }
                TryLaunchDetail(_pendingTicket);
            }
        }

        public TicketListFragment GetPreviousTickets()
        {
            var tickets = TicketRepository.GetDelayRepayTickets();
            // Delay-repay tickets are listed as Previous, so each row is coloured only when its
            // activation result says so; taps go to TicketClick.
            var fragment = TicketListFragment.NewInstance(tickets, Ticket.TicketType.Previous, false, null, false);
            fragment.TicketClick += (s, args) => { TicketClick(args.Ticket); };
            return fragment;
        }
    }
}
