/*
 * Shows one of two views stacked in the same bounds and flips between them by rotating the whole
 * control. Setting FlipState, through a binding or a tap method, queues FlipAsync on the main
 * thread, which reads the isAnimate flag each tap method sets first. When animating, the control
 * turns to 90 degrees, swaps which view is visible, turns on to 180, then resets every rotation to
 * zero. Taps on either view or the control go to the parameterless OnTapped.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Wallet.Helpers;
namespace Wallet.Views.Custom
{
    public class ViewFlipper : ContentView
    {
        public static readonly BindableProperty FlipOnTapProperty = BindableProperty.Create<ViewFlipper, bool>(p => p.FlipOnTap, true, BindingMode.OneWay);

        /// <summary>
        /// Two-way by default; its change callback drives every flip and fires only when the new
        /// value differs, so setting the current state does nothing.
        /// </summary>
        public static readonly BindableProperty FlipStateProperty = BindableProperty.Create<ViewFlipper, FlipState>(p => p.FlipState, FlipState.Front, BindingMode.TwoWay, propertyChanged: FlipStateChanged);

        public static readonly BindableProperty RotationDirectionProperty = BindableProperty.Create<ViewFlipper, RotationDirection>(p => p.RotationDirection, RotationDirection.Horizontal, BindingMode.OneWay);

        /// <summary>
        /// Total flip time in milliseconds, split evenly between the two rotation stages.
        /// </summary>
        public static readonly BindableProperty AnimationDurationProperty = BindableProperty.Create<ViewFlipper, uint>(p => p.AnimationDuration, 360, BindingMode.OneWay);

        public View FrontView { get; private set; }

        public View BackView { get; private set; }

        public bool FlipOnTap
        {
            get { return (bool)GetValue(FlipOnTapProperty); }
            set { SetValue(FlipOnTapProperty, value); }
        }

        public FlipState FlipState
        {
            get { return (FlipState)GetValue(FlipStateProperty); }
            set { SetValue(FlipStateProperty, value); }
        }

        public uint AnimationDuration
        {
            get { return (uint)GetValue(AnimationDurationProperty); }
            set { SetValue(AnimationDurationProperty, value); }
        }

        public  RotationDirection RotationDirection
        {
            get { return (RotationDirection)GetValue(RotationDirectionProperty); }
            set { SetValue(RotationDirectionProperty, value); }
        }

        /// <summary>
        /// Decides whether the next queued flip rotates or just swaps visibility; it is read when
        /// FlipAsync runs, not when the state changes.
        /// </summary>
        bool isAnimate;
        public Action OnTapFrontViewAction;
        public Action OnTapBackViewAction;
        public ViewFlipper(View frontView, View backView, Action onTapFrontViewAction = null, Action onTapBackViewAction = null)
        {
            OnTapFrontViewAction = onTapFrontViewAction;
            OnTapBackViewAction = onTapBackViewAction;
            FrontView = frontView;
            BackView = backView;

            // A view with a transparent background gets an opaque one: white, or a fixed color for
            // the theme named in the check.
            if(FrontView.BackgroundColor == Color.Transparent)
            {
				if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
				{
					FrontView.BackgroundColor = Color.White;
				}
				else
				{
					FrontView.BackgroundColor = Color.FromHex("#FFFBF5");
				}
            }

			if (BackView.BackgroundColor == Color.Transparent)
			{
				if (!App.Instance.appConfig.ThemeName.Equals("dalviLix"))
				{
					BackView.BackgroundColor = Color.White;
				}
				else
				{
					BackView.BackgroundColor = Color.FromHex("#FFFBF5");
				}
			}

            FrontView.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            BackView.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });

            // Both views fill the layout from the origin; only one is visible at a time, and the
            // back starts hidden to match the default Front state.
            BackView.IsVisible = false;
            var layout = new RelativeLayout();
            layout.Children.Add(FrontView,
                                Constraint.RelativeToParent(parent => 0),
                                Constraint.RelativeToParent(arg => 0),
                                Constraint.RelativeToParent(parent => parent.Width),
                                Constraint.RelativeToParent(parent => parent.Height));
            layout.Children.Add(BackView,
                                Constraint.RelativeToParent(parent => 0),
                                Constraint.RelativeToParent(arg => 0),
                                Constraint.RelativeToParent(parent => parent.Width),
                                Constraint.RelativeToParent(parent => parent.Height));

            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            Content = layout;
        }

        async Task FlipAsync()
        {
            try
            {
                // Each stage gets half the duration by integer division: the default 360 gives two
                // 180 ms turns, and 361 would too.
                var animationDuration = AnimationDuration / 2;
                if (isAnimate)
                {
                    if (RotationDirection == RotationDirection.Horizontal)
                    {
                        await this.RotateYTo(90, animationDuration);
                    }
                    else
                    {
                        await this.RotateXTo(90, animationDuration);
                    }
                }

                if (FlipState == FlipState.Front)
                {
                    // The view being revealed is pre-rotated 180 degrees on the flip axis so that,
                    // with the control at 180, it reads the right way round; without animation
                    // this does nothing.
                    SetFrontviewRotation();
                    BackView.IsVisible = false;
                    FrontView.IsVisible = true;
                }
                else
                {
                    SetBackviewRotation();
                    BackView.IsVisible = true;
                    FrontView.IsVisible = false;
                }

                if (isAnimate)
                {
                    if (RotationDirection == RotationDirection.Horizontal)
                    {
                        await this.RotateYTo(180, animationDuration);
                    }
                    else
                    {
                        await this.RotateXTo(180, animationDuration);
                    }
                    // Resets both views and the control to zero together; the two 180 turns
                    // cancel, so the result looks the same and the next flip starts from zero.
                    SetViewNonRotation();
                }

                // Clears any leftover Y rotation on the control unless a RotateYTo animation is
                // still running on it.
                if (RotationY != 0 && !this.AnimationIsRunning("RotateYTo"))
                {
                    this.RotationY = 0;
                }
            }
            catch(Exception ex)
            {
                // The flip runs fire-and-forget on the main thread, so failures are sent through
                // the app's exception report here instead of reaching a caller.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
        }

        void SetBackviewRotation()
        {
            if (!isAnimate)
            {
                return;
            }
            if (RotationDirection == RotationDirection.Horizontal)
            {
                BackView.RotationX = 0;
                BackView.RotationY = 180;
            }
            else
            {
                BackView.RotationY = 0;
                BackView.RotationX = 180;
            }
        }

        void SetFrontviewRotation()
        {
            if (!isAnimate)
            {
                return;
            }
            if (RotationDirection == RotationDirection.Horizontal)
            {
                FrontView.RotationX = 0;
                FrontView.RotationY = 180;
            }
            else
            {
                FrontView.RotationY = 0;
                FrontView.RotationX = 180;
            }

        }

        void SetViewNonRotation()
        {
            FrontView.RotationX = 0;
            FrontView.RotationY = 0;
            BackView.RotationX = 0;
            BackView.RotationY = 0;

            RotationX = 0;
            RotationY = 0;
        }

        public void OnTapped()
        {
            // Toggles the state with animation; the toggle always changes the value, so every
            // accepted tap queues a flip.
            if (!FlipOnTap)
            {
                return;
            }
            isAnimate = true;
            FlipState = FlipState == FlipState.Front ? FlipState.Back : FlipState.Front;
            // Reaching Back with a back action runs only that action; otherwise the front action
            // runs if set, including reaching Back with no back action.
            if (OnTapBackViewAction != null)
            {
                if (FlipState == FlipState.Back)
                {
                    OnTapBackViewAction();
                    return;
                }
            }

            if (OnTapFrontViewAction != null)
            {
                OnTapFrontViewAction();
            }
        }

        /// <summary>
        /// Animated flip to a given state, ignored while FlipOnTap is false; passing the current
        /// state leaves the value unchanged, so no flip is queued.
        /// </summary>
        public void OnTappedAnimation(FlipState state)
        {
            if (!FlipOnTap)
            {
                return;
            }
            isAnimate = true;
            FlipState = state;
        }

        /// <summary>
        /// Like the animated form but clears isAnimate, so the queued flip only swaps visibility.
        /// </summary>
        public void OnTapped(FlipState state)
        {
            if (!FlipOnTap)
            {
                return;
            }

            isAnimate = false;
            FlipState = state;
        }

        static void FlipStateChanged(BindableObject obj, FlipState oldValue, FlipState newValue)
        {
            var flipper = obj as ViewFlipper;
            if (flipper == null)
            {
                return;
            }
            // Owners that are not flippers are ignored; the flip is posted to the main thread, so
            // the setter returns before any animation starts.
            Device.BeginInvokeOnMainThread(async () => await flipper.FlipAsync());
        }
    }
}
