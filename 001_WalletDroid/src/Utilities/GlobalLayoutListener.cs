/*
 * Adapts a C# Action to Android's global layout listener, so a lambda can be registered on a view
 * tree observer and runs on each layout pass.
 */
using System;
using Android.Views;

namespace Wallet.Droid.Utilities
{
	public class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
	{
		private Action onGlobalLayout;

		public GlobalLayoutListener(Action onGlobalLayout)
		{
			this.onGlobalLayout = onGlobalLayout;
		}

		public void OnGlobalLayout()
		{
			onGlobalLayout();
		}
	}
}
