using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using Wallet.Models.JsonModels;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Settings;
using Wallet.Scenes.MyBenifits;

namespace Wallet.Models.Network
{
	
	/// <summary>
	/// Every route is relative and resolves against the HttpClient's base address. Where a method
	/// returns plain Task, no response value is read back, so callers learn only that the call
	/// finished or failed.
	/// </summary>
	public interface IWalletAPI
	{
		/// <summary>
		/// GET with no parameters, so nothing is added to the path, the query or the body.
		/// </summary>
		[Get("/urlconfig")]
		Task<UrlConfig> GetUrlConfig();

		/// <summary>
		/// The langCode argument fills the {langCode} placeholder by name, so a value of "en"
		/// yields /en/members/login. The login body is sent as the request payload.
		/// </summary>
		[Post("/{langCode}/members/login")]
		Task<LoginResponse> Login(string langCode, [Body] LoginBody LoginBody);

		/// <summary>
		/// Follows the same language-prefixed pattern as Login, with a different body type and
		/// route segment.
		/// </summary>
		[Post("/{langCode}/membersfacebook/login")]
		Task<LoginResponse> LoginWithFacebook(string langCode, [Body] LoginWithFacebookBody LoginBody);

		[Post("/{langCode}/membersopenid/login")]
		Task<LoginResponse> LoginWithOpenID(string langCode, [Body] LoginWithOpenIdBody LoginBody);

		/// <summary>
		/// The route has no placeholder, so only the body is sent, and the reply is read as
		/// ApplePayloadResponse.
		/// </summary>
		[Post("/apple/payload")]
        Task<ApplePayloadResponse> GetEmailFromApple([Body] ApplePayloadBody body);

		/// <summary>
		/// Answers with a bare bool read from the response. The V2 pair below take the same body
		/// type but post to separate email and mobile routes.
		/// </summary>
		[Post("/mobile/memberinfo/password")]
		Task<bool> ForgotPassword([Body] ForgotPasswordBody body);

		[Post("/members/email/forgotpassword")]
		Task<bool> ForgotPasswordV2_ByEmail([Body] ForgotPasswordV2Body body);

		[Post("/mobile/members/forgotpassword")]
		Task<bool> ForgotPasswordV2_ByMobile([Body] ForgotPasswordV2Body body);

		/// <summary>
		/// Returns a response object rather than a bare bool, unlike the password routes around it.
		/// </summary>
		[Post("/mobile/memberinfo/validatemobileverificationcode")]
        Task<ValidateMobileVerificationCodeResponse> ValidateMobileVerificationCode([Body] ValidateMobileVerificationCodeBody body);

		[Post("/mobile/memberinfo/passwordchange")]
		Task<bool> ChangePassword([Body] ChangePasswordBody body);

		/// <summary>
		/// GetMemberInfo and GetMemberInfoAutoLogin both yield MemberInfoResponse but take
		/// different body types and post to different routes.
		/// </summary>
		[Post("/mobile/memberinfo")]
        Task<MemberInfoResponse> GetMemberInfo([Body] GetUserInfoBody body);

		[Post("/mobile/memberinfo/login")]
        Task<MemberInfoResponse> GetMemberInfoAutoLogin([Body] GetMemberInfoBody body);

        [Post("/mobile/membership/getmemberidentifier")]
        Task<MemberOTCIdentifierResponse> GetMemberOTCIdentifier([Body] GetMemberIdentifierBody body);

        [Post("/mobile/mobileinfo/presignin")]
        Task<PreSignResponse> PreSignIn([Body] GetUserInfoBody body);

        /// <summary>
        /// Returns no value: the consent body is sent, and only completion or failure reaches the
        /// caller.
        /// </summary>
        [Post("/mobile/mobileinfo/postsignin")]
        Task PostSignIn([Body] UpdateContactConsentBody body);

		[Post("/mobile/storedvalueaccountinfo")]
		Task<StoredValueAccountTransactionResponse> StoredValueAccount([Body] StoredValueAccountBody body);

		/// <summary>
		/// newsID fills the path segment while the user info still travels in the body, so this
		/// POST carries data in both places.
		/// </summary>
		[Post("/mobile/newsandpromotion/{newsID}")]
        Task<IList<CarouselImage>> GetNewsListing(string newsID, [Body] GetUserInfoBody body);
  
		/// <summary>
		/// type becomes the last path segment, so each value reaches its own route; for example, a
		/// value of "abc" posts to /MemberBenefits/abc.
		/// </summary>
		[Post("/MemberBenefits/{type}")]
		Task<IList<BenifitModel>> GetMemberBenefits(string type, [Body] GetUserInfoBody body);

        // Membership > Point_&_Rewards > Invite_a_friend > Developer_side
		[Post("/membership/invitefriend")]
		Task<InviteFriendContentResponse> GetInviteFriendContent([Body] GetUserInfoBody body);

        // Membership > Point_&_Rewards > Point_to_Anyone > Developer_side
		[Post("/transaction/membershippoints")]
		Task<GetMembershipSummaryResponse> GetMemberPoints([Body] GetUserInfoBody body);

