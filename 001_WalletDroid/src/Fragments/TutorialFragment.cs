/*
 * Shows one tutorial page from a layout resource. If the page contains the introduction button,
 * pressing it records that the introduction was seen, opens the login screen and closes the
 * current activity.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Wallet.Droid.Utilities;

namespace Wallet.Droid.Fragments
{
	class TutorialFragment : Fragment
	{
		/// <summary>
		/// The parameterless constructor leaves this at 0, so a fragment re-created by the
		/// framework reads its layout from the arguments instead.
		/// </summary>
		private readonly int resID;

		public TutorialFragment()
		{
		}

		public TutorialFragment(int resID)
		{
			this.resID = resID;
			var args = new Bundle();
			args.PutInt("resID", resID);
			Arguments = args;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Example: new TutorialFragment(x) uses x directly; after re-creation resID is 0, so x
			// is read back from the arguments.
			var layout = resID != 0 || Arguments == null ? resID : Arguments.GetInt("resID");
			var view = inflater.Inflate(layout, container, false);
			var btn = view.FindViewById(Resource.Id.introduction_screen_button);
			if (btn != null)
				btn.Click += btn_Click;	
			
			return view;
		}

		void btn_Click(object sender, System.EventArgs e)
		{
			UserDefaults.UserHasSeenIntroductionView();
			var intent = new Intent(Activity, typeof(LoginActivity));
			StartActivity(intent);
			Activity.Finish();
		}
	}
}
