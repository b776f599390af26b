/*
 * Collects a four-digit PIN through four single-digit fields. Depending on the mode in the
 * fragment arguments, it checks the PIN with the user service, hands it out as a new PIN, or
 * compares it with a previously supplied Pin. OnCreate fixes the mode. OnCreateView wires the
 * fields so that a digit in one field moves focus to the next, and a digit in the last field (or
 * the Done action there) calls OnPinEntered. OnPinEntered records the text it processed and
 * dispatches by mode to the check methods, which report through the public events. The host must
 * set ShowForgottenPin before the view is created and Pin before a Confirm entry.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Wallet.Core.Interfaces;

namespace Wallet.Droid.Fragments
{
    public class PinEntryFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Bundle key under which the host stores the integer value of a PinEntryFragmentType.
        /// </summary>
        public const string FragmentType = "fragmentType";

        /// <summary>
        /// Mode fixed in OnCreate; it drives both the title text in SetupText and the dispatch in
        /// OnPinEntered.
        /// </summary>
        private PinEntryFragmentType _type;

        /// <summary>
        /// PIN compared against in Confirm mode; CheckConfirmationPinMatches throws
        /// ArgumentNullException when it is null and reads as many entries as GetPin returns, which
        /// is four.
        /// </summary>
        public int[] Pin { get; set; }

        /// <summary>
        /// Read in OnCreateView, so it must be set before the view is created for the forgotten-PIN
        /// button to be shown and wired.
        /// </summary>
        public bool ShowForgottenPin { get; set ; }

        /// <summary>
        /// Resolved from the TinyIoC container on every access rather than cached.
        /// </summary>
        IUserService EcUserService
        {
            get
            {
                return TinyIoC.TinyIoCContainer.Current.Resolve<IUserService>();
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // With no arguments the mode defaults to Challenge; with arguments but no key, GetInt
            // returns 0, which is also Challenge as the first enum member.
            if (Arguments == null)
            {
                _type = PinEntryFragmentType.Challenge;
            }
            else
            {
                _type = (PinEntryFragmentType)Arguments.GetInt(FragmentType);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflate the layout for this fragment
            View pinEntryFragmentView = inflater.Inflate(Resource.Layout.PinEntryFragment, container, false);

            _pinOne = pinEntryFragmentView.FindViewById<EditText>(Resource.Id.FirstDigitEditText);
            _pinTwo = pinEntryFragmentView.FindViewById<EditText>(Resource.Id.SecondDigitEditText);
            _pinThree = pinEntryFragmentView.FindViewById<EditText>(Resource.Id.ThirdDigitEditText);
            _pinFour = pinEntryFragmentView.FindViewById<EditText>(Resource.Id.FourthDigitEditText);

            _title = pinEntryFragmentView.FindViewById<TextView>(Resource.Id.TitleTextView);
            _message = pinEntryFragmentView.FindViewById<TextView>(Resource.Id.MessageTextView);

            _forgottenPin = pinEntryFragmentView.FindViewById<Button>(Resource.Id.PinForgottenButton);

            _progress = pinEntryFragmentView.FindViewById<ProgressBar>(Resource.Id.Progress);

            SetupText();

            // Chains focus one to two to three to four; the fourth field gets its own handlers
            // below.
            AddNextFieldListener(_pinOne, _pinTwo);
            AddNextFieldListener(_pinTwo, _pinThree);
            AddNextFieldListener(_pinThree, _pinFour);

            // Either Done on the last field or typing into it finishes entry; Done only acts on
            // digits that typing has not already submitted.
            _pinFour.EditorAction += (sender, args) =>
            {
                if (Android.Views.InputMethods.ImeAction.Done == args.ActionId && CurrentPinText() != _enteredPinText)
                {
                    OnPinEntered();
                }
            };

            // Typing a digit into the last field submits at once; OnPinEntered still returns early
            // if any earlier field is empty.
            _pinFour.AfterTextChanged += (sender, args) =>
            {
                if (_pinFour.Text.Length > 0)
                {
                    OnPinEntered();
                }
            };

            // Otherwise the button keeps its layout visibility and has no click handler.
            if (ShowForgottenPin)
            {
                _forgottenPin.Visibility = ViewStates.Visible;
                _forgottenPin.Click += (sender, args) => OnPinForgotten();
            }           

            return pinEntryFragmentView;
        }

        public override void OnResume()
        {
            base.OnResume();

            // Focus and the soft keyboard are requested on resume so entry starts at the first
            // digit without a tap.
            _pinOne.RequestFocus();
            _pinOne.RequestFocusFromTouch();

            Android.Views.InputMethods.InputMethodManager inputMethodManager = (Android.Views.InputMethods.InputMethodManager)Activity.GetSystemService(Android.Content.Context.InputMethodService);
            inputMethodManager.ShowSoftInput(_pinOne, Android.Views.InputMethods.ShowFlags.Implicit); 

        }

        /// <summary>
        /// Moves focus forward as soon as a field has any text; clearing a field does not move
        /// focus back.
        /// </summary>
        private static void AddNextFieldListener(EditText from, EditText to)
        {
            from.AfterTextChanged += (sender, args) =>
            {
                if (!String.IsNullOrEmpty(from.Text))
                {
                    from.ClearFocus();
                    to.RequestFocusFromTouch();
                }
            };
        }

        private void SetupText()
        {
            // Set is the only mode that shows the message view; every other mode hides it.
            switch (_type)
            {
                case PinEntryFragmentType.Challenge:
                    _title.SetText(Resource.String.enter_pin);
                    _message.Visibility = Android.Views.ViewStates.Gone;
                    break;

                case PinEntryFragmentType.Change:
                    _title.SetText(Resource.String.change_pin);
                    _message.Visibility = ViewStates.Gone;
                    break;

                case PinEntryFragmentType.Set:
                    _title.SetText(Resource.String.enter_new_pin);
                    _message.SetText(Resource.String.enter_new_pin_message);
                    break;

                case PinEntryFragmentType.Confirm:
                    _title.SetText(Resource.String.confirm_new_pin);
                    _message.Visibility = Android.Views.ViewStates.Gone;
                    break;
            }
        }

        private void OnPinEntered()
        {
            // Incomplete entry, e.g. Done pressed with only three digits filled, does nothing.
            if (String.IsNullOrEmpty(_pinOne.Text) || String.IsNullOrEmpty(_pinTwo.Text) || String.IsNullOrEmpty(_pinThree.Text) || String.IsNullOrEmpty(_pinFour.Text))
            {
                return;
            }

            // Recording the combined text lets the Done handler skip digits that typing has
            // already submitted.
            _enteredPinText = CurrentPinText();

            switch (_type)
            {
                case PinEntryFragmentType.Challenge:
                    CheckPinIsValid();
                    break;
                case PinEntryFragmentType.Set:
                case PinEntryFragmentType.Change:
                    OnNewPinEntered();
                    break;
                case PinEntryFragmentType.Confirm:
                    CheckConfirmationPinMatches();
                    break;
            }
        }

        /// <summary>
        /// Throws FormatException if any field is empty or not numeric.
        /// </summary>
        private int[] GetPin()
        {
            // Each field is parsed on its own, so "7" in every field gives {7,7,7,7}.
            return new int[] { Int32.Parse(_pinOne.Text), Int32.Parse(_pinTwo.Text), Int32.Parse(_pinThree.Text), Int32.Parse(_pinFour.Text) };
        }

        public event EventHandler OnChallengePinValid;
        public event EventHandler OnChallengePinInvalid;
        public event EventHandler OnChallengePinForgotten;
        public event EventHandler<PinEventArgs> OnSetPinEntered;
        public event EventHandler<PinEventArgs> OnConfirmPinValid;
        public event EventHandler OnConfirmPinInvalid;

        /// <summary>
        /// Challenge mode: LoginWithPin decides validity, and while it runs the progress bar
        /// replaces the forgotten-PIN button when that button is in use.
        /// </summary>
        private void CheckPinIsValid()
        {
            var tempPin = GetPin();

            if (ShowForgottenPin)
            {
                _progress.Visibility = ViewStates.Visible;
                _forgottenPin.Visibility = ViewStates.Gone;
            }

            // On success the progress bar stays visible; only the failure branch restores the
            // button.
            if (EcUserService.LoginWithPin(tempPin))
            {
                if (OnChallengePinValid != null)
                {
                    OnChallengePinValid(this, EventArgs.Empty);
                }
            }
            else
            {
                if (ShowForgottenPin)
                {
                    _progress.Visibility = ViewStates.Gone;
                    _forgottenPin.Visibility = ViewStates.Visible;
                }

                if (OnChallengePinInvalid != null)
                {
                    OnChallengePinInvalid(this, EventArgs.Empty);
                }
            }
        }

        private void OnPinForgotten()
        {
            if (OnChallengePinForgotten != null)
            {
                OnChallengePinForgotten(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set and Change modes: without a subscriber the digits are not even parsed.
        /// </summary>
        private void OnNewPinEntered()
        {
            if (OnSetPinEntered == null)
            {
                return;
            }

            var tempPin = GetPin();

            var eventArgs = new PinEventArgs { Pin = tempPin };

            OnSetPinEntered(this, eventArgs);
        }

        private void CheckConfirmationPinMatches()
        {
            if (Pin == null)
            {
                throw new ArgumentNullException();
            }

            var tempPin = GetPin();

            var matchesOriginal = true;

            // Compares every position without stopping early; e.g. entry {1,2,3,4} against Pin
            // {1,2,3,5} turns false at i = 3.
            for (int i = 0; i < tempPin.Length; i++)
            {
                matchesOriginal &= tempPin[i] == Pin[i];
            }

            if (matchesOriginal)
            {
                if (OnConfirmPinValid != null)
                {
                    // The valid event carries the newly entered digits, which equal Pin at this
                    // point.
                    var eventArgs = new PinEventArgs { Pin =tempPin };

                    OnConfirmPinValid(this, eventArgs);
                }
            }
            else 
            {
                if (OnConfirmPinInvalid != null)
                {
                    OnConfirmPinInvalid(this, EventArgs.Empty);
                }
            }
        }

        private EditText _pinOne;
        private EditText _pinTwo;
        private EditText _pinThree;
        private EditText _pinFour;

        private string _enteredPinText;

        /// <summary>
        /// The separators keep the joined text distinct per field, e.g. "1|2|3|4".
        /// </summary>
        private string CurrentPinText()
        {
            return _pinOne.Text + "|" + _pinTwo.Text + "|" + _pinThree.Text + "|" + _pinFour.Text;
        }

        /// <summary>
        /// The integer values 0 to 3 are what the host stores under FragmentType.
        /// </summary>
        public enum PinEntryFragmentType
        {
            Challenge,
            Set,
            Change,
            Confirm
        }

        TextView _title;
        TextView _message;
        Button _forgottenPin;
        ProgressBar _progress;

        /// <summary>
        /// Carries the four parsed digits to subscribers.
        /// </summary>
        public class PinEventArgs : EventArgs
        {
            public int[] Pin { get; set ; }
        }
    }
}
