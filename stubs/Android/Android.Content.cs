// Stand-in for Android.Content, Android.Content.PM and Android.Content.Res of Mono.Android.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
	/// <summary>
	/// Imitates Android content types on the desktop: Context reaches one shared Resources object
	/// and a data folder, Intent keeps extras in a dictionary, and each preferences name opens one
	/// cached object saved as JSON.
	/// </summary>
	public enum FileCreationMode
	{
		Private = 0
	}

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x4000000,
		NewTask = 0x10000000,
		ClearTask = 0x8000
	}

	public interface IDialogInterface
	{
		void Dismiss();
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; private set; }
	}

	public class ContentResolver : Java.Lang.Object
	{
	}

	public class Context : Java.Lang.Object
	{
		public const string AlarmService = "alarm";
		public const string InputMethodService = "input_method";
		public const string NotificationService = "notification";
		public const string TelephonyService = "phone";

		public Res.Resources Resources { get { return Res.Resources.Instance; } }
		public Res.AssetManager Assets { get; } = new Res.AssetManager();
		public ContentResolver ContentResolver { get; } = new ContentResolver();
		public Java.IO.File FilesDir
		{
			get
			{
				var dir = Path.Combine(Phone.DataDir, "files");
				Directory.CreateDirectory(dir);
				return new Java.IO.File(dir);
			}
		}

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			return Phone.GetSystemService(name);
		}

		public string GetString(int resId) { return Resources.GetString(resId); }

		public string GetString(int resId, params Java.Lang.Object[] formatArgs) { return Resources.GetString(resId, formatArgs); }

		/// <summary>
		/// The mode is ignored, and the file is JSON under the data folder, where Android keeps
		/// XML.
		/// </summary>
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			return SharedPreferences.Open(name);
		}
	}

	public class Intent : Java.Lang.Object
	{
		private readonly Dictionary<string, object> _extras = new Dictionary<string, object>();

		public Intent() { }

		public Intent(string action) { Action = action; }

		public Intent(Context packageContext, Type type) { Component = type; }

		/// <summary>The class the intent names (activity or receiver).</summary>
		public Type Component { get; private set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public ActivityFlags Flags { get; private set; }
		public List<string> Categories { get; } = new List<string>();
		public IEnumerable<KeyValuePair<string, object>> Extras { get { return _extras; } }

		public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }
		public Intent AddCategory(string category) { Categories.Add(category); return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public string GetStringExtra(string name) { object v; return _extras.TryGetValue(name, out v) ? v as string : null; }
		public int GetIntExtra(string name, int defaultValue) { object v; return _extras.TryGetValue(name, out v) && v is int ? (int)v : defaultValue; }

		/// <summary>Android's filterEquals: action, component and categories, not extras.</summary>
		internal bool FilterEquals(Intent other)
		{
			// Data is not compared, though Android's filterEquals compares it too, and categories
			// must match in order here, where Android compares them as a set.
			return Action == other.Action && Component == other.Component && Categories.SequenceEqual(other.Categories);
		}

		public override string ToString()
		{
			return (Component != null ? Component.Name : Action) + " {" + string.Join(", ", _extras.Select(e => e.Key + "=" + e.Value)) + "}";
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; private set; }
	}

	public interface ISharedPreferences
	{
		int GetInt(string key, int defValue);
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
	}

	/// <summary>Preferences kept as a JSON object in DataDir/shared_prefs/NAME.json.</summary>
	internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		private static readonly Dictionary<string, SharedPreferences> _open = new Dictionary<string, SharedPreferences>();
		private readonly string _path;
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		private SharedPreferences(string path)
		{
			_path = path;
			if (File.Exists(path))
			{
				foreach (var p in JsonDocument.Parse(File.ReadAllText(path)).RootElement.EnumerateObject())
				{
					var v = p.Value;
					_values[p.Name] = v.ValueKind == JsonValueKind.Number ? (object)v.GetInt32()
						: v.ValueKind == JsonValueKind.String ? v.GetString() : (object)(v.ValueKind == JsonValueKind.True);
				}
			}
		}

		internal static SharedPreferences Open(string name)
		{
			var path = Path.Combine(Phone.DataDir, "shared_prefs", name + ".json");
			SharedPreferences prefs;
			if (!_open.TryGetValue(path, out prefs))
			{
				_open[path] = prefs = new SharedPreferences(path);
			}
			return prefs;
		}

		private T Get<T>(string key, T defValue) { object v; return _values.TryGetValue(key, out v) && v is T ? (T)v : defValue; }

		public int GetInt(string key, int defValue) { return Get(key, defValue); }
		public string GetString(string key, string defValue) { return Get(key, defValue); }
		public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			private readonly SharedPreferences _prefs;
			private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();

			public Editor(SharedPreferences prefs) { _prefs = prefs; }

			public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }
			public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value; return this; }

			public bool Commit()
			{
				foreach (var c in _changes)
				{
					// Putting null removes the key, as on Android.
					if (c.Value == null) _prefs._values.Remove(c.Key);
					else _prefs._values[c.Key] = c.Value;
				}
				_changes.Clear();
				Directory.CreateDirectory(Path.GetDirectoryName(_prefs._path));
				File.WriteAllText(_prefs._path, JsonSerializer.Serialize(_prefs._values));
				// Always true: a failed write throws from File.WriteAllText here, where Android's
				// commit returns false.
				return true;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}
}

