/*
 * One brand as exchanged in JSON: code, name, description, active and enabled flags, and logo URL.
 * Image width and height carry no JSON attribute.
 */
using Newtonsoft.Json;

namespace Wallet.Models
{
	public class BrandInfo
	{
		/// <summary>
		/// Holds the name of the LogoImageUrl property as text, for code that refers to it by name.
		/// </summary>
		public static string LogoImagePropName = "LogoImageUrl";

		public BrandInfo(string _brandCode, string _brandName, string _brandDesc, string _logoImageUrl)
		{
			BrandCode = _brandCode;
			BrandName = _brandName;
			BrandDescription = _brandDesc;
			LogoImageUrl = _logoImageUrl;
		}

		[JsonProperty("brandCode")]
		public string BrandCode { get; set; }

		[JsonProperty("brandName")]
		public string BrandName { get; set; }

		[JsonProperty("brandDescription")]
		public string BrandDescription { get; set; }

		[JsonProperty("active")]
		public bool Active { get; set; }

		[JsonProperty("isEnabled")]
		public bool IsEnabled { get; set; }

		[JsonProperty("logoImageUrl")]
		public string LogoImageUrl { get; set; }

		public double ImageWidth { get; set; }

		public double ImageHeight { get; set; }
	}
}
