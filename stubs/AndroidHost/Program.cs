// Stand-in for the phone that runs 001_WalletDroid: starts the app, prints the screen as text, reads commands.
using System;
using System.IO;
using Android.App;
using Android.OS;

namespace AndroidHost
{
	public static class Program
	{
		private const string Help = "commands: tap ID | tap row N | type ID TEXT | pull | away SECONDS | back | show | alarm | notification | quit";

		/// <summary>App data (preferences, files) lives in ANDROID_DATA_DIR, by default a folder in the temp directory.</summary>
		public static int Main(string[] args)
		{
			var dataDir = Environment.GetEnvironmentVariable("ANDROID_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "walletdroid-phone");
			Phone.Start(typeof(Wallet.Droid.LoginActivity).Assembly, dataDir);
			Looper.MainLooper.RunUntilIdle();
			Console.Write(Phone.Describe());
			Console.WriteLine(Help);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0) continue;
				bool ok = true;
				switch (words[0])
				{
					case "tap":
						ok = words.Length > 1 && Phone.Tap(line.Trim().Substring(4).Trim());
						break;
					case "type":
						ok = words.Length > 2 && Phone.Type(words[1], words[2]);
						break;
					case "back":
						Phone.Back();
						break;
					case "away":
						int seconds = 0;
						ok = words.Length > 1 && int.TryParse(words[1], out seconds);
						if (ok) Phone.Away(seconds);
						break;
					case "pull":
						ok = Phone.Pull();
						break;
					case "notification":
						ok = Phone.OpenNotification();
						break;
					case "alarm":
						ok = Phone.FireAlarm();
						break;
					case "show":
						break;
					case "quit":
						return 0;
					default:
						Console.WriteLine(Help);
						continue;
				}
				if (!ok) Console.WriteLine("(nothing to " + words[0] + ": " + line.Trim() + ")");
				Looper.MainLooper.RunUntilIdle();
				Console.Write(Phone.Describe());
				if (Phone.Current == null) return 0;
			}
			return 0;
		}
	}
}
