namespace Wallet
{
	/// <summary>
	/// Build-time settings for the backend, deep links, store links and messaging permissions.
	/// These are const, so their values are compiled into every assembly that reads them, and a
	/// change needs those assemblies rebuilt.
	/// </summary>
	public class GlobalEnv
	{
		/// <summary>
		/// Subversion VERSION CODE
		/// </summary>
		public const string CONSTANTS_SVN_VERSIONCODE = "50095";

		/// <summary>
		/// DeepLink SCHEME
		/// </summary>
		public const string CONSTANTS_DEEPLINK_SCHEME = "tap";

		/// <summary>
		/// DeepLink HOST
		/// </summary>
		public const string CONSTANTS_DEEPLINK_HOST = "deeplinking";

		/// <summary>
		/// VELRIDEX STORE LINK (Android)
		/// </summary>
		public const string CONSTANTS_LINKSTORE_ANDROID = "market://details?id=com.velridex.calverio";

		/// <summary>
		/// VELRIDEX STORE LINK (iOS)
		/// </summary>
		public const string CONSTANTS_LINKSTORE_IOS = "itms-apps://itunes.apple.com/app/id0000000000";

		/// <summary>
		/// VELRIDEXAPI URL
		/// </summary>
		public const string CONSTANTS_MOBILEAPI_BASEURL = "https://mobileapi.loyalty.example/MobileApi";

		/// <summary>
		/// Personnalized Key
		/// </summary>
		public const string CONSTANTS_MOBILEAPI_SVCAUTH = "YOUR_SVC_AUTH_KEY";

		/// <summary>
		/// LOCATION SERVICE
		/// </summary>
		public const bool CONSTANTS_MUSTFETCHLOCATION_WHENAPPSTART = true;

		/// <summary>
		/// RECAPTCHA APIKEY (Android)
		/// </summary>
		public const string CONSTANTS_RECAPTCHA_SITEKEY_ANDROID = "";
		public const string CONSTANTS_RECAPTCHA_SECRETKEY_ANDROID = "";


		/// <summary>
		/// RECAPTCHA APIKEY (iOS)
		/// </summary>
		public const string CONSTANTS_RECAPTCHA_SITEKEY_IOS = "";
		public const string CONSTANTS_RECAPTCHA_SECRETKEY_IOS = "";

		/// <summary>
		/// FCM SERVICES
		/// </summary>
		public const string CONSTANTS_PERMISSION_FCMSERVICE_IID = "com.velridex.calverio.iidservice.permission";
		/// <summary>
		/// Both permission names start with the same package id as the Android store link above.
		/// </summary>
		public const string CONSTANTS_PERMISSION_FCMSERVICE_MESSAGING = "com.velridex.calverio.messagingservice.permission";
	}
}
