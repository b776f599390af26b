/*
 * Declares a device abstraction of synchronous calls: identifier, OS, model, app version and FCM
 * token lookups, location and camera permission checks, local notifications and the badge count,
 * notification settings, Facebook login, cookie clearing and an installed-app check.
 */
namespace Wallet.Helpers {
	public interface IDevice
	{
		#region Common methods
		string GetIdentifier ();
		string GetOSVersion();
		string GetDeviceModel();
		string GetFCMToken();
		string GetAppVersion();
		bool OpenAppStore(string urlString);
		void RequestLoginFacebook();
		string FacebookAccessToken();
		bool IsGrantedLocationPermission(); 
		void ShowNotification(string code, string title, string content, int index = 0);
		bool IsGrantedCameraPermission();
		string GetPackageName();
		string getRegion();
		bool GetApplicationNotificationSettings();
		void OpenAppNotificationSettings();

		void SetBadgeNumber(int number);

		void ClearAllCookies();
		bool IsWhatsAppInstalled();
		#endregion
	}
}