		/// <summary>
		/// status is the first path segment, so the route itself changes with the status value
		/// instead of a body field carrying it.
		/// </summary>
		[Post("/{status}/vouchers")]
		Task<IList<MemberVoucher>> GetListVouchers(string status, [Body] GetUserInfoBody body);

		[Post("/homeapi/MobileMenuList")]
		Task<IList<MenuItem>> GetMenus([Body] GetUserInfoBody body);

        // 1. Profile
		[Post("/mobile/memberinfo/getcontactinfo")]
		Task<Responses.CheckProfileInfoResponse> CheckProfileInfo([Body] CheckProfileInfoBody body);

        // 4. Instore 
		[Post("/mobile/voucher/useinstore")]
        Task<UseVoucherResponse> UseVoucher([Body] UseVoucherBody body);

        // 4. Instore 
		[Post("/mobile/voucher/redeemvoucher")]
		Task<RedeemResponse> RedeemVoucher([Body] RedeemVoucherBody body);

		[Post("/mobile/storedvalueaccount/scanstampcode")]
		Task<ScanForSizeResponse> ScanForSize([Body] ScanForSizeBody body);

		/// <summary>
		/// langCode fills the route's last segment. The assignedPage query value is fixed in the route.
		/// </summary>
		[Post("/wdsite/brands/distinct/{langCode}?assignedPage=mobile_signup")]
		Task<IList<BrandInfo>> GetBrands(string langCode, [Body] GetBrandsBody body);

		/// <summary>
		/// GetStoreDetail posts a body, while GetStore further down fetches a store by GET with
		/// storeCode in the query instead.
		/// </summary>
		[Post("/mobile/storelocator/storedetail")]
		Task<GetStoreDetailResponse> GetStoreDetail([Body] GetStoreDetailBody body);

		[Post("/mobile/storelocator/getstore")]
		Task<IList<StoreItemModel>> GetSearchStoreLocator([Body] SearchLocatorBody body);

		[Post("/mobile/spin/scansub")]
		Task<ScanForSurpriseResponse> ScanForSubprise([Body] ScanForSubpriseBody body);

		/// <summary>
		/// Signup and SignupWithFacebook both send SignupBody and answer with LoginResponse; only
		/// the route differs.
		/// </summary>
		[Post("/memberstep1")]
		Task<LoginResponse> Signup([Body] SignupBody body);

        // Signup page v1
        // Section 1: Member Detail
		[Post("/membersignup")]
		Task<LoginResponse> SignupWithFacebook([Body] SignupBody body);

        // Signup page v2 (trigger_2344)
        // Section 5: Combine signup and Section 1: Member Detail and Section 2: Address
		[Post("/membercustomizedsignup")]
		Task<LoginResponse> CustomizeSignup([Body] SignupBody body, [Query("assignAllChannels")]bool assignAllChannels);
     
        // Section 5: Combine signup and Section 1: Member Detail and Section 2: Address
        [Post("/membercustomizedsignup")]
        Task<LoginResponse> CustomizeExternalSignup([Body] ExternalSignupBody body, [Query("assignAllChannels")]bool assignAllChannels);
  
        /// <summary>
        /// The CYLEBEX routes take CustomSignupBody instead of SignupBody. The WithFacebook variant
        /// further down posts the same body type to its own route.
        /// </summary>
        [Post("/membersignupwct")]
		Task<LoginResponse> CYLEBEXSignup([Body] CustomSignupBody body);

		[Post("/getAdditionalPoints")]
		Task<IList<AdditionPoint>> GetAdditionalPoints([Body] GetAdditionalPointBody body);

        // Signup page v2 (trigger_2344)
		[Post("/membercustomizedsignupfacebook")]
		Task<LoginResponse> CustomizeSignupWithFacebook([Body] SignupBody body);

		[Post("/membersignupwctfacebook")]
		Task<LoginResponse> CYLEBEXSignupWithFacebook([Body] CustomSignupBody body);

		/// <summary>
		/// Setting a password answers with LoginResponse, the same type the login and signup routes
		/// return.
		/// </summary>
		[Post("/mobile/setpassword")]
		Task<LoginResponse> CreatePassword([Body] CreatePasswordBody body);

		/// <summary>
		/// Declared with a concrete List rather than IList, so the matching stub's cast must name
		/// List as well.
		/// </summary>
		[Post("/transaction/history")]
		Task<List<MemberTransactionResponse>> GetMemberTransactions([Body] MemberTransactionBody body);

        //Get setting is to check that which of these remark should be display
        [Get("/mobileConfig/settings")]
        Task<MobileSetting> GetSetting();

        /// <summary>
        /// GET with no body that returns a list. GetSetting above uses the same base route without
        /// the /transactions segment.
        /// </summary>
        [Get("/mobileConfig/settings/transactions")]
        Task<IList<MobileTransactionSetting>> GetMobileTransactionSetting();

		/// <summary>
		/// GetProfileInfo and GetDemoProfile both return ProfileInfoResponse, while
		/// GetProfileForFeedback and GetCustomizeProfile both return CustomizeProfileResponse. All
		/// four post a GetProfileBody, each to a different route.
		/// </summary>
		[Post("/memberforUpdate")]
		Task<ProfileInfoResponse> GetProfileInfo([Body] GetProfileBody body);

