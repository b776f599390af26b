/*
 * Collects a name and a feedback message on a portrait screen, and sends them when the send item
 * of the options menu is chosen. OnCreate must run first, because the send handler reads the two
 * text fields it looks up. After sending, a dialog confirms the send and then closes the screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TinyIoC;

namespace Wallet.Droid
{
	[Activity (Label = "@string/menu_feedback", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
		          LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
	public class FeedbackActivity : BaseActivity
	{
		private EditText _feedbackText;
		private EditText _nameText;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.feedback);
			_feedbackText = FindViewById<EditText> (Resource.Id.FeedbackText);
			_nameText = FindViewById<EditText> (Resource.Id.NameText);
		}

		public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
		{
			MenuInflater.Inflate (Resource.Menu.feedback_menu, menu);
			return base.OnCreateOptionsMenu (menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// Returning true marks the send item as handled; any other item falls through to the
			// base class.
			if (item.ItemId == Resource.Id.menu_send_feedback) {
				OnSendFeedback ();
				return true;
			}

			return base.OnOptionsItemSelected (item);
		}

		private void OnSendFeedback ()
		{
			// Both fields must hold non-blank text; otherwise nothing is sent and no message is
			// shown.
			if (string.IsNullOrWhiteSpace (_feedbackText.Text) || string.IsNullOrWhiteSpace (_nameText.Text)) {
				return;
			}
			EcUserService.SendFeedback(_nameText.Text, _feedbackText.Text);
			OnFeedbackSent ();
		}

		void OnFeedbackSent ()
		{
			var builder = new AlertDialog.Builder (this);
			builder.SetMessage (Resource.String.feedback_sent_message);
			// The screen is closed only from the Ok button, so the form stays behind the dialog
			// until it is pressed.
			builder.SetNeutralButton (Android.Resource.String.Ok, (sender, args) => {
				Finish();
			});
			builder.SetTitle (Resource.String.feedback_sent_title);
			builder.Show ();
		}
	}
}
