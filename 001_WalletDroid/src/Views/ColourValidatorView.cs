/*
 * Displays a live clock over three coloured panels whose colours come from a seed for the current
 * time and the ticket. It fades the panels' alpha and slides the clock across its container.
 * SetTicket loads the seed and colours and sets _hasSeed. StartTimer then runs both animations, or
 * defers them if the view has not been measured yet; a one-shot global layout listener performs
 * that deferred start. Observers learn when the colour animation starts and ends, or get
 * ValidationEnded at once when no seed was available.
 */
using System;
using Android.OS;
using Android.Util;
using Android.Widget;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.Animations;
using Android.Animation;
using Wallet.Core.Interfaces;
using Wallet.Core.Models;
using Wallet.Core.RSP;
using Android.Content;
using Android.App;
using Wallet.Droid.Utilities;

namespace Wallet.Droid.Views
{
    public class ColourValidatorView : FrameLayout
    {
        /// <summary>
        /// Stored by StartTimer; OnLayoutAction passes it back in for a deferred start.
        /// </summary>
        private IColourValidatorObserver _observer;
        private GlobalLayoutListener _layoutListener;
        private Ticket _ticket = null;
        private View _view;
        private TextView _timeField;
        private DateTime? _lastSetDateTime = null;
        private Drawable _d1, _d2, _d3;
        private ImageView _bg1, _bg2, _bg3;
        private View bgContainer;
        private View _tvContainer;
        /// <summary>
        /// True only after SetTicket has built colours from a non-empty seed; StartTimer will not
        /// animate without it.
        /// </summary>
        private Boolean _hasSeed = false;
        /// <summary>
        /// Set when StartTimer is called before the view has a width; OnLayoutAction acts on it.
        /// </summary>
        private Boolean _pendingStartTimer = false;
        private ValueAnimator _colourAnim;
        private ValueAnimator _textAnim;

        public ColourValidatorView(Context context) : base(context)
        {
            Init(context, null);
        }

        public ColourValidatorView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public ColourValidatorView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        private void Init(Context context, IAttributeSet attrs)
        {
            // The context must be an Activity, since its inflater loads the layout.
            LayoutInflater inflater = ((Activity) context).LayoutInflater;
            _view = inflater.Inflate(Resource.Layout.ColourValidatorView,null);
            _view.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            AddView(_view);
            _timeField = _view.FindViewById<TextView>(Resource.Id.cvv_time_textview);
            _bg1 = _view.FindViewById<ImageView>(Resource.Id.cvv_bg_imageview1);
            _bg2 = _view.FindViewById<ImageView>(Resource.Id.cvv_bg_imageview2);
            _bg3 = _view.FindViewById<ImageView>(Resource.Id.cvv_bg_imageview3);
            _tvContainer = _view.FindViewById<View>(Resource.Id.cvv_textview_container);

            UpdateTimeField();

            // Listens to layout passes until the time field is measured, so the widths used by
            // SetupTextAnimation are known.
            _layoutListener = new GlobalLayoutListener(OnLayoutAction);
            ViewTreeObserver.AddOnGlobalLayoutListener(_layoutListener);
    

        }

        private void UpdateTimeField()
        {
            DateTime now = DateTime.Now;
            // Rewrites the text only when the hour, minute or second has changed since the last
            // write, so the per-frame calls from the text animation usually do nothing.
            if (_lastSetDateTime==null || _lastSetDateTime.Value.Second!=now.Second ||_lastSetDateTime.Value.Hour != now.Hour || _lastSetDateTime.Value.Minute != now.Minute)
            {
                _lastSetDateTime = now;
                // Each part is zero-padded to two digits, e.g. 9:05:07 shows as "09 : 05 : 07 ".
                _timeField.Text = string.Format("{0} : {1} : {2} ",
                                                now.Hour.ToString().PadLeft(2, '0'),
                                                now.Minute.ToString().PadLeft(2, '0'),
                                                now.Second.ToString().PadLeft(2, '0'));
            }

        }

        public void SetTicket(Ticket aTicket)
        {
            _ticket = aTicket;

            // A null ticket replaces the stored ticket but keeps any colours and seed flag from an
            // earlier call.
            if (_ticket!=null)
            {
                byte[] seed = Container.Resolve<ISeedService>().GetCurrentSeed(DateTime.Now);
                // An empty seed leaves _hasSeed false, so a later StartTimer ends at once.
                if (seed.Length>0)
                {
                    int[] colourArray = Container.Resolve<TriColourBuilder>().WithSeed(seed).WithTicket(_ticket).Build();
                    _d1 = new ColorDrawable(GetColorFromRGB(colourArray[0]));
                    _d2 = new ColorDrawable(GetColorFromRGB(colourArray[1]));
                    _d3 = new ColorDrawable(GetColorFromRGB(colourArray[2]));
                    _bg1.SetImageDrawable(_d1);
                    _bg2.SetImageDrawable(_d2);
                    _bg3.SetImageDrawable(_d3);
                    _hasSeed = true;
                }
            }
        }
        public static Color GetColorFromARGB(long aARGB)
        {
            // Splits a 32-bit ARGB value into bytes; e.g. 0xFF336699 gives alpha 255, red 0x33,
            // green 0x66 and blue 0x99.
            return Color.Argb((int) ((aARGB & 0xFF000000L) >> 24), (int)((aARGB & 0x00FF0000L) >> 16), (int)((aARGB & 0x0000FF00L) >> 8), (int)(aARGB & 0x000000FFL));
        }

