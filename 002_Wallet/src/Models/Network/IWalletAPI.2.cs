/*
 * Declares the server API as a Refit interface: Refit builds the implementation at runtime from
 * these attributes, mapping each method to an HTTP verb and a path relative to the client's base
 * address. Placeholders in braces, in the path or the query string, are filled from the parameter
 * whose AliasAs name matches, and the [Body] argument is serialized as the request body. Methods
 * returning Task<T> deserialize the reply into T, while a plain Task only awaits completion. Refit
 * throws ApiException on a non-success status. Several routes are declared more than once with
 * different body or response models.
 */
#region using
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using System.Collections;
using Xamarin.Forms;
using Wallet.Models;
using Wallet.Scenes.MyBenifits;
using Wallet.Models.Network.Responses;
using Wallet.Models.Network.Requests;
using Wallet.Models.Settings;
using Wallet.Models.JsonModels;
#endregion

namespace Wallet.Models.Network
{
	//interface for connecting server
	public interface IWalletAPI
	{
		[Get("/setting/mobile-url")]
		Task<UrlConfig> GetUrlConfig();

		/// <summary>
		/// langCode goes into the query string, so passing "en" posts to /signin?lang=en; the three
		/// sign-in variants all return LoginResponse.
		/// </summary>
		[Post("/signin?lang={langCode}")]
		Task<LoginResponse> Login([AliasAs("langCode")]string langCode,[Body]LoginBody LoginBody);

		[Post("/fbsignin?lang={langCode}")]
		Task<LoginResponse> LoginWithFacebook([AliasAs("langCode")]string langCode, [Body]LoginWithFacebookBody LoginBody);

		[Post("/external-signin?lang={langCode}")]
		Task<LoginResponse> LoginWithOpenID([AliasAs("langCode")]string langCode, [Body]LoginWithOpenIdBody LoginBody);

		[Post("/apple/payload")]
		Task<ApplePayloadResponse> GetEmailFromApple([Body]ApplePayloadBody body);

		[Post("/forgotPassword")]
		Task<bool> ForgotPassword([Body]ForgotPasswordBody body);

        /// <summary>
        /// The email and mobile variants send the same ForgotPasswordV2Body and differ only in
        /// route; each bool is the server's deserialized answer.
        /// </summary>
        [Post("/customize/send-email-verification-code")]
        Task<bool> ForgotPasswordV2_ByEmail([Body]ForgotPasswordV2Body body);

        [Post("/customize/send-mobile-verification-code")]
        Task<bool> ForgotPasswordV2_ByMobile([Body]ForgotPasswordV2Body body);

        /// <summary>
        /// Unlike the two send-code calls above, this returns a typed response rather than a bool.
        /// </summary>
        [Post("/customize/validate-mobile-verification-code")]
        Task<ValidateMobileVerificationCodeResponse> ValidateMobileVerificationCode([Body]ValidateMobileVerificationCodeBody body);

        [Post("/changePassword")]
        Task<bool> ChangePassword([Body]ChangePasswordBody body);

        /// <summary>
        /// Same POST /MemberInfo as GetMemberInfoAutoLogin below; the two differ only in the body
        /// model serialized, GetUserInfoBody versus GetMemberInfoBody.
        /// </summary>
        [Post("/MemberInfo")]
        Task<MemberInfoResponse> GetMemberInfo([Body]GetUserInfoBody body);

		[Post("/MemberInfo")]
		Task<MemberInfoResponse> GetMemberInfoAutoLogin([Body]GetMemberInfoBody body);

		[Post("/MemberOTCIdentifier")]
        Task<MemberOTCIdentifierResponse> GetMemberOTCIdentifier([Body]GetMemberIdentifierBody body);

		[Post("/pre-signin")]
        Task<PreSignResponse> PreSignIn([Body]GetUserInfoBody body);

        /// <summary>
        /// Plain Task, so any response body is not read.
        /// </summary>
        [Post("/post-signin")]
        Task PostSignIn([Body]UpdateContactConsentBody body);

		[Post("/StoredValueAccount")]
        Task<StoredValueAccountTransactionResponse> StoredValueAccount([Body]StoredValueAccountBody body);

