// Stand-in for the phone itself (no Android API): starts the app, keeps the activity stack, and lets a host look and tap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public static class Phone
	{
		private static readonly List<Activity> _stack = new List<Activity>();
		private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>
		{
			{ Context.AlarmService, new AlarmManager() },
			{ Context.NotificationService, new NotificationManager() },
			{ Context.TelephonyService, new Android.Telephony.TelephonyManager() },
			{ Context.InputMethodService, new Android.Views.InputMethods.InputMethodManager() }
		};

		public static string DataDir { get; private set; } = Path.Combine(Path.GetTempPath(), "android-stand-in");
		public static string ResourcesDir { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
		public static string AssetsDir { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

		public static Application Application { get; private set; }
		public static IReadOnlyList<Activity> Activities { get { return _stack; } }
		public static Activity Current { get { return _stack.Count > 0 ? _stack[_stack.Count - 1] : null; } }
		public static List<Dialog> Dialogs { get; } = new List<Dialog>();
		public static List<string> Toasts { get; } = new List<string>();
		public static Dictionary<int, Notification> Notifications { get; } = new Dictionary<int, Notification>();
		public static List<AlarmManager.Alarm> Alarms { get; } = new List<AlarmManager.Alarm>();
		internal static List<PendingIntent> PendingIntents { get; } = new List<PendingIntent>();

		internal static Java.Lang.Object GetSystemService(string name)
		{
			Java.Lang.Object service;
			// A name other than the four services above gives null in this stub; Android supplies
			// many more system services by name.
			return _services.TryGetValue(name, out service) ? service : null;
		}

		/// <summary>
		/// Makes the calling thread the main thread, creates the app's [Application] class, calls OnCreate, and
		/// starts the MainLauncher activity. Data (preferences, files) lives in dataDir.
		/// </summary>
		public static Application Start(Assembly app, string dataDir)
		{
			// A start is a new process: no activity, dialog or toast of an earlier one is left.
			_stack.Clear();
			Dialogs.Clear();
			Toasts.Clear();
			if (dataDir != DataDir)
			{
				// Another phone: the system's alarms and notifications of this one are not there.
				lock (Alarms)
				{
					Alarms.Clear();
					PendingIntents.Clear();
					Notifications.Clear();
				}
			}
			DataDir = dataDir;
			// The phone's language and region (prices, dates): ANDROID_LOCALE, by default British English.
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.CurrentCulture =
				new System.Globalization.CultureInfo(Environment.GetEnvironmentVariable("ANDROID_LOCALE") ?? "en-GB");
			Directory.CreateDirectory(DataDir);
			Looper.MainLooper.Prepare();
			Android.Content.Res.Resources.Instance.Load(app);
			var appType = app.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>() != null && t.GetCustomAttribute<ActivityAttribute>().MainLauncher);
			Looper.MainLooper.Run(() =>
			{
				Application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				Application.OnCreate();
			});
			StartActivity(Application, new Intent(Application, launcher), -1);
			return Application;
		}

		internal static void StartActivity(Context from, Intent intent, int requestCode)
		{
			Looper.MainLooper.Post(() => Launch(from as Activity, intent, requestCode), 0);
		}

		private static void Launch(Activity caller, Intent intent, int requestCode)
		{
			var type = intent.Component;
			if ((intent.Flags & ActivityFlags.ClearTask) != 0)
			{
				foreach (var a in _stack.ToList()) Destroy(a);
			}
			else if ((intent.Flags & ActivityFlags.ClearTop) != 0 && _stack.Any(a => a.GetType() == type))
			{
				var index = _stack.FindLastIndex(a => a.GetType() == type);
				foreach (var a in _stack.Skip(index).Reverse().ToList()) Destroy(a);
			}
			var attribute = type.GetCustomAttribute<ActivityAttribute>();
			var top = Current;
			if (top != null && top.GetType() == type && attribute != null && attribute.LaunchMode == LaunchMode.SingleTop)
			{
				// A SingleTop activity already on top is kept here and the new intent is dropped;
				// Android would hand that intent to the activity's OnNewIntent.
				return;
			}
			if (top != null && top.LifeState == Activity.State.Resumed) top.PerformPause();
			var activity = (Activity)Activator.CreateInstance(type);
			activity.Intent = intent;
			activity.Caller = caller;
			activity.RequestCode = requestCode;
			activity.Title = attribute != null && attribute.Label != null ? Android.Content.Res.Resources.Instance.ResolveText(attribute.Label) : type.Name;
			_stack.Add(activity);
			activity.PerformCreate();
			if (activity.IsFinishing)
			{
				Remove(activity);
				if (top != null && top.LifeState == Activity.State.Paused) top.PerformResume();
				return;
			}
			activity.PerformStart();
			activity.PerformResume();
			if (top != null && top.LifeState == Activity.State.Paused) top.PerformStop();
		}

		internal static void FinishNow(Activity activity)
		{
			if (!_stack.Contains(activity)) return;
			bool wasTop = activity == Current;
			if (activity.LifeState == Activity.State.Resumed) activity.PerformPause();
			_stack.Remove(activity);
			if (activity.RequestCode >= 0 && activity.Caller != null && _stack.Contains(activity.Caller))
			{
				activity.Caller.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
			}
			var next = Current;
			if (wasTop && next != null && next.LifeState != Activity.State.Resumed)
			{
				if (next.LifeState == Activity.State.Stopped) next.PerformStart();
				next.PerformResume();
			}
			Remove(activity);
		}

		private static void Destroy(Activity activity)
		{
			if (activity.LifeState == Activity.State.Resumed) activity.PerformPause();
			Remove(activity);
		}

		/// <summary>The dialogs on screen: those of the top activity, or of no activity.</summary>
		private static IEnumerable<Dialog> Shown()
		{
			return Dialogs.Where(d => !(d.Owner is Activity) || d.Owner == Current).ToList();
		}

		private static void Remove(Activity activity)
		{
			// A window goes with its activity, and the dialogs on it.
			Dialogs.RemoveAll(d => d.Owner == activity);
			_stack.Remove(activity);
			if (activity.LifeState == Activity.State.Started || activity.LifeState == Activity.State.Paused) activity.PerformStop();
			if (activity.LifeState != Activity.State.Destroyed) activity.PerformDestroy();
		}

		/// <summary>Back key: closes the top dialog, else goes to the activity.</summary>
		public static void Back()
		{
			Looper.MainLooper.Run(() =>
			{
				var dialog = Shown().LastOrDefault() as AlertDialog;
				if (dialog != null)
				{
					if (dialog.Cancelable) dialog.Dismiss();
				}
				else if (Current != null)
				{
					Current.OnBackPressed();
				}
			});
		}

		/// <summary>
		/// Taps, by name: a dialog button (positive, negative, neutral or its text), an options-menu item, "row N"
		/// of the list on screen, or the view whose id (or drawer entry) has this name.
		/// </summary>
		public static bool Tap(string name)
		{
			bool done = false;
			Looper.MainLooper.Run(() =>
			{
				var dialog = Shown().LastOrDefault() as AlertDialog;
				if (dialog != null)
				{
					foreach (var b in dialog.Buttons)
					{
						if (name == ButtonName(b.Key) || string.Equals(name, b.Value.Item1, StringComparison.OrdinalIgnoreCase))
						{
							dialog.Press(b.Key);
							done = true;
							return;
						}
					}
					return;
				}
				var activity = Current;
				if (activity == null) return;
				var item = activity.OptionsMenu == null ? null : activity.OptionsMenu.Items.FirstOrDefault(i => i.IsVisible && NameOf(i.ItemId) == name);
				if (item != null)
				{
					activity.SelectOptionsItem(item);
					done = true;
					return;
				}
				var views = Visible(activity.ContentRoot).ToList();
				if (name.StartsWith("row "))
				{
					var list = views.OfType<ListView>().LastOrDefault();
					done = list != null && list.PerformItemClick(int.Parse(name.Substring(4)));
					return;
				}
				var view = views.LastOrDefault(v => NameOf(v.Id) == name);
				done = view != null && view.Enabled && view.PerformClick();
			});
			return done;
		}

		/// <summary>Types text into the named field (a time picker takes H:MM, a date picker yyyy-MM-dd).</summary>
		public static bool Type(string name, string text)
		{
			bool done = false;
			Looper.MainLooper.Run(() =>
			{
				var view = Current == null ? null : Visible(Current.ContentRoot).LastOrDefault(v => NameOf(v.Id) == name);
				if (view is TimePicker)
				{
					var parts = text.Split(':');
					((TimePicker)view).CurrentHour = new Java.Lang.Integer(int.Parse(parts[0]));
					((TimePicker)view).CurrentMinute = new Java.Lang.Integer(int.Parse(parts[1]));
				}
				else if (view is DatePicker)
				{
					((DatePicker)view).DateTime = DateTime.Parse(text);
				}
				else if (view is TextView && view.Enabled)
				{
					((TextView)view).Text = text;
					var auto = view as AutoCompleteTextView;
					if (auto != null) auto.Choose();
				}
				else
				{
					return;
				}
				done = true;
			});
			return done;
		}

		/// <summary>Home key, then back to the app after this many seconds: the top activity stops and starts again.</summary>
		public static void Away(int seconds)
		{
			var top = Current;
			if (top == null) return;
			Looper.MainLooper.Run(() =>
			{
				if (top.LifeState == Activity.State.Resumed) top.PerformPause();
				top.PerformStop();
			});
			Looper.MainLooper.RunUntilIdle();
			Looper.MainLooper.Advance(TimeSpan.FromSeconds(seconds));
			Looper.MainLooper.RunUntilIdle();
			Looper.MainLooper.Run(() =>
			{
				top.PerformStart();
				top.PerformResume();
			});
		}

		/// <summary>Pulls the list on screen down past its top (pull-to-refresh); false when no list shows.</summary>
		public static bool Pull()
		{
			bool done = false;
			Looper.MainLooper.Run(() =>
			{
				var list = Current == null ? null : Visible(Current.ContentRoot).OfType<ListView>().LastOrDefault();
				if (list == null) return;
				list.PullDown(20, 2000);
				done = true;
			});
			return done;
		}

		/// <summary>Taps the newest notification: it goes away and its activities start; false when none shows.</summary>
		public static bool OpenNotification()
		{
			Notification notification;
			lock (Alarms)
			{
				if (Notifications.Count == 0) return false;
				var id = Notifications.Keys.Last();
				notification = Notifications[id];
				// The notification always goes away when tapped in this stub; on Android it stays
				// unless it is set to cancel itself on tap.
				Notifications.Remove(id);
			}
			if (notification.ContentIntent == null) return true;
			foreach (var intent in notification.ContentIntent.Intents) StartActivity(Application, intent, -1);
			return true;
		}

		/// <summary>Delivers the earliest pending alarm's broadcast to its receiver; false when none is set.</summary>
		public static bool FireAlarm()
		{
			AlarmManager.Alarm alarm;
			lock (Alarms)
			{
				// The earliest alarm fires at once here, whatever its trigger time, while Android
				// waits until that time comes.
				alarm = Alarms.OrderBy(a => a.TriggerAtMillis).FirstOrDefault();
				if (alarm == null) return false;
				Alarms.Remove(alarm);
				PendingIntents.Remove(alarm.Operation);
			}
			Looper.MainLooper.Run(() =>
			{
				var intent = alarm.Operation.Intents[0];
				var receiver = (BroadcastReceiver)Activator.CreateInstance(intent.Component);
				receiver.OnReceive(Application, intent);
			});
			return true;
		}

		private static string ButtonName(int which)
		{
			return which == AlertDialog.Positive ? "positive" : which == AlertDialog.Negative ? "negative" : "neutral";
		}

		/// <summary>The entry name of a resource id ("email" for Resource.Id.email), or null.</summary>
		public static string NameOf(int id)
		{
			var name = id > 0 ? Android.Content.Res.Resources.Instance.NameOf(id) : null;
			return name == null ? null : name.Substring(name.IndexOf('/') + 1);
		}

		private static IEnumerable<View> Visible(View view)
		{
			if (view.Visibility != ViewStates.Visible) yield break;
			yield return view;
			var group = view as ViewGroup;
			if (group == null) yield break;
			foreach (var child in group.Children.ToList())
				foreach (var v in Visible(child))
					yield return v;
		}

		/// <summary>The screen as text: activity title, named or texted views, list rows, menu, dialog.</summary>
		public static string Describe()
		{
			var sb = new StringBuilder();
			var activity = Current;
			if (activity == null) return "(no activity: the app is closed)\n";
			sb.Append("== ").Append(activity.GetType().Name).Append(": ").Append(activity.ActionBar.Title ?? activity.Title).Append('\n');
			Describe(activity.ContentRoot, sb);
			if (activity.OptionsMenu != null)
			{
				foreach (var i in activity.OptionsMenu.Items.Where(i => i.IsVisible))
					sb.Append("[menu] ").Append(NameOf(i.ItemId)).Append(": ").Append(i.TitleFormatted).Append('\n');
			}
			foreach (var d in Shown().OfType<AlertDialog>())
			{
				sb.Append("[dialog] ").Append(d.TitleText).Append(" | ").Append(d.MessageText);
				foreach (var b in d.Buttons) sb.Append(" | ").Append(ButtonName(b.Key)).Append(": ").Append(b.Value.Item1);
				sb.Append('\n');
			}
			return sb.ToString();
		}

		private static void Describe(View view, StringBuilder sb)
		{
			if (view.Visibility != ViewStates.Visible) return;
			var name = NameOf(view.Id);
			var text = view.DisplayText;
			if (view is ListView)
			{
				var list = (ListView)view;
				for (int i = 0; i < list.ChildCount; i++)
				{
					var texts = Visible(list.GetChildAt(i)).Select(v => v.DisplayText).Where(t => !string.IsNullOrEmpty(t));
					sb.Append("row ").Append(i).Append(": ").Append(string.Join(" | ", texts)).Append('\n');
				}
				return;
			}
			if (view is Android.Support.V4.Widget.DrawerLayout)
			{
				var drawer = (ViewGroup)view;
				Describe(drawer.GetChildAt(0), sb);
				for (int i = 1; i < drawer.ChildCount; i++)
				{
					var entries = Visible(drawer.GetChildAt(i)).Where(v => v.DisplayText != null).Select(v => (NameOf(v.Id) ?? "-") + ": " + v.DisplayText);
					sb.Append("[side menu] ").Append(string.Join(" | ", entries)).Append('\n');
				}
				return;
			}
			if (!string.IsNullOrEmpty(text) || (name != null && view is TextView))
			{
				sb.Append(name ?? "-").Append(": ").Append(text).Append('\n');
			}
			var group = view as ViewGroup;
			if (group != null)
			{
				foreach (var child in group.Children) Describe(child, sb);
			}
		}
	}
}
