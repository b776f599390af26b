/*
 * Full-screen tutorial that pages through fragments supplied by a tutorial adapter in a ViewPager,
 * logging each stage of creation.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Wallet.Core;
using Wallet.Core.Models;
using Wallet.Droid.Fragments;
using Wallet.Droid.Adapters;
using Android.Support.V4.Widget;

namespace Wallet.Droid
{
    [Activity(Label = "@string/menu_help",
		Theme="@android:style/Theme.NoTitleBar.Fullscreen",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class TutorialActivity : Android.Support.V4.App.FragmentActivity
    {
		/// <summary>
		/// Public fields, assigned only in OnCreate.
		/// </summary>
		public TutorialFragmentAdapter mAdapter;
		public ViewPager mPager;
		
		protected override void OnCreate (Bundle bundle)
		{
			RalraRaWalletApplication.Log ("TutorialActivity onCreate+");
			base.OnCreate (bundle);
			
			SetContentView(Resource.Layout.tutorial_layout);
			// Built on the support fragment manager, because the pager hosts support-library
			// fragments.
			mAdapter = new TutorialFragmentAdapter (SupportFragmentManager);
			
			RalraRaWalletApplication.Log ("TutorialActivity onCreate creating pager");
			// If finding the pager or attaching the adapter throws a Java exception, the error is
			// logged and the activity finishes instead of crashing. The closing log line still
			// runs in that case.
			try{
				mPager = FindViewById<ViewPager>(Resource.Id.TutorialPager);
				mPager.Adapter = mAdapter;
			}catch(Java.Lang.Exception exc){
				RalraRaWalletApplication.Log ("TutorialActivity failed");
				RalraRaWalletApplication.Log ("   with exception " + exc);
				this.Finish();
			}
			RalraRaWalletApplication.Log ("TutorialActivity onCreate-");
		}
    }

}
