/*
 * Models inbox messages read from JSON and adds computed properties for display. Each MessageInfo
 * can carry an action with button text and a list of name/value parameters that
 * GetValueFromParamName searches by name. The computed properties derive shortened text, a
 * formatted date line and image and button visibility from the raw fields, and IsExpand has no
 * explicit JSON name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Wallet.Utils;
using Wallet.Views.Custom;
using Xamarin.Forms;

namespace Wallet.Models
{

	public class MessageInfoActionParam
	{
		public int ID { get; set; }
		[JsonProperty(PropertyName = "name")]
		public string Name { get; set; }
		[JsonProperty(PropertyName = "value")]
		public string Value { get; set; }
	}


	/// <summary>
	/// Message key wraptype.
	/// </summary>
	public class MessageInfo
	{
		[JsonProperty(PropertyName = "id")]
		public string ID { get; set; }       // message id
		[JsonProperty(PropertyName = "title")]
		public string Subject { get; set; }  // subject
		[JsonProperty(PropertyName = "body")]    //message content
		public string Content { get; set; }
		[JsonProperty(PropertyName = "date")]
		public DateTime SendDate { get; set; }
		[JsonProperty(PropertyName = "isRead")]
		public bool IsRead { get; set; }      // message has read 
		[JsonProperty(PropertyName = "image")]
		public string Image { get; set; }
		[JsonProperty(PropertyName = "action")]
		public string Action { get; set; }
		[JsonProperty(PropertyName = "actionText")]
		public string ActionText { get; set; }
		[JsonProperty(PropertyName = "actionParams")]
		public IList<MessageInfoActionParam> ActionParams { get; set; }

		/// <summary>
		/// Returns the Value of the first parameter whose Name matches exactly, or an empty string
		/// when none matches or that Value is null; ActionParams must be non-null, since Where
		/// throws on null.
		/// </summary>
		public string GetValueFromParamName(string name)
		{
			var param = ActionParams.Where(i => i.Name == name).FirstOrDefault();
			return param?.Value ?? "";
		}

		/// <summary>
		/// Content of 100 or more characters is cut to its first 100 with " ..." appended, so 150
		/// characters give 100 plus the suffix and exactly 100 also gets the suffix; Content must
		/// be non-null.
		/// </summary>
		public string ContentShort
		{
			get
			{
				if (this.Content.Length >= 100)
				{
					return this.Content.Substring(0, 100) + " ...";
				}
				return this.Content;
			}
		}

		public string ContentFull
		{
			get
			{
				return this.Content;
			}
		}

		/// <summary>
		/// Starts with a space and three CRLF pairs, then the date as month/day/year, five spaces
		/// and 24-hour hours and minutes.
		/// </summary>
		public string ContentSendDate
		{
			get
			{
				return " \r\n\r\n\r\n" + this.SendDate.ToString("MM/dd/yyyy     HH:mm");
			}
		}

		public bool IsExpand { get; set; }

		public bool IsShowImage
		{
			get
			{
				return !string.IsNullOrEmpty(Image);
			}
		}

		/// <summary>
		/// True only when both Action and ActionText are non-empty.
		/// </summary>
		public bool IsShowButton
		{
			get
			{
				return !string.IsNullOrEmpty(Action) && !string.IsNullOrEmpty(ActionText);
			}
		}
	}
}
