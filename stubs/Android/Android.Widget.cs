// Stand-in for Android.Widget of Mono.Android: widgets keep their state; lists build every row.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
			public ImeAction ActionId { get; private set; }
			public bool Handled { get; set; }
		}

		private string _text = "";

		public TextView(Context context) : base(context) { }

		/// <summary>Setting the text raises AfterTextChanged, as Android's text watchers do.</summary>
		public string Text
		{
			get { return _text; }
			set
			{
				_text = value ?? "";
				AfterTextChanged?.Invoke(this, new Android.Text.AfterTextChangedEventArgs());
			}
		}

		public string Hint { get; set; }
		public GravityFlags Gravity { get; set; }
		public int CompoundDrawablePadding { get; set; }
		/// <summary>
		/// A fixed value here, since nothing is measured. Android derives it from the font and text
		/// size.
		/// </summary>
		public int LineHeight { get { return 20; } }
		public Color TextColor { get; private set; }

		public event EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		internal override string DisplayText { get { return _text.Length == 0 && Hint != null ? "(" + Hint + ")" : _text; } }

		public void SetText(int resid) { Text = Context.GetString(resid); }
		public void SetText(Java.Lang.ICharSequence text, BufferType type) { Text = text.ToString(); }
		public void SetTextColor(Color color) { TextColor = color; }
		/// <summary>
		/// These appearance setters keep nothing, so font, size and compound drawables have no
		/// effect and cannot be read back.
		/// </summary>
		public void SetTextAppearance(Context context, int resId) { }
		public void SetTypeface(Typeface tf, TypefaceStyle style) { }
		public void SetTextSize(ComplexUnitType unit, float size) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
		public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }

		/// <summary>The keyboard's action key (Done) on this field.</summary>
		public void OnEditorAction(ImeAction actionCode)
		{
			EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode));
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
	}

	public class AutoCompleteTextView : EditText
	{
		public AutoCompleteTextView(Context context) : base(context) { }

		public IListAdapter Adapter { get; set; }
		public AdapterView.IOnItemClickListener OnItemClickListener { get; set; }
		public AdapterView.IOnItemSelectedListener OnItemSelectedListener { get; set; }

		/// <summary>Picks the suggestion whose text is typed in full.</summary>
		internal void Choose()
		{
			for (int i = 0; Adapter != null && OnItemClickListener != null && i < Adapter.Count; i++)
			{
				if (Convert.ToString(Adapter.GetItem(i)) == Text)
				{
					OnItemClickListener.OnItemClick(null, this, i, i);
					return;
				}
			}
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public Bitmap Bitmap { get; private set; }
		public Drawable Drawable { get; private set; }

		internal override string DisplayText
		{
			get
			{
				var colour = Drawable as ColorDrawable;
				if (Bitmap == null && colour != null) return "(colour #" + (colour.Color.ToArgb() & 0xFFFFFF).ToString("X6") + ")";
				return Bitmap == null ? null : "(image " + Bitmap.Width + "x" + Bitmap.Height + ")";
			}
		}

		public void SetImageBitmap(Bitmap bm) { Bitmap = bm; }
		public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context) { }

		public int Progress { get; set; }
		public int Max { get; set; } = 100;
		public Drawable ProgressDrawable { get; set; }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public float WeightSum { get; set; }
		public void SetGravity(GravityFlags gravity) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context) { }
	}

	public class DatePicker : FrameLayout
	{
		public DatePicker(Context context) : base(context) { }

		public DateTime DateTime { get; set; } = DateTime.Today;
		public long MinDate { get; set; }
		public long MaxDate { get; set; }

		internal override string DisplayText { get { return DateTime.ToString("yyyy-MM-dd"); } }
	}

	public class TimePicker : FrameLayout
	{
		public TimePicker(Context context) : base(context) { }

		public Java.Lang.Integer CurrentHour { get; set; } = new Java.Lang.Integer(0);
		public Java.Lang.Integer CurrentMinute { get; set; } = new Java.Lang.Integer(0);

		public void SetIs24HourView(Java.Lang.Boolean is24HourView) { }

		internal override string DisplayText { get { return CurrentHour.IntValue() + ":" + CurrentMinute.IntValue().ToString("00"); } }
	}

	public interface IListAdapter
	{
		int Count { get; }
		Java.Lang.Object GetItem(int position);
		View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem(int position);
		public abstract long GetItemId(int position);
		public abstract View GetView(int position, View convertView, ViewGroup parent);
	}

	public abstract class BaseAdapter<T> : BaseAdapter
	{
		public abstract T this[int position] { get; }

		public override Java.Lang.Object GetItem(int position) { return this[position] as Java.Lang.Object; }
	}

	public class ArrayAdapter<T> : BaseAdapter<T>
	{
		private readonly Context _context;
		private readonly T[] _objects;

		public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
		{
			_context = context;
			_objects = objects;
		}

		public override T this[int position] { get { return _objects[position]; } }
		public override int Count { get { return _objects.Length; } }
		public override long GetItemId(int position) { return position; }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// The textViewResourceId and convertView are ignored, and every call builds a new
			// plain TextView. Android inflates the given row layout and can reuse convertView.
			return new TextView(_context) { Text = Convert.ToString(_objects[position]) };
		}
	}

	public abstract class AdapterView : ViewGroup
	{
		public interface IOnItemClickListener
		{
			void OnItemClick(AdapterView parent, View view, int position, long id);
		}

		public interface IOnItemSelectedListener
		{
			void OnItemSelected(AdapterView parent, View view, int position, long id);
			void OnNothingSelected(AdapterView parent);
		}

		public class ItemClickEventArgs : EventArgs
		{
			public ItemClickEventArgs(int position) { Position = position; }
			public int Position { get; private set; }
		}

		protected AdapterView(Context context) : base(context) { }
	}

	public abstract class AbsListView : AdapterView
	{
		protected AbsListView(Context context) : base(context) { }

		public new class LayoutParams : ViewGroup.LayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }
		}
	}

	/// <summary>Every row is built at once: header views first, then one per adapter item.</summary>
	public class ListView : AbsListView
	{
		private readonly List<View> _headers = new List<View>();
		private IListAdapter _adapter;

		public ListView(Context context) : base(context) { }

		public Drawable Divider { get; set; }
		public int DividerHeight { get; set; }
		/// <summary>
		/// Always 0 here because every row is built and nothing scrolls. SetSelectionFromTop below
		/// does nothing for the same reason.
		/// </summary>
		public int FirstVisiblePosition { get { return 0; } }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		public IListAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				_adapter = value;
				RemoveAllViews();
				foreach (var h in _headers) base.AddView(h);
				for (int i = 0; _adapter != null && i < _adapter.Count; i++) base.AddView(_adapter.GetView(i, null, this));
			}
		}

		public void AddHeaderView(View v)
		{
			_headers.Add(v);
			base.AddView(v);
		}

		public void SetSelectionFromTop(int position, int y) { }

		/// <summary>A tap on the row at this position (headers count).</summary>
		public bool PerformItemClick(int position)
		{
			if (position < 0 || position >= ChildCount || ItemClick == null) return false;
			ItemClick(this, new ItemClickEventArgs(position));
			return true;
		}
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1
	}

	public class Toast : Java.Lang.Object
	{
		private string _text;

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return new Toast { _text = text };
		}

		public void Show()
		{
			// The duration is ignored and nothing is drawn. Show only records the text in the
			// phone's toast list and writes it to the console.
			Android.App.Phone.Toasts.Add(_text);
			Console.WriteLine("[toast] " + _text);
		}
	}
}