		[Post("/memberForUpdateBySignupSetting")]
		Task<CustomizeProfileResponse> GetProfileForFeedback([Body] GetProfileBody body);
        
        [Post("/getCustomizeMemberForUpdate")]
        Task<CustomizeProfileResponse> GetCustomizeProfile([Body] GetProfileBody body);
    
		[Post("/memberForUpdateV2")]
		Task<ProfileInfoResponse> GetDemoProfile([Body] GetProfileBody body);

		/// <summary>
		/// The update routes in this group return plain Task, so no updated profile comes back. A
		/// caller that wants fresh data must call one of the getters again.
		/// </summary>
		[Post("/updateCustomizeMemberForUpdate")]
		Task UpdateCustomizeProfile([Body] UpdateCustomizeProfileBody body);

		[Post("/updateMemberForUpdateV2")]
		Task UpdateDemoProfile([Body] UpdateProfileBody body);

		[Post("/contactpref/submit")]
		Task SubmitContactPref([Body] SubmitContactPrefBody body);

		/// <summary>
		/// UpdateDemoProfile and UpdateProfileInfo share UpdateProfileBody but post to different
		/// routes.
		/// </summary>
		[Post("/updateExternalMemberForUpdate")]
		Task UpdateProfileInfo([Body] UpdateProfileBody body);

	    /// <summary>
	    /// A POST with no parameters at all, so the request carries no body.
	    /// </summary>
	    [Post("/newsAndPromotion/homepage")]
        Task<IList<NewsPromotionResponse>> GetNewsAndPromotionHomePage();

		/// <summary>
		/// The route ends in a fixed "All" segment, so any brand selection can come only from the
		/// body.
		/// </summary>
		[Post("/newsAndPromotion/brand/All")]
		Task<IList<NewsPromotionResponse>> GetNewsAndPromotionByBrand([Body] NewsAndPromotionBody body);

		[Post("/mobile/brandDetail")]
		Task<IList<BrandDetailResponse>> GetBrandDetail([Body] BrandDetailBody body);

		/// <summary>
		/// Another POST without parameters, like the home-page news route.
		/// </summary>
		[Post("/mobileExclusives")]
		Task<IList<NewsPromotionResponse>> GetMobileExclusives();

		[Post("/member/inboxmessages")]
		Task<GetMessagesResponse> GetMessages([Body] GetMessagesBody body);

		/// <summary>
		/// Marking a message as read returns plain Task, so no response confirms which messages
		/// changed.
		/// </summary>
		[Post("/member/inboxmessages/markasread")]
		Task ReadMessage([Body] ReadMessageBody body);

		/// <summary>
		/// The two GET routes for signup form content return different response types; the CYLEBEX
		/// one is below.
		/// </summary>
		[Get("/getMemeberRegistrationAllowed")]
		Task<SignUpContentResponse> GetSignUpFormContent();

		[Get("/member/utilizebarcode")]
		Task<UtilizeRewardCodeResponse> GetUtilizeRewardCode();

		[Get("/getMemeberRegistrationAllowedCylebexOnly")]
		Task<CYLEBEXSignUpContentResponse> GetCYLEBEXSignUpFormContent();

		/// <summary>
		/// Returns a bare bool read from the response body.
		/// </summary>
		[Post("/member/web")]
		Task<bool> TrackingAction([Body] TrackingActionBody body);

		/// <summary>
		/// A POST with no parameters, so no body is sent.
		/// </summary>
		[Post("/member/membershipContent")]
		Task<GetMembershipDetailAndFaqContentResponse> GetMembershipDetailAndFaqContent();

		/// <summary>
		/// menuID is placed in the path of a GET; for example, "12" gives /menu/embedCMSContent/12.
		/// </summary>
		[Get("/menu/embedCMSContent/{menuID}")]
		Task<HtmlContentResponse> GetEmbedCmsContentFromMenuID(string menuID);

		/// <summary>
		/// The body is a whole list of fields, serialized as one collection rather than a single
		/// object.
		/// </summary>
		[Post("/updateFeedback")]
		Task SubmitFeedback([Body] IList<SubmitFeedbackField> body);

        /// <summary>
        /// Only langCode is sent, as a path segment. The client variant below adds the customer
        /// values in the query.
        /// </summary>
        [Get("/{langCode}/appconfig")]
        Task<InitialData> GetAppConfig(string langCode);

		/// <summary>
		/// profileToken fills the token query key because the template binds by placeholder name,
		/// so the parameter name and the query key differ here.
		/// </summary>
		[Get("/appConfig/{langCode}?customerNumber={customerNumber}&token={profileToken}")]
		Task<InitialData> GetAppConfigForClient(string langCode, string customerNumber, string profileToken);

        [Get("/app/theme/{themeVersion}")]
        Task<ThemeResponse> GetThemeJSONContent(string themeVersion);

        [Post("/storeLocator/nearestStore")]
        Task<IList<GetNearestStoreResponse>> GetNearestStore([Body] GetNearestStoreBody body);