namespace Android.Content.Res
{
	using Android.Graphics;

	public class AssetManager : Java.Lang.Object
	{
	}

	public class TypedArray : Java.Lang.Object
	{
		private readonly float[] _dimensions;

		internal TypedArray(float[] dimensions) { _dimensions = dimensions; }

		public float GetDimension(int index, float defValue)
		{
			return index < _dimensions.Length && _dimensions[index] >= 0 ? _dimensions[index] : defValue;
		}
	}

	/// <summary>
	/// Resource values from the app's files: ids come from the app's Resource class (made by aapt at build
	/// time), texts and colours from Resources/values/*.xml, layouts and menus from their XML files.
	/// </summary>
	public class Resources : Java.Lang.Object
	{
		public sealed class Theme : Java.Lang.Object
		{
			/// <summary>Only ?android:attr/actionBarSize has a value: 56dp.</summary>
			public TypedArray ObtainStyledAttributes(int[] attrs)
			{
				return new TypedArray(attrs.Select(a => a == Android.Resource.Attribute.ActionBarSize
					? Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 56, Instance.DisplayMetrics) : -1f).ToArray());
			}
		}

		private static Resources _instance;
		private readonly Dictionary<string, Dictionary<string, int>> _ids = new Dictionary<string, Dictionary<string, int>>();
		private readonly Dictionary<int, string> _names = new Dictionary<int, string>();
		private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private string _package;

		internal static Resources Instance { get { return _instance ?? (_instance = new Resources()); } }

		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