        /// <summary>
        /// newsID fills the path segment, so "5" posts to /news-listing/5 with a GetUserInfoBody as
        /// payload.
        /// </summary>
        [Post("/news-listing/{newsID}")]
        Task<IList<CarouselImage>> GetNewsListing([AliasAs("newsID")] string newsID, [Body] GetUserInfoBody body);

        [Post("/MemberBenefits/{type}")]
		Task<IList<BenifitModel>> GetMemberBenefits([AliasAs("type")] string type, [Body] GetUserInfoBody body);

		[Post("/profile/invite-friend-content")]
		Task<InviteFriendContentResponse> GetInviteFriendContent([Body] GetUserInfoBody body);

		[Post("/MemberPoints")]
		Task<GetMembershipSummaryResponse> GetMemberPoints([Body] GetUserInfoBody body);
        
        /// <summary>
        /// status becomes a path segment; the same GetUserInfoBody payload is reused by many member
        /// calls in this interface.
        /// </summary>
        [Post("/MemberVouchers/{status}")]
        Task<IList<MemberVoucher>> GetListVouchers([AliasAs("status")]string status, [Body] GetUserInfoBody body);
        
        [Post("/access-menu-items")]
        Task<IList<MenuItem>> GetMenus([Body] GetUserInfoBody body);

        [Post("/customize/profile-info")]
        Task<CheckProfileInfoResponse> CheckProfileInfo([Body]CheckProfileInfoBody body);

        [Post("/utilize-voucher")]
        Task<UseVoucherResponse> UseVoucher([Body]UseVoucherBody body);

        [Post("/redeem-voucher")]
        Task<RedeemResponse> RedeemVoucher([Body]RedeemVoucherBody body);

        [Post("/getStockBalance")]
        Task<ScanForSizeResponse> ScanForSize([Body]ScanForSizeBody body);

        [Post("/getBrands")]
        Task<IList<BrandInfo>> GetBrands([Body]GetBrandsBody body);

        [Post("/getStoreLocatorDetails")]
        Task<GetStoreDetailResponse> GetStoreDetail([Body]GetStoreDetailBody body);

		[Post("/searchStoreLocator")]
		Task<IList<StoreItemModel>> GetSearchStoreLocator([Body]SearchLocatorBody body);

		[Post("/scanForSurprises")]
		Task<ScanForSurpriseResponse> ScanForSubprise([Body]ScanForSubpriseBody body);
      
		/// <summary>
		/// Signup and SignupWithFacebook post the same SignupBody model to different routes.
		/// </summary>
		[Post("/signup")]
		Task<LoginResponse> Signup([Body]SignupBody body);

		[Post("/fbsignup")]
		Task<LoginResponse> SignupWithFacebook([Body]SignupBody body);

		/// <summary>
		/// includeSendEmail is fixed to true in the route, while assignAllChannels comes from the
		/// bool argument; CYLEBEXSignup below posts to the same path with neither query value.
		/// </summary>
		[Post("/customize/signup?includeSendEmail=true&assignAllChannels={assignAllChannels}")]
		Task<LoginResponse> CustomizeSignup([Body]SignupBody body, [AliasAs("assignAllChannels")]bool assignAllChannels);

		[Post("/customize/external-signup?includeSendEmail=true&assignAllChannels={assignAllChannels}")]
		Task<LoginResponse> CustomizeExternalSignup([Body]ExternalSignupBody body, [AliasAs("assignAllChannels")] bool assignAllChannels);

        [Post("/customize/signup")]
        Task<LoginResponse> CYLEBEXSignup([Body]CustomSignupBody body);

        [Post("/customize/member/additional-points")]
        Task<IList<AdditionPoint>> GetAdditionalPoints([Body]GetAdditionalPointBody body);

		/// <summary>
		/// Both customize/fbsignup methods use one route and differ only in serializing SignupBody
		/// or CustomSignupBody.
		/// </summary>
		[Post("/customize/fbsignup")]
		Task<LoginResponse> CustomizeSignupWithFacebook([Body]SignupBody body);

        [Post("/customize/fbsignup")]
		Task<LoginResponse> CYLEBEXSignupWithFacebook([Body]CustomSignupBody body);

