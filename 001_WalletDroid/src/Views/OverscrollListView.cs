using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Wallet.Droid.Views
{
    /// <summary>
    /// ListView that reports pulls past its ends: OverScrolled with the touch's vertical delta (negative when
    /// pulling down), ScrollCanceled when the finger lifts, OverScrollCanceled when a fling overscrolls.
    /// </summary>
    public class OverscrollListView : ListView
    {
        public event Action<int> OverScrolled;
        public event Action ScrollCanceled;
        public event Action OverScrollCanceled;

        public OverscrollListView(Context context) : base(context)
        {
        }

        protected override bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY, int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
        {
            if (isTouchEvent)
            {
                if (OverScrolled != null)
                {
                    OverScrolled(deltaY);
                }
            }
            else if (OverScrollCanceled != null)
            {
                OverScrollCanceled();
            }
            return base.OverScrollBy(deltaX, deltaY, scrollX, scrollY, scrollRangeX, scrollRangeY, maxOverScrollX, maxOverScrollY, isTouchEvent);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            if ((e.Action == MotionEventActions.Up || e.Action == MotionEventActions.Cancel) && ScrollCanceled != null)
            {
                ScrollCanceled();
            }
            return base.OnTouchEvent(e);
        }
    }
}