        public static Color GetColorFromRGB(long aRGB)
        {
            // Forces full opacity by setting the top byte, so 0x336699 becomes 0xFF336699.
            return GetColorFromARGB(0xFF000000L | aRGB);
        }
        
        protected TinyIoC.TinyIoCContainer Container
        {
            get
            {
                return TinyIoC.TinyIoCContainer.Current;
            }
        }

        private void OnLayoutAction()
        {
            // Ignores layout passes before the clock has a real width and leaves the listener
            // registered for the next one.
            if ( _timeField.Width <= 0)
                return;

            // Removed after the first measured pass so the deferred start happens only once.
            ViewTreeObserver.RemoveGlobalOnLayoutListener(_layoutListener);

            if (_pendingStartTimer)
            {
                StartTimer(_observer);
            }
        }

        public void StartTimer(IColourValidatorObserver aObs)
        {
            if (!_hasSeed)
            {
                if (aObs != null)
                {
                    aObs.ValidationEnded();
                }
                return;
            }

            _observer = aObs;

            // Not measured yet: the request is remembered, and OnLayoutAction calls back here with
            // the stored observer.
            if (Width == 0)
            {
                _pendingStartTimer = true;
                return;
            }

            SetupTextAnimation();
            SetupColourAnimation();
            
            _colourAnim.Start();
            _textAnim.Start();

        }

        /// <summary>
        /// Fades all three panels from opaque to transparent over one second and then back; with 10
        /// reverse repeats that is eleven passes, about 11 seconds, ending fully transparent.
        /// </summary>
        public void SetupColourAnimation()
        {
            _colourAnim = ValueAnimator.OfFloat(255, 0);
            _colourAnim.SetDuration(1000);
            _colourAnim.SetInterpolator(new LinearInterpolator());
            _colourAnim.Update += (sender, e) =>
            {
                var alpha = (int)e.Animation.AnimatedValue;
                _d1.SetAlpha(alpha);
                _d2.SetAlpha(alpha);
                _d3.SetAlpha(alpha);
                _bg1.SetImageDrawable(_d1);
                _bg2.SetImageDrawable(_d2);
                _bg3.SetImageDrawable(_d3);
             };
             _colourAnim.RepeatCount = 10;
             _colourAnim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
            // Observer hooks are attached only if an observer is present when the animation is
            // built; the end event is what lets the fragment hide the view.
            if (_observer!=null)
            {
                _colourAnim.AnimationStart += (sender, e) => _observer.ValidationStarted();
                _colourAnim.AnimationEnd += (sender, e) => _observer.ValidationEnded();
            }
        }

        public void SetupTextAnimation()
        {
            
            int tvWidth = _timeField.Width;
            int containerWidth = _tvContainer.Width;
            // margin is the free horizontal space; e.g. a 300-pixel container with a 120-pixel
            // clock gives 180 pixels of travel.
            int margin = containerWidth - tvWidth;
            // The starting translation is the difference between the container's and the clock's X
            // positions, and the slide ends margin pixels further along.
            int OFFSET = (int)(_tvContainer.GetX() - _timeField.GetX());

            _textAnim = ValueAnimator.OfFloat(OFFSET, OFFSET + margin);
            _textAnim.SetDuration(2000);
            _textAnim.SetInterpolator(new LinearInterpolator());
            _textAnim.Update += (sender, e) =>
            {
                var val = (int)e.Animation.AnimatedValue;
                _timeField.TranslationX = val;
                UpdateTimeField();
            };

            // Six two-second passes back and forth, about 12 seconds, so the slide outlasts the
            // colour animation, whose end triggers ValidationEnded.
            _textAnim.RepeatCount = 5;
            _textAnim.RepeatMode = ValueAnimatorRepeatMode.Reverse;
        }

        /// <summary>
        /// Callbacks for the colour animation's start and end; StartTimer also calls
        /// ValidationEnded directly when no seed is available.
        /// </summary>
        public interface IColourValidatorObserver
        {
            void ValidationStarted();
            void ValidationEnded();
        }
    }
}