		[Post("/createPassword")]
		Task<LoginResponse> CreatePassword([Body]CreatePasswordBody body);

        /// <summary>
        /// Returns a concrete List rather than the IList used by the other list calls.
        /// </summary>
        [Post("/getMemberTransactions")]
		Task<List<MemberTransactionResponse>> GetMemberTransactions([Body]MemberTransactionBody body);

		[Get("/getSettings")]
        Task<MobileSetting>GetSetting();

        [Get("/setting/media-transactions")]
        Task<IList<MobileTransactionSetting>> GetMobileTransactionSetting();

		/// <summary>
		/// GetProfileInfo and GetProfileForFeedback post the same GetProfileBody to one route and
		/// deserialize the reply into different response types.
		/// </summary>
		[Post("/getProfileDetails")]
		Task<ProfileInfoResponse>GetProfileInfo([Body]GetProfileBody body);

		[Post("/getProfileDetails")]
		Task<CustomizeProfileResponse>GetProfileForFeedback([Body]GetProfileBody body);

        /// <summary>
        /// Reads of /customize/profile go by POST and updates below by PUT on the same path;
        /// GetCustomizeProfile and GetDemoProfile differ only in response type.
        /// </summary>
        [Post("/customize/profile")]
		Task<CustomizeProfileResponse> GetCustomizeProfile([Body] GetProfileBody body);

		[Post("/customize/profile")]
		Task<ProfileInfoResponse> GetDemoProfile([Body] GetProfileBody body);

        /// <summary>
        /// UpdateCustomizeProfile and UpdateDemoProfile PUT different body models to one path;
        /// neither reads a response.
        /// </summary>
        [Put("/customize/profile")]
		Task UpdateCustomizeProfile([Body]UpdateCustomizeProfileBody body);

		[Put("/customize/profile")]
		Task UpdateDemoProfile([Body] UpdateProfileBody body);

		[Put("/profile/contact-preference")]
		Task SubmitContactPref([Body]SubmitContactPrefBody body);

        [Post("/saveProfileDetails")]
        Task UpdateProfileInfo([Body]UpdateProfileBody body);
        
        [Get("/getHomePage")]
		Task<IList<NewsPromotionResponse>> GetNewsAndPromotionHomePage();

		[Post("/getNewsPromotion")]
		Task<IList<NewsPromotionResponse>> GetNewsAndPromotionByBrand([Body]NewsAndPromotionBody body);

        [Post("/getBrandDetails")]
		Task<IList<BrandDetailResponse>> GetBrandDetail([Body]BrandDetailBody body);

        [Get("/getMobileExclusivePage")]
		Task<IList<NewsPromotionResponse>> GetMobileExclusives();

		[Post("/getPushMessages")]
		Task<GetMessagesResponse> GetMessages([Body]GetMessagesBody body);

        [Put("/ReadMessage")]
		Task ReadMessage([Body]ReadMessageBody body);

        [Get("/getSignUpFormContent")]
        Task<SignUpContentResponse> GetSignUpFormContent();

        [Get("/profile/utilize-reward-code")]
        Task<UtilizeRewardCodeResponse> GetUtilizeRewardCode();

        [Get("/customize/signup-content")]
        Task<CYLEBEXSignUpContentResponse> GetCYLEBEXSignUpFormContent();

		[Post("/addMediaInteraction")]
        Task<bool> TrackingAction([Body]TrackingActionBody body);

        [Get("/getMembershipDetailAndFaqContent")]
        Task<GetMembershipDetailAndFaqContentResponse> GetMembershipDetailAndFaqContent();

        /// <summary>
        /// POST with no body parameter; only menuID in the path is sent.
        /// </summary>
        [Post("/embed-cms-content/{menuID}")]
		Task<HtmlContentResponse> GetEmbedCmsContentFromMenuID([AliasAs("menuID")]string menuID);

        [Get("/setting/feedbacks")]
        Task<IList<DynamicForm>> GetFeedbackForm();

