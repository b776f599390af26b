/*
 * Shared base for the app's screens, built on the slide-menu activity. Its lifecycle overrides
 * keep a static count of started screens so the inactivity timer runs only when none is visible.
 * They also put a PIN challenge over the content when the app was marked inactive, report pause
 * and resume to the application, and send start, stop and screen-view events to the Webtrends
 * collector set up in OnCreate. The class also defines the drawer menu, logout, the shared alert
 * dialogs and the progress indicator.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

using Common.Droid.SimpleSlideMenu;
using Common.Droid.SimpleSlideMenu.Models;

using Wallet.Core.Interfaces;

using Webtrends.Analytics;
using TinyIoC;
using Wallet.Droid.Fragments;
using Wallet.Droid.Utilities;

namespace Wallet.Droid
{
    [Activity(Label = "", Theme = "@style/AppTheme", Icon = "@drawable/icon_app")]
    public class BaseActivity : MenuActivity
    {
        /// <summary>
        /// Set in WebtrendsInit during OnCreate; the lifecycle and SetContentView hooks all report
        /// through it.
        /// </summary>
        private WebtrendsDataCollector _webtrendsDataCollector;
        /// <summary>
        /// Static, so it counts started screens across all instances of this class and its
        /// subclasses.
        /// </summary>
        private static int _startedScreenCount;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            WebtrendsInit();

            TypedArray styledAttributes = this.Theme.ObtainStyledAttributes(new[] { Android.Resource.Attribute.ActionBarSize });
            int actionBarHeight = 0;
            // Only these two screens are offset by the action bar height; every other screen keeps
            // a zero margin.
            if (this is MainActivity || this is PreviousTicketsActivity)
            {
                actionBarHeight = (int)styledAttributes.GetDimension(0, 0);
            }
            ActionBar.SetIcon(Resource.Drawable.icon_app);

            // main_content must exist once base.OnCreate returns, or this is null and the next
            // line throws. The top margin moves content below the action bar, and the equal
            // negative bottom margin keeps the total height: with a 56-pixel bar the margins are
            // 56 and -56.
            LinearLayout mainContent = FindViewById<LinearLayout>(Resource.Id.main_content);
            var lp = mainContent.LayoutParameters as ViewGroup.MarginLayoutParams;
            if (lp != null)
            {
                lp.TopMargin = actionBarHeight;
                lp.BottomMargin = -actionBarHeight;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // When one screen opens another, the new screen starts before the old one stops, so
            // the count goes 1, 2, 1 and the timer stays off.
            _startedScreenCount++;
            RalraRaWalletApplication.Instance.StopInactivityTimer();
            // The PIN overlay appears only if the app was flagged inactive and the user has a PIN;
            // it is added over the whole content root under the tag Inactivity.
            if (RalraRaWalletApplication.Instance.AppInactive && EcUserService.HasPin())
            {
                var transaction = this.SupportFragmentManager.BeginTransaction();
                var frag = new PinEntryFragment();
                // A valid PIN clears the inactive flag and removes the overlay; an invalid one
                // does nothing, so the overlay stays until a valid PIN is entered.
                frag.OnChallengePinValid += (sender, args) =>
                    {
                        RalraRaWalletApplication.Instance.AppInactive = false;
                        this.SupportFragmentManager.BeginTransaction()
                        .Remove(frag).Commit();
                    };
                frag.OnChallengePinInvalid += (sender, args) =>
                {
                };
                transaction.Add(Android.Resource.Id.Content, frag, "Inactivity").Commit();
            }
            WebtrendsStart();
        }

        protected override void OnStop()
        {
            base.OnStop();
            // The timer starts only when the last started screen stops, so it only runs while no
            // screen is visible.
            _startedScreenCount--;
            if (_startedScreenCount <= 0)
            {
                // Clamped at zero so that an extra stop can't leave the count negative.
                _startedScreenCount = 0;
                RalraRaWalletApplication.Instance.StartInactivityTimer();
            }
            WebtrendsStop();
        }

        protected override void OnPause()
        {
            base.OnPause();
            RalraRaWalletApplication.SetPausedActivity(this);
        }

        protected override void OnResume()
        {
            base.OnResume();
            RalraRaWalletApplication.SetResumedActivity(this);
        }

        public override void SetContentView(int resId)
        {
            base.SetContentView(resId);
            try
            {
                // The screen name is the layout's full resource name, and the path is that name
                // after /screen/.
                var screenName = Resources.GetResourceName(resId);
                var screenPath = @"/screen/" + screenName;
                // Analytics parameter errors are logged and swallowed, so a failed event never
                // breaks setting the content.
                _webtrendsDataCollector.OnScreenView(screenPath, screenName, null, null, "");
            }
            catch (IllegalWebtrendsParameterValueException e)
            {
                WebtrendsDataCollector.Log.E("onScreenView Event error.", e);
            }
        }

        public override void SetContentView(View view)
        {
            base.SetContentView(view);
            try
            {
                // For a view, the screen name is the view's Java class name rather than a resource
                // name.
                var screenName = view.Class.Name;
                var screenPath = @"/screen/" + screenName;
                _webtrendsDataCollector.OnScreenView(screenPath, screenName, null, null, "");
            }
            catch (IllegalWebtrendsParameterValueException e)
            {
                WebtrendsDataCollector.Log.E("onScreenView Event error.", e);
            }
        }

        public override void SetContentView(View view, ViewGroup.LayoutParams @params)
        {
            base.SetContentView(view, @params);
            try
            {
                var screenName = view.Class.Name;
                var screenPath = @"/screen/" + screenName;
                _webtrendsDataCollector.OnScreenView(screenPath, screenName, null, null, "");
            }
            catch (IllegalWebtrendsParameterValueException e)
            {
                WebtrendsDataCollector.Log.E("onScreenView Event error.", e);
            }
        }

        private void WebtrendsInit()
        {
            WebtrendsConfigurator.ConfigureDC(this);
            _webtrendsDataCollector = WebtrendsDataCollector.Instance;
            // The session info takes the data URI of the intent that launched this screen, which
            // may be null.
            Android.Net.Uri uri = Intent.Data;
            _webtrendsDataCollector.SetSessionInfo(uri, this);
        }


        private void WebtrendsStart()
        {
            try
            {
                // Start and end events use the screen's simple Java class name; parameter errors
                // are only logged.
                _webtrendsDataCollector.OnActivityStart(this.Class.SimpleName, null);
            }
            catch (Webtrends.Analytics.IllegalWebtrendsParameterValueException e)
            {
                WebtrendsDataCollector.Log.E("onStart Event error.", e);
            }
        }

        private void WebtrendsStop()
        {
            try
            {
                _webtrendsDataCollector.OnActivityEnd(this.Class.SimpleName, null);
            }
            catch (Webtrends.Analytics.IllegalWebtrendsParameterValueException e)
            {
                WebtrendsDataCollector.Log.E("onStop Event error.", e);
            }
        }

        protected ITicketRepository TicketRepository
        {
            get
            {
                // Resolved from the container on every access, not cached.
                return TinyIoCContainer.Current.Resolve<ITicketRepository>();
            }
        }

        protected IUserService EcUserService
        {
            get
            {
                return TinyIoCContainer.Current.Resolve<IUserService>();
            }
        }


        protected void ShowAlertDialog(int aTitleResId, int aBodyResId, int aButton1ResId)
        {
            ShowAlertDialog(this, aTitleResId, aBodyResId, aButton1ResId);
        }

        /// <summary>
        /// Builds and shows a dialog whose single button only dismisses it; the shown dialog is
        /// returned so the caller can close it.
        /// </summary>
        public static AlertDialog ShowAlertDialog(Activity activity, int aTitleResId, int aBodyResId, int aButton1ResId)
        {
            var dialog = new AlertDialog.Builder(activity)
                .SetTitle(aTitleResId)
                .SetMessage(aBodyResId)
                .SetPositiveButton(aButton1ResId, (s, a) => { })
                .Create();
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// Same as the resource-id form, but takes the message as text, as used for ticket terms.
        /// </summary>
        public static AlertDialog ShowAlertDialog(Activity activity, int aTitleResId, string aBody, int aButton1ResId)
        {
            var dialog = new AlertDialog.Builder(activity)
                .SetTitle(aTitleResId)
                .SetMessage(aBody)
                .SetPositiveButton(aButton1ResId, (s, a) => { })
                .Create();
            dialog.Show();
            return dialog;
        }

        protected override string GetDrawerTitle()
        {
            return this.GetString(Resource.String.app_name);
        }
        protected override IList<DrawerMenuItem> GetMenuItems()
        {
            // List order is drawer order. Each entry opens its activity type except the last,
            // which calls Logout.
            List<DrawerMenuItem> items = new List<DrawerMenuItem>
                {
                    new DrawerMenuItem(Resource.String.menu_item_all_tickets, Resource.Drawable.icon_train_menu, typeof(MainActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_expired_tickets, Resource.Drawable.icon_expired_tickets, typeof(PreviousTicketsActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_setup, Resource.Drawable.icon_settings, typeof(SettingsActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_delay_repay, Resource.Drawable.icon_delay_time, typeof(DelayRepayActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_help, Resource.Drawable.icon_help, typeof(HelpActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_feedback, Resource.Drawable.icon_feedback, typeof(FeedbackActivity)),
                    new DrawerMenuItem(Resource.String.menu_item_logout, Resource.Drawable.icon_delay_time, Logout),
                };
            return items;
        }

        protected override void UpdateIntent(Intent aIntent)
        {
            // ClearTop makes a menu jump go back to an existing instance of the target and drop
            // the screens above it.
            aIntent.AddFlags(ActivityFlags.ClearTop);
        }

        protected override void PostStartActivity(Intent aIntent)
        {
            // If no animation needed for transition to next activity, then apply:
            this.OverridePendingTransition(0, 0);
        }

        private void Logout()
        {
            // Setting AppInactive before the login screen starts makes the next screen that starts
            // ask for a PIN, if the user still has one.
            UserDefaults.RunLogoutTasks();
            RalraRaWalletApplication.Instance.AppInactive = true;
            var intent = new Intent(this, typeof(LoginActivity));
            // ClearTask together with NewTask discards the existing task, so Back from login can't
            // return to a signed-in screen.
            intent.AddFlags(ActivityFlags.ClearTask);
            intent.AddFlags(ActivityFlags.NewTask);
            this.StartActivity(intent);
        }

        protected void ShowLoading()
        {
            // These calls need the indeterminate progress window feature to be requested before
            // the content is set, as DelayRepayActivity does in PreSetContentView.
            SetProgressBarIndeterminate(true);
            SetProgressBarIndeterminateVisibility(true);
        }

        protected void HideLoading()
        {
            SetProgressBarIndeterminate(true);
            SetProgressBarIndeterminateVisibility(false);
        }

    }
}