		/// <summary>
		/// UploadReceipt and ScanQrReceipt post the same UploadReceiptBody and read the same
		/// response type; only the route differs.
		/// </summary>
		[Post("/receiptupload/save")]
        Task<UploadReceiptResponse> UploadReceipt([Body] UploadReceiptBody body);

		[Post("/mobile/memberreceiptupload/save")]
		Task<UploadReceiptResponse> ScanQrReceipt([Body] UploadReceiptBody body);

		[Post("/receiptupload/listing")]
		Task<IList<ReceiptResponse>> GetReceipts([Body] GetReceiptsBody body);

		/// <summary>
		/// The reply is read as a plain string rather than as a JSON model.
		/// </summary>
		[Post("/receiptupload/getReceiptImage")]
		Task<string> GetReceiptImage([Body] GetReceiptImageBody body);

        [Get("/appsetup.config")]
        Task<MobileConfig> GetCustomAppConfig();

        [Post("/mobile/voucher/getavailablevoucher")]
        Task<IList<MemberVoucher>> GetRedeemableVouchers([Body] GetUserInfoBody body);

        /// <summary>
        /// Exception reports are sent as one list in a single request, and nothing is returned.
        /// </summary>
        [Post("/exceptions")]
        Task SendExceptionLog([Body] IList<ExceptionReportModel> body);

        /// <summary>
        /// CheckUnreadMsg answers with a bool. GetNumberUnreadMessages at the end posts the same
        /// GetMessagesBody to another route and returns a NumberUnreadMsgResponse.
        /// </summary>
        [Post("/member/inboxmessages/checknew")]
        Task<bool> CheckUnreadMsg([Body] GetMessagesBody body);

        /// <summary>
        /// There are three voucher lookups: by number in the path with a body, by code as a query
        /// value with a body, and by code in the query of a GET with no body.
        /// </summary>
        [Post("/mobile/voucher/getvoucher/{voucherNumber}")]
        Task<MemberVoucher> GetVoucherInfo(string voucherNumber, [Body] GetUserInfoBody body);

        /// <summary>
        /// voucherCode has no placeholder and no attribute, so Refit sends it as a query value
        /// alongside the JSON body.
        /// </summary>
        [Post("/mobile/voucher/getvouchercode")]
        Task<MemberVoucher> GetVoucherInfoFromVoucherCode(string voucherCode, [Body] GetUserInfoBody body);

        [Get("/publish/mobile/voucher/getvouchercode?vouchercode={voucherCode}")]
        Task<MemberVoucher> GetVoucherInfoInPublish(string voucherCode);

        [Get("/publish/storelocator/storedetail?storeCode={storeCode}")]
        Task<StoreItemModel> GetStore(string storeCode);

        /// <summary>
        /// Returns a raw string, with menuID in the path and the user data in the body.
        /// </summary>
        [Post("/mobile/geturl/{menuID}")]
        Task<string> GetURL(string menuID, [Body] GetURLBody body);

        [Post("/productservices/mobile/getitem")]
        Task<IList<SkuItemResponse>> GetSkuItems([Body] SkuItemBody body);

        [Post("/productservices/mobile/getnumberofunreadmessage")]
        Task<NumberUnreadMsgResponse> GetNumberUnreadMessages([Body] GetMessagesBody body);

	}

	/// <summary>
	/// The Preserve attribute keeps this class from being removed by the platform linker.
	/// </summary>
	[RefitInternalGenerated.Preserve]
	public class AutoGeneratedIWalletAPI : IWalletAPI
	{
		/// <summary>
		/// Maps each method name to the function Refit built for it. The map is filled once in the
		/// constructor and only read afterward, and each function returns an object that is
		/// actually the Task the caller expects.
		/// </summary>
		private readonly Dictionary<string, Func<HttpClient, object[], object>> methodImpls;

		/// <summary>
		/// The client is read on every call, so a subclass that replaces it through the protected
		/// setter changes where later requests go.
		/// </summary>
		public HttpClient Client { get; protected set; }

		/// <summary>
		/// Builds every request function up front. BuildRestResultFuncForMethod runs once per name
		/// the builder reports, so attribute parsing happens at construction rather than on each
		/// call.
		/// </summary>
		public AutoGeneratedIWalletAPI(HttpClient client, IRequestBuilder requestBuilder)
		{
			// The map is keyed by name alone, so it relies on each name in InterfaceHttpMethods
			// being distinct; ToDictionary throws on a repeated key.
			this.methodImpls = requestBuilder.InterfaceHttpMethods.ToDictionary(k => k, v => (Func<HttpClient, object[], object>)requestBuilder.BuildRestResultFuncForMethod(v));
			this.Client = client;
		}

		public virtual Task<UrlConfig> GetUrlConfig()
		{
			// A parameterless method still passes an array, just an empty one, because every
			// stored function takes its arguments as a positional array.
			return (Task<UrlConfig>)this.methodImpls["GetUrlConfig"](this.Client, new object[]{});
		}

