// Stand-in for Android.Graphics, Android.Text, Android.Animation and Android.Webkit of Mono.Android: nothing is drawn.
using System;
using System.Collections.Generic;

namespace Android.Graphics
{
	/// <summary>
	/// Keeps the values that Android graphics, text, animation and web calls set, but draws
	/// nothing: bitmaps are int arrays, spans and filters are dropped, and animators only post
	/// their start and end to the main loop.
	/// </summary>
	public struct Color
	{
		private readonly int _argb;

		public Color(int argb) { _argb = argb; }

		public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
		public static Color White { get { return new Color(unchecked((int)0xFFFFFFFF)); } }
		public static Color Red { get { return new Color(unchecked((int)0xFFFF0000)); } }
		public static Color Transparent { get { return new Color(0); } }

		public byte A { get { return (byte)(_argb >> 24); } }
		public byte R { get { return (byte)(_argb >> 16); } }
		public byte G { get { return (byte)(_argb >> 8); } }
		public byte B { get { return (byte)_argb; } }

		public static Color Argb(int alpha, int red, int green, int blue)
		{
			return new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));
		}

		public int ToArgb() { return _argb; }

		public static implicit operator int(Color color) { return color._argb; }

		public override string ToString() { return "#" + ((uint)_argb).ToString("X8"); }
	}

	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1
	}

	public class Typeface : Java.Lang.Object
	{
		/// <summary>Fails as Android does when the asset is missing.</summary>
		public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
		{
			if (!System.IO.File.Exists(System.IO.Path.Combine(Android.App.Phone.AssetsDir, path)))
			{
				throw new Java.Lang.RuntimeException("native typeface cannot be made");
			}
			return new Typeface();
		}
	}

	public class ColorFilter : Java.Lang.Object
	{
	}

	public class ColorMatrix : Java.Lang.Object
	{
		public float Saturation { get; private set; } = 1f;
		public void SetSaturation(float sat) { Saturation = sat; }
	}

	public class ColorMatrixColorFilter : ColorFilter
	{
		public ColorMatrixColorFilter(ColorMatrix matrix) { }
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
		}

		private int[] _pixels;

		public int Width { get; private set; }
		public int Height { get; private set; }

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			return new Bitmap { Width = width, Height = height, _pixels = new int[width * height] };
		}

		/// <summary>Bytes in memory order R, G, B, A per pixel, as for ARGB_8888.</summary>
		public void CopyPixelsFromBuffer(Java.Nio.Buffer src)
		{
			// A short buffer leaves the remaining pixels as they were, where Android throws.
			for (int i = 0; i < _pixels.Length && src.Position + 3 < src.Data.Length; i++, src.Position += 4)
			{
				var d = src.Data;
				int p = src.Position;
				_pixels[i] = d[p + 3] << 24 | d[p] << 16 | d[p + 1] << 8 | d[p + 2];
			}
		}

		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			// No bounds check: with Width 4, x 3 and width 2, the second column reads pixel 0 of
			// the next row, where Android throws IllegalArgumentException.
			for (int row = 0; row < height; row++)
				for (int col = 0; col < width; col++)
					pixels[offset + row * stride + col] = _pixels[(y + row) * Width + x + col];
		}

		public void SetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++)
				for (int col = 0; col < width; col++)
					_pixels[(y + row) * Width + x + col] = pixels[offset + row * stride + col];
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>
		/// 1 here, where Android's base Drawable reports -1 for no intrinsic size.
		/// </summary>
		public virtual int IntrinsicWidth { get { return 1; } }
		public virtual int IntrinsicHeight { get { return 1; } }
		public int Alpha { get; private set; } = 255;
		public ColorFilter ColorFilter { get; private set; }

		public void SetBounds(int left, int top, int right, int bottom) { }
		public void SetAlpha(int alpha) { Alpha = alpha; }
		public void SetColorFilter(ColorFilter cf) { ColorFilter = cf; }
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; private set; }
		public override int IntrinsicWidth { get { return -1; } }
		public override int IntrinsicHeight { get { return -1; } }
	}

	/// <summary>A drawable resource: the art is a blank placeholder.</summary>
	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public class LayerDrawable : Drawable
	{
		private readonly Dictionary<int, Drawable> _layers = new Dictionary<int, Drawable>();

		public bool SetDrawableByLayerId(int id, Drawable drawable)
		{
			// Always true, where Android returns false when no layer has that id.
			_layers[id] = drawable;
			return true;
		}
	}
}

