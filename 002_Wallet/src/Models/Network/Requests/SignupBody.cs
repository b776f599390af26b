/*
 * Defines the signup request payloads and the types nested in them. BaseSignupBody holds personal,
 * phone, address, receipt and preference fields. SignupBody sends contact preferences as a list of
 * Interest items, while CustomSignupBody sends them as four booleans under the same key;
 * ExternalSignupBody adds a media code and token on top of SignupBody. Interest also serves as a
 * selectable option: its display text may pack several '|'-separated parts that the Text helpers
 * pick apart, and it can be built from a ListItem or copied from another Interest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wallet.Utils;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class Interest
	{
		/// <summary>
		/// Backing store read by DisplayText and by all three split helpers; it starts as an empty
		/// string.
		/// </summary>
		string name = "";

		[JsonProperty("code")]
		public string Code { get; set; }

		[JsonProperty("displayText")]
		public string DisplayText
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Returns the last '|'-separated part only when there are at least three parts. For
		/// example, "A|B|C" gives "C" and "A|B|C|D" gives "D", while "A|B" or text without '|'
		/// gives "".
		/// </summary>
		public string TextCountryCodeRestrict()
		{
			string[] parts = name.Split('|');

			if (parts.Length >= 3)
			{
				return parts.Last();
			}
			return "";
		}

		/// <summary>
		/// Returns the second part when it exists and is non-empty, otherwise the first. For
		/// example, "A|B" gives "B", "A||C" and "A|" give "A", and text without '|' is returned
		/// whole.
		/// </summary>
		public string TextSplit()
		{
			string[] parts = name.Split('|');

			if (parts.Length >= 2)
			{
				if (!string.IsNullOrEmpty(parts[1]))
				{
					return parts[1];
				}
				return parts[0];
			}
			return name;
		}

		/// <summary>
		/// Returns the first part once the text holds at least one '|', so "A|B" gives "A" and "|B"
		/// gives "". Text without '|' is returned whole.
		/// </summary>
		public string TextCode()
		{
			string[] parts = name.Split('|');

			if (parts.Length >= 2)
			{
				return parts.First();
			}
			return name;
		}

		[JsonProperty("value")]
		public string Value { get; set; }

		[JsonProperty("textColor")]
		public string TextColor { get; set; } = "";

		[JsonProperty("imageUrl")]
		public string ImageUrl { get; set; } = "";

		/// <summary>
		/// Nullable, so "not set" is kept apart from an explicit false.
		/// </summary>
		[JsonProperty("selected")]
		public bool? Checked { get; set; }

		/// <summary>
		/// Compares only Checked, using lifted nullable equality: null against false counts as
		/// changed, and null against null does not. Code, text and value are ignored.
		/// </summary>
		public bool IsChanged(Interest item)
		{
			return Checked != item.Checked;
		}

		/// <summary>
		/// Overwrites this instance's fields with the other item's, so existing references to this
		/// object see the new values; the text goes through DisplayText into name.
		/// </summary>
		public void Copy(Interest item)
		{
			this.Checked = item.Checked;
			this.Code = item.Code;
			this.DisplayText = item.DisplayText;
			this.ImageUrl = item.ImageUrl;
			this.TextColor = item.TextColor;
			this.Value = item.Value;
		}

		public Interest() { }

		/// <summary>
		/// Uses the ListItem's Value as both Code and Value and its Display as the text, and starts
		/// as false rather than null.
		/// </summary>
		public Interest(ListItem item)
		{
			this.Code = item.Value;
			this.DisplayText = item.Display;
			this.Value = item.Value;
			this.Checked = false;
		}
	}

	/// <summary>
	/// Groups a list of Interest options under one ID.
	/// </summary>
	public class CheckBoxGroup
	{
		public string ID { get; set; }
		public List<Interest> Interests { get; set; }
	}

	/// <summary>
	/// Contact channels as four booleans; CustomSignupBody uses this shape in place of SignupBody's
	/// Interest list.
	/// </summary>
	public class ContactPreferences
	{
		[JsonProperty("call")]
		public bool call { get; set; }

		[JsonProperty("email")]
		public bool email { get; set; }

		[JsonProperty("mail")]
		public bool mail { get; set; }

		[JsonProperty("sms")]
		public bool sms { get; set; }
	}

	/// <summary>
	/// A named custom field with display text, a string value and a mandatory flag, sent in
	/// BaseSignupBody's customProperties list.
	/// </summary>
	public class Property
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("displayText")]
		public string DisplayText { get; set; }
		[JsonProperty("value")]
		public string Value { get; set; }
		[JsonProperty("isMandatory")]
		public bool IsMandatory { get; set; }
	}

	/// <summary>
	/// The amount is kept as a string, and the date is a non-nullable DateTime, so an unset date
	/// serializes as DateTime.MinValue.
	/// </summary>
	public class Receipt
	{
		[JsonProperty("receiptNumber")]
		public string ReceiptNumber { get; set; }
		[JsonProperty("transactionAmount")]
		public string TransactionAmount { get; set; }

		[JsonProperty("transactionDate")]
		public DateTime TransactionDate { get; set; }
	}

	public class BaseSignupBody
	{
		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("ic")]
		public string Ic { get; set; }

		[JsonProperty("firstName")]
		public string FirstName { get; set; }

		[JsonProperty("lastName")]
		public string LastName { get; set; }

		[JsonProperty("dob")]
		public DateTime? Dob { get; set; }
		/// <summary>
		/// This has no JsonProperty, so it is serialized under its own name, separately from "dob";
		/// nothing here keeps the two in step.
		/// </summary>
		public string DateOfBirthString { get; set; } = "";

		[JsonProperty("defaultAddress")]
		public string DefaultAddress { get; set; }

		[JsonProperty("homePhone")]
		public string HomePhone { get; set; }

		[JsonProperty("homePhoneCountryCode")]
		public string HomePhoneCountryCode { get; set; }

		[JsonProperty("officePhone")]
		public string OfficePhone { get; set; }

		[JsonProperty("officePhoneCountryCode")]
		public string OfficePhoneCountryCode { get; set; }

		[JsonProperty("mobile")]
		public string Mobile { get; set; }

		[JsonProperty("mobileCountryCode")]
		public string MobileCountryCode { get; set; }

		[JsonProperty("email")]
		public string Email { get; set; }

		[JsonProperty("genderCode")]
		public string GenderCode { get; set; }

		[JsonProperty("stateCode")]
		public string StateCode { get; set; }

		[JsonProperty("nationalityCode")]
		public string NationalityCode { get; set; }

		[JsonProperty("remark")]
		public string Remark { get; set; }

		[JsonProperty("password")]
		public string Password { get; set; }

		[JsonProperty("address1")]
		public string Address1 { get; set; }

		[JsonProperty("address4")]
		public string Address4 { get; set; }

		[JsonProperty("address2")]
		public string Address2 { get; set; }

		[JsonProperty("address3")]
		public string Address3 { get; set; }

		[JsonProperty("promocode")]
		public string PromoCode { get; set; }		

		/// <summary>
		/// The JSON key is "MemberType", not the property name; like "LocationCode" and
		/// "GroupCheckListCustomField", it starts with a capital, unlike the other keys.
		/// </summary>
		[JsonProperty("MemberType")]
		public string MembershipType { get; set; }

		[JsonProperty("referralcode")]
		public string ReferralCode { get; set; }

		[JsonProperty("receipt")]
		public Receipt Receipt { get; set; }

		[JsonProperty("joinLocation")]
		public string JoinLocation { get; set; }

		[JsonProperty("LocationCode")]
		public string LocationCode { get; set; }

		[JsonProperty("dateJoined")]
		public DateTime? DateJoined { get; set; }

		[JsonProperty("interests")]
		public IList<Interest> Interests { get; set; }

		[JsonProperty("customProperties")]
		public IList<Property> Properties { get; set; }

		[JsonProperty("country")]
		public string Country { get; set; }

		[JsonProperty("fbToken")]
		public string FacebookToken { get; set; }

		[JsonProperty("postalCode")]
		public string PostalCode { get; set; }

		[JsonProperty("languagePreference")]
		public string LanguagePreference { get; set; }

		/// <summary>
		/// Age groups reuse Interest, so each carries its own Checked state.
		/// </summary>
		[JsonProperty("ageGroups")]
		public IList<Interest> AgeGroups { get; set; }

		/// <summary>
		/// This is the only list with a default, so it serializes as [] when untouched, while
		/// Interests, Properties and AgeGroups serialize as null.
		/// </summary>
		[JsonProperty("GroupCheckListCustomField")]
		public IList<Interest> GroupCheckListCustomField { get; set; } = new List<Interest>();
	}

	/// <summary>
	/// Sends contact preferences as a list of Interest items.
	/// </summary>
	public class SignupBody : BaseSignupBody
	{
		[JsonProperty("contactPreferences")]
		public IList<Interest> ContactPreferences { get; set; }
	}

	/// <summary>
	/// Uses the same "contactPreferences" key as SignupBody but holds a four-boolean object, so the
	/// two bodies give different JSON shapes for it.
	/// </summary>
	public class CustomSignupBody : BaseSignupBody
	{
		[JsonProperty("contactPreferences")]
		public ContactPreferences ContactPreferences { get; set; }
	}

	/// <summary>
	/// Adds a media code and a token to the list-based SignupBody.
	/// </summary>
	public class ExternalSignupBody : SignupBody
	{
		[JsonProperty("mediaCode")]
		public string MediaCode { set; get; }
		[JsonProperty("token")]
		public string Token { get; set; }
	}
}