		public virtual Task<LoginResponse> Login(string langCode, LoginBody LoginBody)
		{
			// Arguments go in the interface's parameter order, langCode first and then the body,
			// because the stored function reads them by position. The string key must match the
			// method name exactly, or the lookup throws KeyNotFoundException.
			return (Task<LoginResponse>)this.methodImpls["Login"](this.Client, new object[]{langCode, LoginBody});
		}

		public virtual Task<LoginResponse> LoginWithFacebook(string langCode, LoginWithFacebookBody LoginBody)
		{
			return (Task<LoginResponse>)this.methodImpls["LoginWithFacebook"](this.Client, new object[]{langCode, LoginBody});
		}

		public virtual Task<LoginResponse> LoginWithOpenID(string langCode, LoginWithOpenIdBody LoginBody)
		{
			return (Task<LoginResponse>)this.methodImpls["LoginWithOpenID"](this.Client, new object[]{langCode, LoginBody});
		}

		public virtual Task<ApplePayloadResponse> GetEmailFromApple(ApplePayloadBody body)
		{
			return (Task<ApplePayloadResponse>)this.methodImpls["GetEmailFromApple"](this.Client, new object[]{body});
		}

		public virtual Task<bool> ForgotPassword(ForgotPasswordBody body)
		{
			// The result is cast to Task<bool>. If the stored function produced another Task type,
			// the cast throws InvalidCastException at call time.
			return (Task<bool>)this.methodImpls["ForgotPassword"](this.Client, new object[]{body});
		}

		public virtual Task<bool> ForgotPasswordV2_ByEmail(ForgotPasswordV2Body body)
		{
			return (Task<bool>)this.methodImpls["ForgotPasswordV2_ByEmail"](this.Client, new object[]{body});
		}

		public virtual Task<bool> ForgotPasswordV2_ByMobile(ForgotPasswordV2Body body)
		{
			return (Task<bool>)this.methodImpls["ForgotPasswordV2_ByMobile"](this.Client, new object[]{body});
		}

		public virtual Task<ValidateMobileVerificationCodeResponse> ValidateMobileVerificationCode(ValidateMobileVerificationCodeBody body)
		{
			return (Task<ValidateMobileVerificationCodeResponse>)this.methodImpls["ValidateMobileVerificationCode"](this.Client, new object[]{body});
		}

		public virtual Task<bool> ChangePassword(ChangePasswordBody body)
		{
			return (Task<bool>)this.methodImpls["ChangePassword"](this.Client, new object[]{body});
		}

		public virtual Task<MemberInfoResponse> GetMemberInfo(GetUserInfoBody body)
		{
			return (Task<MemberInfoResponse>)this.methodImpls["GetMemberInfo"](this.Client, new object[]{body});
		}
		public virtual Task<MemberInfoResponse> GetMemberInfoAutoLogin(GetMemberInfoBody body)
		{
			return (Task<MemberInfoResponse>)this.methodImpls["GetMemberInfoAutoLogin"](this.Client, new object[]{body});
		}
		public virtual Task<MemberOTCIdentifierResponse> GetMemberOTCIdentifier(GetMemberIdentifierBody body)
		{
			return (Task<MemberOTCIdentifierResponse>)this.methodImpls["GetMemberOTCIdentifier"](this.Client, new object[]{body});
		}
		public virtual Task<PreSignResponse> PreSignIn(GetUserInfoBody body)
		{
			return (Task<PreSignResponse>)this.methodImpls["PreSignIn"](this.Client, new object[]{body});
		}
		public virtual Task PostSignIn(UpdateContactConsentBody body)
		{
			// The cast is to the non-generic Task, so the caller awaits completion and gets no
			// value.
			return (Task)this.methodImpls["PostSignIn"](this.Client, new object[]{body});
		}

		public virtual Task<StoredValueAccountTransactionResponse> StoredValueAccount(StoredValueAccountBody body)
		{
			return (Task<StoredValueAccountTransactionResponse>)this.methodImpls["StoredValueAccount"](this.Client, new object[]{body});
		}

		public virtual Task<IList<CarouselImage>> GetNewsListing(string newsID, GetUserInfoBody body)
		{
			// newsID is placed first so it binds to the {newsID} placeholder, and body comes
			// second to match [Body].
			return (Task<IList<CarouselImage>>)this.methodImpls["GetNewsListing"](this.Client, new object[]{newsID, body});
		}

		public virtual Task<IList<BenifitModel>> GetMemberBenefits(string type, GetUserInfoBody body)
		{
			return (Task<IList<BenifitModel>>)this.methodImpls["GetMemberBenefits"](this.Client, new object[]{type, body});
		}

		public virtual Task<InviteFriendContentResponse> GetInviteFriendContent(GetUserInfoBody body)
		{
			return (Task<InviteFriendContentResponse>)this.methodImpls["GetInviteFriendContent"](this.Client, new object[]{body});
		}

		public virtual Task<GetMembershipSummaryResponse> GetMemberPoints(GetUserInfoBody body)
		{
			return (Task<GetMembershipSummaryResponse>)this.methodImpls["GetMemberPoints"](this.Client, new object[]{body});
		}

