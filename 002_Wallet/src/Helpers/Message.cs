/*
 * Gathers the app's user-facing texts behind static read-only properties of one struct: validation
 * and login errors, loading captions, voucher and reward wording, permission prompts and button
 * labels. Each getter passes a fixed key string to LayoutHelper.ErrorMessagesForKey and returns
 * whatever that call yields. Every read therefore runs a fresh lookup, and nothing is cached or
 * kept in the struct. Callers read Message.Name wherever a string is needed. The key string, not
 * the property name, decides which text comes back.
 */
using Refit;
using System.Net.Http;
using Xamarin.Forms;

namespace Wallet.Helpers
{
    /// <summary>
    /// Has no instance fields, only static properties, so a Message value carries no data and all
    /// use goes through the type name. Adding a text means adding one property with a new key
    /// string. That key must match an entry the LayoutHelper lookup knows, and nothing in this
    /// struct checks it.
    /// </summary>
    public struct Message
    {
        /// <summary>
        /// This key has no "msg_" prefix, while the validation keys below do. Keys follow no single
        /// naming pattern, so copy a key exactly as it is written rather than deriving it from the
        /// property name.
        /// </summary>
        public static string GeoFencingLocationMessage { get { return LayoutHelper.ErrorMessagesForKey("GeoFencingLocationMessage"); } }
        /// <summary>
        /// Input-validation texts start here. For these, the key is the property name with a "msg_"
        /// prefix, such as InvalidFormat reading "msg_InvalidFormat".
        /// </summary>
        public static string InvalidFormat { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidFormat"); } }
        public static string FieldRequireError { get { return LayoutHelper.ErrorMessagesForKey("msg_FieldRequireError"); } }
        public static string InvalidEmailFormat { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidEmailFormat"); } }
        public static string InvalidPhoneFormat { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidPhoneFormat"); } }
        public static string InvalidPassword { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidPassword"); } }
        public static string ConfirmPasswordError { get { return LayoutHelper.ErrorMessagesForKey("msg_ConfirmPasswordError"); } }
        /// <summary>
        /// PasswordPolicyJSON is fetched through the same text lookup and returned as a plain
        /// string. Anything that treats its content as structured data has to parse it in the
        /// caller.
        /// </summary>
        public static string PasswordCriteria { get { return LayoutHelper.ErrorMessagesForKey("msg_PasswordCriteria"); } }
        public static string PasswordPolicyJSON { get { return LayoutHelper.ErrorMessagesForKey("PasswordPolicyJSON"); } }
        public static string EnterFeedback { get { return LayoutHelper.ErrorMessagesForKey("msg_EnterFeedback"); } }
        /// <summary>
        /// InvalidNRICFormat and the acceptance prompts below keep the "msg_" prefix pattern.
        /// </summary>
        public static string InvalidNRICFormat { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidNRICFormat"); } }
        public static string PleaseAcceptTnC { get { return LayoutHelper.ErrorMessagesForKey("msg_PleaseAcceptTnC"); } }
        public static string PleaseAcceptMarketAd { get { return LayoutHelper.ErrorMessagesForKey("msg_PleaseAcceptMarketAd"); } }
        public static string PleaseAcknowledge { get { return LayoutHelper.ErrorMessagesForKey("msg_PleaseAcknowledge"); } }
        /// <summary>
        /// Unlike its neighbours, InvalidPostalCode reads a key with no "msg_" prefix.
        /// </summary>
        public static string InvalidPostalCode { get { return LayoutHelper.ErrorMessagesForKey("InvalidPostalCode"); } }
        /// <summary>
        /// Login error texts follow, all with "msg_"-prefixed keys.
        /// </summary>
        public static string LoginNotEnterEmailPassword { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginNotEnterEmailPassword"); } }
        public static string LoginWrongCredentials { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginWrongCredentials"); } }
        public static string LoginLockAccount { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginLockAccount"); } }
        public static string LoginNotEnterPassword { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginNotEnterPassword"); } }
        public static string LoginInvalidPassword { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginInvalidPassword"); } }
        /// <summary>
        /// The property name says "NotActive", but the key it reads is "msg_LoginNoActivePassword".
        /// Renaming the property leaves the key untouched, and changing the key changes which text
        /// is shown.
        /// </summary>
        public static string LoginNotActivePassword { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginNoActivePassword"); } }
        public static string LoginMoreThanOneActivePassword { get { return LayoutHelper.ErrorMessagesForKey("msg_LoginMoreThanOneActivePassword"); } }
        /// <summary>
        /// Even plain answer labels such as Yes and No come from this lookup rather than from
        /// literals. A caller showing a two-choice prompt gets whatever text is stored under these
        /// keys.
        /// </summary>
        public static string Yes { get { return LayoutHelper.ErrorMessagesForKey("msg_Yes"); } }
        public static string No { get { return LayoutHelper.ErrorMessagesForKey("msg_No"); } }
        public static string PleaseChooseOption { get { return LayoutHelper.ErrorMessagesForKey("msg_PleaseChooseOption"); } }
        /// <summary>
        /// Progress captions start here. For most of them the key equals the property name, with no
        /// prefix.
        /// </summary>
        public static string GeneralLoading { get { return LayoutHelper.ErrorMessagesForKey("GeneralLoading"); } }
        /// <summary>
        /// LoadingProfile is an exception: it reads the generic key "Loading", not a key named
        /// after the property.
        /// </summary>
        public static string LoadingProfile { get { return LayoutHelper.ErrorMessagesForKey("Loading"); } }
        public static string LoadingBrandDetail { get { return LayoutHelper.ErrorMessagesForKey("LoadingBrandDetail"); } }
        public static string SubmittingChangePass { get { return LayoutHelper.ErrorMessagesForKey("SubmittingChangePass"); } }
        public static string SubmittingFeedback { get { return LayoutHelper.ErrorMessagesForKey("SubmittingFeedback"); } }
        public static string SubmittingForgotPass { get { return LayoutHelper.ErrorMessagesForKey("SubmittingForgotPass"); } }
        public static string SubmittingUseVoucher { get { return LayoutHelper.ErrorMessagesForKey("SubmittingUseVoucher"); } }
        public static string SubmittingSignUp { get { return LayoutHelper.ErrorMessagesForKey("SubmittingSignUp"); } }
        public static string LoadingMobileEx { get { return LayoutHelper.ErrorMessagesForKey("LoadingMobileEx"); } }
        public static string LoadingHome { get { return LayoutHelper.ErrorMessagesForKey("LoadingHome"); } }
        public static string LoadingHomeData { get { return LayoutHelper.ErrorMessagesForKey("LoadingHomeData"); } }
        public static string LoadingFeedbackData { get { return LayoutHelper.ErrorMessagesForKey("LoadingFeedbackData"); } }
        public static string LoadingMyAccountData { get { return LayoutHelper.ErrorMessagesForKey("LoadingMyAccountData"); } }
        /// <summary>
        /// ProfileUpdatingDefaultMsg and the availability-check captions use keys identical to
        /// their property names.
        /// </summary>
        public static string ProfileUpdatingDefaultMsg { get { return LayoutHelper.ErrorMessagesForKey("ProfileUpdatingDefaultMsg"); } }
        public static string CheckingAvailScanForSize { get { return LayoutHelper.ErrorMessagesForKey("CheckingAvailScanForSize"); } }
        public static string CheckingAvailFromCell { get { return LayoutHelper.ErrorMessagesForKey("CheckingAvailFromCell"); } }
        public static string Scanning { get { return LayoutHelper.ErrorMessagesForKey("Scanning"); } }
        public static string LoadingStores { get { return LayoutHelper.ErrorMessagesForKey("LoadingStores"); } }
        public static string LoadingVouchers { get { return LayoutHelper.ErrorMessagesForKey("LoadingVouchers"); } }
        /// <summary>
        /// PointType_Label and Points read keys spelled exactly like the properties, underscore
        /// included.
        /// </summary>
        public static string PointType_Label { get { return LayoutHelper.ErrorMessagesForKey("PointType_Label"); } }
        public static string Points { get { return LayoutHelper.ErrorMessagesForKey("Points"); } }
        /// <summary>
        /// PhysicalVoucher and EVoucher are two separate keys, so the two voucher kinds can show
        /// independent wording.
        /// </summary>
        public static string PhysicalVoucher { get { return LayoutHelper.ErrorMessagesForKey("PhysicalVoucher"); } }

        public static string EVoucher { get { return LayoutHelper.ErrorMessagesForKey("EVoucher"); } }

        public static string RedeemBefore { get { return LayoutHelper.ErrorMessagesForKey("RedeemBefore"); } }
        public static string RedeemableNow { get { return LayoutHelper.ErrorMessagesForKey("RedeemableNow"); } }
        /// <summary>
        /// UsedFormat and CollectedFormat are named as format texts. Any placeholders come from the
        /// stored value, and nothing here checks that they match the arguments a caller supplies.
        /// </summary>
        public static string UsedFormat { get { return LayoutHelper.ErrorMessagesForKey("UsedFormat"); } }
        public static string CollectedFormat { get { return LayoutHelper.ErrorMessagesForKey("CollectedFormat"); } }
        public static string SignUp { get { return LayoutHelper.ErrorMessagesForKey("SignUp"); } }
        public static string LinkAccount { get { return LayoutHelper.ErrorMessagesForKey("LinkAccount"); } }
        /// <summary>
        /// FbNotRegistered and AppleNotRegistered are separate keys, so each sign-in provider gets
        /// its own not-registered text.
        /// </summary>
        public static string FbNotRegistered { get { return LayoutHelper.ErrorMessagesForKey("FbNotRegistered"); } }
        public static string AppleNotRegistered { get { return LayoutHelper.ErrorMessagesForKey("AppleNotRegistered"); } }
        /// <summary>
        /// TokenExpired, InternalError and SomethingWrong are general failure texts read the same
        /// way as the rest.
        /// </summary>
        public static string TokenExpired { get { return LayoutHelper.ErrorMessagesForKey("TokenExpired"); } }
        public static string InternalError { get { return LayoutHelper.ErrorMessagesForKey("InternalError"); } }
        public static string SomethingWrong { get { return LayoutHelper.ErrorMessagesForKey("SomethingWrong"); } }
        /// <summary>
        /// Password change and forgot-password outcomes each have a success and a failure key, plus
        /// a separate email-validation failure.
        /// </summary>
        public static string ChangePassSuccess { get { return LayoutHelper.ErrorMessagesForKey("ChangePassSuccess"); } }
        public static string ChangePassFailed { get { return LayoutHelper.ErrorMessagesForKey("ChangePassFailed"); } }
        public static string ForgotPassSubmitSuccess { get { return LayoutHelper.ErrorMessagesForKey("ForgotPassSubmitSuccess"); } }
        public static string ForgotPassSubmitFailed { get { return LayoutHelper.ErrorMessagesForKey("ForgotPassSubmitFailed"); } }
        public static string ForgotPassEmailValidationFailed { get { return LayoutHelper.ErrorMessagesForKey("ForgotPassEmailValidationFailed"); } }
        /// <summary>
        /// These are the default picker captions, shown as text only; any selection handling lives
        /// with the caller.
        /// </summary>
        public static string CountryPickerDefaultText { get { return LayoutHelper.ErrorMessagesForKey("CountryPickerDefaultText"); } }
        public static string MobileCodePickerDefaultText { get { return LayoutHelper.ErrorMessagesForKey("MobileCodePickerDefaultText"); } }
        /// <summary>
        /// ContactConsent and ContactConsent1 are distinct keys holding distinct texts, so a change
        /// to one does not affect the other.
        /// </summary>
        public static string ContactConsent { get { return LayoutHelper.ErrorMessagesForKey("ContactConsent"); } }
        public static string ContactConsent1 { get { return LayoutHelper.ErrorMessagesForKey("ContactConsent1"); } }
        public static string ProfileUpdateSuccess { get { return LayoutHelper.ErrorMessagesForKey("ProfileUpdateSuccess"); } }
        public static string SaveProfileRemind { get { return LayoutHelper.ErrorMessagesForKey("SaveProfileRemind"); } }
        /// <summary>
        /// The header texts for point expiry, balance, chance and login are all looked up per read,
        /// like every other property here.
        /// </summary>
        public static string HeaderPointExpiryText { get { return LayoutHelper.ErrorMessagesForKey("HeaderPointExpiryText"); } }
        public static string HeaderPointBalanceText { get { return LayoutHelper.ErrorMessagesForKey("HeaderPointBalanceText"); } }
        public static string HeaderChanceText { get { return LayoutHelper.ErrorMessagesForKey("HeaderChanceText"); } }
        public static string HeaderLoginText { get { return LayoutHelper.ErrorMessagesForKey("HeaderLoginText"); } }
        /// <summary>
        /// The new-version prompt has a title and message, plus one route value per platform. Both
        /// platform values are always available, and choosing the one that applies is left to the
        /// caller.
        /// </summary>
        public static string NewAppVersionMessage { get { return LayoutHelper.ErrorMessagesForKey("NewAppVersionMessage"); } }
        public static string NewAppVersionTitle { get { return LayoutHelper.ErrorMessagesForKey("NewAppVersionTitle"); } }
        public static string NewAppVersionRouteLinkiOS { get { return LayoutHelper.ErrorMessagesForKey("NewAppVersionRouteLinkiOS"); } }
        public static string NewAppVersionRouteLinkAndroid { get { return LayoutHelper.ErrorMessagesForKey("NewAppVersionRouteLinkAndroid"); } }
        /// <summary>
        /// Voucher tap-guide texts cover the front and back sides, the redeem variants and the
        /// not-enough-points case. The key names are copied exactly, including their spelling.
        /// </summary>
        public static string VoucherTapGuideBackside { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapGuideBackside"); } }
        public static string VoucherTapGuideBacksideRedeem { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapGuideBacksideRedeem"); } }
        public static string VoucherTapConfirmGuideBackside { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapConfirmGuideBackside"); } }
        public static string VoucherTapGuideFrontside { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapGuideFrontside"); } }
        public static string VoucherTapGuideFrontsideForRedeem { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapGuideFrontsideForRedeem"); } }
        public static string VoucherTapNotEnoughtPointsToRedeem { get { return LayoutHelper.ErrorMessagesForKey("VoucherTapNotEnoughtPointsToRedeem"); } }
        /// <summary>
        /// The scan-surprise popup texts cover the three outcomes: a new surprise, success and an
        /// unrecognised scan.
        /// </summary>
        public static string ScanSurprisePopupNewSurprise { get { return LayoutHelper.ErrorMessagesForKey("ScanSurprisePopupNewSurprise"); } }
        public static string ScanSurprisePopupSuccess { get { return LayoutHelper.ErrorMessagesForKey("ScanSurprisePopupSuccess"); } }
        public static string ScanSurprisePopupNotRecognized { get { return LayoutHelper.ErrorMessagesForKey("ScanSurprisePopupNotRecognized"); } }
        /// <summary>
        /// StockInfoFooterTextFormat is another format text whose placeholders depend entirely on
        /// the stored value.
        /// </summary>
        public static string StockInfoFooterTextFormat { get { return LayoutHelper.ErrorMessagesForKey("StockInfoFooterTextFormat"); } }
        /// <summary>
        /// RequireGGService, PleaseGPS and NoStoreFound are location- and store-search texts with
        /// keys equal to the property names.
        /// </summary>
        public static string RequireGGService { get { return LayoutHelper.ErrorMessagesForKey("RequireGGService"); } }
        public static string PleaseGPS { get { return LayoutHelper.ErrorMessagesForKey("PleaseGPS"); } }
        public static string NoStoreFound { get { return LayoutHelper.ErrorMessagesForKey("NoStoreFound"); } }

        /// <summary>
        /// These are failure and no-data texts for feedback, home and HTML content.
        /// </summary>
        public static string FailedToSendFeedback { get { return LayoutHelper.ErrorMessagesForKey("FailedToSendFeedback"); } }
        public static string HomeNoDataReturned { get { return LayoutHelper.ErrorMessagesForKey("HomeNoDataReturned"); } }
        public static string HtmlNoDataReturned { get { return LayoutHelper.ErrorMessagesForKey("HtmlNoDataReturned"); } }

        /// <summary>
        /// LoggingIn and LoadingMessages are progress captions, followed by no-data texts for
        /// account and scan screens.
        /// </summary>
        public static string LoggingIn { get { return LayoutHelper.ErrorMessagesForKey("LoggingIn"); } }
        public static string LoadingMessages { get { return LayoutHelper.ErrorMessagesForKey("LoadingMessages"); } }
        public static string MyAccountNoData { get { return LayoutHelper.ErrorMessagesForKey("MyAccountNoData"); } }
        public static string ScanForSizeNoData { get { return LayoutHelper.ErrorMessagesForKey("ScanForSizeNoData"); } }
        public static string ScanForSurpriseNoData { get { return LayoutHelper.ErrorMessagesForKey("ScanForSurpriseNoData"); } }

        /// <summary>
        /// These are the sign-up outcome texts and the store-detail not-found text.
        /// </summary>
        public static string SignUpFailed { get { return LayoutHelper.ErrorMessagesForKey("SignUpFailed"); } }
        public static string SignUpNoData { get { return LayoutHelper.ErrorMessagesForKey("SignUpNoData"); } }
        public static string StoreDetailNoInfoFound { get { return LayoutHelper.ErrorMessagesForKey("StoreDetailNoInfoFound"); } }
        /// <summary>
        /// The nearest-store notification content and title return to the "msg_" prefix.
        /// </summary>
        public static string NearestStoreNotificationContent { get { return LayoutHelper.ErrorMessagesForKey("msg_NearestStoreNotificationContent"); } }
        /// <summary>
        /// The multi-line getter layout used from here on behaves the same as the single-line form:
        /// one lookup per read.
        /// </summary>
        public static string NearestStoreNotificationTitle {
            get { return LayoutHelper.ErrorMessagesForKey("msg_NearestStoreNotificationTitle"); }
        }

        /// <summary>
        /// LogoutConfirm and Logout are separate keys, so the confirmation prompt and the action
        /// label can differ.
        /// </summary>
        public static string LogoutConfirm {
            get { return LayoutHelper.ErrorMessagesForKey("LogoutConfirm"); }
        }
        public static string Logout {
            get { return LayoutHelper.ErrorMessagesForKey("Logout"); }
        }
        /// <summary>
        /// TooMuchChars holds only the message. Any length limit it refers to is enforced
        /// elsewhere.
        /// </summary>
        public static string TooMuchChars { get { return LayoutHelper.ErrorMessagesForKey("TooMuchChars"); } }
        /// <summary>
        /// These are contact-channel labels. "Email" and "Mail" are two different keys and may hold
        /// different texts.
        /// </summary>
        public static string Email { get { return LayoutHelper.ErrorMessagesForKey("Email"); } }
        public static string Mail { get { return LayoutHelper.ErrorMessagesForKey("Mail"); } }
        public static string SMS { get { return LayoutHelper.ErrorMessagesForKey("SMS"); } }
        public static string Call { get { return LayoutHelper.ErrorMessagesForKey("Call"); } }
        /// <summary>
        /// RequestTimeOut, NetworkIssue and InvalidOperation are request-failure texts read through
        /// the same lookup.
        /// </summary>
        public static string RequestTimeOut { get { return LayoutHelper.ErrorMessagesForKey("RequestTimeOut"); } }
        public static string NetworkIssue { get { return LayoutHelper.ErrorMessagesForKey("NetworkIssue"); } }
        public static string InvalidOperation { get { return LayoutHelper.ErrorMessagesForKey("InvalidOperation"); } }
        /// <summary>
        /// Never is a standalone word label. VoucherNeverExpireText further down is a separate key.
        /// </summary>
        public static string Never { get { return LayoutHelper.ErrorMessagesForKey("Never"); } }

        /// <summary>
        /// This is the receipt-upload confirmation, followed by the permission-request texts for
        /// camera, storage and photos.
        /// </summary>
        public static string ReceiptUploaded { get { return LayoutHelper.ErrorMessagesForKey("ReceiptUploaded"); } }
        public static string CameraRequestMessage { get { return LayoutHelper.ErrorMessagesForKey("CameraRequestMessage"); } }
        public static string StorageRequestMessage { get { return LayoutHelper.ErrorMessagesForKey("StorageRequestMessage"); } }
        public static string PhotoRequestMessage { get { return LayoutHelper.ErrorMessagesForKey("PhotoRequestMessage"); } }
        public static string Cancel { get { return LayoutHelper.ErrorMessagesForKey("Cancel"); } }
        /// <summary>
        /// MustGrantPermissions, the receipt capture prompt and the unsupported-device text all use
        /// keys equal to their names.
        /// </summary>
        public static string MustGrantPermissions { get { return LayoutHelper.ErrorMessagesForKey("MustGrantPermissions"); } }
        public static string ReceiptCaptureMessage { get { return LayoutHelper.ErrorMessagesForKey("ReceiptCaptureMessage"); } }
        public static string DeviceNotSupport { get { return LayoutHelper.ErrorMessagesForKey("DeviceNotSupport"); } }

        /// <summary>
        /// Camera, Photos and Storage are short resource labels, and OpenAppSettings is the
        /// settings prompt.
        /// </summary>
        public static string Camera { get { return LayoutHelper.ErrorMessagesForKey("Camera"); } }
        public static string Photos { get { return LayoutHelper.ErrorMessagesForKey("Photos"); } }
        public static string Storage { get { return LayoutHelper.ErrorMessagesForKey("Storage"); } }
        public static string OpenAppSettings { get { return LayoutHelper.ErrorMessagesForKey("OpenAppSettings"); } }
        /// <summary>
        /// The property says "QrCode", but the key is "msg_InvalidQRCode" with an upper-case "QR".
        /// The key must be kept exactly as written for the lookup to match.
        /// </summary>
        public static string Voucher_InvalidQrCode { get { return LayoutHelper.ErrorMessagesForKey("msg_InvalidQRCode"); } }
        /// <summary>
        /// The redeem-success text uses a "msg_" key that differs from the property's "Voucher_"
        /// prefix.
        /// </summary>
        public static string Voucher_RedeemVoucherSuccess { get { return LayoutHelper.ErrorMessagesForKey("msg_RedeemVoucherSuccess"); } }

        /// <summary>
        /// These are the sort-option labels for redemptions, including the text for an empty
        /// choice.
        /// </summary>
        public static string RedemptionSorting_Value { get { return LayoutHelper.ErrorMessagesForKey("RedemptionSorting_Value"); } }
        public static string RedemptionSorting_DateCreated { get { return LayoutHelper.ErrorMessagesForKey("RedemptionSorting_DateCreated"); } }
        public static string RedemptionSorting_Issuer { get { return LayoutHelper.ErrorMessagesForKey("RedemptionSorting_Issuer"); } }
        public static string RedemptionSorting_Empty { get { return LayoutHelper.ErrorMessagesForKey("RedemptionSorting_Empty"); } }
        /// <summary>
        /// FeedBack_EmptyForms reads a key with the same mixed casing as the property.
        /// </summary>
        public static string FeedBack_EmptyForms { get { return LayoutHelper.ErrorMessagesForKey("FeedBack_EmptyForms"); } }

        //game
        public static string GameWon {
            // The game result keys use a lower-case "msg_game_" style, unlike the rest of the
            // struct.
            get {return LayoutHelper.ErrorMessagesForKey("msg_game_won"); }
        }
        public static string GameLose {
            get { return LayoutHelper.ErrorMessagesForKey("msg_game_lose"); }
        }

        /// <summary>
        /// ReloadAppConfirm and ReloadAppConfirm1 are separate texts, paired with the ReloadNow and
        /// ReloadLater button labels.
        /// </summary>
        public static string ReloadAppConfirm {
            get { return LayoutHelper.ErrorMessagesForKey("ReloadAppConfirm"); }
        }
        public static string ReloadAppConfirm1 {
            get { return LayoutHelper.ErrorMessagesForKey("ReloadAppConfirm1"); }
        }
        public static string ReloadNow {
            get { return LayoutHelper.ErrorMessagesForKey("ReloadNow"); }
        }
        public static string ReloadLater {
            get { return LayoutHelper.ErrorMessagesForKey("ReloadLater"); }
        }

        /// <summary>
        /// Notice is a general title label.
        /// </summary>
        public static string Notice
        {
            get { return LayoutHelper.ErrorMessagesForKey("Notice"); }
        }

        /// <summary>
        /// Expiry wording starts here. ExpiredText is the plain expired label, and
        /// VoucherNeverExpireText covers vouchers without an end date.
        /// </summary>
        public static string ExpiredText
        {
            get { return LayoutHelper.ErrorMessagesForKey("ExpiredText"); }
        }

        public static string VoucherNeverExpireText
        {
            get { return LayoutHelper.ErrorMessagesForKey("VoucherNeverExpireText"); }
        }

        /// <summary>
        /// The "FormatText" properties from here on return raw format strings. Whatever fills them,
        /// such as dates or day counts, is supplied by callers, and the placeholders come from the
        /// stored value.
        /// </summary>
        public static string ExpiredFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("ExpiredFormatText"); }
        }

        public static string ExpiredOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("ExpiredOnFormatText"); }
        }

        public static string ValidUntilOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("ValidUntilOnFormatText"); }
        }

        /// <summary>
        /// The voucher expired-on and used-on formats are separate from the general expired-on
        /// format above, so each can be worded differently.
        /// </summary>
        public static string VoucherExpiredOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("VoucherExpiredOnFormatText"); }
        }

        public static string VoucherUsedOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("VoucherUsedOnFormatText"); }
        }

        public static string UsedRewardOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("UsedRewardOnFormatText"); }
        }

        /// <summary>
        /// RewardStatusOnFormatText and UsedRewardOnFormatText are separate keys for reward-state
        /// lines.
        /// </summary>
        public static string RewardStatusOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("RewardStatusOnFormatText"); }
        }

        /// <summary>
        /// The key is spelled exactly like the property. A rename would need the key and any stored
        /// entry changed together.
        /// </summary>
        public static string ExpriredDayFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("ExpriredDayFormatText"); }
        }

