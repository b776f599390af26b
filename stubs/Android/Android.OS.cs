// Stand-in for Android.OS, Android.Runtime, Android.Util, Android.Telephony, Android.Provider and Android.Net of Mono.Android.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
	/// <summary>
	/// Runs Android's main-thread model on one .NET thread: Handlers and async continuations post
	/// into a single Looper queue ordered by due time, then by post order, and RunUntilIdle drains
	/// it; errors are first offered to UnhandledExceptionRaiser and kept in Errors otherwise.
	/// </summary>
	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2
	}

	public class RaiseThrowableEventArgs : EventArgs
	{
		public RaiseThrowableEventArgs(System.Exception exception) { Exception = exception; }
		public System.Exception Exception { get; private set; }
		public bool Handled { get; set; }
	}

	public static class AndroidEnvironment
	{
		public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

		/// <summary>Offers an exception thrown on the main loop to the handlers; true when one handled it.</summary>
		internal static bool Raise(System.Exception e)
		{
			var args = new RaiseThrowableEventArgs(e);
			var handler = UnhandledExceptionRaiser;
			if (handler != null)
			{
				handler(null, args);
			}
			return args.Handled;
		}
	}

	public static class ResourceIdManager
	{
		/// <summary>Resource ids are constants made at build time, so there is nothing to update.</summary>
		public static void UpdateIdValues()
		{
		}
	}
}

namespace Android.OS
{
	public interface IBinder
	{
	}

	public static class Build
	{
		public static string Manufacturer { get { return "StandIn"; } }
		public static string Model { get { return "TextPhone"; } }
	}

	public class Bundle : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public void PutInt(string key, int value) { _values[key] = value; }
		public void PutString(string key, string value) { _values[key] = value; }
		public int GetInt(string key) { object v; return _values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public string GetString(string key) { object v; return _values.TryGetValue(key, out v) ? v as string : null; }
	}

	/// <summary>
	/// The main loop: one thread runs posted work in due order; async continuations come back to it
	/// through its SynchronizationContext.
	/// </summary>
	public sealed class Looper
	{
		private class Item
		{
			public DateTime Due;
			public long Seq;
			public Action Action;
		}

		private static readonly Looper _main = new Looper();
		private readonly object _gate = new object();
		private readonly List<Item> _items = new List<Item>();
		private long _seq;
		private int _openAsyncOperations;
		private Thread _thread;

		public static Looper MainLooper { get { return _main; } }

		/// <summary>Errors thrown by posted work that no handler marked as handled.</summary>
		public List<System.Exception> Errors { get; } = new List<System.Exception>();

		/// <summary>Makes the calling thread the main thread.</summary>
		public void Prepare()
		{
			_thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
		}

		public bool IsCurrentThread { get { return Thread.CurrentThread == _thread; } }

		internal void Post(Action action, long delayMillis)
		{
			lock (_gate)
			{
				_items.Add(new Item { Due = DateTime.UtcNow.AddMilliseconds(delayMillis), Seq = _seq++, Action = action });
				Monitor.PulseAll(_gate);
			}
		}

		internal void Remove(Action action)
		{
			lock (_gate)
			{
				_items.RemoveAll(i => i.Action.Equals(action));
			}
		}

		/// <summary>Lets this much time pass for the posted work: what falls due in it runs on the next turn.</summary>
		internal void Advance(TimeSpan by)
		{
			lock (_gate)
			{
				// Due times move earlier rather than the clock moving forward, so work posted with
				// a 1000 ms delay and then advanced by 1 s is due at once.
				foreach (var i in _items) i.Due -= by;
				Monitor.PulseAll(_gate);
			}
		}

		internal void AsyncOperation(int change)
		{
			Interlocked.Add(ref _openAsyncOperations, change);
		}

		private Item TakeDue(int waitMillis)
		{
			var until = DateTime.UtcNow.AddMilliseconds(waitMillis);
			lock (_gate)
			{
				while (true)
				{
					Item next = null;
					foreach (var i in _items)
					{
						if (next == null || i.Due < next.Due || (i.Due == next.Due && i.Seq < next.Seq))
						{
							next = i;
						}
					}
					var now = DateTime.UtcNow;
					if (next != null && next.Due <= now)
					{
						_items.Remove(next);
						return next;
					}
					if (now >= until)
					{
						return null;
					}
					var wake = next != null && next.Due < until ? next.Due : until;
					Monitor.Wait(_gate, wake - now);
				}
			}
		}

