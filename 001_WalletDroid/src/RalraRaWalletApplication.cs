/*
 * Android application object that sets up services when the process starts and turns ticket events
 * into system notifications, wake-up alarms and in-app dialogs. OnCreate registers the IoC
 * container and subscribes handlers to MessagingCenter messages. It then loads cached tickets and
 * cancels reminders that ActivationService marks as no longer needed. Reminders are either shown
 * at once or scheduled as alarms for AlarmReceiver, and notification ids, request codes and the
 * device id all come from one string hash. Activities report resume and pause through static
 * methods, so dialogs raised while none is current are queued and replayed on the next resume.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Telephony;
using Android.Provider;
using Android.OS;
using Android.Util;
using Wallet.Core.Activation;
using Wallet.Core.Building;
using Wallet.Core.Interfaces;
using Wallet.Core.Services;
using Wallet.Core.Utilities;
using Wallet.Core.Models;
using Wallet.Core.Notifications;
using Wallet.Droid.Utilities;
using TinyIoC;
using Xamarin.Forms;
using Android.Support.V4.App;

namespace Wallet.Droid
{
	[Application(Label="@string/ApplicationNameTemp", Icon="@drawable/icon_app")]
	class RalraRaWalletApplication
		: Android.App.Application
	{
		public RalraRaWalletApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			// The static Instance is set here, before OnCreate, so other code can reach the
			// application object as soon as Android constructs it.
			Instance = this;
			
			Log ("Application constructor", true);

			// These handlers only record the exception. They do not mark it handled, so the
			// runtime's own crash behaviour still applies.
			AppDomain.CurrentDomain.UnhandledException += (s, e) => {
				Log(String.Format("AppDomain.CurrentDomain.UnhandledException: {0}. IsTerminating: {1}", e.ExceptionObject, e.IsTerminating));
			};

			AndroidEnvironment.UnhandledExceptionRaiser += (s, e) => {
				Log(String.Format("AndroidEnvironment.UnhandledExceptionRaiser: {0}. IsTerminating: {1}", e.Exception, e.Handled));
			};
		}
		
		/// <summary>
		/// Both delays are in milliseconds because Handler.PostDelayed takes milliseconds: 15
		/// seconds of inactivity, and a 3 second transition window.
		/// </summary>
		private const long InactivityTimeout = 15 * 1000;
		private const long ScreenTransitionDelay = 3 * 1000;

		private Handler _handler;

		public static RalraRaWalletApplication Instance { get; private set; }

		/// <summary>
		/// Starts out true through _inactive. Setting it to false starts seed-service
		/// initialisation without waiting for it, so the flag changes before Initialise has
		/// finished.
		/// </summary>
		public bool AppInactive
		{
			get { return _inactive; }
			set
			{
				if(!value)
				{
					InitSeedService();
				}
				_inactive = value;
			}
		}

		private bool _inactive = true;

		private SeedService _seedService;

		private async void InitSeedService()
		{
			// Resolve only works after Bootstrapper.Register has run in OnCreate.
			var seedService = TinyIoCContainer.Current.Resolve<ISeedService>();
			await seedService.Initialise();
		}

		/// <summary>
		/// The static flag makes this start email monitoring and an immediate ticket pass at most
		/// once per process, however many callers invoke it.
		/// </summary>
		public static void CheckMonitorEmailStarted()
		{
            if (!_monitorEmailStarted)
			{
                TicketStateManager.Instance.MonitorEmail(UserDefaults.GetUsersEmail());
                TicketStateManager.Instance.ProcessTicketsNow();
				_monitorEmailStarted = true;
			}
		}

        private static bool _monitorEmailStarted = false;

		public static void Log(string aString)
		{
		}

		public static void Log(string aString, bool reset)
		{
		}
				
		/// <summary>
		/// Because OnCreate is async void, Android regains control at the first await that does not
		/// finish at once. The ticket loop and the MonitorEmail call then run later on the same
		/// thread.
		/// </summary>
		public override async void OnCreate()
		{
			base.OnCreate();

			RalraRaWalletApplication.Log ("Application onCreate+");

			// Registration must come first: every TinyIoC Resolve below and in the handlers
			// depends on it.
			Bootstrapper.Register();

			// The Handler is bound to the main looper here. StartInactivityTimer and
			// StopInactivityTimer use _handler, so they need OnCreate to have run.
			_handler = new Handler();

			MessagingCenter.Subscribe<TicketValidButHasNotBeenActivatedNotification>(this, "TicketValidButHasNotBeenActivatedNotification", TicketValidButHasNotBeenActivated);
			MessagingCenter.Subscribe<ScheduleLocalNotificationForDepartureNotification>(this, "ScheduleLocalNotificationForDepartureNotification", ScheduleLocalNotificationForDepartureNotification);
			MessagingCenter.Subscribe<TicketWithin20MinutesOfDepartureNotification>(this, "TicketWithin20MinutesOfDepartureNotification", TicketWithin20MinutesOfDepartureNotification);
			MessagingCenter.Subscribe<ErrorNotification>(this, "ErrorNotification", HandleError);
			MessagingCenter.Subscribe<TicketHasBeenActivatedNotification>(this, "HandleActivation", HandleActivation);


			Console.WriteLine ("NOTIFICATION   About to check notifications...");
			// With no stored email the cached ticket pass is skipped, but MonitorEmail below is
			// still called with whatever GetUsersEmail returns.
			if(!String.IsNullOrEmpty(UserDefaults.GetUsersEmail()))
			{
                await TinyIoCContainer.Current.Resolve<ITicketRepository>().Initialise(UserDefaults.GetUsersEmail(), isPersisted: false, loadFromCache: true);

				NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);
                var tickets = TinyIoCContainer.Current.Resolve<ITicketRepository>().GetTickets();
				Console.WriteLine ("NOTIFICATION   Iterate tickets...");
				foreach (var ticket in tickets)
				{
					var result = TinyIoCContainer.Current.Resolve<ActivationService>().Update(ticket);

					// A notification is cancelled only when ActivationService asks for it and the
					// ticket records that a departure reminder was scheduled. Cancelling by group
					// id removes the notification shared by every ticket in that group.
					if(result.ClearReminder &&  ticket.HasScheduledLocalNotificationForDepartureMessageNotification)
					{
						Console.WriteLine ("NOTIFICATION   Ticket Clearing " + NotificationIdFromTicket(ticket));
						notificationManager.Cancel(NotificationIdFromTicket(ticket));
					}
				}
            }

            TicketStateManager.Instance.MonitorEmail(UserDefaults.GetUsersEmail());
            Console.WriteLine ("NOTIFICATION   Done notifications...");
			RalraRaWalletApplication.Log ("Application onCreate-");
		}
		
		/// <summary>
		/// Queues of tickets whose dialog could not be shown because no activity was current.
		/// SetResumedActivity drains them.
		/// </summary>
		private static List<Ticket> _Within20MinsPending = new List<Ticket>();
		private static List<Ticket> _ValidButNotActivated = new List<Ticket>();

		public static BaseActivity CurrentActivity()
		{
			return _currentActivity;
		}

		/// <summary>
		/// Each queued ticket goes back through the same dialog method. The new activity is stored
		/// first, so that method finds it current instead of queueing the ticket again. Each list
		/// is cleared after its loop.
		/// </summary>
		public static void SetResumedActivity(BaseActivity aActivity)
		{
			_currentActivity = aActivity;

			if (_Within20MinsPending.Count > 0)
			{
				// We have a ticket to notify...
				foreach (var ticket in _Within20MinsPending)
				{
					TicketWithin20MinutesOfDepartureNotification(ticket);
				}
				_Within20MinsPending.Clear();
			}
			if (_ValidButNotActivated.Count > 0)
			{
				foreach (var ticket in _ValidButNotActivated)
				{
					TicketValidButHasNotBeenActivated(ticket);
				}
				_ValidButNotActivated.Clear();
			}
		}
		
		public static void SetPausedActivity(BaseActivity aActivity)
		{
			// The slot is cleared only if the pausing activity is still the current one, so a
			// different activity registered since then is kept.
			if(_currentActivity == aActivity)
			{
				_currentActivity = null;
			}
		}

        private void ScheduleLocalNotificationForDepartureNotification(ScheduleLocalNotificationForDepartureNotification msg)
        {
            ScheduleLocalNotificationForDepartureNotification((Ticket)msg.Sender);
        }

        /// <summary>
        /// Reserved tickets remind 20 minutes before departure, so a 14:30 departure gives 14:10.
        /// Other tickets remind at 12:00 on the travel day, whatever the departure time.
        /// </summary>
        public void ScheduleLocalNotificationForDepartureNotification(Ticket ticket)
		{
			DateTime ticketNotificationTime;
			
			if (ticket.IsReserved)
			{
				ticketNotificationTime = ticket.TravelDateFrom.AddMinutes(-20);
			}
			else
			{
				DateTime justTheDate = ticket.TravelDateFrom.Date;
				ticketNotificationTime = justTheDate.AddHours(12);
			}

			// If the reminder time has already passed, the notification is posted now instead of
			// setting an alarm in the past.
			if(ticketNotificationTime.Ticks < DateTime.Now.Ticks)
			{
				// We are less than the notification time, so show it immediately.
				ShowNotificationForTicket(ticket);
				Console.WriteLine ("NOTIFICATION - Show: "+ticket.IssuerRef + "  notId " + NotificationIdFromTicket(ticket));
			}
			else
			{
				Java.Util.Calendar calendar = Java.Util.Calendar.GetInstance(Java.Util.Locale.Default);

				// Java's Calendar counts months from zero, hence Month-1. Fields are set in the
				// default Java locale and time zone, matching DateTime.Now's local time.
				calendar.Set (ticketNotificationTime.Year, ticketNotificationTime.Month-1, ticketNotificationTime.Day, ticketNotificationTime.Hour, ticketNotificationTime.Minute, ticketNotificationTime.Second);
				
				Java.Util.Date date = calendar.Time;

				ScheduleTicketAlarm(ticket, date);
				Console.WriteLine ("NOTIFICATION - Alarm Now: "+ DateTime.Now + ", FireDate: " + date + " issuer " + ticket.IssuerRef + "  notId " + NotificationIdFromTicket(ticket));
			}
		}

		public static int NotificationIdFromTicket(Ticket ticket)
		{
			// Tickets sharing a GroupId share one notification id, so posting or cancelling for
			// one affects them all. A null GroupId makes the foreach in StableHash throw.
			return StableHash(ticket.GroupId);
		}

		// The phone's runtime hashes a string alike in every process, .NET does not: ids kept from one start to the next are hashed here.
		private static int StableHash(string text)
		{
			// Multiplies by 31 and adds each char, wrapping on overflow. For "ab": 97, then
			// 97*31+98 = 3105.
			int hash = 0;
			foreach (char c in text)
				hash = unchecked(hash * 31 + c);
			return hash;
		}

		public static void HideNotificationForTicket(Ticket ticket)
		{
		}

		public static void ShowNotificationForTicket(Ticket ticket)
		{
			// Activated tickets get no reminder.
			if(ticket.IsActivated)
			{
				return;
			}

			Console.WriteLine("NOTIFICATION - Set notification for ticket  Now: "+ ticket.IssuerRef + " travel time " + ticket.TravelDateFrom);

			var context = Android.App.Application.Context;
			
			var ticketDetail = new Intent(context, typeof(TicketDetailActivity));
            ticketDetail.PutExtra("ticketIssuerRef", ticket.IssuerRef);
            ticketDetail.PutExtra("ticketValid", (int)Ticket.TicketType.Current);
            ticketDetail.PutExtra("ticketDirection", ticket.Direction);
            ticketDetail.PutExtra("ticketOrigin", ticket.OrigDesc);
						
			var stackBuilder = Android.Support.V4.App.TaskStackBuilder.Create(context);
			stackBuilder.AddNextIntent(ticketDetail);
			
			// Int32.GetHashCode returns the value itself, so the request code equals the
			// notification id. UpdateCurrent refreshes the extras of an existing intent with that
			// code.
			var pendingIntent = stackBuilder.GetPendingIntent(NotificationIdFromTicket(ticket).GetHashCode(), (int) PendingIntentFlags.UpdateCurrent);

			var builder = new NotificationCompat.Builder(Android.App.Application.Context)
				.SetAutoCancel(true)
				.SetSmallIcon(Resource.Drawable.icon_app)
				.SetContentTitle("Ticket Pending")
				.SetContentText("Your journey is in 20 mins. Activate ticket now.")
				.SetContentIntent(pendingIntent)
				.SetStyle(new NotificationCompat.BigTextStyle().BigText("Your journey from "+ticket.GroupOrigin.Trim()+" to "+ticket.GroupDestination.Trim()+" is in 20 mins. Activate ticket now."));
			
			NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);
			// Notify with the group's id replaces any earlier notification for that group instead
			// of stacking a new one.
			notificationManager.Notify(NotificationIdFromTicket(ticket), builder.Build());
		}

		private static void ScheduleTicketAlarm(Ticket aTicket, Java.Util.Date date)
		{
			// Without this check an existing alarm for the same id would be replaced by the
			// CancelCurrent call below.
			if(!IsAlarmSet(aTicket))
			{
				var context = Android.App.Application.Context;
				
				Intent AlarmIntent = new Intent(context, typeof(Wallet.Droid.Receivers.AlarmReceiver));
	            AlarmIntent.PutExtra("ticketIssuerRef", aTicket.IssuerRef);
	            AlarmIntent.PutExtra("ticketValid", (int)Ticket.TicketType.Current);
	            AlarmIntent.PutExtra("ticketDirection", aTicket.Direction);
	            AlarmIntent.PutExtra("ticketOrigin", aTicket.OrigDesc);
				AlarmIntent.AddCategory("EC_NOTIFIC_ALARM");
								
				AlarmManager alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
				
				
				PendingIntent pendingIntent = PendingIntent.GetBroadcast(context, NotificationIdFromTicket(aTicket).GetHashCode(), AlarmIntent, PendingIntentFlags.CancelCurrent);
				// RtcWakeup fires at wall-clock time and wakes the device. date.Time is
				// milliseconds since the epoch, as AlarmManager expects.
				alarmManager.Set(AlarmType.RtcWakeup, date.Time, pendingIntent);
			}
		}

		private static bool IsAlarmSet(Ticket aTicket)
		{
			// Android matches pending intents on component, categories and request code but
			// ignores extras. This intent must keep the same receiver class, category and id as
			// ScheduleTicketAlarm, or an existing alarm goes unnoticed.
			Intent AlarmIntent = new Intent(Android.App.Application.Context, typeof(Wallet.Droid.Receivers.AlarmReceiver));
            AlarmIntent.PutExtra("ticketIssuerRef", aTicket.IssuerRef);
            AlarmIntent.PutExtra("ticketValid", (int)Ticket.TicketType.Current);
            AlarmIntent.PutExtra("ticketDirection", aTicket.Direction);
            AlarmIntent.PutExtra("ticketOrigin", aTicket.OrigDesc);
			AlarmIntent.AddCategory("EC_NOTIFIC_ALARM");

			// NoCreate returns null instead of creating a PendingIntent when none matches, so a
			// non-null result means an alarm broadcast is still registered.
			return PendingIntent.GetBroadcast(Android.App.Application.Context, NotificationIdFromTicket(aTicket).GetHashCode(), AlarmIntent, PendingIntentFlags.NoCreate) != null;
		}

		public void StartInactivityTimer()
		{
			// Each call posts another callback. StopInactivityTimer removes every pending one
			// because it removes by the same delegate.
			_handler.PostDelayed(OnInactivityTimerExpired, InactivityTimeout);
		}

		public void StopInactivityTimer()
		{
			_handler.RemoveCallbacks(OnInactivityTimerExpired);
			// Removing the callback again after 3 seconds also cancels a StartInactivityTimer
			// posted during that window, such as one from the activity being left during a screen
			// change.
			_handler.PostDelayed(() => {
				_handler.RemoveCallbacks(OnInactivityTimerExpired);
			}, ScreenTransitionDelay);
		}

		private void OnInactivityTimerExpired()
		{
			AppInactive = true;
		}

        private static void TicketValidButHasNotBeenActivated(TicketValidButHasNotBeenActivatedNotification msg)
		{
			TicketValidButHasNotBeenActivated((Ticket)msg.Sender);
		}

		private static void TicketWithin20MinutesOfDepartureNotification(TicketWithin20MinutesOfDepartureNotification msg)
		{
			TicketWithin20MinutesOfDepartureNotification((Ticket)msg.Sender);
		}
		
		private static void TicketWithin20MinutesOfDepartureNotification(Ticket ticket)
		{
			// Messages may arrive off the UI thread, so the dialog is built on the activity's UI
			// thread. With no current activity the ticket is queued for the next resume.
			if(CurrentActivity() != null)
			{
				CurrentActivity().RunOnUiThread (() => {
					// Activation is checked when the dialog is about to show, not when the message
					// arrived, so a ticket activated meanwhile gets no dialog.
					if (!ticket.IsActivated)
					{
						new Android.App.AlertDialog.Builder(CurrentActivity())
							.SetTitle("Ticket")
							.SetMessage("Ticket for journey from "+ticket.GroupOrigin.Trim()+" to "+ticket.GroupDestination.Trim()+" is now valid to be activated.")
							.SetPositiveButton("Show Ticket", (s, a) => {
								var ticketDetail = new Intent(Android.App.Application.Context, typeof(TicketDetailActivity));
								ticketDetail.PutExtra("ticketIssuerRef", ticket.IssuerRef);
								ticketDetail.PutExtra("ticketValid", (int)Ticket.TicketType.Current);
								ticketDetail.PutExtra("ticketDirection", ticket.Direction);
								ticketDetail.PutExtra("ticketOrigin", ticket.OrigDesc);
								CurrentActivity().StartActivity(ticketDetail);
							})
							.SetNegativeButton("Cancel", (s, a) => {
							})
							.Show();
					}
				});
			}
			else
			{
				// Queued until the next activity resume, which replays it through this method.
				_Within20MinsPending.Add (ticket);
			}
		}
		
		private static void TicketValidButHasNotBeenActivated(Ticket ticket)
		{
			if(CurrentActivity() != null)
			{
				CurrentActivity().RunOnUiThread (() => {
					if (!ticket.IsActivated)
					{
						new Android.App.AlertDialog.Builder(CurrentActivity())
							.SetTitle("Ticket")
							.SetMessage("Ticket for journey from "+ticket.GroupOrigin.Trim()+" to "+ticket.GroupDestination.Trim()+" is now valid to be activated.")
							.SetPositiveButton("Show Ticket", (s, a) => {
								var ticketDetail = new Intent(Android.App.Application.Context, typeof(TicketDetailActivity));
								ticketDetail.PutExtra("ticketIssuerRef", ticket.IssuerRef);
								ticketDetail.PutExtra("ticketValid", (int)Ticket.TicketType.Current);
								ticketDetail.PutExtra("ticketDirection", ticket.Direction);
								ticketDetail.PutExtra("ticketOrigin", ticket.OrigDesc);
								CurrentActivity().StartActivity (ticketDetail);
							})
							.SetNegativeButton("Cancel", (s, a) => {
							})
							.Show();
					}
				});
			}
			else
			{
				// Queued until the next activity resume, which replays it through this method.
				_ValidButNotActivated.Add (ticket);
			}
		}
	
        private static void HandleError(ErrorNotification msg)
        {
            HandleError(msg.Error);
        }
		
		private static void HandleError(ErrorNotification.ErrorType aErr)
		{
			// Only the Recaptcha error is shown, and only when an activity is current. Any other
			// error, or one raised with no activity, is dropped rather than queued.
			if(_currentActivity != null && aErr == ErrorNotification.ErrorType.Recaptcha)
			{
				BaseActivity.ShowAlertDialog(_currentActivity, Resource.String.ErrorRecaptchaTitle, Resource.String.ErrorRecaptchaMsg, Android.Resource.String.Ok);
			}
		}

		private static void HandleActivation(TicketHasBeenActivatedNotification msg)
		{
			HandleActivation((Ticket)msg.Sender);
		}

		public static void HandleActivation(Ticket aTicket)
		{
			var context = Android.App.Application.Context;
			NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

			Console.WriteLine("NOTIFICATION   Ticket activated, clearing notification "+RalraRaWalletApplication.NotificationIdFromTicket(aTicket));

			// Cancels by group id, so the reminder for every ticket in the same group goes away
			// too.
			notificationManager.Cancel(NotificationIdFromTicket(aTicket));
		}

		private static BaseActivity _currentActivity = null;
		
		private static string _deviceGuid = null;

		public static string GetDeviceGuid()
		{
			// The lookup runs once per process. Its result, even the random fallback, is cached
			// only in this static field.
			if(_deviceGuid == null)
			{
				TelephonyManager telephonyManager = (TelephonyManager)Android.App.Application.Context.GetSystemService(Android.App.Application.TelephonyService);
				
				// The fallbacks run in order: device id, then SIM serial, then the secure Android
				// id, and finally a fresh Guid.
				_deviceGuid = telephonyManager.DeviceId;
				
				if(String.IsNullOrEmpty(_deviceGuid))
				{
					_deviceGuid = telephonyManager.SimSerialNumber;
				}

				if(String.IsNullOrEmpty(_deviceGuid))
				{
					_deviceGuid = Settings.Secure.GetString(Android.App.Application.Context.ContentResolver,
					Settings.Secure.AndroidId);
					
					if(String.IsNullOrEmpty(_deviceGuid))
					{
						_deviceGuid = Guid.NewGuid().ToString();
					}
				}
				
				// Whatever source is used, the value returned is the decimal string of its
				// StableHash. The same source id therefore gives the same string in every process,
				// but the Guid fallback changes each time the process starts.
				_deviceGuid = StableHash (_deviceGuid).ToString ();
			}
			
			return _deviceGuid;
		}
	}
}
