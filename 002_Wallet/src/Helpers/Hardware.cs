/*
 * Exposes device facts and native actions through a static facade over the platform IDevice
 * service, and compares dotted version strings. The IDevice instance is resolved once through the
 * Xamarin.Forms DependencyService and cached, and most members forward to it. Version strings are
 * parsed into major, minor and revision numbers and compared in that order. CheckSystemVersion
 * uses this to compare the device OS version with a given minimum.
 */
using System;
using System.Globalization;
using Wallet.Helpers;

using Xamarin.Forms;

namespace Wallet.Helpers
{
	public class Hardware
	{
        public struct VersionString
        {
            public int Major;
            public int Minor;
            public int Revision;

            /// <summary>
            /// Splits on dots and reads up to three integers with the invariant culture. A part
            /// that fails to parse stays 0, parts after the third are ignored, and "2" becomes
            /// 2.0.0. Null or empty input throws ArgumentException.
            /// </summary>
            public VersionString(string versionString)
            {
                Major = Minor = Revision = 0;
                if (string.IsNullOrEmpty(versionString))
                {
                    throw new ArgumentException();
                }
                char[] charSeparators = new char[] { '.' };
                string[] result = versionString.Split(charSeparators);
                if (result.Length > 0)
                {
                    Int32.TryParse(result[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out Major);
                }
                if (result.Length > 1)
                {
                    Int32.TryParse(result[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out Minor);
                }
                if (result.Length > 2)
                {
                    Int32.TryParse(result[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out Revision);
                }
            }
        }

		/// <summary>
		/// Cache behind DeviceNative. It stays null until the first read of that property.
		/// </summary>
		public static IDevice deviceNative;

		public static IDevice DeviceNative {
			get {
				if (deviceNative == null) {
					deviceNative = DependencyService.Get< IDevice > ();
				}
				return deviceNative;
			}
		}
		public static string DeviceId {
			get{ return DeviceNative.GetIdentifier(); }
		}

		public static string DeviceModel {
			get{ return DeviceNative.GetDeviceModel(); }		
		}
		public static string DeviceOSVersion {
			get { return DeviceNative.GetOSVersion(); }		
		}
        /// <summary>
        /// Returns -1, 0 or 1, comparing parts as numbers: "1.10" against "1.9" gives 1 at the
        /// minor part, and "1.2" against "1.2.0" gives 0. Null or empty input throws from the
        /// VersionString constructor.
        /// </summary>
        public static int CheckVersion(string versionA, string versionB)
        {
            VersionString left = new VersionString(versionA);
            VersionString right = new VersionString(versionB);
            if (left.Major < right.Major) return -1;
			if (left.Major > right.Major) return 1;
			if (left.Minor < right.Minor) return -1;
			if (left.Minor > right.Minor) return 1;
			if (left.Revision < right.Revision) return -1;
			if (left.Revision > right.Revision) return 1;
			return 0;
        }

        /// <summary>
        /// True when the device OS version is equal to or newer than versionString.
        /// </summary>
        public static bool CheckSystemVersion(string versionString)
        {
            return CheckVersion(DeviceOSVersion, versionString) >= 0;
        }


		public static string GetAppVersion()
		{
            var version = DeviceNative.GetAppVersion();
            // The native app version is returned with a fixed ".50095" appended.
            return version + ".50095";
		}

		public static string DeviceFCMToken
		{
			get { return DeviceNative.GetFCMToken(); }
		}


        public static bool OpenAppStore(string urlString)
        {
            return DeviceNative.OpenAppStore(urlString);
        }

		public static void RequestLoginFacebook()
		{
			DeviceNative.RequestLoginFacebook();
		}
		public static string FacebookAccessToken
		{
			get{
                return DeviceNative.FacebookAccessToken();
			}
		}
        public  static bool IsGrantedLocationPermission(Action<Boolean> action = null)
        {
            // The callback is stored on the shared App instance before the native check and
            // replaces any earlier one, even when it is null.
            App.Instance.PermisstionCallBack = action;
            return DeviceNative.IsGrantedLocationPermission();
        }
        public static bool IsGrantedCameraPermission(Action<Boolean> action = null)
        {
            App.Instance.PermisstionCallBack = action;
            return DeviceNative.IsGrantedCameraPermission();
        }
        public static void ShowNotification(string code, string title, string content, int index = 0)
        {
            DeviceNative.ShowNotification(code, title, content, index);
        }

		public static string GetPackageName()
		{
			// Resolves IDevice again instead of using the cached DeviceNative.
			return DependencyService.Get<IDevice>().GetPackageName();
		}

        public static void SetBadgeNumber(int number)
        {
            DeviceNative.SetBadgeNumber(number);
        }
        public static void ClearAllCookies()
        {
            DeviceNative.ClearAllCookies();
        }
        public static bool IsWhatsAppInstalled()
        {
            return DeviceNative.IsWhatsAppInstalled();
        }
    }
}