        /// <summary>
        /// The body is a list, so it is serialized as a JSON array of fields.
        /// </summary>
        [Post("/feedback/submit")]
        Task SubmitFeedback([Body]IList<SubmitFeedbackField> body);

      
		/// <summary>
		/// GetAppConfig and GetAppConfigForClient share one path; the client variant also places
		/// customerNumber and profileToken in the query string, so both appear in the request URL.
		/// </summary>
		[Get("/setting/mobile-config?lang={langCode}")]
		Task<InitialData> GetAppConfig([AliasAs("langCode")]string langCode);

		[Get("/setting/mobile-config?lang={langCode}&customerNumber={customerNumber}&profileToken={profileToken}")]
		Task<InitialData> GetAppConfigForClient([AliasAs("langCode")] string langCode, [AliasAs("customerNumber")]string customerNumber, [AliasAs("profileToken")]string profileToken);


		[Get("/theme/{themeVersion}")]
		Task<ThemeResponse>GetThemeJSONContent([AliasAs("themeVersion")]string themeVersion);

		[Post("/getNearestStores")]
		Task<IList<GetNearestStoreResponse>> GetNearestStore([Body]GetNearestStoreBody body);

		[Post("/member/scan-receipt")]
		Task<UploadReceiptResponse> UploadReceipt([Body]UploadReceiptBody body);

		[Post("/member/scan-receipt-qrcode")]
		Task<UploadReceiptResponse> ScanQrReceipt([Body]UploadReceiptBody body);

		[Post("/member/receipts")]
		Task<IList<ReceiptResponse>> GetReceipts([Body]GetReceiptsBody body);

		/// <summary>
		/// Returns the response content as a string rather than a deserialized model.
		/// </summary>
		[Post("/member/receipt/image")]
		Task<string> GetReceiptImage([Body]GetReceiptImageBody body);

		#region CUSTOM_APP_CONFIG

		/// <summary>
		/// Path names a JSON file relative to the client's base address, so the serving host
		/// depends on how the client is built.
		/// </summary>
		[Get("/mobile_config.json")]
		Task<MobileConfig> GetCustomAppConfig();

		#endregion

		[Post("/getMemberRedeemableVouchers")]
		Task<IList<MemberVoucher>> GetRedeemableVouchers([Body] GetUserInfoBody body);

		#region Logging

		/// <summary>
		/// Sends every exception report in one request as a JSON array.
		/// </summary>
		[Post("/mobile/logging")]
		Task SendExceptionLog([Body] IList<ExceptionReportModel> body);

		[Post("/push-message/unread-check")]
		Task<bool> CheckUnreadMsg([Body] GetMessagesBody body);

		#endregion

		/// <summary>
		/// voucherNumber fills /voucher/{voucherNumber}; the two voucher-info methods below share
		/// one route, one with a GetUserInfoBody payload and one with no body.
		/// </summary>
		[Post("/voucher/{voucherNumber}")]
		Task<MemberVoucher> GetVoucherInfo([AliasAs("voucherNumber")] string voucherNumber,[Body] GetUserInfoBody body);
		[Post("/voucher-info/{voucherCode}")]
		Task<MemberVoucher> GetVoucherInfoFromVoucherCode([AliasAs("voucherCode")] string voucherCode, [Body] GetUserInfoBody body);
		[Post("/voucher-info/{voucherCode}")]
		Task<MemberVoucher> GetVoucherInfoInPublish([AliasAs("voucherCode")] string voucherCode);
		/// <summary>
		/// GET by store code in the path, returning one StoreItemModel rather than a list.
		/// </summary>
		[Get("/store-locator/{storeCode}")]
		Task<StoreItemModel> GetStore([AliasAs("storeCode")] string storeCode);
		/// <summary>
		/// Posts a GetURLBody and reads the reply as a raw string.
		/// </summary>
		[Post("/embed-page/Menu/url/{menuID}")]
		Task<string> GetURL([AliasAs("menuID")] string menuID, [Body] GetURLBody body);

		[Post("/transaction/sku-items")]
		Task<IList<SkuItemResponse>> GetSkuItems([Body] SkuItemBody body);

		/// <summary>
		/// Unlike CheckUnreadMsg, which returns a bool, this returns a count response for the same
		/// GetMessagesBody.
		/// </summary>
		[Post("/push-message/unread-count")]
		Task<NumberUnreadMsgResponse> GetNumberUnreadMessages([Body] GetMessagesBody body);


	}
}