        public static string RedeemBeforeOnFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("RedeemBeforeOnFormatText"); }
        }

        /// <summary>
        /// RedeemByText and RedeemBeforeOnFormatText are separate keys, one plain label and one
        /// format string.
        /// </summary>
        public static string RedeemByText
        {
            get { return LayoutHelper.ErrorMessagesForKey("RedeemByText"); }
        }

        /// <summary>
        /// NotApplicableText and VoucherNeedToBeCollectedText are plain labels.
        /// </summary>
        public static string NotApplicableText
        {
            get { return LayoutHelper.ErrorMessagesForKey("NotApplicableText"); }
        }

        public static string VoucherNeedToBeCollectedText
        {
            get { return LayoutHelper.ErrorMessagesForKey("VoucherNeedToBeCollectedText"); }
        }

        /// <summary>
        /// Again the key matches the property spelling exactly, so the two must be changed
        /// together.
        /// </summary>
        public static string KilomentText
        {
            get { return LayoutHelper.ErrorMessagesForKey("KilomentText"); }
        }

        /// <summary>
        /// OK, Success and TryAgain are generic dialog labels taken from the same lookup.
        /// </summary>
        public static string OK
        {
            get { return LayoutHelper.ErrorMessagesForKey("OK"); }
        }

        public static string Success
        {
            get { return LayoutHelper.ErrorMessagesForKey("Success"); }
        }

        public static string TryAgain
        {
            get { return LayoutHelper.ErrorMessagesForKey("TryAgain"); }
        }

        /// <summary>
        /// ErrorOccured is spelled identically in the property and the key.
        /// </summary>
        public static string ErrorOccured
        {
            get { return LayoutHelper.ErrorMessagesForKey("ErrorOccured"); }
        }

        /// <summary>
        /// Confirm is a generic button label.
        /// </summary>
        public static string Confirm
        {
            get { return LayoutHelper.ErrorMessagesForKey("Confirm"); }
        }

        /// <summary>
        /// VersionText holds only the label text. The version value itself is not produced here.
        /// </summary>
        public static string VersionText
        {
            get { return LayoutHelper.ErrorMessagesForKey("VersionText"); }
        }

        /// <summary>
        /// FilterByBrands is a filter caption.
        /// </summary>
        public static string FilterByBrands
        {
            get { return LayoutHelper.ErrorMessagesForKey("FilterByBrands"); }
        }

        /// <summary>
        /// IssueDayFormatText is a format string; the issue date or day count is filled in by the
        /// caller.
        /// </summary>
        public static string IssueDayFormatText
        {
            get { return LayoutHelper.ErrorMessagesForKey("IssueDayFormatText"); }
        }

        /// <summary>
        /// NoMoreAvailableQuantityText is the last text in the struct. New entries can follow it
        /// with the same getter-and-key pattern.
        /// </summary>
        public static string NoMoreAvailableQuantityText
        {
            get { return LayoutHelper.ErrorMessagesForKey("NoMoreAvailableQuantityText"); }
        }
    }
}