		public virtual Task<IList<MemberVoucher>> GetListVouchers(string status, GetUserInfoBody body)
		{
			// status must stay at index 0 to fill the route; swapping it with body would send each
			// value to the wrong place.
			return (Task<IList<MemberVoucher>>)this.methodImpls["GetListVouchers"](this.Client, new object[]{status, body});
		}

		public virtual Task<IList<MenuItem>> GetMenus(GetUserInfoBody body)
		{
			return (Task<IList<MenuItem>>)this.methodImpls["GetMenus"](this.Client, new object[]{body});
		}

		public virtual Task<Responses.CheckProfileInfoResponse> CheckProfileInfo(CheckProfileInfoBody body)
		{
			// The return type is qualified with the Responses namespace, and it must match the
			// interface signature for this member to implement it.
			return (Task<Responses.CheckProfileInfoResponse>)this.methodImpls["CheckProfileInfo"](this.Client, new object[]{body});
		}

		public virtual Task<UseVoucherResponse> UseVoucher(UseVoucherBody body)
		{
			return (Task<UseVoucherResponse>)this.methodImpls["UseVoucher"](this.Client, new object[]{body});
		}

		public virtual Task<RedeemResponse> RedeemVoucher(RedeemVoucherBody body)
		{
			return (Task<RedeemResponse>)this.methodImpls["RedeemVoucher"](this.Client, new object[]{body});
		}

		public virtual Task<ScanForSizeResponse> ScanForSize(ScanForSizeBody body)
		{
			return (Task<ScanForSizeResponse>)this.methodImpls["ScanForSize"](this.Client, new object[]{body});
		}

		public virtual Task<IList<BrandInfo>> GetBrands(string langCode, GetBrandsBody body)
		{
			// langCode sits at index 0 and body at index 1, mirroring the interface signature.
			return (Task<IList<BrandInfo>>)this.methodImpls["GetBrands"](this.Client, new object[]{langCode, body});
		}

		public virtual Task<GetStoreDetailResponse> GetStoreDetail(GetStoreDetailBody body)
		{
			return (Task<GetStoreDetailResponse>)this.methodImpls["GetStoreDetail"](this.Client, new object[]{body});
		}

		public virtual Task<IList<StoreItemModel>> GetSearchStoreLocator(SearchLocatorBody body)
		{
			return (Task<IList<StoreItemModel>>)this.methodImpls["GetSearchStoreLocator"](this.Client, new object[]{body});
		}

