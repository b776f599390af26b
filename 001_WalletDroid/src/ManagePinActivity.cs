/*
 * Lets the user change or remove the device PIN, each behind a PIN challenge fragment. Removal: a
 * valid challenge calls RemovePin, drops the fragment and closes the activity. Change: the
 * challenge gives way to a Set fragment, the PIN entered there is handed to a Confirm fragment,
 * and a valid confirmation stores it with AddPin. Each step is wired through the previous
 * fragment's event, and each handler gets that fragment as sender and removes it.
 */
namespace Wallet.Droid
{
    using System;

    using Android.App;
    using Android.OS;
    using Android.Widget;

    using Wallet.Droid.Fragments;

    [Activity(Label = "@string/menu_device_pin", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme")]
    public class ManagePinActivity : BaseActivity
    {
        private Button _change;
        private Button _remove;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.ManagePin);

            _change = FindViewById<Button>(Resource.Id.change);
            _remove = FindViewById<Button>(Resource.Id.remove);

            _change.Click += ChangePinOnClick;
            _remove.Click += RemoveOnClick;
        }

        private void RemoveOnClick(object sender, EventArgs eventArgs)
        {
            var f = ShowPinChallenge();
            f.OnChallengePinValid += OnRemovePin;
        }

        /// <summary>
        /// Finishes the activity once the PIN is removed.
        /// </summary>
        private void OnRemovePin(object sender, EventArgs eventArgs)
        {
            var f = sender as PinEntryFragment;

            EcUserService.RemovePin();

            SupportFragmentManager.BeginTransaction()
                .Remove(f)
                .Commit();
        
            Finish();
        }

        private void ChangePinOnClick(object sender, EventArgs e)
        {
            var f = ShowPinChallenge();
            f.OnChallengePinValid += OnChangePin;
        }
    
        /// <summary>
        /// The challenge fragment is removed in the same transaction that adds the Set fragment, so
        /// one screen replaces the other in a single step.
        /// </summary>
        private void OnChangePin(object sender, EventArgs eventArgs)
        {
            var frag = (sender as PinEntryFragment);

            var trans = SupportFragmentManager.BeginTransaction();
            var f = new PinEntryFragment();

            var bun = new Bundle();
            bun.PutInt("fragmentType", (int)PinEntryType.Set);
            f.Arguments = bun;

            f.OnSetPinEntered += OnNewPinEntered;

            trans.Add(Android.Resource.Id.Content, f, "Change")
                .Remove(frag)
                .Commit();
        }

        /// <summary>
        /// The first PIN goes into the Confirm fragment's Pin property, so that fragment can report
        /// whether the second entry matched.
        /// </summary>
        private void OnNewPinEntered(object o, PinEntryFragment.PinEventArgs a)
        {
            var frag = o as PinEntryFragment;

            var bun = new Bundle();
            bun.PutInt("fragmentType", (int)PinEntryType.Confirm);

            var f = new PinEntryFragment
            {
                Pin = a.Pin,
                Arguments = bun
            };

            f.OnConfirmPinValid += OnNewPinConfirmed;
            f.OnConfirmPinInvalid += OnNewPinConfirmFailed;

            SupportFragmentManager.BeginTransaction()
                .Remove(frag)
                .Add(Android.Resource.Id.Content, f, "Confirm")
                .Commit();
        }

        /// <summary>
        /// The only place a new PIN is stored; unlike removal, the activity stays open afterwards.
        /// </summary>
        private void OnNewPinConfirmed(object o, PinEntryFragment.PinEventArgs a)
        {
            var frag = o as PinEntryFragment;

            EcUserService.AddPin(a.Pin);

            SupportFragmentManager.BeginTransaction()
                .Remove(frag)
                .Commit();
        }

        /// <summary>
        /// The Confirm fragment is not removed, so the user stays on it to try again.
        /// </summary>
        private void OnNewPinConfirmFailed(object o, EventArgs a)
        {
            Toast.MakeText(this, "Those PINs didn't match, please try again.", ToastLength.Short).Show();
        }


        private PinEntryFragment ShowPinChallenge()
        {
            var trans = SupportFragmentManager.BeginTransaction();
            var fragment = new PinEntryFragment();
            trans.Add(Android.Resource.Id.Content, fragment, "Challenge").Commit();
            return fragment;
        }
    }
}
