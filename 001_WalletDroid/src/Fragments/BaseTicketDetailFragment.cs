/*
 * Builds the detail view of a rail ticket as a column of alternately shaded text rows, coloured by
 * whether the ticket is activated and whether the configuration marks a UAT environment. A
 * subclass supplies the container through DetailContainer and calls SetupUi, which appends rows in
 * a fixed order through NextStripedContainer. Each call flips a shared stripe flag, so the order
 * of rows decides their shading. Ticket and ActivationResult are either set by the creator, or
 * rebuilt in OnCreate from the issuer ref, direction and origin saved in OnSaveInstanceState,
 * looked up in the ticket repository and refreshed through the activation service.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using TinyIoC;
using Wallet.Core.Activation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;

namespace Wallet.Droid.Fragments
{
	public abstract class BaseTicketDetailFragment : Fragment
	{
		internal Ticket Ticket { get; set; }
		internal IActivationResult ActivationResult { get; set; }

		/// <summary>
		/// Flips on every NextStripedContainer call and is never reset, so the first row built
		/// after creation gets the darker stripe and the next one the lighter.
		/// </summary>
		private bool _stripeLight;
		private const string TicketIssuerRef = "IssuerRef";
		private const string TicketDirection = "Direction";
		private const string TicketOrigin = "Origin";
		private const string RoutePlaceholder = "->";
		private const string RouteFormat = "{0}\n-> {1}";
		private Typeface _atoc;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Runs before the null check so a re-created fragment can rebuild Ticket from the
			// saved keys; for a fresh fragment the bundle is null and Ticket must already be set.
			RestoreInstanceState (savedInstanceState);
			if (Ticket == null) {
				
				throw new System.NullReferenceException ("Ticket must be set when creating fragment.");
			}
			// Replaces the field's default of true, so colours chosen after OnCreate follow the
			// configuration.
			_isUat = TinyIoCContainer.Current.Resolve<IConfiguration>().isUAT;
			_atoc = Typeface.CreateFromAsset (Activity.Assets, "ATOC_Rail_Alphabet.ttf");
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			// Only these three keys are saved; the ticket itself is fetched again from the
			// repository on restore.
			if (Ticket != null) {
				outState.PutString (TicketIssuerRef, Ticket.IssuerRef);
				outState.PutString (TicketDirection, Ticket.Direction);
				outState.PutString (TicketOrigin, Ticket.OrigDesc);
			}
		}

		private void RestoreInstanceState (Bundle savedInstanceState)
		{
			if (savedInstanceState != null) {
				var issuerRef = savedInstanceState.GetString (TicketIssuerRef);
				var direction = savedInstanceState.GetString (TicketDirection);
				var origin = savedInstanceState.GetString (TicketOrigin);
				var ticketRepository = TinyIoCContainer.Current.Resolve<ITicketRepository> ();
				// If the repository finds no match, Ticket becomes null and OnCreate throws.
				var ticket = ticketRepository.GetTicketByIssuerRef(issuerRef, direction, origin, Ticket.TicketType.Rail);
				Ticket = ticket;
				if (Ticket != null) {
					// ActivationResult is refreshed only for a found ticket; it drives Activated,
					// the expired or used banner and the red footer.
					ActivationResult = TinyIoCContainer.Current.Resolve<Core.Activation.ActivationService>().Update(Ticket);
				}
			}
		}

		/// <summary>
		/// Rows are added to whatever this returns, so a subclass that builds rows must return its
		/// container here.
		/// </summary>
		protected virtual ViewGroup DetailContainer ()
		{
			return null;
		}

		protected virtual bool Activated ()
		{
			// Needs ActivationResult to be set; both its Colour flag and the ticket's IsActivated
			// must be true for the blue palette.
			return ActivationResult.Colour && Ticket.IsActivated;
		}

		protected Color TitleBackgroundColour ()
		{
			if (Activated ()) {
				return Activity.Resources.GetColor (_isUat ? Resource.Color.atocBlueUatDark : Resource.Color.atocBlueDark);
			} else {
				return Activity.Resources.GetColor (Resource.Color.framelightGrey);
			}
		}

		protected Color BarcodeBackgroundColour ()
		{
			if (Activated ()) {
				return Activity.Resources.GetColor (_isUat ? Resource.Color.atocBlueUatLight : Resource.Color.atocBlueLight);
			} else {
				return Activity.Resources.GetColor (Resource.Color.frameDarkGrey);
			}
		}

		protected TextView NextStripedContainer ()
		{
			LinearLayout parent;
			return NextStripedContainer (true, out parent);
		}

		/// <summary>
		/// With aTextViewOnly false, the text view is wrapped in a centring LinearLayout that is
		/// returned through aParent, so the caller can recolour the whole row; otherwise aParent is
		/// null. Either way the row fills the width and is appended to DetailContainer.
		/// </summary>
		protected TextView NextStripedContainer (bool aTextViewOnly, out LinearLayout aParent)
		{
			View view = null;
			var textView = new TextView (Activity);
			textView.SetTypeface (_atoc, TypefaceStyle.Normal);
			textView.SetTextSize (ComplexUnitType.Sp, 18.0f);
			// Padding is 8dp left and right, 6dp top and 4dp bottom, converted to pixels for the
			// current screen density.
			int px1_FourDp = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, 4, Resources.DisplayMetrics);
			int px6_SixDp = (int)TypedValue.ApplyDimension (ComplexUnitType.Dip, 6, Resources.DisplayMetrics);
			textView.SetPadding (px1_FourDp * 2, px6_SixDp, px1_FourDp * 2, px1_FourDp);
			textView.SetTextColor (Resources.GetColor (Android.Resource.Color.White));

			if (!aTextViewOnly) {
				LinearLayout container = new LinearLayout(Activity);
				container.SetGravity (GravityFlags.Center);
				textView.LayoutParameters = new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent,
							                    ViewGroup.LayoutParams.WrapContent);
				container.AddView (textView);
				view = container;
				aParent = container;
			} else {
				view = textView;
				aParent = null;
			}

			view.LayoutParameters =
					   new RelativeLayout.LayoutParams (ViewGroup.LayoutParams.MatchParent,
					                                   ViewGroup.LayoutParams.WrapContent);

			int backgroundColour;
			// Activated rows alternate a light and a dark blue, with separate UAT shades; inactive
			// rows alternate dark grey and a lighter stripe grey. Example: on a fresh, activated,
			// non-UAT fragment the first row is atocBlueStripeDark and the second atocBlueLight.
			if (Activated ()) {
				if (_isUat) {
					if (_stripeLight) {
						backgroundColour = Resource.Color.atocBlueUatLight;
					} else {
						backgroundColour = Resource.Color.atocBlueUatStripeDark;
					}
				} else {
					if (_stripeLight) {
						backgroundColour = Resource.Color.atocBlueLight;
					} else {
						backgroundColour = Resource.Color.atocBlueStripeDark;
					}
				}
			} else if (_stripeLight) {
				backgroundColour = Resource.Color.frameDarkGrey;
			} else {
				backgroundColour = Resource.Color.frameStripeLightGrey;
			} 
			// Flipped after the colour is chosen, so the next row takes the other shade.
			_stripeLight = !_stripeLight;

			view.SetBackgroundDrawable (new ColorDrawable (Resources.GetColor (backgroundColour)));
			DetailContainer ().AddView (view);
			return textView;
		}

		protected virtual void SetupUi ()
		{

			// An expired or used ticket gets a banner as its first row, built with a parent
			// container so that an expired banner can be painted black across the full width.
			if (ActivationResult.Expired || ActivationResult.Used) {
				LinearLayout previewFooterContainerParent;
				TextView previewFooterContainer = NextStripedContainer (false, out previewFooterContainerParent);
				previewFooterContainer.Gravity = GravityFlags.Center;
				Drawable drawableLeft;
				if (ActivationResult.Expired) {
					previewFooterContainer.Text = GetString (Resource.String.details_expired);
					previewFooterContainerParent.SetBackgroundDrawable(new ColorDrawable(Color.Black));
					previewFooterContainer.SetTextColor (Color.White);
					previewFooterContainer.Gravity = GravityFlags.Center;
					drawableLeft = Resources.GetDrawable (Resource.Drawable.icon_times_circle_white);
				} else {
					previewFooterContainer.Text = GetString (Resource.String.details_preview);
					previewFooterContainer.SetTextColor (Color.Black);
					drawableLeft = Resources.GetDrawable (Resource.Drawable.icon_times_circle_black);
				}
				previewFooterContainer.Gravity = GravityFlags.Center;
				previewFooterContainer.SetCompoundDrawablesWithIntrinsicBounds (drawableLeft, null, null, null);
				previewFooterContainer.CompoundDrawablePadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Activity.Resources.DisplayMetrics);
			}

			TextView titleContainer = NextStripedContainer ();
			titleContainer.Text = Ticket.TicketDesc;
			NextStripedContainer ().Text = Ticket.TicketPortion;
			NextStripedContainer ().Text = GetAdultChildText () + " " + Ticket.ClassDesc;
			// The railcard row is skipped when the description reads no railcard in any letter
			// case.
			if (!Ticket.RailCardDesc.ToLower().Equals("no railcard")) {
				NextStripedContainer ().Text = Ticket.RailCardDesc;
			}

			string fullText = string.Format (RouteFormat, Ticket.GroupOrigin.Trim (), Ticket.GroupDestination.Trim ());
			SpannableString spannableString = new SpannableString (fullText);
			// The arrow in the route text is swapped for an image. For origin A and destination B
			// the text is A, a newline, then -> B, so IndexOf gives 2 and the span covers
			// characters 2 up to 4.
			int startPosition = fullText.IndexOf (RoutePlaceholder);
			int endPosition = startPosition + RoutePlaceholder.Length;
			Drawable arrow = Resources.GetDrawable (Resource.Drawable.arrow_thin_right);
			float widthToHeightRatio = (float)arrow.IntrinsicWidth / (float)arrow.IntrinsicHeight;
			// The arrow is scaled to the title row's line height while keeping its own
			// width-to-height ratio.
			arrow.SetBounds (0, 0, (int)(titleContainer.LineHeight * widthToHeightRatio), titleContainer.LineHeight);
			spannableString.SetSpan (new ImageSpan (arrow, SpanAlign.Baseline), startPosition, endPosition, SpanTypes.ExclusiveExclusive);
			NextStripedContainer ().SetText (spannableString, TextView.BufferType.Spannable);

			NextStripedContainer ().Text = Ticket.RouteDesc;

			TextView footerContainer = null;
			// A fixed-date ticket gets one row naming its start date. An open ticket gets a start
			// row and an until row. A mandatory ticket gets its date and then its train time in
			// short time format. footerContainer keeps the row that is turned red with a cross
			// icon on expiry.
			if (!Ticket.IsOpen && !Ticket.IsMandatory) {
				string message = Android.App.Application.Context.Resources.GetString(Resource.String.this_ticket_only_valid_for_travel_on_on);
				string dateText = DateString (Ticket.StartDate);
				string footerText = string.Format (message, dateText);
				footerContainer = NextStripedContainer ();
				footerContainer.Text = footerText;
			} else if (Ticket.IsOpen && !Ticket.IsMandatory) {
				string startDateText = "Start: " + DateString (Ticket.StartDate);
				string endDateText = "Until: " + DateString (Ticket.ExpiryDate);
				NextStripedContainer ().Text = startDateText;
				footerContainer = NextStripedContainer ();
				footerContainer.Text = endDateText;
			} else if (Ticket.IsMandatory) {
				string dateText = DateString (Ticket.StartDate);
				string timeText = Ticket.TravelDateUntil.ToString ("t") + " train ONLY";

				footerContainer = NextStripedContainer ();
				footerContainer.Text = dateText;
				NextStripedContainer ().Text = timeText;
			} else {
				foreach (var line in Ticket.Validity) {
					NextStripedContainer ().Text = line;
				}
			}

			if (ActivationResult.Expired) {
				if (footerContainer != null) {
					footerContainer.SetTextColor (Color.Red);
					footerContainer.SetCompoundDrawablesWithIntrinsicBounds (0, 0, Resource.Drawable.icon_times_circle_black, 0);
				}
			}

			// The price is always the last row, added after any expiry marking.
			NextStripedContainer ().Text = Ticket.TicketPrice;
		}

		private string DateString (System.DateTime aDateTime)
		{
			// Formats the date as abbreviated weekday, two-digit day, abbreviated month and
			// four-digit year, with A appended for advanced tickets.
			return string.Format ("{0:ddd dd MMM yyyy}", aDateTime) + (Ticket.IsAdvanced ? "A" : "");
		}

		private string GetAdultChildText ()
		{
			// Only the first passenger decides the label; an empty passenger list makes the index
			// throw.
			var list = new List<Passenger> (Ticket.Passengers);
			Passenger passenger = list [0];
			if (passenger.AdultChild == Passenger.Type.Adult) {
				return "Adult";
			} else {
				return "Child";
			}
		}

		/// <summary>
		/// Starts true, but OnCreate overwrites it from IConfiguration before any colour is picked.
		/// </summary>
		private bool _isUat = true;
	}
}
