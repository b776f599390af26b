/*
 * Launcher activity that either sends a user who has not seen the introduction to the tutorial or
 * shows the login form, then runs the startup sequence. On the first resume it checks the stored
 * login: a user with a PIN gets a PIN challenge fragment, a user without one continues at once,
 * and anyone else uses the form, which OnLoginStart sends to the user service. After
 * authentication the device name must be set, possibly through ManageDeviceNameActivity, whose
 * result comes back through OnActivityResult. Then the station service and ticket repository are
 * initialised before MainActivity starts and this activity finishes. The flags
 * _loggedInThisSession, _forgottenPin and _stationInitialised carry state across these
 * asynchronous steps.
 */
namespace Wallet.Droid
{
    using System;
    using System.Net.Mail;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using TinyIoC;
    using Wallet.Core;
    using Wallet.Core.Interfaces;
    using Wallet.Core.Models;
    using Wallet.Droid.Fragments;
    using Wallet.Droid.Utilities;

    [Activity(Label = "@string/ApplicationNameTemp", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@style/AppTheme.Splash", MainLauncher = true, Icon = "@drawable/icon_app")]
    public class LoginActivity : FragmentActivity
    {
        /// <summary>
        /// Lets OnResume run the startup flow only on the first resume of this instance, so coming
        /// back from the device-name activity or a dialog does not start it again.
        /// </summary>
        private bool _firstRun = true;

        /// <summary>
        /// Request code for ManageDeviceNameActivity, matched in OnActivityResult.
        /// </summary>
        const int SetDeviceName = 100;

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private static ITicketRepository TicketRepository
        {
            get { return TinyIoC.TinyIoCContainer.Current.Resolve<ITicketRepository>(); }
        }

        private static IUserService EcUserService
        {
            get { return TinyIoC.TinyIoCContainer.Current.Resolve<IUserService>(); }
        }

        /// <summary>
        /// Set when the user picks "forgotten PIN" at the challenge; a later successful form login
        /// then removes the stored PIN.
        /// </summary>
        private bool _forgottenPin;
        /// <summary>
        /// Set after a successful form login so FollowStartupFlow skips the stored-login check in
        /// CheckAuthenticated.
        /// </summary>
        private bool _loggedInThisSession;

        private EditText _editEmail;
        private EditText _editPassword;
        private Button _login;
        private ProgressBar _progress;
        private View _loginRegion;

        /// <summary>
        /// Holds the result of the station service's Initialise, so a true result is never repeated
        /// while a false one is retried at the next attempt.
        /// </summary>
        private bool _stationInitialised;

        protected override void OnCreate(Bundle bundle)
        {
            RalraRaWalletApplication.Log("Login onCreate+");
            base.OnCreate(bundle);

            // Any value other than 1 sends the user to the tutorial; Finish and return keep the
            // login layout from being loaded.
            if (UserDefaults.HasUserSeenIntroductionView() != 1)
            {
                RalraRaWalletApplication.Log("Login onCreate tutorial screen");
                var introIntent = new Intent(this, typeof(TutorialActivity));
                StartActivity(introIntent);
                Finish();
                return;
            }
            else
            {
                RalraRaWalletApplication.Log("Login onCreate login screen");
                ShowLoginScreen();
            }

            RalraRaWalletApplication.Log("Login onCreate-");
        }

        protected async override void OnResume()
        {
            RalraRaWalletApplication.Log("Login OnResume+");
            base.OnResume();
            if (_firstRun)
            {
                _firstRun = false;
                await FollowStartupFlow();
            }
            RalraRaWalletApplication.Log("Login OnResume-");
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            
            // Only results for the device-name request are handled: Ok resumes startup where
            // CheckDeviceNameSet stopped it, and Canceled closes this activity.
            if (requestCode == SetDeviceName)
            {
                switch (resultCode)
                {
                    case Result.Ok:
                        InitLoggedInUser();
                        break;
                    case Result.Canceled:
                        // The default back button behaviour is used for back navigation. This may close the app.
                        Finish();
                        break;
                    default:
                        break;
                }
            }
        }

        private async Task FollowStartupFlow()
        {
            // Each false exit hands the next step to something else: the PIN fragment's events,
            // the device-name activity's result, or the login button.
            if (!_loggedInThisSession && !CheckAuthenticated())
            {
                return;
            }

            if (!CheckDeviceNameSet())
            {
                return;
            }

            InitLoggedInUser();
        }

        /// <summary>
        /// Returns true only when a stored login exists and no PIN is set, and then switches the
        /// form to its progress state. With a PIN it shows the challenge and returns false, and the
        /// challenge's events carry on: a valid PIN calls InitLoggedInUser directly, without the
        /// device-name check, and a forgotten PIN goes back to the form. With no stored login it
        /// returns false and the form stays visible.
        /// </summary>
        private bool CheckAuthenticated()
        {
            if (UserDefaults.IsUserLoggedIn())
            {
                EcUserService.Email = UserDefaults.GetUsersEmail();

                if (EcUserService.HasPin())
                {
                    var f = ShowPinChallenge();
                    f.OnChallengePinValid += ((sender, args) => InitLoggedInUser());
                    f.OnChallengePinForgotten += ((sender, args) => OnForgottenPin());
                }
                else
                {
                    ShowLoginProgress();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An unset device name starts the device-name activity and stops the flow;
        /// OnActivityResult resumes it.
        /// </summary>
        private bool CheckDeviceNameSet()
        {
            if (EcUserService.CheckDeviceName())
                return true;

            OnSetDeviceName();
            return false;
        }

        /// <summary>
        /// The fragment covers the whole content view; its tag "Challenge" is how OnForgottenPin
        /// finds and removes it.
        /// </summary>
        private PinEntryFragment ShowPinChallenge()
        {
            var trans = SupportFragmentManager.BeginTransaction();
            var fragment = new PinEntryFragment { ShowForgottenPin = true };
            trans.Add(Android.Resource.Id.Content, fragment, "Challenge").Commit();
            return fragment;
        }

        private void ShowLoginScreen()
        {
            SetContentView(Resource.Layout.Login);

            SetupUi();
            SetupListeners();
        }

        /// <summary>
        /// ShowLoginScreen calls SetContentView again and rebinds every view and listener, so the
        /// form starts empty apart from the stored email filled in below.
        /// </summary>
        private void OnForgottenPin()
        {
            _forgottenPin = true;

            var f = SupportFragmentManager.FindFragmentByTag("Challenge");
            if (f != null)
            {
                SupportFragmentManager.BeginTransaction().Remove(f).Commit();
            }
            ShowLoginScreen();
            _editEmail.Text = UserDefaults.GetUsersEmail();
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it. InitialiseTicketRepo as shown
        /// returns true in both of its branches, so MainActivity follows once both awaits finish.
        /// </summary>
        private async void InitLoggedInUser()
        {
            if (!_stationInitialised)
            {
                _stationInitialised = await TinyIoCContainer.Current.Resolve<IStationService>().Initialise();
            }

            bool ok = await InitialiseTicketRepo(UserDefaults.GetUsersEmail());
            if (ok)
            {
                OnStartupComplete();
            }
        }

        private void SetupUi()
        {
            _editEmail = FindViewById<EditText>(Resource.Id.email);
            _editPassword = FindViewById<EditText>(Resource.Id.password);
            _progress = FindViewById<ProgressBar>(Resource.Id.progress);
            _login = FindViewById<Button>(Resource.Id.login);
            _loginRegion = FindViewById<View>(Resource.Id.login_region);
        }

        private void SetupListeners()
        {
            // The button and the keyboard's Done action on the password field both start the same
            // login.
            _login.Click += (sender, args) => OnLoginStart();
            _editPassword.EditorAction += ((sender, args) =>
            {
                if (ImeAction.Done == args.ActionId)
                {
                    OnLoginStart();
                }
            });
        }

        /// <summary>
        /// The email is trimmed and the password is not, and either one being empty fails. The
        /// MailAddress constructor is used only as a format check: it throws FormatException for a
        /// value with no @ sign, which is reported as false.
        /// </summary>
        private bool OkToContinue()
        {
            var email = _editEmail.Text.Trim();
            var password = _editPassword.Text;

            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                return false;
            }

            try
            {
                var testEmail = new MailAddress(email);
            }
            catch (FormatException)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Swaps the form for a disabled button and a spinner; OnLoginFailed reverses each of these
        /// changes.
        /// </summary>
        private void ShowLoginProgress()
        {
            _login.SetText(Resource.String.LoginProgressText);
            _login.Enabled = false;
            _login.SetBackgroundColor(Resources.GetColor(Resource.Color.GrayLight));
            _login.SetTextColor(Resources.GetColor(Resource.Color.White));
            _loginRegion.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));

            _editEmail.Visibility = ViewStates.Invisible;
            _editPassword.Visibility = ViewStates.Invisible;
            _progress.Visibility = ViewStates.Visible;

            HideKeyboard(_editPassword);
        }

        /// <summary>
        /// Event handler, so async void. The email is trimmed and lowercased both for Login and for
        /// what is saved, so the stored email matches what was sent. On success the email and
        /// logged-in flag are saved, the station service is initialised if needed, and the PIN is
        /// removed after the forgotten-PIN path. FollowStartupFlow then skips CheckAuthenticated
        /// because _loggedInThisSession is set. Every other result, including unlisted ones, ends
        /// in OnLoginFailed, which restores the form.
        /// </summary>
        private async void OnLoginStart()
        {
            if (!OkToContinue())
            {
                ShowAlertDialog(Resource.String.Login_Failed_Title_Blank, Resource.String.Login_Failed_Message_Blank,
                    Resource.String.Login_Failed_Button_Blank);
                return;
            }
            ShowLoginProgress();

            var res = await EcUserService.Login(_editEmail.Text.Trim().ToLower(), _editPassword.Text);
            switch (res)
            {
                case LoginResult.Success:
                    UserDefaults.SaveUsersEmail(_editEmail.Text.Trim().ToLower());
                    UserDefaults.UserLoggedIn(true);

                    if (!_stationInitialised)
                        _stationInitialised = await TinyIoCContainer.Current.Resolve<IStationService>().Initialise();

                    if (_forgottenPin)
                    {
                        EcUserService.RemovePin();
                    }

                    _loggedInThisSession = true;
                    FollowStartupFlow();
                    // Returning here keeps the success path from reaching OnLoginFailed.
                    return;

                case LoginResult.Failed:
                    ShowAlertDialog(Resource.String.Login_Failed_Title_NoUser, Resource.String.Login_Failed_Message_NoUser,
                        Resource.String.Login_Failed_Button_NoUser);

                    // Reset the user entered password
                    _editPassword.Text = "";

                    break;

                case LoginResult.UnknownError:
                    ShowAlertDialog(Resource.String.Login_Failed_Title, Resource.String.Login_Failed_Message,
                        Resource.String.Login_Failed_Button);

                    break;

                default:
                    break;
            }
            OnLoginFailed();
        }

        /// <summary>
        /// When the repository reports false, the method waits until the user dismisses the alert
        /// and then returns true, so startup still goes on to MainActivity.
        /// </summary>
        private async Task<bool> InitialiseTicketRepo(string email)
        {
            ShowLoading();
            var result = await TicketRepository.Initialise(email);
            if (!result)
            {
                Console.WriteLine("user response:0, no tickets received");
                var r = await ShowAlertDialogAsync(Resource.String.Login_Failed_Title, Resource.String.Login_Failed_Message, Resource.String.Login_Failed_Button);
                result = true;
            }
            HideLoading();
            return result;
        }

        private void OnLoginFailed()
        {
            _login.SetText(Resource.String.LoginText);
            _login.Enabled = true;
            _login.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.yellow_button));
            _loginRegion.SetBackgroundColor(Resources.GetColor(Resource.Color.Yellow));

            _editEmail.Visibility = ViewStates.Visible;
            _editPassword.Visibility = ViewStates.Visible;
            _progress.Visibility = ViewStates.Gone;

            ShowKeyboard(_editPassword);
            _editPassword.RequestFocusFromTouch();
        }

        /// <summary>
        /// Finish removes the login screen from the back stack, so back from MainActivity does not
        /// return here.
        /// </summary>
        private void OnStartupComplete()
        {
            RalraRaWalletApplication.Instance.AppInactive = false;

            Finish();

            var main = new Intent(this, typeof(MainActivity));
            StartActivity(main);
        }

        private void OnSetDeviceName()
        {
            var setDeviceNameActivity = new Intent(this, typeof(ManageDeviceNameActivity));
            StartActivityForResult(setDeviceNameActivity, SetDeviceName);
        }

        /// <summary>
        /// Fire-and-forget dialog; the empty button handler only lets the dialog close.
        /// </summary>
        private void ShowAlertDialog(int aTitleResId, int aBodyResId, int aButton1ResId)
        {
            new AlertDialog.Builder(this)
                .SetTitle(aTitleResId)
                .SetMessage(aBodyResId)
                .SetPositiveButton(aButton1ResId, (s, a) => 
                { 
                  // Do nothing.
                })
                .Show();
        }

        /// <summary>
        /// The task completes only when the button is pressed. SetCancelable(false) blocks back and
        /// outside taps, which would close the dialog without completing the task and leave an
        /// awaiting caller waiting forever. RunOnUiThread lets it be called from any thread.
        /// </summary>
        public Task<bool> ShowAlertDialogAsync(int aTitleResId, int aBodyResId, int aButton1ResId)
        {
            var tcs = new TaskCompletionSource<bool>();
            RunOnUiThread(()=>
            {
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(Android.App.Application.Context.GetString(aTitleResId));
                builder.SetMessage(Android.App.Application.Context.GetString(aBodyResId));
                builder.SetPositiveButton(Android.App.Application.Context.GetString(aButton1ResId), (sender, args) =>
                {
                    tcs.SetResult(true);
                });
                builder.SetCancelable(false);
                var ad = builder.Create();
                ad.Show();
            });

            return tcs.Task;
        }


        private void ShowKeyboard(EditText e)
        {
            // "input_method" is the Context.InputMethodService name.
            var imm = (InputMethodManager)GetSystemService("input_method");
            imm.ShowSoftInput(e, ShowFlags.Implicit);
        }

        private void HideKeyboard(EditText e)
        {
            var imm = (InputMethodManager)GetSystemService("input_method");
            imm.HideSoftInputFromWindow(e.WindowToken, HideSoftInputFlags.None);
        }

        protected void ShowLoading()
        {
        }

        protected void HideLoading()
        {
        }
    }
}
