/*
 * Shows a station picker for one direction of a delay-repay ticket. DelayRepayActivity passes
 * REQUEST_ORIGIN or REQUEST_DEST in the Direction extra and uses the same value as its request
 * code, so the picker fragment receives the direction directly.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

using Common.Droid.SimpleSlideMenu;

using Wallet.Core.Models;
using Wallet.Droid.Fragments;
using Wallet.Droid.Interfaces;

namespace Wallet.Droid
{
    [Activity(Label = "@string/menu_delay_repay",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
        Theme = "@style/AppTheme")]
    public class DelayRepayPickerActivity : BaseActivity
    {
        public static int REQUEST_ORIGIN = 100;
        public static int REQUEST_DEST = 101;
        public static string DIRECTION = "Direction";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            int direction = this.Intent.GetIntExtra(DIRECTION, 0);
            // A missing extra reads as 0, which is not a valid direction, so the screen fails at
            // creation.
            if (direction == 0)
            {
                throw new Java.Lang.Exception("Direction parameter required");
            }
            // On recreation the fragment manager restores the picker with its direction.
            if (bundle == null)
            {
                DelayRepayPickerFragment frag = new DelayRepayPickerFragment(direction);
                this.SupportFragmentManager.BeginTransaction().Add(Resource.Id.main_content, frag, "delayList").Commit();
            }
        }
    }
}
