/*
 * Represents one member benefit read from JSON, whose image field holds base64 image data rather
 * than a link. GetImage decodes that data into an ImageSource, and GetIssueDate formats the
 * nullable issue date through DateTimeExtension; BenifitViewCell calls both when its binding
 * context changes.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Wallet.Helpers;
using Xamarin.Forms;

namespace Wallet.Scenes.MyBenifits
{
	public class BenifitModel
	{
		[JsonProperty("image")]
		public string Url { get; set; }

		[JsonProperty("benefitName")]
		public string Name { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("issueDate")]
		public DateTime? Date { get; set; }

		[JsonProperty("locationName")]
		public string Address { get; set; }

		[JsonProperty("benefitCode")]
		public string Code { get; set; }

		[JsonProperty("validFrom")]
		public DateTime? ValidFrom { get; set; }

		[JsonProperty("expiryDate")]
		public DateTime? ExpiryDate { get; set; }

		public string GetIssueDate()
		{
			return DateTimeExtension.issuedDayToString(Date);
		}

		/// <summary>
		/// Returns null for a null or empty Url; otherwise decodes it as base64, which throws
		/// FormatException on invalid data, and builds a new MemoryStream over the bytes each time
		/// the source is opened.
		/// </summary>
		public ImageSource GetImage()
		{
			if (string.IsNullOrEmpty(Url))
			{
				return null;
			}
			var base64Data = Url; //extract the base 64 data
			var imageBytes = Convert.FromBase64String(base64Data); //convert base64 data to bytes..

			return ImageSource.FromStream(() => new MemoryStream(imageBytes)); //create a stream based on the byte[]
		}

        /// <summary>
        /// Code, ValidFrom and ExpiryDate are left unset by this constructor.
        /// </summary>
        public BenifitModel(string name, string description, DateTime? date, string address, string url)
		{
			Name = name;
            Description = description;
            Date = date;
            Address = address;
			Url = url;
		}
	}
}