		/// <summary>Reads the ids of the app's Resource class and the value files.</summary>
		internal void Load(Assembly app)
		{
			var resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
			_package = resource.Namespace.ToLowerInvariant();
			foreach (var type in resource.GetNestedTypes())
			{
				var map = _ids[type.Name.ToLowerInvariant()] = new Dictionary<string, int>();
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral))
				{
					var id = (int)f.GetRawConstantValue();
					map[f.Name] = id;
					_names[id] = type.Name.ToLowerInvariant() + "/" + f.Name;
				}
			}
			foreach (var file in Directory.GetFiles(Path.Combine(Phone.ResourcesDir, "values"), "*.xml"))
			{
				foreach (var e in XDocument.Load(file).Root.Elements())
				{
					var name = (string)e.Attribute("name");
					if (e.Name == "string") _strings[name] = Unescape(e.Value);
					if (e.Name == "color") _colors[name] = ParseColor(e.Value);
				}
			}
			_strings["android:ok"] = "OK";
			_strings["android:cancel"] = "Cancel";
		}

		private static string Unescape(string s)
		{
			// Only \', \" and \n are unescaped and the ends are trimmed; inner whitespace stays as
			// it is, where aapt collapses runs of it.
			return s.Trim().Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
		}

		private static Color ParseColor(string s)
		{
			var v = Convert.ToUInt32(s.Trim().TrimStart('#'), 16);
			// Seven characters or fewer is read as #RRGGBB and made opaque: "#FF0000" gives
			// 0xFFFF0000; Android's #RGB and #ARGB short forms are not expanded.
			return new Color(unchecked((int)(s.Trim().Length <= 7 ? v | 0xFF000000 : v)));
		}

		/// <summary>Id of a resource by type ("id", "layout", "string"...) and name as the code spells it.</summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			Dictionary<string, int> map;
			int id;
			// defPackage is ignored and name must be the bare entry name, where Android also
			// accepts "package:type/name".
			return _ids.TryGetValue(defType, out map) && map.TryGetValue(name, out id) ? id : 0;
		}

		/// <summary>"type/name" of an app resource id, or null.</summary>
		internal string NameOf(int id)
		{
			if (id == Android.Resource.Id.Content) return "id/content";
			string name;
			return _names.TryGetValue(id, out name) ? name : null;
		}

		public string GetResourceName(int resid)
		{
			var name = NameOf(resid);
			if (name == null) throw new NotFoundException("Resource ID #0x" + resid.ToString("x"));
			// The app's package prefixes every name, so android.R.id.content gives
			// "<package>:id/content" here, where Android gives "android:id/content".
			return _package + ":" + name;
		}

		private string EntryName(int id, string type)
		{
			var name = NameOf(id);
			if (name == null || !name.StartsWith(type + "/")) throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is no " + type);
			return name.Substring(type.Length + 1);
		}

		public string GetString(int id)
		{
			if (id == Android.Resource.String.Ok) return _strings["android:ok"];
			if (id == Android.Resource.String.Cancel) return _strings["android:cancel"];
			return _strings[EntryName(id, "string")];
		}

		/// <summary>Formats with Java's %1$s / %s / %d placeholders.</summary>
		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			int next = 0;
			// Only %s, %d and their n$ forms are replaced, through Convert.ToString; a missing
			// argument leaves its placeholder as it stands, where Java's formatter throws.
			return Regex.Replace(GetString(id), @"%(?:(\d+)\$)?[sd]", m =>
			{
				int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
				return i < formatArgs.Length ? Convert.ToString(formatArgs[i]) : m.Value;
			});
		}

		/// <summary>A text attribute value: "@string/x", "@android:string/x" or plain text.</summary>
		internal string ResolveText(string value)
		{
			if (value == null) return null;
			if (value.StartsWith("@android:string/")) return _strings["android:" + value.Substring(16)];
			if (value.StartsWith("@string/")) return _strings[value.Substring(8)];
			return value;
		}

		public Color GetColor(int id)
		{
			if (id == Android.Resource.Color.White) return Color.White;
			if (id == Android.Resource.Color.Transparent) return Color.Transparent;
			return _colors[EntryName(id, "color")];
		}

		internal Color GetColor(string name) { return _colors[name]; }

		public Android.Graphics.Drawables.Drawable GetDrawable(int id)
		{
			return new Android.Graphics.Drawables.BitmapDrawable(EntryName(id, "drawable"));
		}

		/// <summary>The XML file of a layout or menu id.</summary>
		internal XElement LoadXml(int id, string type)
		{
			var name = EntryName(id, type);
			var file = Directory.GetFiles(Path.Combine(Phone.ResourcesDir, type), name + ".*").First();
			return XDocument.Load(file).Root;
		}

		public class NotFoundException : Java.Lang.RuntimeException
		{
			public NotFoundException(string message) : base(message) { }
		}
	}
}
