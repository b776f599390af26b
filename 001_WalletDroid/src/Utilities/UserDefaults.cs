/*
 * Stores small user values in one private shared-preferences file: introduction seen, email,
 * device ID, first run done and logged in. The preferences object and a single editor are created
 * lazily and kept in static fields. Each setter writes one key and commits synchronously.
 * RunLogoutTasks clears the login flag and email, and passes null to the ticket state manager's
 * email monitoring.
 */
using Android.App;
using Android.Content;
using Wallet.Core.Interfaces;
using Json = Wallet.Core.Json;
using Wallet.Core.Utilities;

namespace Wallet.Droid.Utilities
{
    public static class UserDefaults
    {
        private const string KeyIntroduction = "Introduction";
        private const string KeyEmail = "email";
        private const string KeyDeviceId = "deviceID";
        private const string KeyFirstRunDone = "firstRunDone";
        private const string KeyLoggedIn = "loggedIn";
        private const string SharedPrefName = "UserDefaults";

		static ISharedPreferences _prefs;
        static ISharedPreferences Prefs
        {
			get{
				// Uses the application context, so no activity has to be alive.
				return _prefs ?? (_prefs = global::Android.App.Application.Context.GetSharedPreferences (SharedPrefName, FileCreationMode.Private));
        	}
		}
		/// <summary>
		/// One editor is shared by every setter, and each setter commits before returning.
		/// </summary>
		static ISharedPreferencesEditor _editor;
		static ISharedPreferencesEditor Editor{
			get
			{ 
				return _editor ?? (_editor = Prefs.Edit());
			}
		}
        public static void UserHasSeenIntroductionView()
        {
			var editor = Editor;
			editor.PutInt(KeyIntroduction, 1);
			editor.Commit();
        }

        /// <summary>
        /// Returns 1 once the introduction has been marked seen, otherwise 0.
        /// </summary>
        public static int HasUserSeenIntroductionView()
        {
			var prefs = Prefs;
			return prefs.GetInt(KeyIntroduction, 0);
        }

        public static string GetUsersEmail()
        {
			var prefs = Prefs;
			// An empty string comes back when no email is stored.
			return prefs.GetString (KeyEmail, "");
        }

        public static void SaveUsersEmail(string email)
        {
			var editor = Editor;
			editor.PutString(KeyEmail, email);
			editor.Commit();
        }

        public static string GetUsersDeviceId()
        {
			var prefs = Prefs;
			return prefs.GetString (KeyDeviceId, "");
        }

        public static void SaveUsersDeviceId(string input)
        {
			var editor = Editor;
			editor.PutString(KeyDeviceId, input);
			editor.Commit();
        }

        public static bool IsFirstRunDone()
        {
			var prefs = Prefs;
			return prefs.GetBoolean(KeyFirstRunDone, false);
        }

        public static void SaveFirstRun()
        {
			var editor = Editor;
			editor.PutBoolean(KeyFirstRunDone, true);
			editor.Commit();
        }

        public static void UserLoggedIn(bool input)
        {
			var editor = Editor;
			editor.PutBoolean(KeyLoggedIn, input);
			editor.Commit();
        }


        public static bool IsUserLoggedIn()
        {
            var prefs = Prefs;
			return prefs.GetBoolean(KeyLoggedIn, false);
        }

        public static void RunLogoutTasks()
        {
            UserLoggedIn(false);
            // In Android, putting a null string removes the key, so GetUsersEmail then returns the
            // empty default.
            SaveUsersEmail(null);
            
			TicketStateManager.Instance.MonitorEmail(null);
        }
    }
}
