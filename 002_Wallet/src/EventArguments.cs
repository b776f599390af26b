/*
 * Declares delegate types for map pin selection and for remote notifications carrying string
 * key-value data.
 */
namespace Wallet
{
	using System.Collections.Generic;
	using Xamarin.Forms.Maps;

	public delegate void SelectAnnotationHandler(Pin pin);
	public delegate void RemoteNotificationReceived(Dictionary<string, string> userInfo);

}
