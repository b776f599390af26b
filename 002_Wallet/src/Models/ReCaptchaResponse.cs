/*
 * Reply of a reCAPTCHA check: success flag, challenge time and APK package name, under snake_case
 * keys.
 */
using Newtonsoft.Json;
using System;

namespace Wallet.Models
{
    public class ReCaptchaResponse
    {
		[JsonProperty("success")]
		public bool Success { get; set; }
		[JsonProperty("challenge_ts")]
		public DateTime Challenge_ts { get; set; }
		[JsonProperty("apk_package_name")]
		public string Apk_package_name { get; set; }
    }
}
