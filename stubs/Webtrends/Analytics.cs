// Stand-in for the Webtrends analytics SDK: sends nothing, records each call so a test can see it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Webtrends.Analytics
{
	public class IllegalWebtrendsParameterValueException : Exception
	{
		public IllegalWebtrendsParameterValueException(string message) : base(message) { }
	}

	public static class WebtrendsConfigurator
	{
		public static void ConfigureDC(Context context)
		{
			WebtrendsDataCollector.Instance.Calls.Add("ConfigureDC");
		}
	}

	public class WebtrendsDataCollector
	{
		public class Logger
		{
			public void E(string message, Exception e)
			{
				Console.Error.WriteLine("[webtrends] " + message + " " + e.Message);
			}
		}

		public static WebtrendsDataCollector Instance { get; } = new WebtrendsDataCollector();

		public static Logger Log { get; } = new Logger();

		/// <summary>Every call, in order, as "Name arg".</summary>
		public List<string> Calls { get; } = new List<string>();

		public void SetSessionInfo(Android.Net.Uri uri, Activity activity)
		{
			Calls.Add("SetSessionInfo " + activity.GetType().Name);
		}

		public void OnScreenView(string eventPath, string eventDesc, string eventType, IDictionary<string, string> customData, string contentGroup)
		{
			Check(eventPath);
			Calls.Add("OnScreenView " + eventPath);
		}

		public void OnActivityStart(string activityName, IDictionary<string, string> customData)
		{
			Check(activityName);
			Calls.Add("OnActivityStart " + activityName);
		}

		public void OnActivityEnd(string activityName, IDictionary<string, string> customData)
		{
			Check(activityName);
			Calls.Add("OnActivityEnd " + activityName);
		}

		private static void Check(string value)
		{
			if (string.IsNullOrEmpty(value)) throw new IllegalWebtrendsParameterValueException("empty event name");
		}
	}
}