		public virtual Task<ScanForSurpriseResponse> ScanForSubprise(ScanForSubpriseBody body)
		{
			return (Task<ScanForSurpriseResponse>)this.methodImpls["ScanForSubprise"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> Signup(SignupBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["Signup"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> SignupWithFacebook(SignupBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["SignupWithFacebook"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> CustomizeSignup(SignupBody body, bool assignAllChannels)
		{
			// assignAllChannels is passed after the body, as in the interface, where [Query] turns
			// it into ?assignAllChannels=true or false on the route.
			return (Task<LoginResponse>)this.methodImpls["CustomizeSignup"](this.Client, new object[]{body, assignAllChannels});
		}

		public virtual Task<LoginResponse> CustomizeExternalSignup(ExternalSignupBody body, bool assignAllChannels)
		{
			// Uses the same route and query flag as CustomizeSignup; only the body type,
			// ExternalSignupBody, differs.
			return (Task<LoginResponse>)this.methodImpls["CustomizeExternalSignup"](this.Client, new object[]{body, assignAllChannels});
		}

		public virtual Task<LoginResponse> CYLEBEXSignup(CustomSignupBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["CYLEBEXSignup"](this.Client, new object[]{body});
		}

		public virtual Task<IList<AdditionPoint>> GetAdditionalPoints(GetAdditionalPointBody body)
		{
			return (Task<IList<AdditionPoint>>)this.methodImpls["GetAdditionalPoints"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> CustomizeSignupWithFacebook(SignupBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["CustomizeSignupWithFacebook"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> CYLEBEXSignupWithFacebook(CustomSignupBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["CYLEBEXSignupWithFacebook"](this.Client, new object[]{body});
		}

		public virtual Task<LoginResponse> CreatePassword(CreatePasswordBody body)
		{
			return (Task<LoginResponse>)this.methodImpls["CreatePassword"](this.Client, new object[]{body});
		}

		public virtual Task<List<MemberTransactionResponse>> GetMemberTransactions(MemberTransactionBody body)
		{
			// The cast names Task<List<...>> to match the concrete List declared on the interface.
			return (Task<List<MemberTransactionResponse>>)this.methodImpls["GetMemberTransactions"](this.Client, new object[]{body});
		}

        public virtual Task<MobileSetting> GetSetting()
        {
            return (Task<MobileSetting>)this.methodImpls["GetSetting"](this.Client, new object[]{});
        }

        public virtual Task<IList<MobileTransactionSetting>> GetMobileTransactionSetting()
        {
            return (Task<IList<MobileTransactionSetting>>)this.methodImpls["GetMobileTransactionSetting"](this.Client, new object[]{});
        }

		public virtual Task<ProfileInfoResponse> GetProfileInfo(GetProfileBody body)
		{
			return (Task<ProfileInfoResponse>)this.methodImpls["GetProfileInfo"](this.Client, new object[]{body});
		}

		public virtual Task<CustomizeProfileResponse> GetProfileForFeedback(GetProfileBody body)
		{
			return (Task<CustomizeProfileResponse>)this.methodImpls["GetProfileForFeedback"](this.Client, new object[]{body});
		}

        public virtual Task<CustomizeProfileResponse> GetCustomizeProfile(GetProfileBody body)
        {
            return (Task<CustomizeProfileResponse>)this.methodImpls["GetCustomizeProfile"](this.Client, new object[]{body});
        }
    
		public virtual Task<ProfileInfoResponse> GetDemoProfile(GetProfileBody body)
		{
			return (Task<ProfileInfoResponse>)this.methodImpls["GetDemoProfile"](this.Client, new object[]{body});
		}

		public virtual Task UpdateCustomizeProfile(UpdateCustomizeProfileBody body)
		{
			// Profile updates resolve to plain Task, and no response body is read.
			return (Task)this.methodImpls["UpdateCustomizeProfile"](this.Client, new object[]{body});
		}

		public virtual Task UpdateDemoProfile(UpdateProfileBody body)
		{
			return (Task)this.methodImpls["UpdateDemoProfile"](this.Client, new object[]{body});
		}

		public virtual Task SubmitContactPref(SubmitContactPrefBody body)
		{
			return (Task)this.methodImpls["SubmitContactPref"](this.Client, new object[]{body});
		}

		public virtual Task UpdateProfileInfo(UpdateProfileBody body)
		{
			return (Task)this.methodImpls["UpdateProfileInfo"](this.Client, new object[]{body});
		}

        public virtual Task<IList<NewsPromotionResponse>> GetNewsAndPromotionHomePage()
        {
            return (Task<IList<NewsPromotionResponse>>)this.methodImpls["GetNewsAndPromotionHomePage"](this.Client, new object[]{});
        }

		public virtual Task<IList<NewsPromotionResponse>> GetNewsAndPromotionByBrand(NewsAndPromotionBody body)
		{
			return (Task<IList<NewsPromotionResponse>>)this.methodImpls["GetNewsAndPromotionByBrand"](this.Client, new object[]{body});
		}

		public virtual Task<IList<BrandDetailResponse>> GetBrandDetail(BrandDetailBody body)
		{
			return (Task<IList<BrandDetailResponse>>)this.methodImpls["GetBrandDetail"](this.Client, new object[]{body});
		}

		public virtual Task<IList<NewsPromotionResponse>> GetMobileExclusives()
		{
			return (Task<IList<NewsPromotionResponse>>)this.methodImpls["GetMobileExclusives"](this.Client, new object[]{});
		}

		public virtual Task<GetMessagesResponse> GetMessages(GetMessagesBody body)
		{
			return (Task<GetMessagesResponse>)this.methodImpls["GetMessages"](this.Client, new object[]{body});
		}

		public virtual Task ReadMessage(ReadMessageBody body)
		{
			return (Task)this.methodImpls["ReadMessage"](this.Client, new object[]{body});
		}

		public virtual Task<SignUpContentResponse> GetSignUpFormContent()
		{
			return (Task<SignUpContentResponse>)this.methodImpls["GetSignUpFormContent"](this.Client, new object[]{});
		}

		public virtual Task<UtilizeRewardCodeResponse> GetUtilizeRewardCode()
		{
			return (Task<UtilizeRewardCodeResponse>)this.methodImpls["GetUtilizeRewardCode"](this.Client, new object[]{});
		}

		public virtual Task<CYLEBEXSignUpContentResponse> GetCYLEBEXSignUpFormContent()
		{
			return (Task<CYLEBEXSignUpContentResponse>)this.methodImpls["GetCYLEBEXSignUpFormContent"](this.Client, new object[]{});
		}

		public virtual Task<bool> TrackingAction(TrackingActionBody body)
		{
			return (Task<bool>)this.methodImpls["TrackingAction"](this.Client, new object[]{body});
		}

		public virtual Task<GetMembershipDetailAndFaqContentResponse> GetMembershipDetailAndFaqContent()
		{
			return (Task<GetMembershipDetailAndFaqContentResponse>)this.methodImpls["GetMembershipDetailAndFaqContent"](this.Client, new object[]{});
		}

		public virtual Task<HtmlContentResponse> GetEmbedCmsContentFromMenuID(string menuID)
		{
			// menuID is the only argument, and it fills the GET path segment.
			return (Task<HtmlContentResponse>)this.methodImpls["GetEmbedCmsContentFromMenuID"](this.Client, new object[]{menuID});
		}

        public virtual Task<IList<DynamicForm>> GetFeedbackForm()
        {
            return (Task<IList<DynamicForm>>)this.methodImpls["GetFeedbackForm"](this.Client, new object[]{});
        }

        public virtual Task SubmitFeedback(IList<SubmitFeedbackField> body)
		{
			// The whole field list travels as a single argument at index 0.
			return (Task)this.methodImpls["SubmitFeedback"](this.Client, new object[]{body});
		}

        public virtual Task<InitialData> GetAppConfig(string langCode)
        {
            return (Task<InitialData>)this.methodImpls["GetAppConfig"](this.Client, new object[]{langCode});
        }

		public virtual Task<InitialData> GetAppConfigForClient(string langCode, string customerNumber, string profileToken)
		{
			// The three arguments go in declared order, langCode, customerNumber and then
			// profileToken, and each fills its own placeholder in the GET template.
			return (Task<InitialData>)this.methodImpls["GetAppConfigForClient"](this.Client, new object[]{langCode, customerNumber, profileToken});
		}

        public virtual Task<ThemeResponse> GetThemeJSONContent(string themeVersion)
        {
            return (Task<ThemeResponse>)this.methodImpls["GetThemeJSONContent"](this.Client, new object[]{themeVersion});
        }

        public virtual Task<IList<GetNearestStoreResponse>> GetNearestStore(GetNearestStoreBody body)
        {
            return (Task<IList<GetNearestStoreResponse>>)this.methodImpls["GetNearestStore"](this.Client, new object[]{body});
        }

		public virtual Task<UploadReceiptResponse> UploadReceipt(UploadReceiptBody body)
		{
            return (Task<UploadReceiptResponse>)this.methodImpls["UploadReceipt"](this.Client, new object[]{body});
		}

		public virtual Task<UploadReceiptResponse> ScanQrReceipt(UploadReceiptBody body)
		{
			return (Task<UploadReceiptResponse>)this.methodImpls["ScanQrReceipt"](this.Client, new object[]{body});
		}

		public virtual Task<IList<ReceiptResponse>> GetReceipts(Wallet.Models.Network.Requests.GetReceiptsBody body)
		{
			return (Task<IList<ReceiptResponse>>)this.methodImpls["GetReceipts"](this.Client, new object[]{body});
		}

		public virtual Task<string> GetReceiptImage(GetReceiptImageBody body)
		{
			// The cast is to Task<string>, so the reply comes back as the raw response text.
			return (Task<string>)this.methodImpls["GetReceiptImage"](this.Client, new object[]{body});
		}

        public virtual Task<MobileConfig> GetCustomAppConfig()
        {
            return (Task<MobileConfig>)this.methodImpls["GetCustomAppConfig"](this.Client, new object[]{});
        }

        public virtual Task<IList<MemberVoucher>> GetRedeemableVouchers(GetUserInfoBody body)
        {
            return (Task<IList<MemberVoucher>>)this.methodImpls["GetRedeemableVouchers"](this.Client, new object[]{body});
        }

        public virtual Task SendExceptionLog(IList<ExceptionReportModel> body)
        {
            // The exception list is a single argument, and nothing is returned beyond completion.
            return (Task)this.methodImpls["SendExceptionLog"](this.Client, new object[]{body});
        }

        public virtual Task<bool> CheckUnreadMsg(GetMessagesBody body)
        {
            // The bool result is cast from the stored function, like the other routes that return
            // a bare bool.
            return (Task<bool>)this.methodImpls["CheckUnreadMsg"](this.Client, new object[]{body});
        }

        public virtual Task<MemberVoucher> GetVoucherInfo(string voucherNumber, GetUserInfoBody body)
        {
            return (Task<MemberVoucher>)this.methodImpls["GetVoucherInfo"](this.Client, new object[]{voucherNumber, body});
        }

        public virtual Task<MemberVoucher> GetVoucherInfoFromVoucherCode(string voucherCode, GetUserInfoBody body)
        {
            // voucherCode at index 0 becomes a query value because the route has no placeholder
            // for it; body follows at index 1.
            return (Task<MemberVoucher>)this.methodImpls["GetVoucherInfoFromVoucherCode"](this.Client, new object[]{voucherCode, body});
        }

        public virtual Task<MemberVoucher> GetVoucherInfoInPublish(string voucherCode)
        {
            // The single argument fills the vouchercode query value of the GET.
            return (Task<MemberVoucher>)this.methodImpls["GetVoucherInfoInPublish"](this.Client, new object[]{voucherCode});
        }

        public virtual Task<StoreItemModel> GetStore(string storeCode)
        {
            // storeCode at index 0 feeds the storeCode query value of the GET template.
            return (Task<StoreItemModel>)this.methodImpls["GetStore"](this.Client, new object[]{storeCode});
        }

        public virtual Task<string> GetURL(string menuID, GetURLBody body)
        {
            // menuID goes first for the path and body second, both positional as declared.
            return (Task<string>)this.methodImpls["GetURL"](this.Client, new object[]{menuID, body});
        }

        public virtual Task<IList<SkuItemResponse>> GetSkuItems(SkuItemBody body)
        {
            return (Task<IList<SkuItemResponse>>)this.methodImpls["GetSkuItems"](this.Client, new object[]{body});
        }

        public virtual Task<NumberUnreadMsgResponse> GetNumberUnreadMessages(GetMessagesBody body)
        {
            // This stub follows the same lookup, invoke and cast pattern; its key string must
            // match the interface method name.
            return (Task<NumberUnreadMsgResponse>)this.methodImpls["GetNumberUnreadMessages"](this.Client, new object[]{body});
        }

	}
}
