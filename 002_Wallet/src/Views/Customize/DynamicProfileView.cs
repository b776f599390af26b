/*
 * Builds a profile-editing form from the field definitions in App.Instance.ProfileFields and moves
 * data both ways between that form and a ProfileResponse. The constructor lays the fields out
 * through LayoutHelper, keeps one ControlContainer per field in controls, and applies a cached
 * profile if one exists. GetProfileFinished copies a profile into the controls, using each
 * control's API field name as a reflected property name. CreateUpdateProfileBody walks the same
 * controls the other way, writing their values back into that profile object for the update
 * request. profileInfoResponse is the state the two share, and popups, loading screens and errors
 * are all forwarded to the parent MyProfilePage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

using Xamarin.Forms;

using Wallet.Helpers;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.MyProfile;
using Wallet.ViewModels;
using Wallet.ViewModels.Customize;
using Wallet.Views.Base;
using Wallet.Views.Custom;
using Wallet.Views.CustomControl;
using Wallet.Views.CustomLayout;
using Wallet.Views.ViewCells;

namespace Wallet.Views.Customize
{
	public class DynamicProfileView: BaseProfileView, IProfileView, IHeaderBasePageView, MvvmView
	{
		/// <summary>
		/// Field definitions taken from the app instance; the constructor changes these same
		/// objects by giving password fields an extraCommand.
		/// </summary>
		private IList<DynamicForm> formFields;
		/// <summary>
		/// Host page for every forwarded popup, loading and error call; the overrides use ?. so a
		/// null parent makes them do nothing.
		/// </summary>
		private MyProfilePage parentPage;
		private DynamicProfileViewModel viewModel;

		private CustomErrorLayout errorLayout;
		private ScrollView scroll;
		/// <summary>
		/// One container per built field, handed to LayoutHelper.BuildUIElements and then read by
		/// the fill, collect, validate and country-update methods.
		/// </summary>
		private List<ControlContainer> controls = new List<ControlContainer>();
		/// <summary>
		/// Profile last passed to GetProfileFinished; CreateUpdateProfileBody writes edits into
		/// this same object, and CreateSendFeedbackBody reads from it.
		/// </summary>
		private ProfileResponse profileInfoResponse;
		/// <summary>
		/// Runs after a successful update in place of the success popup; it is set only on the OK
		/// path of the save reminder and cleared on each Appearing.
		/// </summary>
		private Action redirectAfterUpdate;

		/// <summary>
		/// Value of the LanguagePreference picker, captured while the update body is built and
		/// compared with the current language once the update finishes.
		/// </summary>
		private string selectedLanguageCode;
		/// <summary>
		/// Page key passed to CustomLabel and the layout helpers to resolve page-specific text and
		/// settings.
		/// </summary>
		private string pageID = "";

		/// <summary>
		/// Views returned by the layout helper; GetProfileFinished can remove one and rebuild the
		/// scroll from what remains.
		/// </summary>
		List<View> formViews;

		/// <summary>
		/// Order matters: the view model is wired first, then fields are decorated and laid out,
		/// and only then is a cached profile applied, because GetProfileFinished reads controls,
		/// formViews and scroll.
		/// </summary>
		public DynamicProfileView (MyProfilePage parent,string pageId) : base (null) {
			pageID = pageId;
			parentPage = parent;
			viewModel = new DynamicProfileViewModel ();
			viewModel.View = this;
			formFields = App.Instance.ProfileFields;

			//fill attribute value into extra command use instead of PasswordCriteria, please refer in ControlContainer
			foreach(var form in formFields){
				if (form.DisplayType == DisplayType.Password) {
					// The command ignores its parameter and shows the password criteria message
					// with no callbacks.
					form.extraCommand = new Command (obj => {
						ShowPopupMessage(Message.PasswordCriteria, null, null);
					});
				}
			}

			errorLayout = new CustomErrorLayout ();

			// Handed to the layout builder; each time it fires, the whole profile is sent through
			// viewModel.UpdateProfileInfo.
			var updateChanged = new EventHandler ((sender, ea) => {
				viewModel.UpdateProfileInfo ();
			});

			// Dispatches on an exact, case-sensitive view id: the contact preferences box opens an
			// FAQ page through the view model, the terms check box opens a terms page through the
			// parent, and any other id does nothing. EnteredProfileViewChildPage is set before
			// opening and cleared again in Appearing.
			Action<string,string> onLinkClicked = async delegate(string viewId, string htmlContent){
				if (string.Compare ("ContactPreferencesBox", viewId) == 0) {
					App.Instance.EnteredProfileViewChildPage = true;
					await viewModel.OpenPageAsync(new MembershipFAQPage{ HtmlContent = htmlContent });
				}
				else if (string.Compare ("TncCheckBox", viewId) == 0){
					App.Instance.EnteredProfileViewChildPage = true;
					await parentPage.OpenPageAsync (new TermAndConditionPage{ HtmlContent = htmlContent});
				}
			};
			// Shows a confirmation popup built from page-specific labels; confirming calls
			// RequestDeleteAccount, cancelling does nothing.
			Action contactUsLinkTapped = () => {
                var popupTitle = new CustomLabel("ContactUsLink_Popup_Header", pageId).Text;
                var popupMessage = new CustomLabel("ContactUsLink_Popup_Description", pageId).Text;
                var okString = new CustomLabel("ContactUsLink_Popup_ButtonConfirm", pageId).Text;
                var cancelString = new CustomLabel("ContactUsLink_Popup_ButtonCancel", pageId).Text;

                ShowPopupMessage(popupMessage,
                                 () => { viewModel.RequestDeleteAccount(); },
                                 () => { },
                                 okString,
                                 cancelString,
                                 popupTitle);
			};
            // These layouts are not added to the view here; only their IsVisible values are passed
            // to the builder as on/off switches.
            var contactConsentBox = new CustomStackLayout("ContactConsent_ShowCheckBox",pageId);
			var contactUsLinkConfirmPopupBox = new CustomStackLayout("ContactUsLink_ShowAsPopupConfirm", pageID);
			// UpdateStateField is handed to the builder as a callback that takes a country code.
			formViews = LayoutHelper.BuildUIElements (formFields, errorLayout, controls, pageId, null, null, updateChanged, null, App.Instance.SignUpContent, onLinkClicked, false, false,contactConsentBox.IsVisible,contactUsLinkConfirmPopupBox.IsVisible,contactUsLinkTapped, UpdateStateField);

			scroll = UserEntryCell.BuildProfileFormNonCreateLayoutError (formViews, errorLayout, "ProfileContainer",pageId);

			// Without a cached "ProfileInfo" entry the fields stay empty until Appearing loads the
			// profile.
			var info = WalletExtension.GetMemCachedDataFromKey ("ProfileInfo") as ProfileResponse;
			if (info != null) {
				GetProfileFinished (info);
			}

			Content = scroll;
		}

		/// <summary>
		/// Refreshes country-dependent controls for a newly chosen country. A StateCode select gets
		/// the states of that country and reselects the saved state if it is present. A
		/// MarketAdGroup box has its contact options rebuilt from the consent settings for that
		/// country.
		/// </summary>
		private void UpdateStateField(string countryCode) {
			foreach (var item in controls) {
				string apiFieldName = item.APIFieldName;
				if(!string.IsNullOrEmpty(item.APIFieldName)) {
					if ((item.APIFieldName.Contains(","))) {
						// Only the first part names the property, e.g. "StateCode,Extra" is
						// handled as "StateCode".
						apiFieldName = item.APIFieldName.Split(',').First();
					}
					var displayType = item.DisplayType;
					switch(displayType){
						case DisplayType.Select:
							var picker = item.Subviews["picker1"] as CustomCountryPicker;
							var labelPicker = item.Subviews["label1"] as CustomLabel;
							if(apiFieldName.Equals("StateCode")) {

								var originalData = App.Instance.AppSettings.MobileSettings.GetStateFromCountryCode(countryCode, item.FormObject.RegEx);
								// CreateUpdateProfileBody maps the picker's display text back to a
								// value through ListLookupData, so that list has to match the new
								// picker items.
								item.FormObject.ListLookupData = originalData; //Set data to sync when choose country field

								// Each display text maps to a two-item list of "" and the state
								// value, with null display or value turned into "". A repeated
								// display text would make Dictionary.Add throw.
								var data = new Dictionary<string, IList<string>>();
								foreach (var state in originalData) {
									data.Add(state.Display ?? "",new List<string>{"",state.Value ?? ""});
								}

								picker.UpdateDataSource(data);

								// The saved state is reselected only when the profile has a
								// StateCode and the new list contains it.
								var stateCode = profileInfoResponse?.StateCode;
								if(!string.IsNullOrEmpty(stateCode)) {
									var found = 

										item.FormObject.ListLookupData.Where( x => x.Value == stateCode).FirstOrDefault();
									if (found.Value != null) {
										picker.SelectedItem = found.Display;
										labelPicker.Text = found.Display;
									}
								}
							}
							break;
						case DisplayType.MarketAdGroup:
							var view = item.Container as MarketAdBoxView;

							// Either config flag switches to grouped interest options; otherwise
							// plain string contact types are used, in both cases under the
							// "MyAccountPage" key.
							if (App.Instance.appConfig.IsSignUpGroupShow|| App.Instance.appConfig.IsSignUpGroupTabShow)
							{
								view.ContactPreferencesView.BuildContactOptions<ContactInterestGroup>(
									App.Instance.SignUpContent?.ContactConsent?.GetContact3rdTypeFromCountryCode(countryCode),
                                    "MyAccountPage");
							}
							else
							{
								view.ContactPreferencesView.BuildContactOptions<string>(
									App.Instance.SignUpContent?.ContactConsent?.GetContactTypeFromCountryCode(countryCode),
                                    "MyAccountPage");
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns null when all three entries are blank, meaning no password change. The confirm
		/// entry only takes part in that blank check and is not sent. Values are trimmed and a
		/// missing entry becomes "", e.g. current "abc " with the others blank gives OldPassword
		/// "abc" and Password "".
		/// </summary>
		public ChangePasswordBody GetChangePasswordBody ()
		{
			var currentPassword = (WalletExtension.EntryById(controls, "CurrentPasswordEntry", "entry1") as Entry)?.Text;
			var newPassword = (WalletExtension.EntryById(controls, "PasswordEntry", "entry1") as Entry)?.Text;
			var confirmPassword = (WalletExtension.EntryById(controls, "PasswordConfirm", "entry1") as Entry)?.Text;

			if (string.IsNullOrWhiteSpace(currentPassword) && string.IsNullOrWhiteSpace(newPassword) && string.IsNullOrWhiteSpace(confirmPassword)) {
				return null;
			}

			return new ChangePasswordBody {
				OldPassword = currentPassword?.Trim() ?? "",
				Password = newPassword?.Trim() ?? ""
			};
		}

		/// <summary>
		/// Asks the parent to load the "ProfileInfo" data through the view model's fetch and finish
		/// methods. It then registers this view as App.Instance.Profile_View and drops any pending
		/// redirect.
		/// </summary>
		public override void Appearing (){
			base.Appearing ();

			App.Instance.EnteredProfileViewChildPage = false;
			parentPage.LoadData<ProfileInfoResponse>("ProfileInfo", () => {
				return viewModel.CallGetProfileServiceAsync();
			}, data => {
				viewModel.FinishLoadData(data);
			});

			App.Instance.Profile_View = this;
			redirectAfterUpdate = null;
		}

		/// <summary>
		/// A control is filled only if the profile's type has a property named by the first part of
		/// its APIFieldName. Only Text and Email read that property's value; the other cases use
		/// typed members of result. Afterwards Profile_HasChange is reset to false, and the form is
		/// rebuilt if a control was dropped.
		/// </summary>
		public void GetProfileFinished (ProfileResponse result){
			ControlContainer changePWBtn = null;
			profileInfoResponse = result;
			foreach (var item in controls) {
				string apiFieldName = item.APIFieldName;
				if (!string.IsNullOrEmpty (item.APIFieldName)) {
					if ((item.APIFieldName.Contains (","))) {
						apiFieldName = item.APIFieldName.Split (',').First ();
					}

					// With a null result, prop is null and every control is skipped, but the
					// change flag is still reset.
					PropertyInfo prop = result?.GetType().GetRuntimeProperty(apiFieldName);

					if (prop != null) {
						var displayType = item.DisplayType;
						switch (displayType) {
						case DisplayType.Text:
						case DisplayType.Email:
							View entryView = null;
							item.Subviews.TryGetValue ("entry1", out entryView);
							var entry1 = entryView as CustomEntryEx;
							if (entry1 == null) {
								break;
							}

							View labeView = null;
							item.Subviews.TryGetValue ("label", out labeView);
							var label = labeView as CustomLabel;
							if (label == null) {
								break;
							}

							entry1.Text = prop.GetValue (result) as string;
							entry1.IsEnabled = !item.FormObject.ReadOnly;
							// Editable entries keep the value; a read-only one is hidden and its
							// label shows the same text instead.
							if (entry1.IsEnabled) {
								break;
							}

							entry1.IsVisible = false;
							label.Text = entry1.Text;
							label.IsVisible = true;
							break;
						case DisplayType.Password:
							// continue moves to the next control, so password entries are never
							// filled from the profile.
							continue;
						case DisplayType.Mobile:
							var mobilePickerView = item.Container as MobilePickerView;
							mobilePickerView.CodePicker.MobileCodeSelected = result.MobileCountryCode;
							mobilePickerView.MobileEntry.Text = result.MobileNumber;
							mobilePickerView.MobileEntry.IsEnabled = !item.FormObject.ReadOnly;
							mobilePickerView.CodeLabel.IsEnabled = !item.FormObject.ReadOnly;
							// A read-only mobile field gets a fixed text color on the code, its
							// entry hidden, and the number shown in a label.
							var isDisable = !mobilePickerView.CodeLabel.IsEnabled;
							if (isDisable) {
								mobilePickerView.CodeLabel.TextColor = Color.FromHex("#b5b5b5");
								mobilePickerView.MobileEntry.IsVisible = !item.FormObject.ReadOnly;
								mobilePickerView.MobileNumberLb.IsVisible = true;
								mobilePickerView.MobileNumberLb.Text = result.MobileNumber;
								mobilePickerView.MobileNumberLb.TextColor = Color.FromHex("#b5b5b5");
							}
							break;
						case DisplayType.Gender:
							var genderView = item.Container as GenderChooserView;
							if (genderView == null) {
								break;
							}
							// An empty gender code clears the selection.
							var gender = result.GenderCode;
							if (!string.IsNullOrEmpty(gender))
							{
								genderView.SelectedValue = gender;
							}
							else
							{
								genderView.SelectedValue = null;
							}
							break;
						case DisplayType.Date:
							var dayView = item.Container as DatePickerBoxView;

							// Tapping follows ReadOnly; the date is set only when Dob has a value.
							dayView.IsTapped = !item.FormObject.ReadOnly;
							if (result.Dob != null && dayView != null) {
								dayView.SetDateOfBirth (result.Dob.Value);
							}
							break;
						case DisplayType.BODMonthYear:
							var monthYearView = item.Container as Custom.BirthdayView;

							monthYearView.IsTapped = !item.FormObject.ReadOnly;
							if (result.Dob != null && monthYearView != null) {

                                // Unlike the Date case, the month-year view gets Dob converted by
                                // UtcToLocalizedDate first.
                                monthYearView.SetDateOfBirth(result.Dob.Value.UtcToLocalizedDate());
							}
							break;
						case DisplayType.MarketAdGroup:
							// This case needs ContactPreferences, which only ProfileInfoResponse
							// carries, so result is cast to it.
							var profileInfoResult = (ProfileInfoResponse)result;
							if (profileInfoResult.ContactPreferences == null) break;
							
							var marketAdView = item.Container as MarketAdBoxView;
							var contactPrefItems = marketAdView.ContactPreferencesView.GetContactPrefItems();

							if (contactPrefItems == null) break;
							var isAgreeMarket = false;

							// If options already exist, PopulateData sets them and returns the
							// agreement state. Otherwise options are built from profile
							// preferences whose codes match a configured contact type, ignoring
							// case and outer spaces (" SMS " matches "sms"). Agreement becomes
							// true if any matched preference is checked.
							if (contactPrefItems.Count > 0)
							{
								isAgreeMarket = marketAdView.ContactPreferencesView.PopulateData(profileInfoResult.ContactPreferences);
							}
							else
							{
								var signUpContactPreferences = App.Instance.SignUpContent?.ContactConsent?.ContactType;
								if (signUpContactPreferences == null) break;
                                
								IList<Interest> interests = new List<Interest>();
								foreach (var cp in profileInfoResult.ContactPreferences)
								{
									foreach (string s in signUpContactPreferences)
									{
										if (cp.Code.Trim().ToLower().Equals(s.Trim().ToLower()))
										{
											interests.Add(cp);
											if (cp.Checked != null && cp.Checked.Value)
												isAgreeMarket = true;
										}
									}
								}
								marketAdView.ContactPreferencesView.BuildContactOptions(interests, "MyAccountPage");
							}
							
							marketAdView.AgreeMarketCheckBox.Checked = isAgreeMarket;
							break;
						case DisplayType.Country:
							// The country is also stored on App.Instance.CountryText.
							App.Instance.CountryText = result.CountryOfResidence;
							var countryView = item.Container as CountryBoxView;
							countryView.PickerCountryNameSelected = result.CountryOfResidence;
							countryView.ControlLayout.IsEnabled = !item.FormObject.ReadOnly;
							var isCountryDisable = !countryView.ControlLayout.IsEnabled;
							if (isCountryDisable) {
								countryView.LblCountry.TextColor = Color.FromHex("#b5b5b5");
							}
							break;
						case DisplayType.MultiSelect:
							var multiView = item.Container as MultiSelectBoxView;
							if (multiView == null) {
								break;
							}

							// An empty Interests list removes its view from formViews and records
							// the control, which is dropped from controls after the loop before
							// the form is rebuilt.
							if (apiFieldName.Equals("Interests")) {
								multiView.ItemsSource = result.Interests;
								if(result.Interests.Count == 0){
									formViews.Remove(multiView);
									changePWBtn = item;
								}
							}else if(apiFieldName.Equals("GroupCheckListCustomField")){
								// Starts from every configured item and copies Checked from the
								// profile entry with the same code; the first match wins.
								var allData = item.ConvertItemsToInterests();
								foreach (var d in allData)
								{
									foreach (var g in result.GroupCheckListCustomField)
									{
										if (d.Code == g.Code)
										{
											d.Checked = g.Checked;
 											break;
										}
									}
								}
								multiView.ItemsSource = allData;
							}
							break;
						case DisplayType.Select:
							var pickerView = item.Subviews["picker1"] as CustomCountryPicker;
							var labelPickerView = item.Subviews["label1"] as CustomLabel;
							// An empty language preference falls back to the "en-US" entry.
							if (apiFieldName.Equals("LanguagePreference")) {

								string langPref = result.LanguagePreference;
								Models.ListItem selected;
								if (!string.IsNullOrEmpty(langPref))
								{
									selected = item.FormObject.ListLookupData.Where(x => x.Value == langPref).FirstOrDefault();
								}
								else
								{
									selected = item.FormObject.ListLookupData.Where(x => x.Value == "en-US").FirstOrDefault();
								}
								var found = selected.Display;
								pickerView.SelectedItem = found;
								labelPickerView.Text = found; //Show only when user not focus in this picker
							}
							else if (apiFieldName.Equals("Title")){
								var titleVal = result.Title;
								if(string.IsNullOrEmpty(titleVal)){
									// With no saved title or gender, the picker goes to index 0
									// and the label shows a fixed placeholder.
									pickerView.SelectedIndex = 0;
									labelPickerView.Text = "Title";
								}else{
									var found = item.FormObject.ListLookupData.Where(x => x.Value == titleVal).FirstOrDefault();
									pickerView.SelectedItem = found.Display;
									labelPickerView.Text = found.Display;
								}

							}else if (apiFieldName.Equals("GenderCode")) {
								var genderVal = result.GenderCode;
								if (string.IsNullOrEmpty(genderVal))
								{
									pickerView.SelectedIndex = 0;
									labelPickerView.Text = "Select";
								}
								else
								{
									var found = item.FormObject.ListLookupData.Where(x => x.Value == genderVal).FirstOrDefault();
									pickerView.SelectedItem = found.Display;
									labelPickerView.Text = found.Display;
								}

							}
							// Applied to every Select field, whichever field name matched above.
							labelPickerView.IsEnabled = !item.FormObject.ReadOnly;
							break;
						}
					}
				}
			}
 
			App.Instance.Profile_HasChange = false;

			// Rebuilding is needed because formViews changed after the scroll was built.
			if (changePWBtn != null) {
				controls.Remove(changePWBtn);
				scroll = UserEntryCell.BuildProfileFormNonCreateLayoutError (formViews, errorLayout, "ProfileContainer",pageID);
				Content = scroll;
			}
		}

		/// <summary>
		/// Reads the last filled profile, so GetProfileFinished must have run first. The name is
		/// first and last name joined by a space; subject, category and comment come from labels
		/// under "MyProfilePage", not pageID.
		/// </summary>
		public IList<SubmitFeedbackField> CreateSendFeedbackBody ()
		{
			var list = new List<SubmitFeedbackField> () {
				new SubmitFeedbackField () { ItemCode = "name", ItemValue = profileInfoResponse.FirstName + " " + profileInfoResponse.LastName },
				new SubmitFeedbackField () { ItemCode = "mobile", ItemValue = profileInfoResponse.MobileNumber },
				new SubmitFeedbackField () { ItemCode = "email", ItemValue = profileInfoResponse.Email },
				new SubmitFeedbackField () { ItemCode = "country", ItemValue = profileInfoResponse.CountryOfResidence },
				new SubmitFeedbackField () { ItemCode = "subject", ItemValue = new CustomLabel("ContactUsLink_PassDefaultSubject", "MyProfilePage").Text },
				new SubmitFeedbackField () { ItemCode = "category", ItemValue = new CustomLabel("ContactUsLink_PassDefaultCategory", "MyProfilePage").Text },
				new SubmitFeedbackField () { ItemCode = "comments", ItemValue = new CustomLabel("ContactUsLink_PassDefaultComment", "MyProfilePage").Text }
			};
			return list;
		}

		/// <summary>
		/// ProfileInfo is the same object last filled, so unedited properties keep their loaded
		/// values; a new ProfileInfoResponse is used when none was loaded. Each control writes into
		/// the reflected property named by its field name. An exception is reported and the loop
		/// moves on, so that field keeps its previous value.
		/// </summary>
		public UpdateProfileBody CreateUpdateProfileBody ()
		{
			var body = new UpdateProfileBody () { ProfileToken = App.Instance.AppSettings.Token, ProfileInfo = profileInfoResponse };
			if (body.ProfileInfo == null) {
				body.ProfileInfo = new ProfileInfoResponse ();
			}

			foreach (var item in controls) {
				string apiFieldName = item.APIFieldName;
				if (!string.IsNullOrEmpty (item.APIFieldName)) {
					if ((item.APIFieldName.Contains (","))) {
						apiFieldName = item.APIFieldName.Split (',').First ();
					}

                    Type type = body.ProfileInfo.GetType();
					PropertyInfo prop = type.GetRuntimeProperty(apiFieldName);

					if (prop != null) {
						try {
							var displayType = item.DisplayType;
							switch (displayType) {
							case DisplayType.Text:
							case DisplayType.Email:
							case DisplayType.Password:
								View entryView = null;
								item.Subviews.TryGetValue ("entry1", out entryView);
								var entry1 = entryView as CustomEntryEx;
								if (entry1 == null) {
									break;
								}

									// Password entries are written here even though
									// GetProfileFinished never fills them.
									prop.SetValue (body.ProfileInfo, entry1.Text);
								break;
							case DisplayType.Mobile:
								var mobileView = item.Container as MobilePickerView;

								 string mobileCode = mobileView?.CodePicker.Value;
								 string mobileText = mobileView?.MobileEntry?.Text;
								if (mobileView == null) {
									break;
								}

								// The first part of APIFieldName names the code property and the
								// last names the number property, e.g.
								// "MobileCountryCode,MobileNumber". A null code or number leaves
								// that property unchanged.
								var mobilePhoneProp = type.GetRuntimeProperty(item.APIFieldName.Split(',').Last());

								if (mobileCode != null)
                                        prop.SetValue(body.ProfileInfo, mobileCode);
								if (mobileText != null)
                                        mobilePhoneProp.SetValue(body.ProfileInfo, mobileText);
								break;
							case DisplayType.BODMonthYear:
								var monthYearView = item.Container as Custom.BirthdayView;

								 string monthText = monthYearView?.MonthPicker.Value;
								 string yearText = monthYearView?.YearPicker?.Value;
								if (monthYearView == null) {
									break;
								}
								var culture = new System.Globalization.CultureInfo("en-US");
								// Builds month/01/year and parses it as en-US, e.g. month "3" and
								// year "1990" give 1 March 1990.
								prop.SetValue (body.ProfileInfo, DateTime.Parse(monthText + "/01/" + yearText, culture));
								break;
							case DisplayType.Gender:
								var genderLayout = item.Container as GenderChooserView;
								if (genderLayout == null)
								{
									break;
								}
								var value = genderLayout.SelectedValue;
								prop.SetValue(body.ProfileInfo, value);
								break;
							case DisplayType.Date:
								var dayView = item.Container as DatePickerBoxView;
								if (dayView == null) {
									break;
								}
								// The date is written only when the user has picked one.
								if (dayView.IsDateSelected) {
									prop.SetValue (body.ProfileInfo, dayView.Picker.Date);
								}
								break;
							case DisplayType.Country:

								var countryView = item.Container as CountryBoxView;
								string countryCode = countryView.PickerText;
								if (countryView == null || countryCode == null) {
									break;
								}
								prop.SetValue (body.ProfileInfo, countryCode);
								break;
							case DisplayType.MarketAdGroup:
								var view = item.Container as MarketAdBoxView;

								ContactPreferencesView contactView = view?.ContactPreferencesView;
								var contacts = new List<Interest>();

								// Each option becomes an Interest whose code falls back to the
								// option's name when it has none.
								foreach (ContactPrefItem cpItem in contactView.GetContactPrefItems()){
									var code = cpItem.Code ?? cpItem.Name;
									contacts.Add(new Interest(){Code = code, DisplayText = cpItem.Name, Checked = cpItem.Checked});
								}
								prop.SetValue(body.ProfileInfo, contacts);
								var agreeAd = view.AgreeAd;
								break;
							case DisplayType.MultiSelect:
								var multiView = item.Container as MultiSelectBoxView;
								var items1 = multiView?.ItemsSource as System.Collections.IEnumerable;
								if (items1 != null){
									if (apiFieldName.Equals("Interests")){
										prop.SetValue(body.ProfileInfo, items1);
									}else if (apiFieldName.Equals("GroupCheckListCustomField"))
									{
										// Copies checked states only into profile entries with a
										// matching code; items not already in the profile list are
										// ignored.
										foreach (var pItem in items1 as List<Interest>)
										{
											foreach (var b in body.ProfileInfo.GroupCheckListCustomField)
											{
												if (pItem.Code == b.Code)
												{
													b.Checked = pItem.Checked;
 													break;
												}
											}
										}
									}

								}
								break;
							case DisplayType.Select:
								var pickerView = item.Subviews["picker1"] as CustomCountryPicker;
								object o = pickerView.SelectedItem;
								// The picker's display text is mapped back to its value through
								// ListLookupData; for LanguagePreference that value is also kept
								// for UpdateProfileFinished.
								var selectedSetection = item.FormObject.ListLookupData.Where(x => x.Display == (string)o).FirstOrDefault();
								prop.SetValue(body.ProfileInfo, selectedSetection.Value);
								if (apiFieldName.Equals("LanguagePreference")){
									selectedLanguageCode = selectedSetection.Value;
								}
								break;
							}
						}catch (Exception e) {
							App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
							App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
							App.Instance.SendExceptionReport();
						}
					}
				}
			}

			return body;
		}

		/// <summary>
		/// OK stores the redirect and starts the update, so the redirect runs only after
		/// UpdateProfileFinished. Cancel discards the edits by clearing Profile_View and the change
		/// flag, then redirects at once.
		/// </summary>
		public void ProcessSaveUnchanged (Action redirect)
		{
			ShowPopupMessage (Message.SaveProfileRemind, () => {
				redirectAfterUpdate = redirect;
				viewModel.UpdateProfileInfo ();
			}, () => {
				App.Instance.Profile_View = null;
				App.Instance.Profile_HasChange = false;
				// to other pages
				if (redirect != null) {
					redirect ();
				}
			});
		}

	
		public void ShowLoading (bool isShow, String msg = null)
		{
			// A blank message is replaced by the default updating message.
			ShowLoadingScreen (isShow, string.IsNullOrWhiteSpace(msg) ? Message.ProfileUpdatingDefaultMsg : msg);
		}

		public void UpdatePasswordFinished ()
		{
		}

		/// <summary>
		/// True if any Select field is bound to LanguagePreference; UpdateProfileFinished offers a
		/// reload only in that case.
		/// </summary>
		private bool FormFieldsContainsLanguageField(){

			foreach (var form in formFields) {
 				if (form.DisplayType == DisplayType.Select && form.APIFieldName.Equals("LanguagePreference")) {
					return true;
				}
			}
			return false;
		}

		public void RequestDeleteAccountFinished()
		{
			var popupTitle = new CustomLabel("ContactUsLink_PopupSuccess_Header", pageID).Text;
			var popupMessage = new CustomLabel("ContactUsLink_PopupSuccess_Message", pageID).Text;
			var okString = new CustomLabel("ContactUsLink_PopupSuccess_ButtonOK", pageID).Text;
			// An empty cancel string is passed along with no callbacks.
			ShowPopupMessage(popupMessage, null, null, okString, "", popupTitle);
		}

		/// <summary>
		/// Hides errors and clears the change flag. A pending redirect runs instead of any popup.
		/// Otherwise, if the chosen language differs from the current one, the new code is applied
		/// and a reload is offered. In that popup the ReloadLater button gets the empty OK
		/// callback, and the ReloadNow button gets the cancel callback, which reloads the app.
		/// </summary>
		public void UpdateProfileFinished ()
		{
			errorLayout.HideError(false);
			App.Instance.Profile_HasChange = false;
			if (redirectAfterUpdate != null) {
				redirectAfterUpdate ();
			} else {
				if (!String.IsNullOrEmpty(selectedLanguageCode) && !AppSettings.Instance.CurrentLanguageCode.Equals(selectedLanguageCode) && FormFieldsContainsLanguageField()) {
					AppSettings.Instance.CurrentLanguageCode = selectedLanguageCode;
					ShowPopupMessage(Message.ProfileUpdateSuccess + "\n" + Message.ReloadAppConfirm, () => {
					}, () => {
						App.Instance.ReloadApp();
					}, Message.ReloadLater, Message.ReloadNow);
				} else {
					ShowPopupMessage(Message.ProfileUpdateSuccess, null, null, "", "", Message.Success);
				}
			}
		}

		/// <summary>
		/// On failure it scrolls to 40 units above the error control's Y, clamped at 0: Y 100
		/// scrolls to 60, Y 30 to 0. The scroll is not awaited.
		/// </summary>
		public bool Validate ()
		{
			bool result = LayoutHelper.ValidateData (controls, errorLayout);
			if (!result) {
				var scrollPosition = (errorLayout.CurrentYErrorControl > 40) ? errorLayout.CurrentYErrorControl - 40 : 0;
				scroll.ScrollToAsync (0, scrollPosition, false);
			}
			return result;
		}

		/// <summary>
		/// These overrides forward to the parent page and do nothing when it is null.
		/// </summary>
		public override void DisplayLoadError (Error err) {
			parentPage?.DisplayLoadError(err);
		}
		public override void ShowLoadingScreen (bool show, string message = null) {
			parentPage?.ShowLoadingScreen(show,message);
		}
		public override void ShowWebView (string url, string title = null) {
			parentPage?.ShowWebView(url,title);
		}
		public override void SetBorder (View view) {
			parentPage?.SetBorder(view);
		}
		/// <summary>
		/// Both popup overloads go through the parent's ShowPopupMessage_V2.
		/// </summary>
		public override void ShowPopupMessage (string msg, Action callbackOK = null, Action callbackCancel = null, string okString = "", string cancelString = "", string title = null) {
			parentPage?.ShowPopupMessage_V2(msg,callbackOK,callbackCancel,okString,cancelString,title);
		}
		public override void ShowPopupMessage (string msg, Action callbackOK = null, Action callbackCancel = null) {
			parentPage?.ShowPopupMessage_V2(msg,callbackOK,callbackCancel);
		}

        public void UpdateTabBarLayout()
        {
        }

        public void UpdateUI_NumberUnreadMsg()
        {
        }
    }
}