		/// <summary>Runs due work until none has come for quietMillis (longer while async work is open).</summary>
		public void RunUntilIdle(int quietMillis = 300, int openWorkMillis = 5000)
		{
			// Unlike Android's endless loop this returns: with the defaults it stops once 300 ms
			// pass with nothing run, or, while async operations are open, once 5000 ms pass.
			var lastRun = DateTime.UtcNow;
			while (true)
			{
				var item = TakeDue(50);
				if (item != null)
				{
					Run(item.Action);
					lastRun = DateTime.UtcNow;
					continue;
				}
				var quiet = (DateTime.UtcNow - lastRun).TotalMilliseconds;
				if (quiet >= quietMillis && (Volatile.Read(ref _openAsyncOperations) <= 0 || quiet >= openWorkMillis))
				{
					return;
				}
			}
		}

		internal void Run(Action action)
		{
			try
			{
				action();
			}
			catch (System.Exception e)
			{
				if (!Android.Runtime.AndroidEnvironment.Raise(e))
				{
					Errors.Add(e);
					Console.Error.WriteLine("[phone] unhandled exception on the main loop: " + e);
				}
			}
		}
	}

	internal sealed class LooperSynchronizationContext : SynchronizationContext
	{
		private readonly Looper _looper;

		public LooperSynchronizationContext(Looper looper) { _looper = looper; }

		public override void Post(SendOrPostCallback d, object state) { _looper.Post(() => d(state), 0); }

		public override void Send(SendOrPostCallback d, object state)
		{
			if (_looper.IsCurrentThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				_looper.Post(() => { try { d(state); } finally { done.Set(); } }, 0);
				done.Wait();
			}
		}

		public override void OperationStarted() { _looper.AsyncOperation(1); }

		public override void OperationCompleted() { _looper.AsyncOperation(-1); }

		public override SynchronizationContext CreateCopy() { return this; }
	}

	public class Handler : Java.Lang.Object
	{
		public bool Post(Action action)
		{
			// Every Handler posts to the main loop, whichever thread made it, where Android binds
			// a Handler to its creating thread's looper.
			Looper.MainLooper.Post(action, 0);
			return true;
		}

		public bool PostDelayed(Action action, long delayMillis)
		{
			Looper.MainLooper.Post(action, delayMillis);
			return true;
		}

		public void RemoveCallbacks(Action action)
		{
			Looper.MainLooper.Remove(action);
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2
	}

	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		Tv = 213,
		High = 240,
		Xhigh = 320
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// A fixed screen of 720 by 1280 pixels at density 2, so 56 dp comes out as 112 px.
		/// </summary>
		public int WidthPixels { get; set; } = 720;
		public int HeightPixels { get; set; } = 1280;
		public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
		public float Density { get; set; } = 2f;
		public float ScaledDensity { get; set; } = 2f;
	}

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				default: return value;
			}
		}
	}
}

namespace Android.Telephony
{
	/// <summary>The stand-in phone has no SIM and no device id.</summary>
	public class TelephonyManager : Java.Lang.Object
	{
		public string DeviceId { get { return null; } }
		public string SimSerialNumber { get { return null; } }
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>android_id is made once per data folder and kept in a file there.</summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				if (name != AndroidId)
				{
					return null;
				}
				var path = System.IO.Path.Combine(Android.App.Phone.DataDir, "android_id");
				if (!System.IO.File.Exists(path))
				{
					System.IO.File.WriteAllText(path, Guid.NewGuid().ToString("N").Substring(0, 16));
				}
				return System.IO.File.ReadAllText(path);
			}
		}
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
	}
}

namespace Android
{
	/// <summary>The framework resource ids the app names, with their platform values.</summary>
	public sealed class Resource
	{
		public sealed class Attribute
		{
			public const int ActionBarSize = 0x010102eb;
		}

		public sealed class Color
		{
			public const int White = 0x0106000b;
			public const int Transparent = 0x0106000d;
		}

		public sealed class Id
		{
			public const int Background = 0x01020000;
			public const int Content = 0x01020002;
		}

		public sealed class Layout
		{
			public const int SimpleDropDownItem1Line = 0x0109000a;
		}

		public sealed class String
		{
			public const int Cancel = 0x01040000;
			public const int Ok = 0x0104000a;
		}
	}
}
