/*
 * Settings screen with buttons to rename the device and to add or manage a PIN. With a PIN already
 * set, the PIN button opens the manage screen. Without one, adding a PIN takes two fragments laid
 * over the content area. The entry fragment's result opens a confirmation fragment that carries
 * the first PIN. A matching confirmation saves the PIN and removes the overlay. The PIN button's
 * label is refreshed on each resume and after saving, so it follows whether a PIN exists.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Content;
using Android.Support.V4.App;
using System;
using Wallet.Droid.Fragments;

namespace Wallet.Droid
{

    [Activity(Label = "@string/menu_settings", 
        Theme="@style/AppTheme",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseActivity
    {
        /// <summary>
        /// Kept as a field so UpdatePinButton can relabel it after OnCreate has run.
        /// </summary>
        Button _managePin;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SettingsActivity);

			var btnDeviceName = FindViewById<Button>(Resource.Id.SettingsDeviceNameButton);
			btnDeviceName.Click += (o, e) =>  {
				StartActivity(typeof(ManageDeviceNameActivity));
			};

            _managePin = FindViewById<Button>(Resource.Id.SettingsManagePinButton);
            _managePin.Click += managePin_Click;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Relabelled on every resume so the text matches the current PIN state after returning
            // from another screen.
            UpdatePinButton();
        }

        void UpdatePinButton()
        {
            // Shows the manage text when a PIN exists and the add text when it does not.
            _managePin.SetText(EcUserService.HasPin() ? Resource.String.settings_manage_pin : Resource.String.settings_add_pin);
        }

        private void managePin_Click(object sender, EventArgs e)
        {
            if (EcUserService.HasPin())
            {
                StartActivity(typeof(ManagePinActivity));
            }
            else
            {
                var newPinEntryFragment = new PinEntryFragment();
                var fragmentArgs = new Bundle();
                // The fragment type argument tells the fragment it is the first entry step; the
                // confirmation step uses PinEntryType.Confirm instead.
                fragmentArgs.PutInt("fragmentType", (int)PinEntryType.Set);
                newPinEntryFragment.Arguments = fragmentArgs;
                newPinEntryFragment.OnSetPinEntered += OnNewPinEntered; // This is handled further down

                // Added over Android's root content view under the tag "Inactivity", covering the
                // settings layout.
                SupportFragmentManager.BeginTransaction().Add(Android.Resource.Id.Content, newPinEntryFragment, "Inactivity").Commit();
            }
        }

        /// <summary>
        /// Removes the entry fragment and adds the confirmation fragment in one transaction, so
        /// both never show at once. The first PIN is handed on so the second entry can be compared
        /// with it.
        /// </summary>
        private void OnNewPinEntered(object o, PinEntryFragment.PinEventArgs a)
        {
            PinEntryFragment holdingFrag = o as PinEntryFragment;
            var fragmentArgs = new Bundle();
            fragmentArgs.PutInt("fragmentType", (int)PinEntryType.Confirm);
            var newPinConfirmFrag = new PinEntryFragment();
            newPinConfirmFrag.Pin = a.Pin;
            newPinConfirmFrag.Arguments = fragmentArgs;
            newPinConfirmFrag.OnConfirmPinValid += OnNewPinConfirmed; // This is handled further down
            newPinConfirmFrag.OnConfirmPinInvalid += OnNewPinConfirmFailed; // This is handled further down
            
            SupportFragmentManager.BeginTransaction().Remove(holdingFrag).Add(Android.Resource.Id.Content, newPinConfirmFrag, "Confirm").Commit();
        }

        /// <summary>
        /// Raised only on a matching confirmation. It stores the PIN, removes the overlay, then
        /// relabels the button to the manage text.
        /// </summary>
        private void OnNewPinConfirmed(object o, PinEntryFragment.PinEventArgs a)
        {
            PinEntryFragment holdingFrag = o as PinEntryFragment;
            EcUserService.AddPin(a.Pin);
            SupportFragmentManager.BeginTransaction().Remove(holdingFrag).Commit();
            UpdatePinButton();
        }

        /// <summary>
        /// On a mismatch this handler only shows a toast and does not remove the confirmation
        /// fragment.
        /// </summary>
        private void OnNewPinConfirmFailed(object o, EventArgs a)
        {
            var errorToast = Toast.MakeText(this, "Those PINs didn't match, please try again.", ToastLength.Short);
            errorToast.Show();
        }
    }
}
