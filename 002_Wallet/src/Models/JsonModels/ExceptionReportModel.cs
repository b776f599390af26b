/*
 * Holds one error report that is serialized to JSON with keys equal to the property names. The
 * constructor reads the device name, platform and OS version from Xamarin.Essentials DeviceInfo,
 * and the device ID, app version and package name from the Hardware helper. It sets every other
 * text field to an empty string, so callers fill in only the request, response, exception and
 * email details that apply.
 */
using Xamarin.Essentials;
using Wallet.Helpers;
using Newtonsoft.Json;

namespace Wallet.Models.JsonModels
{
    public class ExceptionReportModel 
    {
		[JsonProperty("DeviceName")]
		public string DeviceName { get; set; }
		[JsonProperty("DeviceId")]
		public string DeviceId { get; set; }
		[JsonProperty("OsType")]
		public string OsType { get; set; }
		[JsonProperty("OsVersion")]
		public string OsVersion { get; set; }
		[JsonProperty("VersionNumber")]
		public string VersionNumber { get; set; }
		[JsonProperty("RequestApi")]
		public string RequestApi { get; set; }
		[JsonProperty("ResponseApi")]
		public string ResponseApi { get; set; }
		[JsonProperty("BodyApi")]
		public string BodyApi { get; set; }
		[JsonProperty("ExceptionMessage")]
		public string ExceptionMessage { get; set; }
		[JsonProperty("StackTrace")]
		public string StackTrace { get; set; }
		[JsonProperty("PackageName")]
		public string PackageName { get; set; }
		[JsonProperty("Email")]
		public string Email { get; set; }

		/// <summary>
		/// This is a string, not a DateTime, so its format is whatever the caller writes into it.
		/// </summary>
		[JsonProperty("CreatedDate")]
		public string CreatedDate { get; set; }
        
        /// <summary>
        /// Text fields start as "" rather than null, so a report sent before they are filled
        /// carries empty strings for those keys.
        /// </summary>
        public ExceptionReportModel()
        {
			this.DeviceName = DeviceInfo.Name;
			this.DeviceId = Hardware.DeviceId;
			this.OsType = DeviceInfo.Platform.ToString();
            this.OsVersion = DeviceInfo.VersionString;
            this.VersionNumber = Hardware.GetAppVersion();
			this.PackageName = Hardware.GetPackageName();
            this.RequestApi = string.Empty;
            this.ResponseApi = string.Empty;
            this.BodyApi = string.Empty;
            this.ExceptionMessage = string.Empty;
            this.StackTrace = string.Empty;
            Email = string.Empty;
            CreatedDate = string.Empty;
        }
    }
}
