// Stand-in for Android.Views (+ InputMethods, Animations) of Mono.Android: a view tree in memory, built from layout XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0,
		Invisible = 4,
		Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		Center = 17
	}

	public enum WindowFeatures
	{
		IndeterminateProgress = 5
	}

	public enum MotionEventActions
	{
		Down = 0,
		Up = 1,
		Move = 2,
		Cancel = 3
	}

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEventActions Action { get; set; }
	}

	public class View : Java.Lang.Object
	{
		private ViewTreeObserver _observer;

		public View(Context context) { Context = context; }

		public Context Context { get; private set; }
		public int Id { get; set; } = -1;
		public ViewGroup Parent { get; internal set; }
		public ViewStates Visibility { get; set; }
		public Java.Lang.Object Tag { get; set; }
		public bool Enabled { get; set; } = true;
		public bool Focusable { get; set; }
		public bool IsFocused { get; private set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public Drawable Background { get; private set; }
		public float TranslationX { get; set; }
		public float TranslationY { get; set; }
		/// <summary>
		/// Always null here. Android returns the window's token once the view is attached.
		/// </summary>
		public Android.OS.IBinder WindowToken { get { return null; } }

		/// <summary>Nothing is measured: every view has the same nominal size.</summary>
		public int Width { get { return 100; } }
		public int Height { get { return 40; } }
		public int Top { get { return 0; } }
		public float GetX() { return TranslationX; }

		public event EventHandler Click;

		public ViewTreeObserver ViewTreeObserver { get { return _observer ?? (_observer = new ViewTreeObserver()); } }

		/// <summary>Text the phone shows for this view, or null.</summary>
		internal virtual string DisplayText { get { return null; } }

		public View FindViewById(int id) { return Find(id); }

		public T FindViewById<T>(int id) where T : View { return (T)Find(id); }

		internal virtual View Find(int id) { return Id == id ? this : null; }

		public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }
		public void SetBackgroundDrawable(Drawable d) { Background = d; }
		/// <summary>
		/// Padding is not stored, so it has no effect here.
		/// </summary>
		public void SetPadding(int left, int top, int right, int bottom) { }

		public ViewPropertyAnimator Animate() { return new ViewPropertyAnimator(this); }

		/// <summary>
		/// Always succeeds and ignores Focusable. Focus is not taken from any other view, so
		/// several views can report IsFocused at once, unlike Android, where one view per window
		/// holds focus.
		/// </summary>
		public bool RequestFocus() { IsFocused = true; return true; }
		public bool RequestFocusFromTouch() { return RequestFocus(); }
		public void ClearFocus() { IsFocused = false; }

		public bool PerformClick()
		{
			var handler = Click;
			if (handler == null) return false;
			handler(this, EventArgs.Empty);
			return true;
		}

		protected virtual bool OverScrollBy(int deltaX, int deltaY, int scrollX, int scrollY, int scrollRangeX, int scrollRangeY, int maxOverScrollX, int maxOverScrollY, bool isTouchEvent)
		{
			return false;
		}

		public virtual bool OnTouchEvent(MotionEvent e) { return false; }

		/// <summary>A finger pulling the view down past its top in steps of these pixels, then lifting.</summary>
		internal void PullDown(params int[] steps)
		{
			foreach (var dy in steps) OverScrollBy(0, -dy, 0, 0, 0, 0, 0, 0, true);
			OnTouchEvent(new MotionEvent { Action = MotionEventActions.Up });
		}
	}

	public class ViewGroup : View
	{
		private readonly List<View> _children = new List<View>();

		public ViewGroup(Context context) : base(context) { }

		public int ChildCount { get { return _children.Count; } }
		internal IEnumerable<View> Children { get { return _children; } }

		public View GetChildAt(int index) { return index >= 0 && index < _children.Count ? _children[index] : null; }

		public virtual void AddView(View child)
		{
			// Here a child that already has a parent moves silently. Android throws an
			// IllegalStateException for that and requires removing the child first.
			if (child.Parent != null) child.Parent.RemoveView(child);
			_children.Add(child);
			child.Parent = this;
		}

		public void RemoveView(View child)
		{
			if (_children.Remove(child)) child.Parent = null;
		}

		public void RemoveAllViews()
		{
			foreach (var c in _children) c.Parent = null;
			_children.Clear();
		}

		internal override View Find(int id)
		{
			if (Id == id) return this;
			foreach (var c in _children)
			{
				var found = c.Find(id);
				if (found != null) return found;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height) { Width = width; Height = height; }

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height) { }

			public int TopMargin { get; set; }
			public int BottomMargin { get; set; }
		}
	}

	public class ViewPropertyAnimator : Java.Lang.Object
	{
		private readonly View _view;
		private float? _translationY;

		internal ViewPropertyAnimator(View view) { _view = view; }

		public ViewPropertyAnimator TranslationY(float value) { _translationY = value; return this; }
		public ViewPropertyAnimator SetStartDelay(long delay) { return this; }

		public void Start()
		{
			// The start delay is ignored and the value is set at once when Start is called. There
			// are no frames in between, unlike Android, which animates over time.
			if (_translationY.HasValue) _view.TranslationY = _translationY.Value;
		}
	}

	public class ViewTreeObserver : Java.Lang.Object
	{
		public interface IOnGlobalLayoutListener
		{
			void OnGlobalLayout();
		}

		private readonly List<IOnGlobalLayoutListener> _listeners = new List<IOnGlobalLayoutListener>();

		/// <summary>One layout pass follows on the main loop.</summary>
		public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
		{
			_listeners.Add(listener);
			Android.OS.Looper.MainLooper.Post(() =>
			{
				if (_listeners.Contains(listener)) listener.OnGlobalLayout();
			}, 0);
		}

		public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) { _listeners.Remove(victim); }
	}

	/// <summary>Builds views from layout XML: the element name is the class, android:id, android:text,
	/// android:hint, android:visibility and android:background are read.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		private static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";
		private readonly Context _context;

		internal LayoutInflater(Context context) { _context = context; }

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var view = Build(Android.Content.Res.Resources.Instance.LoadXml(resource, "layout"));
			if (root != null && attachToRoot)
			{
				root.AddView(view);
				return root;
			}
			return view;
		}

		private View Build(XElement e)
		{
			var res = Android.Content.Res.Resources.Instance;
			var view = Create(e.Name.LocalName);
			var id = (string)e.Attribute(Ns + "id");
			if (id != null) view.Id = res.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);
			var text = res.ResolveText((string)e.Attribute(Ns + "text"));
			var textView = view as Android.Widget.TextView;
			if (textView != null)
			{
				if (text != null) textView.Text = text;
				textView.Hint = res.ResolveText((string)e.Attribute(Ns + "hint"));
			}
			var progress = view as Android.Widget.ProgressBar;
			var max = (string)e.Attribute(Ns + "max");
			if (progress != null && max != null) progress.Max = int.Parse(max);
			var visibility = (string)e.Attribute(Ns + "visibility");
			if (visibility != null) view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			var background = (string)e.Attribute(Ns + "background");
			if (background != null && background.StartsWith("@color/")) view.SetBackgroundColor(res.GetColor(background.Substring(7)));
			else if (background != null) view.SetBackgroundDrawable(new BitmapDrawable(background));
			view.LayoutParameters = new ViewGroup.MarginLayoutParams(Size((string)e.Attribute(Ns + "layout_width")), Size((string)e.Attribute(Ns + "layout_height")));
			foreach (var child in e.Elements())
			{
				((ViewGroup)view).AddView(Build(child));
			}
			return view;
		}

		private static int Size(string value)
		{
			// Any value other than match_parent or fill_parent, dp sizes included, becomes
			// WrapContent here. Android parses dimension values.
			return value == "match_parent" || value == "fill_parent" ? ViewGroup.LayoutParams.MatchParent : ViewGroup.LayoutParams.WrapContent;
		}

		private View Create(string name)
		{
			Type type = null;
			if (name.Contains("."))
			{
				// The lookup ignores case, whereas Android loads classes by their exact,
				// case-sensitive name.
				type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null);
			}
			else
			{
				foreach (var ns in new[] { "Android.Widget.", "Android.Views.", "Android.Webkit." })
				{
					type = type ?? typeof(View).Assembly.GetType(ns + name);
				}
			}
			// Android reports this failure as an InflateException, not an
			// InvalidOperationException.
			if (type == null) throw new InvalidOperationException("Binary XML: error inflating class " + name);
			return (View)Activator.CreateInstance(type, _context);
		}
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		string TitleFormatted { get; }
		bool IsVisible { get; }
		IMenuItem SetVisible(bool visible);
	}

	public interface IMenu
	{
		IMenuItem FindItem(int id);
		IList<IMenuItem> Items { get; }
	}

	internal sealed class Menu : Java.Lang.Object, IMenu
	{
		public IList<IMenuItem> Items { get; } = new List<IMenuItem>();

		public IMenuItem FindItem(int id) { return Items.FirstOrDefault(i => i.ItemId == id); }

		internal sealed class Item : Java.Lang.Object, IMenuItem
		{
			public int ItemId { get; set; }
			public string TitleFormatted { get; set; }
			public bool IsVisible { get; private set; } = true;
			public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
		}
	}

	public class MenuInflater : Java.Lang.Object
	{
		private static readonly XNamespace Ns = "http://schemas.android.com/apk/res/android";

		internal MenuInflater() { }

		public void Inflate(int menuRes, IMenu menu)
		{
			var res = Android.Content.Res.Resources.Instance;
			// Only top-level item elements are read, and only their id and title. Groups,
			// submenus, icons, visibility and ordering in Android menu XML are ignored.
			foreach (var e in res.LoadXml(menuRes, "menu").Elements("item"))
			{
				var id = (string)e.Attribute(Ns + "id");
				menu.Items.Add(new Menu.Item
				{
					ItemId = res.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null),
					TitleFormatted = res.ResolveText((string)e.Attribute(Ns + "title"))
				});
			}
		}
	}
}

namespace Android.Views.Animations
{
	public class LinearInterpolator : Java.Lang.Object, Android.Animation.ITimeInterpolator
	{
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		None = 1,
		Go = 2,
		Done = 6
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1,
		Forced = 2
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0
	}

	/// <summary>There is no soft keyboard: the phone reads typed text from its own input.</summary>
	public class InputMethodManager : Java.Lang.Object
	{
		public bool ShowSoftInput(View view, ShowFlags flags) { return true; }
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return true; }
	}
}
