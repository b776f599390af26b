// Stand-in for Android.App of Mono.Android: activities run their lifecycle in memory; dialogs, notifications and alarms are recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result
	{
		Canceled = 0,
		FirstUser = 1,
		Ok = -1
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Theme { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.LaunchMode LaunchMode { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : Context
	{
		private static Application _context;

		public Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
			_context = this;
		}

		public static Context Context { get { return _context; } }

		public virtual void OnCreate()
		{
		}
	}

	public class ActionBar : Java.Lang.Object
	{
		public string Title { get; set; }
		public bool IsShowing { get; private set; } = true;

		/// <summary>
		/// Does nothing in this stub, unlike Android, where it sets the icon shown in the action
		/// bar.
		/// </summary>
		public void SetIcon(int resId) { }
		public void Hide() { IsShowing = false; }
		public void Show() { IsShowing = true; }
	}

	public class Activity : Context
	{
		internal enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

		internal State LifeState;
		internal readonly FrameLayout ContentRoot;
		internal Activity Caller;
		internal int RequestCode = -1;
		internal Result ResultCode = Result.Canceled;
		internal Intent ResultData;
		internal IMenu OptionsMenu;

		public Activity()
		{
			ContentRoot = new FrameLayout(this) { Id = Android.Resource.Id.Content };
		}

		public Intent Intent { get; set; }
		public ActionBar ActionBar { get; } = new ActionBar();
		public bool IsFinishing { get; private set; }
		public bool ProgressBarVisible { get; private set; }
		public Android.Content.Res.Resources.Theme Theme { get; } = new Android.Content.Res.Resources.Theme();
		public LayoutInflater LayoutInflater { get { return new LayoutInflater(this); } }
		public MenuInflater MenuInflater { get { return new MenuInflater(); } }

		public string Title { get; set; }

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public virtual bool OnCreateOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnPrepareOptionsMenu(IMenu menu) { return true; }
		public virtual bool OnOptionsItemSelected(IMenuItem item) { return false; }
		public virtual void OnBackPressed() { Finish(); }

		public virtual void SetContentView(int layoutResID)
		{
			ContentRoot.RemoveAllViews();
			LayoutInflater.Inflate(layoutResID, ContentRoot, true);
		}

		public virtual void SetContentView(View view)
		{
			ContentRoot.RemoveAllViews();
			ContentRoot.AddView(view);
		}

		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			view.LayoutParameters = @params;
			SetContentView(view);
		}

		public View FindViewById(int id) { return ContentRoot.FindViewById(id); }

		public T FindViewById<T>(int id) where T : View { return ContentRoot.FindViewById<T>(id); }

		public void StartActivity(Intent intent) { Phone.StartActivity(this, intent, -1); }

		public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }

		public void StartActivityForResult(Intent intent, int requestCode) { Phone.StartActivity(this, intent, requestCode); }

		public virtual void Finish()
		{
			IsFinishing = true;
			Looper.MainLooper.Post(() => Phone.FinishNow(this), 0);
		}

		public void SetResult(Result resultCode) { SetResult(resultCode, null); }

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
		}

		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread) action();
			else Looper.MainLooper.Post(action, 0);
		}

		public void InvalidateOptionsMenu()
		{
			Looper.MainLooper.Post(() => { if (LifeState == State.Resumed) CreateOptionsMenu(); }, 0);
		}

		/// <summary>
		/// Does nothing here, while Android uses the given animations for the activity transition.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }
		/// <summary>
		/// Always returns true in this stub. Android returns whether the feature is supported and
		/// throws if called after content has been set.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures featureId) { return true; }
		/// <summary>
		/// Ignored in this stub, unlike Android, which switches the window progress bar between
		/// indeterminate and determinate mode.
		/// </summary>
		public void SetProgressBarIndeterminate(bool indeterminate) { }
		public void SetProgressBarIndeterminateVisibility(bool visible) { ProgressBarVisible = visible; }

		internal void CreateOptionsMenu()
		{
			var menu = new Menu();
			OnCreateOptionsMenu(menu);
			DispatchCreateOptionsMenu(menu);
			OnPrepareOptionsMenu(menu);
			DispatchPrepareOptionsMenu(menu);
			OptionsMenu = menu;
		}

		internal void SelectOptionsItem(IMenuItem item)
		{
			if (!OnOptionsItemSelected(item)) DispatchOptionsItemSelected(item);
		}

		internal virtual void DispatchCreateOptionsMenu(IMenu menu) { }
		internal virtual void DispatchPrepareOptionsMenu(IMenu menu) { }
		internal virtual void DispatchOptionsItemSelected(IMenuItem item) { }
		internal virtual void DispatchResume() { }
		internal virtual void DispatchDestroy() { }

		/// <summary>
		/// OnCreate always receives a null bundle here, whereas Android passes the saved instance
		/// state when an activity is recreated.
		/// </summary>
		internal void PerformCreate() { LifeState = State.Created; OnCreate(null); }
		internal void PerformStart() { LifeState = State.Started; OnStart(); }
		internal void PerformResume() { LifeState = State.Resumed; OnResume(); DispatchResume(); CreateOptionsMenu(); }
		internal void PerformPause() { LifeState = State.Paused; OnPause(); }
		internal void PerformStop() { LifeState = State.Stopped; OnStop(); }
		internal void PerformDestroy() { LifeState = State.Destroyed; DispatchDestroy(); OnDestroy(); }
		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		private IDialogInterfaceOnDismissListener _onDismiss;

		/// <summary>The activity whose window holds the dialog: it shows only while that activity is on top.</summary>
		internal Context Owner;

		public bool IsShowing { get; private set; }

		public void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			Phone.Dialogs.Add(this);
		}

		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			Phone.Dialogs.Remove(this);
			if (_onDismiss != null) _onDismiss.OnDismiss(this);
		}

		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { _onDismiss = listener; }
	}

	public class AlertDialog : Dialog
	{
		internal const int Positive = -1, Negative = -2, Neutral = -3;

		internal string TitleText;
		internal string MessageText;
		internal bool Cancelable = true;
		internal readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> Buttons = new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

		/// <summary>A button press: its handler runs, then the dialog closes.</summary>
		internal void Press(int which)
		{
			var handler = Buttons[which].Item2;
			if (handler != null) handler(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public class Builder : Java.Lang.Object
		{
			private readonly Context _context;
			private readonly AlertDialog _dialog = new AlertDialog();

			public Builder(Context context) { _context = context; _dialog.Owner = context; }

			public Builder SetTitle(int titleId) { return SetTitle(_context.GetString(titleId)); }
			public Builder SetTitle(string title) { _dialog.TitleText = title; return this; }
			public Builder SetMessage(int messageId) { return SetMessage(_context.GetString(messageId)); }
			public Builder SetMessage(string message) { _dialog.MessageText = message; return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetPositiveButton(_context.GetString(textId), handler); }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(Positive, text, handler); }
			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return SetNegativeButton(_context.GetString(textId), handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(Negative, text, handler); }
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(Neutral, _context.GetString(textId), handler); }
			public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }
			/// <summary>
			/// Returns the same AlertDialog on every call, while Android's Builder creates a new
			/// dialog each time create() is called.
			/// </summary>
			public AlertDialog Create() { return _dialog; }

			public AlertDialog Show()
			{
				_dialog.Show();
				return _dialog;
			}

			private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				_dialog.Buttons[which] = Tuple.Create(text, handler);
				return this;
			}
		}
	}

	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public string BigText { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
	}

	public class NotificationManager : Java.Lang.Object
	{
		public void Notify(int id, Notification notification)
		{
			lock (Phone.Alarms) Phone.Notifications[id] = notification;
			Console.WriteLine("[notification " + id + "] " + notification.Title + ": " + (notification.BigText ?? notification.Text));
		}

		public void Cancel(int id)
		{
			bool removed;
			lock (Phone.Alarms) removed = Phone.Notifications.Remove(id);
			if (removed) Console.WriteLine("[notification " + id + "] cancelled");
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		UpdateCurrent = 0x8000000,
		CancelCurrent = 0x10000000,
		NoCreate = 0x20000000,
		OneShot = 0x40000000
	}

	public sealed class PendingIntent : Java.Lang.Object
	{
		internal int RequestCode;
		internal bool Broadcast;
		internal Intent[] Intents;

		/// <summary>Alarms may be set from any thread: the phone's lists are guarded by Phone.Alarms.</summary>
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (Phone.Alarms) return FindOrCreate(requestCode, intent, flags);
		}

		/// <summary>
		/// The OneShot flag is never checked here, so the returned intent can be used repeatedly,
		/// unlike Android, where a one-shot PendingIntent works only once.
		/// </summary>
		private static PendingIntent FindOrCreate(int requestCode, Intent intent, PendingIntentFlags flags)
		{
			var existing = Phone.PendingIntents.FirstOrDefault(p => p.Broadcast && p.RequestCode == requestCode && p.Intents[0].FilterEquals(intent));
			if ((flags & PendingIntentFlags.NoCreate) != 0) return existing;
			if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
			{
				Phone.PendingIntents.Remove(existing);
				Phone.Alarms.RemoveAll(a => a.Operation == existing);
				existing = null;
			}
			if (existing != null)
			{
				if ((flags & PendingIntentFlags.UpdateCurrent) != 0) existing.Intents = new[] { intent };
				return existing;
			}
			var created = new PendingIntent { RequestCode = requestCode, Broadcast = true, Intents = new[] { intent } };
			Phone.PendingIntents.Add(created);
			return created;
		}

		internal static PendingIntent ForActivities(int requestCode, Intent[] intents)
		{
			return new PendingIntent { RequestCode = requestCode, Intents = intents };
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1
	}

	public class AlarmManager : Java.Lang.Object
	{
		public class Alarm
		{
			public long TriggerAtMillis { get; internal set; }
			public PendingIntent Operation { get; internal set; }
		}

		/// <summary>Records the alarm (replacing one for the same PendingIntent); the phone fires it on request.</summary>
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			// The AlarmType argument is never read, so wakeup and non-wakeup alarms are stored
			// alike, unlike Android, where only wakeup alarms wake the device.
			lock (Phone.Alarms)
			{
				Phone.Alarms.RemoveAll(a => a.Operation == operation);
				Phone.Alarms.Add(new Alarm { TriggerAtMillis = triggerAtMillis, Operation = operation });
			}
			Console.WriteLine("[alarm] set for " + DateTimeOffset.FromUnixTimeMilliseconds(triggerAtMillis).LocalDateTime + ": " + operation.Intents[0]);
		}
	}
}