namespace Android.Text
{
	public enum SpanTypes
	{
		ExclusiveExclusive = 33
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
	}

	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		private readonly string _text;
		public SpannableString(string source) { _text = source; }
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
		public override string ToString() { return _text; }
	}
}

namespace Android.Text.Style
{
	public enum SpanAlign
	{
		Bottom = 0,
		Baseline = 1
	}

	public class ImageSpan : Java.Lang.Object
	{
		public ImageSpan(Android.Graphics.Drawables.Drawable d, SpanAlign verticalAlignment) { }
	}
}

namespace Android.Animation
{
	public interface ITimeInterpolator
	{
	}

	public enum ValueAnimatorRepeatMode
	{
		Restart = 1,
		Reverse = 2
	}

	/// <summary>Animations run no frames: start is raised on the main loop, then, once their whole time has passed, their end.</summary>
	public abstract class Animator : Java.Lang.Object
	{
		private bool _canceled;

		public event EventHandler AnimationStart;
		public event EventHandler AnimationEnd;

		public virtual void Start()
		{
			_canceled = false;
			Android.OS.Looper.MainLooper.Post(() =>
			{
				if (!_canceled) AnimationStart?.Invoke(this, EventArgs.Empty);
			}, 0);
			Android.OS.Looper.MainLooper.Post(() =>
			{
				if (_canceled) return;
				Finish();
				AnimationEnd?.Invoke(this, EventArgs.Empty);
			}, TotalMillis);
		}

		public void Cancel() { _canceled = true; }

		/// <summary>The time from start to end, repeats included.</summary>
		protected virtual long TotalMillis { get { return 0; } }

		protected virtual void Finish() { }
	}

	public class ValueAnimator : Animator
	{
		public class AnimatorUpdateEventArgs : EventArgs
		{
			public ValueAnimator Animation { get; set; }
		}

		protected float[] Values;

		public event EventHandler<AnimatorUpdateEventArgs> Update;

		public int RepeatCount { get; set; }
		public ValueAnimatorRepeatMode RepeatMode { get; set; }
		public Java.Lang.Object AnimatedValue { get; protected set; }

		public static ValueAnimator OfFloat(params float[] values)
		{
			return new ValueAnimator { Values = values };
		}

		private long _duration;

		public virtual ValueAnimator SetDuration(long duration)
		{
			_duration = duration;
			return this;
		}

		/// <summary>
		/// Update is never raised and AnimatedValue stays unset, and RepeatCount -1 (Android's
		/// INFINITE) gives 0 ms, so the animation ends at once instead of repeating.
		/// </summary>
		protected override long TotalMillis { get { return _duration * (RepeatCount + 1); } }

		public void SetInterpolator(ITimeInterpolator value) { }
	}

	public class ObjectAnimator : ValueAnimator
	{
		private object _target;
		private string _property;
		private int[] _ints;

		public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, int[] values)
		{
			return new ObjectAnimator { _target = target, _property = propertyName, _ints = values };
		}

		public new ObjectAnimator SetDuration(long duration)
		{
			base.SetDuration(duration);
			return this;
		}

		/// <summary>Sets the property (by its Java name, e.g. "progress") to the last value.</summary>
		protected override void Finish()
		{
			var p = _target.GetType().GetProperty(char.ToUpperInvariant(_property[0]) + _property.Substring(1));
			if (p != null && _ints.Length > 0)
			{
				p.SetValue(_target, _ints[_ints.Length - 1]);
			}
		}
	}
}

namespace Android.Webkit
{
	public class WebSettings : Java.Lang.Object
	{
		public bool DomStorageEnabled { get; set; }
		public bool JavaScriptEnabled { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
	}

	/// <summary>Loads nothing: it keeps the address, which the phone shows as its text, with a bundled page's words.</summary>
	public class WebView : Android.Views.ViewGroup
	{
		public WebView(Android.Content.Context context) : base(context) { }

		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }

		public void SetWebViewClient(WebViewClient client) { }

		public void LoadUrl(string url) { Url = url; }

		internal override string DisplayText { get { return Url == null || !Url.StartsWith(AssetPrefix) ? Url : Url + " | " + AssetText(); } }

		private const string AssetPrefix = "file:///android_asset/";

		private string AssetText()
		{
			var path = System.IO.Path.Combine(Android.App.Phone.AssetsDir, Url.Substring(AssetPrefix.Length));
			if (!System.IO.File.Exists(path)) return "(no such page)";
			var text = System.Text.RegularExpressions.Regex.Replace(System.IO.File.ReadAllText(path), "<[^>]*>", " ");
			return System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
		}
	}
}
