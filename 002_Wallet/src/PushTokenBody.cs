/*
 * Push registration data sent with login. The constructor copies the FCM token from app settings
 * and the device id, model and OS version from Helpers.Hardware, and fixes DeviceOS to "FCM". All
 * values are those present when the body is built.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class PushTokenBody
    {
        [JsonProperty("pushToken")]
        public string Token { get; set; }

        [JsonProperty("deviceIdentifier")]
        public string DeviceIdentifier { get; set; }

        [JsonProperty("deviceInfo")]
        public string DeviceInfo { get; set; }

        [JsonProperty("deviceOS")]
        public string DeviceOS { get; set; }

        [JsonProperty("deviceOSVersion")]
        public string DeviceOSVersion { get; set; }

        public PushTokenBody()
        {
            this.Token = App.Instance.AppSettings.FcmToken;
            this.DeviceIdentifier = Helpers.Hardware.DeviceId;
            this.DeviceInfo = Helpers.Hardware.DeviceModel;
            this.DeviceOS = "FCM";//FCM PNS
            this.DeviceOSVersion = Helpers.Hardware.DeviceOSVersion;
        }
    }
}
