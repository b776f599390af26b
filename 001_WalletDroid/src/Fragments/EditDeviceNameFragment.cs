/*
 * Lets the user type a device name, sends it to the user service, and then reloads the ticket
 * repository for the stored user email. NameUpdated is raised only when both steps succeed. Saving
 * can start from the keyboard's Done action or from the save menu item, and both routes go through
 * ValidateAndUpdateDeviceName. While a save runs, _inProgress hides the save item and the text box
 * is disabled. HideProgress clears that state whatever the outcome.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Interfaces;
using Wallet.Droid.Utilities;
using Fragment = Android.Support.V4.App.Fragment;
using TinyIoC;

namespace Wallet.Droid.Fragments
{
    public class EditDeviceNameFragment : Fragment
    {
        public const string TagDefault = "EditDeviceName";
        /// <summary>
        /// Raised only after the name is saved and the tickets are reloaded. Hosts use it to close
        /// or swap this fragment.
        /// </summary>
        public event EventHandler NameUpdated;

        private View _layout;
        private EditText _editText;
        /// <summary>
        /// Read by OnPrepareOptionsMenu to hide the save item while a save is running.
        /// </summary>
        private bool _inProgress;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without this flag, OnCreateOptionsMenu and OnOptionsItemSelected are never called
            // for this fragment.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _layout = inflater.Inflate(Resource.Layout.EditDeviceName, container, false);
            _editText = _layout.FindViewById<EditText>(Resource.Id.edit_device_name);

            _editText.EditorAction += (sender, args) =>
            {
                if (args.ActionId == Android.Views.InputMethods.ImeAction.Done)
                {
                    ValidateAndUpdateDeviceName();
                }
            };

            return _layout;
        }

        public static EditDeviceNameFragment NewInstance()
        {
            return new EditDeviceNameFragment();
        }

        public override void OnResume()
        {
            base.OnResume();
            // Makes OnPrepareOptionsMenu run again, so the save item's visibility matches
            // _inProgress.
            Activity.InvalidateOptionsMenu();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);

            // Inflates the menu only if a save item is not already present, so a repeated call
            // does not add a second save item.
            if (menu.FindItem(Resource.Id.menu_save) == null)
            {
                inflater.Inflate(Resource.Menu.EditDeviceName, menu);
            }
        }

        public override void OnPrepareOptionsMenu(IMenu menu)
        {
            base.OnPrepareOptionsMenu(menu);

            var saveButton = menu.FindItem(Resource.Id.menu_save);
            saveButton.SetVisible(!_inProgress);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (Resource.Id.menu_save == item.ItemId)
            {
                ValidateAndUpdateDeviceName();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void ShowProgress()
        {
            _inProgress = true;
            // Activity can be null if the fragment was detached while the save was awaited. The
            // text box is toggled either way.
            if (Activity != null)
            {
                Activity.InvalidateOptionsMenu();
                Activity.SetProgressBarIndeterminate(true);
            }

            _editText.Enabled = false;
        }

        private void HideProgress()
        {
            _inProgress = false;
            if(Activity != null)
            {
                Activity.InvalidateOptionsMenu();
                Activity.SetProgressBarIndeterminate(false);
            }
            _editText.Enabled = true;
        }

        private async void ValidateAndUpdateDeviceName()
        {
            // Empty text skips the save and shows no message. HideProgress still runs below.
            var isValid = _editText != null && _editText.Text.Length > 0;

            if(isValid)
            {
                var response = await SaveDeviceName(_editText.Text);

                if (response)
                {
                    OnNameUpdated();
                }
                else
                {
                    // This alert is shown both when AddDeviceName fails and when the ticket reload
                    // fails. In the second case SaveDeviceName has already shown its own dialog,
                    // so two dialogs appear.
                    AlertDialog alert = null;
                    var builder = new AlertDialog.Builder(Activity);
                    builder.SetTitle(Application.Context.GetString(Resource.String.device_name_update_failed));
                    builder.SetMessage(Application.Context.GetString(Resource.String.device_name_update_failed_message));
                    builder.SetPositiveButton(Application.Context.GetString(Resource.String.device_name_update_failed_dismiss), DialogDismiss);
                    builder.SetCancelable(false);
                    alert = builder.Create();
                    alert.Show();
                }
            }

            // Runs after success, failure or invalid input, so the menu and text box are always
            // re-enabled.
            HideProgress();
        }

        /// <summary>
        /// The sender is the dialog that owns the clicked button.
        /// </summary>
        private void DialogDismiss(object sender, DialogClickEventArgs e)
        {
            AlertDialog alert = (AlertDialog)sender;
            alert.Dismiss();
        }

        private async Task<bool> SaveDeviceName(string deviceDescription)
        {
            // Services are resolved from the container on each call rather than held in fields.
            var container = TinyIoCContainer.Current;
            var ticketRepo = container.Resolve<ITicketRepository>();
            var userService = container.Resolve<IUserService>();
            var databaseService = container.Resolve<IDatabaseService>();

            // Progress starts only after validation has passed and covers both awaited calls.
            ShowProgress();

            var deviceGuid = RalraRaWalletApplication.GetDeviceGuid();

            var response = await userService.AddDeviceName(deviceGuid, deviceDescription);

            // If the name update fails, the ticket reload is skipped.
            if (!response)
            {
                return false;
            }

            // The reload result becomes the method's result, so a saved name followed by a failed
            // reload still counts as a failure.
            response = await ticketRepo.Initialise(UserDefaults.GetUsersEmail());

            Console.WriteLine("var response:{0}", response);

            Console.WriteLine("DatabaseService.receivedResponse:{0}", databaseService.ReceivedResponse);

            if (!response)
            {
                BaseActivity.ShowAlertDialog(Activity, Resource.String.unableToRetrieveTicketsTitle, Resource.String.unableToRetrieveTicketsMessage,
                    Resource.String.dismiss);
            }
            return response;
        }

        private void OnNameUpdated()
        {
            // The null check lets the event be raised when nobody has subscribed.
            if (NameUpdated != null)
                NameUpdated(this, EventArgs.Empty);
        }
    }
}
