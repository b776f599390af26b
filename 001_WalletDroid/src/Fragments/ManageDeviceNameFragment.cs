/*
 * Shows the current device name and swaps in EditDeviceNameFragment when Edit is tapped. The name
 * is read in OnResume, so the text is read again each time this fragment resumes.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Interfaces;
using Wallet.Droid.Utilities;
using TinyIoC;
using Fragment = Android.Support.V4.App.Fragment;

namespace Wallet.Droid.Fragments
{
    public class ManageDeviceNameFragment : Fragment
    {
        
         public const string TagDefault = "ManageDeviceName";

        private TextView _title;

        public static ManageDeviceNameFragment NewInstance()
        {
            return new ManageDeviceNameFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var layout = inflater.Inflate(Resource.Layout.ManageDeviceName, container, false);
            _title = layout.FindViewById<TextView>(Resource.Id.txt_device_name);

            var button = layout.FindViewById<Button>(Resource.Id.btn_edit);

            button.Click += (sender, args) =>
            {
                OnEditName();
            };

            return layout;
        }

        public override void OnResume()
        {
            base.OnResume();
            SetupName();
        }

        private void OnEditName()
        {
            EditDeviceNameFragment frag = EditDeviceNameFragment.NewInstance();
            // After a successful save, this removes the edit fragment and reattaches this
            // fragment, so its view and the name are rebuilt.
            frag.NameUpdated += (sender, args) =>
            {
                // The activity may be gone by the time the save finishes, so no transaction is
                // started then.
                if (Activity != null)
                {
                    var removeTransaction = Activity.SupportFragmentManager.BeginTransaction();
                    removeTransaction.Remove(frag).Attach(this).Commit();
                }
            };

            var transaction = Activity.SupportFragmentManager.BeginTransaction();

            // This fragment is detached rather than removed, and the change goes on the back
            // stack, so Back removes the edit fragment and brings this one back.
            transaction
                .Add(Resource.Id.fragment_stack, frag, EditDeviceNameFragment.TagDefault)
                .Detach(this)
                .AddToBackStack("triggeredEdit")
                .Commit();
        }

        private void SetupName()
        {
            var container = TinyIoCContainer.Current;
            var userService = container.Resolve<IUserService>();

            _title.Text = userService.GetDeviceName();
        }
    }
}
