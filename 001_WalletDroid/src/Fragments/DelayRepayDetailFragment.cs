/*
 * Lets the user claim repayment for a delayed journey on one ticket. The date and time pickers are
 * prefilled and limited from the ticket, the delay is entered as hours and minutes, and Submit
 * sends the ticket and the delay in minutes to the resolved delay repay service. DelayedTicket
 * must be set before the view is created. While the request runs the controls are disabled and a
 * progress indicator is shown; a successful claim shows its reference and closes the host activity
 * when the dialog is dismissed.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Java.Lang;
using TinyIoC;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Droid.Fragments
{
	public class DelayRepayDetailFragment : Android.Support.V4.App.Fragment, IDialogInterfaceOnDismissListener
	{
		public Ticket DelayedTicket { get; set; }

		/// <summary>
		/// The DateTime tick count at the Unix epoch; with 10000 ticks per millisecond,
		/// AndroidMillis turns a DateTime into the epoch milliseconds that DatePicker expects.
		/// </summary>
		const long TicksAtEpoch = 621355968000000000;
		const long TicksPerMillisecond = 10000;
		IDelayRepayService _delayService;
		DatePicker _date;
		TimePicker _time;
		TimePicker _delayPeriod;
		Button _submit;
		Button _cancel;

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View v = inflater.Inflate (Resource.Layout.delay_repay_detail_view, container, false);
			_date = v.FindViewById <DatePicker>(Resource.Id.date);
			_time = v.FindViewById <TimePicker>(Resource.Id.time);
			_delayPeriod = v.FindViewById <TimePicker>(Resource.Id.delay_period);
			_submit = v.FindViewById <Button>(Resource.Id.submit_button);
			_cancel = v.FindViewById <Button>(Resource.Id.cancel_button);

			_cancel.Click += (sender, args) => {
				Activity.Finish ();
			};

			_submit.Click += (sender, args) => {
				Claim ();
			};

			_time.SetIs24HourView (new Java.Lang.Boolean(true));

			SetupTicket ();
			_delayService = TinyIoCContainer.Current.Resolve<IDelayRepayService> ();
			return v;
		}

		void SetViewsEnabled (bool aEnabled)
		{
			_submit.Enabled = aEnabled;
			_cancel.Enabled = aEnabled;

			_date.Enabled = aEnabled;
			_time.Enabled = aEnabled;
			_delayPeriod.Enabled = aEnabled;
		}

		async void Claim ()
		{
			// The delay picker serves as a duration in 24-hour mode: 1:05 gives 65 minutes, and
			// anything under 30 minutes, such as 0:25, is rejected before any request is made.
			var delayPeriodDuration = _delayPeriod.CurrentHour.IntValue () * 60 + _delayPeriod.CurrentMinute.IntValue ();
			if (delayPeriodDuration < 30) {
				Toast.MakeText (Activity, GetString (Resource.String.delayrepay_invalid_duration), ToastLength.Long).Show ();
				return;
			}

			try {
				// The controls stay disabled after a success, so the claim cannot be sent twice
				// before the screen closes.
				SetViewsEnabled (false);
				Activity.SetProgressBarIndeterminate (true);
				Activity.SetProgressBarIndeterminateVisibility (true);

				DelayRepayResponse response = await _delayService.Submit (DelayedTicket, delayPeriodDuration);

				if (response.Success) {
					string message  = GetString (Resource.String.delayrepay_claim_success_message, response.Reference);
					AlertDialog dialog = BaseActivity.ShowAlertDialog (Activity, Resource.String.delayrepay_claim_success_title, message, Android.Resource.String.Ok );
					// OnDismiss below finishes the activity once this dialog is closed.
					dialog.SetOnDismissListener (this);
				} else {
					SetViewsEnabled (true);
					BaseActivity.ShowAlertDialog (Activity, Resource.String.delayrepay_claim_success_title, Resource.String.delayrepay_claim_fail, Android.Resource.String.Ok );
				}

				// If Submit throws, the catch re-enables the views, hides the progress
				// indicator and reports the failure.
				Activity.SetProgressBarIndeterminate (false);
				Activity.SetProgressBarIndeterminateVisibility (false);

			} catch (System.Exception) {
				// The screen may have been left while the claim was sent.
				if (Activity == null)
					return;
				SetViewsEnabled (true);
				Activity.SetProgressBarIndeterminate (false);
				Activity.SetProgressBarIndeterminateVisibility (false);
				BaseActivity.ShowAlertDialog (Activity, Resource.String.delayrepay_claim_success_title, Resource.String.delayrepay_claim_fail, Android.Resource.String.Ok );
			}
		}

		static long AndroidMillis (DateTime aDateTime)
		{
			// Ticks are used without regard to DateTime.Kind. Example: a value one second after
			// the epoch has TicksAtEpoch plus 10000000 ticks, which gives 1000.
			return (aDateTime.Ticks - TicksAtEpoch) / TicksPerMillisecond;
		}

		void SetupTicket ()
		{
			if (DelayedTicket == null)
				return;
			_date.DateTime = DelayedTicket.TravelDateFrom;
			_time.CurrentHour = new Java.Lang.Integer(DelayedTicket.TravelDateFrom.Hour);
			_time.CurrentMinute = new Java.Lang.Integer(DelayedTicket.TravelDateFrom.Minute);

			// Dates outside the ticket's validity cannot be picked.
			_date.MinDate = AndroidMillis (DelayedTicket.StartDate);
			_date.MaxDate = AndroidMillis (DelayedTicket.ExpiryDate);

			// A mandatory ticket fixes both date and time; a ticket valid for a single day fixes
			// only the date.
			if (DelayedTicket.IsMandatory) {
				_date.Enabled = false;
				_time.Enabled = false;
			} else if (DelayedTicket.StartDate.Equals (DelayedTicket.ExpiryDate)) {
				_date.Enabled = false;
			}

			_delayPeriod.SetIs24HourView (new Java.Lang.Boolean(true));
			// The delay starts at 0:00, below the 30 minute minimum, so the user must set it
			// before claiming.
			_delayPeriod.CurrentHour = new Java.Lang.Integer(0);
			_delayPeriod.CurrentMinute = new Java.Lang.Integer(0);
		}

		public void OnDismiss (IDialogInterface dialog)
		{
			Activity.Finish ();
		}
	}
}
