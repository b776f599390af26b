namespace Wallet.Core.Notifications
{
	// MessagingCenter messages that Wallet.Core sends to the app; each is sent under its type's
	// name, except TicketHasBeenActivatedNotification, sent as "HandleActivation".

	/// <summary>A ticket (the Sender) can be activated now and has not been.</summary>
	public class TicketValidButHasNotBeenActivatedNotification
	{
		public object Sender { get; set; }
	}

	/// <summary>The app should set the departure reminder of the ticket that is the Sender.</summary>
	public class ScheduleLocalNotificationForDepartureNotification
	{
		public object Sender { get; set; }
	}

	/// <summary>The reserved ticket that is the Sender departs within 20 minutes and is not activated.</summary>
	public class TicketWithin20MinutesOfDepartureNotification
	{
		public object Sender { get; set; }
	}

	/// <summary>The ticket that is the Sender has just been activated.</summary>
	public class TicketHasBeenActivatedNotification
	{
		public const string Message = "HandleActivation";

		public object Sender { get; set; }
	}

	public class ErrorNotification
	{
		public enum ErrorType
		{
			Unknown,
			/// <summary>The server wants a reCAPTCHA before it takes more login attempts.</summary>
			Recaptcha
		}

		public ErrorType Error { get; set; }
	}

	/// <summary>The member's tickets have been loaded from the server.</summary>
	public class TicketsLoadedNotification
	{
	}
}
