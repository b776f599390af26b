// Stand-in for the Java.* bindings of Mono.Android: plain .NET types with the members the app calls.
using System;
using System.Collections.Generic;

namespace Java.Lang
{
	public interface ICharSequence
	{
	}

	public class Object : IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
		}

		/// <summary>
		/// Always zero here, where a bound object holds the JNI reference to its Java peer.
		/// </summary>
		public IntPtr Handle { get { return IntPtr.Zero; } }

		public Class Class { get { return new Class(GetType()); } }

		public void Dispose()
		{
		}

		public static implicit operator Object(string value)
		{
			return value == null ? null : new String(value);
		}

		public static explicit operator string(Object value)
		{
			return value == null ? null : value.ToString();
		}

		public static explicit operator int(Object value)
		{
			var integer = value as Integer;
			if (integer == null) throw new InvalidCastException("not a java.lang.Integer");
			return integer.IntValue();
		}
	}

	public sealed class Class : Object
	{
		private readonly Type _type;

		internal Class(Type type)
		{
			_type = type;
		}

		/// <summary>
		/// Gives the .NET full name, such as Java.Lang.String, not the Java name java.lang.String
		/// that the binding returns.
		/// </summary>
		public string Name { get { return _type.FullName; } }

		public string SimpleName { get { return _type.Name; } }
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}

	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}

	public class ClassCastException : RuntimeException
	{
		public ClassCastException(string message) : base(message) { }
	}

	public sealed class Boolean : Object
	{
		private readonly bool _value;
		public Boolean(bool value) { _value = value; }
		public bool BooleanValue() { return _value; }
		public override string ToString() { return _value ? "true" : "false"; }
	}

	/// <summary>
	/// Has no Equals override, so two Integers with the same value are different HashMap keys here,
	/// unlike Java, which compares their values.
	/// </summary>
	public sealed class Integer : Object
	{
		private readonly int _value;
		public Integer(int value) { _value = value; }
		public int IntValue() { return _value; }
		public override string ToString() { return _value.ToString(); }
	}

	public sealed class String : Object, ICharSequence
	{
		private readonly string _value;
		public String(string value) { _value = value ?? ""; }
		public char[] ToCharArray() { return _value.ToCharArray(); }
		public override string ToString() { return _value; }
		public override bool Equals(object obj) { return obj is String && ((String)obj)._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}
}

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		public static Locale Default { get { return new Locale(); } }
	}

	public sealed class Date : Java.Lang.Object
	{
		internal Date(long time) { Time = time; }

		/// <summary>Milliseconds since 1970-01-01 UTC.</summary>
		public long Time { get; private set; }

		public override string ToString()
		{
			// Leaves out the time zone that Java's Date.toString prints before the year.
			return DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime.ToString("ddd MMM dd HH:mm:ss yyyy");
		}
	}

	/// <summary>Local-time calendar; months are zero-based as in Java.</summary>
	public sealed class Calendar : Java.Lang.Object
	{
		private DateTime _local = DateTime.Now;

		public static Calendar GetInstance(Locale locale)
		{
			return new Calendar();
		}

		public void Set(int year, int month, int date, int hourOfDay, int minute, int second)
		{
			// Out-of-range fields throw ArgumentOutOfRangeException here, while Java's lenient
			// calendar rolls them over, so month 12 becomes January of the next year.
			_local = new DateTime(year, month + 1, date, hourOfDay, minute, second, _local.Millisecond, DateTimeKind.Local);
		}

		public Date Time { get { return new Date(new DateTimeOffset(_local).ToUnixTimeMilliseconds()); } }
	}

	public class HashMap : Java.Lang.Object
	{
		private readonly Dictionary<object, Java.Lang.Object> _map = new Dictionary<object, Java.Lang.Object>();

		public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
		{
			Java.Lang.Object old;
			_map.TryGetValue(key, out old);
			_map[key] = value;
			return old;
		}

		public Java.Lang.Object Get(Java.Lang.Object key)
		{
			Java.Lang.Object value;
			return _map.TryGetValue(key, out value) ? value : null;
		}
	}
}

namespace Java.Nio
{
	public abstract class Buffer : Java.Lang.Object
	{
		internal byte[] Data;
		internal int Position;

		public Buffer Rewind()
		{
			Position = 0;
			return this;
		}
	}

	public sealed class ByteBuffer : Buffer
	{
		public static ByteBuffer Allocate(int capacity)
		{
			return new ByteBuffer { Data = new byte[capacity] };
		}

		public ByteBuffer Put(byte[] src)
		{
			Array.Copy(src, 0, Data, Position, src.Length);
			Position += src.Length;
			return this;
		}
	}
}

namespace Java.IO
{
	public sealed class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; private set; }
	}
}
