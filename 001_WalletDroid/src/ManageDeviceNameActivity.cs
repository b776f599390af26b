/*
 * Portrait activity that hosts the device-name screens. If EcUserService.CheckDeviceName is true,
 * it shows the manage fragment. Otherwise it opens the edit fragment directly and finishes with
 * Result.Ok once a name is saved.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Droid.Fragments;
using Fragment = Android.Support.V4.App.Fragment;

namespace Wallet.Droid
{
    [Activity(Label = "", Theme = "@style/AppTheme", Icon = "@drawable/icon_app", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ManageDeviceNameActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            if(EcUserService.CheckDeviceName())
            {
                var fragment = ManageDeviceNameFragment.NewInstance();                
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragment_stack, fragment, ManageDeviceNameFragment.TagDefault).Commit();
                Title = GetString(Resource.String.settings_edit_device_name);
            }
            else
            {
                var editFragment = EditDeviceNameFragment.NewInstance();
                // Finishing with Ok tells the calling screen that a device name now exists.
                editFragment.NameUpdated += (sender, args) =>
                {
                    SetResult(Result.Ok);
                    Finish();
                };

                SupportFragmentManager.BeginTransaction().Add(Resource.Id.fragment_stack, editFragment, EditDeviceNameFragment.TagDefault).Commit();
                Title = GetString(Resource.String.settings_edit_device_name);
            }      
        }

        protected override void PreSetContentView()
        {
            // Window features must be requested before the content view is set. This one enables
            // the indeterminate progress that EditDeviceNameFragment switches on and off.
            RequestWindowFeature(WindowFeatures.IndeterminateProgress);
        }
    }
}
