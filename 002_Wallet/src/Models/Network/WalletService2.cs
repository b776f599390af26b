/*
 * Calls the wallet backend through Refit clients and turns their failures into on-screen errors.
 * On first use, the type builds one shared instance holding two IWalletAPI clients: one for
 * ordinary calls and one for exception logs. Each static method builds a request body, mostly from
 * the customer number, token and member number in app settings. It then calls the API either
 * directly or through ExceptionProxy.Execute. Execute finds the interface method of the same or a
 * given name by reflection, reports any failure, shows an error on the visible page and rethrows.
 * GetMemberInfo and GetMemberPoints store the member number and location code that later voucher,
 * message and receipt calls read.
 */
using Plugin.Geolocator.Abstractions;
using Refit;
using Wallet.Helpers;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Settings;
using Wallet.Scenes.MyBenifits;
using Wallet.ViewModels;
using Xamarin.Essentials;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Wallet.Models.JsonModels;
using Xamarin.Forms;
using Wallet.Utils;
using Newtonsoft.Json;
using System.Reflection;

namespace Wallet.Models.Network
{
	public class WalletService2
	{
		/// <summary>
		/// Main client, created with the logging handler and the shared JSON date format.
		/// ExceptionProxy reflects over this object's runtime type.
		/// </summary>
		private IWalletAPI iWalletAPI;

		/// <summary>
		/// Separate client used by SendExceptionLog. Its handler is an ExceptionLoggingHandler
		/// rather than the LoggingHandler of the main client.
		/// </summary>
		private IWalletAPI iExceptionAPI;

		

		/// <summary>
		/// Built on first access of the type, so App.Instance.ConfigModel must already hold
		/// BASE_URL, SVC_AUTH and RequestTimeOut. This initializer also assigns client and proxy.
		/// Those two fields have no initializers of their own, so nothing runs after it to reset
		/// them.
		/// </summary>
		private static readonly WalletService2 instance =
			CreateServiceFromUrl(App.Instance.ConfigModel.BASE_URL, App.Instance.ConfigModel.SVC_AUTH);

		/// <summary>
		/// Replaced each time CreateServiceFromUrl runs, including the call inside
		/// GetCustomAppConfig.
		/// </summary>
		private static HttpClient client;

		/// <summary>
		/// Shared by every proxied call and created inside CreateServiceFromUrl. Execute always
		/// targets the singleton's iWalletAPI, whichever call created the proxy.
		/// </summary>
		private static ExceptionProxy proxy;
		/// <summary>
		/// Builds the Error shown to the user for a Refit failure. It first tries to read the
		/// response body as an Error.
		/// </summary>
		public static Error GetErrorCode(ApiException e)
		{
			try
			{
				return e.GetContentAs<Error>();
			}
			catch (Exception)
			{
				// If reading the body as an Error throws, the HTTP status becomes the code and the
				// exception text becomes the message. For example, a 500 response with a body that
				// is not an Error gives ErrorCode 500.
				return new Error { ErrorCode = (int)e.StatusCode, Message = e.Message };
			}
		}

		/// <summary>
		/// Private, so instances come only from CreateServiceFromUrl.
		/// </summary>
		WalletService2()
		{
		}

		/// <summary>
		/// Wraps API calls so that every failure is reported, the loading overlay is hidden and an
		/// error is displayed before the exception reaches the caller.
		/// </summary>
		class ExceptionProxy
		{
			/// <summary>
			/// methodName must equal a declared method name on the generated API type. The entries
			/// of parameters must match that method's arguments in order and type. A null array
			/// suits methods with no arguments.
			/// </summary>
			public async Task<T> Execute<T>(string methodName, object[] parameters)
			{
				try
				{

					// GetDeclaredMethod finds only methods declared on the runtime type itself. If
					// more than one overload shares the name, it throws AmbiguousMatchException,
					// which lands in the general catch.
					var methodInfo = instance.iWalletAPI.GetType().GetTypeInfo().GetDeclaredMethod(methodName);
					if (methodInfo == null)
					{
						// An unknown name is raised as InvalidOperationException carrying the
						// name. The first catch below then handles it and shows it through
						// Errors.InvalidOperation.
						throw new InvalidOperationException(methodName);
					}

					// Passing object as T marks an endpoint that returns a plain Task. The task is
					// awaited without a cast to Task<T>, and default (null) is returned.
					if (typeof(T) == typeof(object))
					{
						// An exception thrown synchronously by Invoke arrives wrapped in
						// TargetInvocationException and falls to the final catch. One raised
						// inside the awaited task arrives unwrapped and meets the specific
						// catches.
						await (Task)methodInfo.Invoke(instance.iWalletAPI, parameters);
						return default(T);
					}
					return await (Task<T>)methodInfo.Invoke(instance.iWalletAPI, parameters);
				}
				catch (InvalidOperationException e)
				{
					// Each branch fills the shared report model and sends it before touching the
					// UI.
					App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
					App.Instance.SendExceptionReport();

					// These lines assume MainContentPage is a FlyoutPage and the target page
					// implements IHeaderBasePageView; otherwise the cast throws in place of the
					// rethrow. With one page in the stack, the Detail page itself gets the error.
					// Otherwise the top page does, for example index 2 of a three-page stack.
					var count = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
					if (count.Count == 1)
					{
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(Errors.InvalidOperation(e.Message));

						// The exception is rethrown after the UI update, so callers still need
						// their own handling.
						throw e;
					}
					else
					{
						((IHeaderBasePageView)count[count.Count - 1]).ShowLoadingScreen(false);
						((IHeaderBasePageView)count[count.Count-1]).DisplayLoadError(Errors.InvalidOperation(e.Message));

						throw e;
					}
				}
				catch (ApiException e)
				{
					// Refit's ApiException carries the HTTP response, so here the message comes
					// from GetErrorCode rather than a fixed error.
					App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
					App.Instance.SendExceptionReport();

					var viewCount = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
					if (viewCount.Count == 1)
					{
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(GetErrorCode(e));

						throw e;
					}
					else
					{
						((IHeaderBasePageView)viewCount[viewCount.Count - 1]).ShowLoadingScreen(false);
						((IHeaderBasePageView)viewCount[viewCount.Count - 1]).DisplayLoadError(GetErrorCode(e));

						throw e;
					}
				}
				catch (HttpRequestException e)
				{
					// A transport failure, not an HTTP error status, is shown as a network issue.
					App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
					App.Instance.SendExceptionReport();
					var count = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
					if (count.Count == 1)
					{
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(Base.Errors.NetworkIssue());

						throw e;
					}
					else
					{
						((IHeaderBasePageView)count[count.Count - 1]).ShowLoadingScreen(false);
						((IHeaderBasePageView)count[count.Count - 1]).DisplayLoadError(Base.Errors.NetworkIssue());

						throw e;
					}
				}
				catch (TaskCanceledException e)
				{
					// HttpClient signals an expired Timeout as TaskCanceledException, so this
					// branch shows a timeout. The limit is the RequestTimeOut seconds set in
					// CreateServiceFromUrl.
					App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
					App.Instance.SendExceptionReport();

					var count = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
					if (count.Count == 1)
					{
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(Base.Errors.RequestTimeOut());

						throw e;
					}
					else
					{
						((IHeaderBasePageView)count[count.Count - 1]).ShowLoadingScreen(false);
						((IHeaderBasePageView)count[count.Count - 1]).DisplayLoadError(Base.Errors.RequestTimeOut());

						throw e;
					}				
				}
				catch (Exception e)
				{
					// Catches everything not matched above, including reflection wrappers, and
					// shows a generic error.
					App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
					App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
					App.Instance.SendExceptionReport();

					var count = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
					if (count.Count == 1)
					{
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
						((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(Base.Errors.SomethingWrong());
						throw e;
					}
					else
					{
						((IHeaderBasePageView)count[count.Count - 1]).ShowLoadingScreen(false);
						((IHeaderBasePageView)count[count.Count - 1]).DisplayLoadError(Base.Errors.SomethingWrong());

						throw e;
					}
				}
			}

		}

		/// <summary>
		/// Builds a service whose two clients share the base URL, timeout and serializer settings
		/// but use different handlers. As a side effect it overwrites the static client and proxy
		/// fields.
		/// </summary>
		static WalletService2 CreateServiceFromUrl(string baseUrl, string svcAuth, string secretKey = null)
		{
			// The handler receives svcAuth and secretKey. secretKey stays null unless a caller
			// passes one, and no call here does.
			client = new HttpClient(new LoggingHandler(new HttpClientHandler())
			{
				SvcAuth = svcAuth,
				SecretKey = secretKey,
			});

			client.BaseAddress = new Uri(baseUrl);
			// RequestTimeOut is read as seconds; for example, 30 gives a 30-second timeout.
			client.Timeout = new TimeSpan(0, 0, App.Instance.ConfigModel.RequestTimeOut);

			// In this custom format, T and Z are not format specifiers and are written as literal
			// characters. Dates are therefore formatted as they are, without conversion to UTC.
			var api = RestService.For<IWalletAPI>(client, new RefitSettings()
			{
				ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings()
				{
					DateFormatString = "yyyy-MM-ddTHH:mm:ssZ"
				})
			});


			var client1WayHandler = new ExceptionLoggingHandler(new HttpClientHandler());
			client1WayHandler.SvcAuth = svcAuth;
			client1WayHandler.SecretKey = secretKey;

			// This client is not kept in a static field; only the returned instance holds it.
			var exceptionReportApi = RestService.For<IWalletAPI>(new HttpClient(client1WayHandler)
			{
				BaseAddress = new Uri(baseUrl),
				Timeout = new TimeSpan(0, 0, App.Instance.ConfigModel.RequestTimeOut)
			}, new RefitSettings()
			{
				ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings()
				{
					DateFormatString = "yyyy-MM-ddTHH:mm:ssZ"
				})
			});

			proxy = new ExceptionProxy();

			return new WalletService2
			{
				iWalletAPI = api,
				iExceptionAPI = exceptionReportApi
			};
		}

		/// <summary>
		/// Hands a mailto URI to the platform launcher; no request is made.
		/// </summary>
		public static async Task SendEmail(string address)
		{
			await Launcher.OpenAsync(new Uri("mailto:" + address));
		}

		/// <summary>
		/// Returns false and shows a network error on the visible page unless NetworkAccess is
		/// exactly Internet. States such as ConstrainedInternet also count as offline.
		/// </summary>
		public static bool CheckNetworkConnectivity()
		{
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
			{
				var count = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation.NavigationStack;
				if (count.Count == 1)
				{
					((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).ShowLoadingScreen(false);
					((IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail).DisplayLoadError(Errors.NetworkIssue());
				}
				else
				{
					((IHeaderBasePageView)count[count.Count - 1]).ShowLoadingScreen(false);
					((IHeaderBasePageView)count[count.Count - 1]).DisplayLoadError(Errors.NetworkIssue());
				}
				return false;
			}
			return true;
		}
		#region login

		/// <summary>
		/// Called directly rather than through the proxy, so failures reach the caller with no
		/// report or on-screen error.
		/// </summary>
		public static async Task<LoginResponse> LoginTask(string email, string password , string fbToken, string mobileCode = "" ,
																                               string mobileNumber = "")
		{
			var currentLanguage = AppSettings.Instance.CurrentLanguageCode;
			if (string.IsNullOrEmpty(currentLanguage))
			{
				// Falls back to en-US when no language has been chosen.
				currentLanguage = "en-US";
			}		
			// Any platform other than Android is sent as MediaCode.iPhone.
			var body = new LoginBody(email, password, Device.RuntimePlatform.Equals("Android") ? MediaCode.Android : MediaCode.iPhone, mobileCode, mobileNumber) { FacebookToken = fbToken };
			return await instance.iWalletAPI.Login(currentLanguage, body);
		}

		public static async Task<LoginResponse> LoginWithFacebook(string token)
		{
			var currentLanguage = AppSettings.Instance.CurrentLanguageCode;
			if (string.IsNullOrEmpty(currentLanguage))
			{
				currentLanguage = "en-US";
			}
			var body = new LoginWithFacebookBody()
			{
				FacebookToken = token
			};
			
			// Direct call like LoginTask, so failures propagate unhandled.
			return await instance.iWalletAPI.LoginWithFacebook(currentLanguage, body);
		}


		public static async Task<bool> ForgotPassword(string email)
		{
			var body = new ForgotPasswordBody();
			body.EmailAddress = email;			
			// Goes through the proxy, unlike the V2 variants below, which call the API directly.
			return await proxy.Execute<bool>(nameof(ForgotPassword), new object[] { body });
		}

		public static async Task<bool> ForgotPasswordV2_ByEmail(string email)
		{
			var body = new ForgotPasswordV2Body();
			body.Email = email;
			return await instance.iWalletAPI.ForgotPasswordV2_ByEmail(body);
		}

		public static async Task<bool> ForgotPasswordV2_ByMobile(string countryCode, string mobileNumber)
		{
			var body = new ForgotPasswordV2Body();
			body.MobileCountryCode = countryCode;
			body.MobileNumber = mobileNumber;
			return await instance.iWalletAPI.ForgotPasswordV2_ByMobile(body);
		}

		public static async Task<ValidateMobileVerificationCodeResponse> ValidateMobileVerificationCode(string countryCode, string mobileNumber, string verificationCode)
		{
			var body = new ValidateMobileVerificationCodeBody();
			body.MobileCountryCode = countryCode;
			body.MobileNumber = mobileNumber;
			body.VerificationCode = verificationCode;
			return await instance.iWalletAPI.ValidateMobileVerificationCode(body);
		}

		public static async Task<bool> ChangePassword(string oldPassword, string newPassword)
		{
			// Identifies the user by the stored customer number and token rather than by email.
			var body = new ChangePasswordBody
			{
				Password = newPassword,
				OldPassword = oldPassword,
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token
			};
			return await proxy.Execute<bool>(nameof(ChangePassword), new object[] { body });
		}

		#endregion

		#region contentFeature
		public static async Task<MemberInfoResponse> GetMemberInfo()
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			MemberInfoResponse memberInfo = await proxy.Execute<MemberInfoResponse>(nameof(GetMemberInfo), new object[] { body });
			// Saves the member number and join location code for later calls such as RedeemVoucher
			// and GetMessages. A null response or summary stores null in both. A failed call
			// rethrows before reaching here, so the old values remain.
			App.Instance.AppSettings.MemberNumber = memberInfo?.MembershipSummary?.MemberNo;
			App.Instance.AppSettings.MemberLocationCode = memberInfo?.MembershipSummary?.JoinLocationCode;
			return memberInfo;
		}

		public static async Task<IList<CarouselImage>> GetNewsListing(string newsID)
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			return await instance.iWalletAPI.GetNewsListing(newsID, body);
		}

		public static async Task<InviteFriendContentResponse> GetInviteFriendContent()
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			return await proxy.Execute<InviteFriendContentResponse>(nameof(GetInviteFriendContent), new object[] { body });
		}

		public static async Task<IList<BenifitModel>> GetMemberBenefits(string type)
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			// The type string is passed first, matching the argument order of the API method.
			return await proxy.Execute<IList<BenifitModel>>(nameof(GetMemberBenefits), new object[] { type,body });
		}

		public static async Task<GetMembershipSummaryResponse> GetMemberPoints()
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			// Without a customer number or token, this returns null without any request.
			if(string.IsNullOrEmpty(body.CustomerNumber) || string.IsNullOrEmpty(body.ProfileToken))
			{
				return null;
			}
			GetMembershipSummaryResponse memberInfo = await proxy.Execute<GetMembershipSummaryResponse>(nameof(GetMemberPoints), new object[] { body });
			App.Instance.AppSettings.MemberNumber = memberInfo?.MembershipSummary?.MemberNo;
			App.Instance.AppSettings.MemberLocationCode = memberInfo?.MembershipSummary?.JoinLocationCode;
			return memberInfo;
		}

		public static async Task<IList<MemberVoucher>> GetListVouchers(string status)
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			// Direct call, so failures are not reported or shown.
			return await instance.iWalletAPI.GetListVouchers(status,body);
		}

		/// <summary>
		/// Same request and settings update as GetMemberInfo, but it calls the API directly, so
		/// failures show no error UI. It also returns null early when the customer number or token
		/// is missing.
		/// </summary>
		public static async Task<MemberInfoResponse> GetMemberInfoWithoutAlert()
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;

			if (string.IsNullOrEmpty(body.CustomerNumber) || string.IsNullOrEmpty(body.ProfileToken))
			{
				return null;
			}

			var memberInfo = await instance.iWalletAPI.GetMemberInfo(body);
			App.Instance.AppSettings.MemberNumber = memberInfo?.MembershipSummary?.MemberNo;
			App.Instance.AppSettings.MemberLocationCode = memberInfo?.MembershipSummary?.JoinLocationCode;
			return memberInfo;
		}

		public static async Task<IList<MenuItem>> GetMenus()
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			return await proxy.Execute<IList<MenuItem>>(nameof(GetMenus), new object[] { body });
		}

    public static async Task<CheckProfileInfoResponse> CheckProfileInfo(string email,
      string countryCode, string phoneNumber, string memberNumber = "")
		{
			var body = new CheckProfileInfoBody()
			{
				Email = email,
				MobileCountryCode = countryCode,
				MobileNumber = phoneNumber,
        MemberNumber = memberNumber,
			};
			// Direct call; failures propagate without error UI.
			return await instance.iWalletAPI.CheckProfileInfo(body);
		}

		public static async Task<UseVoucherResponse> UseVoucher(string voucherNumber, string location_code)
		{
			var body = new UseVoucherBody()
			{
				ProfileToken = App.Instance.AppSettings.Token,
				VoucherNumber = voucherNumber,
				DeviceId = Hardware.DeviceId
			};
            // An empty location_code falls back to the member's stored location code. A null
            // location_code throws here because Equals is called on it.
            if (location_code.Equals(""))
                body.LocationCode = App.Instance.AppSettings.MemberLocationCode;
            else
                body.LocationCode = location_code;
			// On platforms other than iOS and Android, DeviceType stays unset.
			if (Device.RuntimePlatform == "iOS")
			{
				body.DeviceType = "iOS";
			}
			if (Device.RuntimePlatform == "Android")
			{
				body.DeviceType = "Android";
			}

			return await proxy.Execute<UseVoucherResponse>(nameof(UseVoucher), new object[] { body});
		}

		public static async Task<RedeemResponse> RedeemVoucher(MemberVoucher voucher)
		{
			var body = new RedeemVoucherBody
			{
				ProfileToken = App.Instance.AppSettings.Token,
				MemberNumber = App.Instance.AppSettings.MemberNumber,
				LocationCode = App.Instance.AppSettings.MemberLocationCode,
				DeviceId = Hardware.DeviceId
			};
			if (Device.RuntimePlatform == "iOS")
			{
				body.DeviceType = "iOS";
			}
			if (Device.RuntimePlatform == "Android")
			{
				body.DeviceType = "Android";
			}
			// The voucher is sent as the single entry of VoucherDetails, with its code and
			// description.
			body.VoucherDetails = new List<IssuedVoucherBody>();
			body.VoucherDetails.Add(new IssuedVoucherBody { VoucherCode = voucher.VoucherCode, VoucherText = voucher.VoucherDescription });
			
			return await proxy.Execute<RedeemResponse>(nameof(RedeemVoucher), new object[] { body });
		}

		public static async Task<ScanForSizeResponse> ScanForSize(string code)
		{
			var body = new ScanForSizeBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				Barcode = code
			};
			return await proxy.Execute<ScanForSizeResponse>(nameof(ScanForSize), new object[] { body });
		}

		public static async Task<IList<BrandInfo>> GetBrands()
		{
			var body = new GetBrandsBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
		
			};
			return await proxy.Execute<IList<BrandInfo>>(nameof(GetBrands), new object[] { body });
		}

		public static async Task<IList<StoreItemModel>> GetSearchLocator(string searchValue, string brandCode, Plugin.Geolocator.Abstractions.Position curPosition)
		{
			var body = new SearchLocatorBody
			{
				SearchValue = searchValue,
				BrandCode = brandCode,
        Latitude = curPosition == null ? -100 : curPosition.Latitude,
        Longitude = curPosition == null ? -100 : curPosition.Longitude,
			};
			// The API method name differs from this method's name, so it is given as a literal.
			return await proxy.Execute<IList<StoreItemModel>>("GetSearchStoreLocator", new object[]  { body });
		}

		public static async Task<GetStoreDetailResponse> GetStoreDetail(string brandCode)
		{
			var body = new GetStoreDetailBody
			{
				BrandCode = brandCode,
				CustomerNumber = App.Instance.AppSettings.CustomerNumber
      };
			return await proxy.Execute<GetStoreDetailResponse>(nameof(GetStoreDetail), new object[]  {  body});
		}

		public static async Task<ScanForSurpriseResponse> ScanForSubprise(string code)
		{
			var body = new ScanForSubpriseBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token,
				MemberNumber = App.Instance.AppSettings.MemberNumber,
				ScannedQRCode = code
			};
			return await proxy.Execute<ScanForSurpriseResponse>(nameof(ScanForSubprise), new object[] { body });
		}

		public static async Task<LoginResponse> Signup(SignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(Signup), new object[] { body });
		}

		public static async Task<LoginResponse> SignupWithFacebook(SignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(SignupWithFacebook), new object[] { body });
		}

		public static async Task<LoginResponse> CustomizeSignup(SignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(CustomizeSignup), new object[] { body });
		}

		public static async Task<LoginResponse> CYLEBEXSignup(CustomSignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(CYLEBEXSignup), new object[] { body });
		}

		public static async Task<LoginResponse> CustomizeSignupWithFacebook(SignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(CustomizeSignupWithFacebook), new object[] { body });
		}
		public static async Task<LoginResponse> CYLEBEXSignupWithFacebook(CustomSignupBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(CYLEBEXSignupWithFacebook), new object[] { body });
		}

		public static async Task<List<MemberTransactionResponse>> GetMemberTransactions()
		{
			// Needs two requests: the member info is fetched first, which also refreshes the
			// stored member number and location code.
			var memberInfo = await GetMemberInfo();
			var memberNo = memberInfo?.MembershipSummary?.MemberNo ?? string.Empty;
			if (!string.IsNullOrWhiteSpace(memberNo))
			{
				var body = new MemberTransactionBody()
				{
					MemberNumber = memberNo,
					ProfileToken = App.Instance.AppSettings.Token
				};

				return await proxy.Execute<List<MemberTransactionResponse>>(nameof(GetMemberTransactions), new object[] { body });
			}

			// Returns null without a second request when the member number is empty or whitespace.
			return null;
		}

		public static async Task<LoginResponse> CreatePassword(CreatePasswordBody body)
		{
			return await proxy.Execute<LoginResponse>(nameof(CreatePassword), new object[] { body });
		}

		public static async Task<MobileSetting> GetSetting()
		{
			// A null parameter array suits this argument-less endpoint; Invoke accepts null for
			// methods without parameters.
			return await proxy.Execute<MobileSetting>(nameof(GetSetting), null);
		}

		public static async Task<ProfileInfoResponse> GetProfileInfo()
		{
			var body = new GetProfileBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token
			};
			return await proxy.Execute<ProfileInfoResponse>(nameof(GetProfileInfo), new object[]{ body });
		}

		public static async Task<IList<AdditionPoint>> GetAdditionalPoints()
		{
			var body = new GetAdditionalPointBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token,
				MemberNumber = App.Instance.AppSettings.MemberNumber
			};
			return await proxy.Execute<IList<AdditionPoint>>(nameof(GetAdditionalPoints), new object[] { body });
		}

		public static async Task<CustomizeProfileResponse> GetProfileForFeedback()
		{
			var body = new GetProfileBody
			{
        CustomerNumber = App.Instance.AppSettings.CustomerNumber,
        ProfileToken = App.Instance.AppSettings.Token        				
			};
			return await proxy.Execute<CustomizeProfileResponse>(nameof(GetProfileForFeedback), new object[] { body });
		}

    public static async Task<CustomizeProfileResponse> GetCustomizeProfileInfo()
    {
      var body = new GetProfileBody
      {
        CustomerNumber = App.Instance.AppSettings.CustomerNumber,
        ProfileToken = App.Instance.AppSettings.Token
      };
      // The literal string is the name of the API method, which differs from this wrapper's name.
      return await proxy.Execute<CustomizeProfileResponse>("GetCustomizeProfile", new object[] { body });
    }

    public static async Task<ProfileInfoResponse> GetDemoProfileInfo()
		{
			var body = new GetProfileBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token
			};
			return await proxy.Execute<ProfileInfoResponse>("GetDemoProfile", new object[] { body });
		}

    public static async Task UpdateCustomizeProfile(UpdateCustomizeProfileBody body)
    {
      // object as T makes the proxy await a plain Task and discard the result.
      await proxy.Execute<object>(nameof(UpdateCustomizeProfile), new object[] { body });
    }

    public static async Task UpdateProfileInfo(UpdateProfileBody body)
		{
			await proxy.Execute<object>(nameof(UpdateProfileInfo), new object[] { body });
		}

		public static async Task UpdateDemoProfileInfo(UpdateProfileBody body)
		{
			await proxy.Execute<object>("UpdateDemoProfile", new object[] { body });
		}

		public static async Task SubmitContactPref(SubmitContactPrefBody body)
		{
			await proxy.Execute<object>(nameof(SubmitContactPref), new object[] { body });
		}

		public static async Task<IList<NewsPromotionResponse>> GetNewsAndPromotionHomePage()
		{
			return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetNewsAndPromotionHomePage), null);
		}

		public static async Task<FacebookProfile> GetFacebookProfile(string accessToken)
		{
			// Queries the public Facebook Graph API with the caller's access token; the requested
			// fields are listed in the query string.
			var url = "https://graph.facebook.com/v2.7/me/?fields=email,first_name,last_name,gender,picture,birthday&access_token=" + accessToken;
			// Uses a new default HttpClient rather than the configured client, so neither the
			// logging handler nor RequestTimeOut applies. Errors propagate unhandled.
			var client = new System.Net.Http.HttpClient();
			var content = await client.GetStringAsync(url);
			return JsonConvert.DeserializeObject<FacebookProfile>(content);
		}

		public static async Task<IList<NewsPromotionResponse>> GetNewsAndPromotionByBrand(string brandCode)
		{
			var body = new NewsAndPromotionBody()
			{
				BrandCode = brandCode
			};
			return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetNewsAndPromotionByBrand), new object[] { body });
		}

		public static async Task<IList<BrandDetailResponse>> GetBrandDetail(string brandCode)
		{
			var body = new BrandDetailBody()
			{
				BrandCode = brandCode
			};
			return await proxy.Execute<IList<BrandDetailResponse>>(nameof(GetBrandDetail), new object[] { body });
		}

		public static async Task<IList<NewsPromotionResponse>> GetMobileExclusives()
		{
			return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetMobileExclusives), null);
		}

		public static async Task<GetMessagesResponse> GetMessages()
		{
			var body = new GetMessagesBody()
			{
				ProfileToken = App.Instance.AppSettings.Token,
				MemberNumber = App.Instance.AppSettings.MemberNumber
			};

			return await proxy.Execute<GetMessagesResponse>(nameof(GetMessages), new object[] { body });
		}

		public static async Task ReadMessage(string id)
		{
			var body = new ReadMessageBody()
			{
				ID = id
			};

			await proxy.Execute<object>(nameof(ReadMessage), new object[] { body });
		}

		public static async Task<SignUpContentResponse> GetSignUpFormContent()
		{
			return await proxy.Execute<SignUpContentResponse>(nameof(GetSignUpFormContent), null);
		}

		public static async Task<CYLEBEXSignUpContentResponse> GetCYLEBEXSignUpFormContent()
		{
			return await proxy.Execute<CYLEBEXSignUpContentResponse>(nameof(GetCYLEBEXSignUpFormContent), null);
		}

		public static async Task<bool> TrackingAction(InteractionCode action, string interactionData = null)
		{
			// Sends a single action stamped with DateTime.UtcNow, whose values fit the literal Z
			// in the date format. MediaSource carries the app version.
			var body = new TrackingActionBody
			{
				ProfileToken = App.Instance.AppSettings.Token,
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				DeviceId = Hardware.DeviceId,
				MediaCode = Device.RuntimePlatform.Equals("Android") ? MediaCode.Android : MediaCode.iPhone,
				MediaSource = Hardware.GetAppVersion(),
                Actions = new List<TrackingAction>
				{
					new TrackingAction
					{
						InteractionData = interactionData,
						ActionDateTime = DateTime.UtcNow,
						ActionCode = action
					}
				}
			};
			// Direct call, so a tracking failure shows no error UI.
			return await instance.iWalletAPI.TrackingAction(body);
		}

		public static async Task<GetMembershipDetailAndFaqContentResponse> GetMembershipDetailAndFaqContent()
		{
			return await proxy.Execute<GetMembershipDetailAndFaqContentResponse>(nameof(GetMembershipDetailAndFaqContent), null);
		}

		public static async Task<IList<DynamicForm>> GetFeedbackForm()
		{
			return await proxy.Execute<IList<DynamicForm>>(nameof(GetFeedbackForm), null);
		}

		public static async Task SubmitFeedback(IList<SubmitFeedbackField> feedBackFields)
		{
			await proxy.Execute<object>(nameof(SubmitFeedback), new object[] { feedBackFields });
		}

		public static async Task SendExceptionLog(IList<ExceptionReportModel> listExceptions)
		{
			// Uses the separate exception client and bypasses the proxy, so a failure here is not
			// sent through the proxy's report-and-display path.
			await instance.iExceptionAPI.SendExceptionLog(listExceptions);
		}

		public static async Task<IList<GetNearestStoreResponse>> GetNearestStore(double lat, double lon, double distance)
		{
			var body = new GetNearestStoreBody
			{
				Latitude = lat,
				Longitude = lon,
				Distance = distance
			};
			return await instance.iWalletAPI.GetNearestStore(body);
		}

		public static async Task<InitialData> GetAppConfig(string themeName = null)
		{
			var currentLanguage = AppSettings.Instance.CurrentLanguageCode;
			if(string.IsNullOrEmpty(currentLanguage))
			{
				currentLanguage = "en-US";
			}
			var customerNumber = App.Instance.AppSettings.CustomerNumber;
			var profileToken = App.Instance.AppSettings.Token;
			// The client-specific config is requested only when a theme name, customer number and
			// token are all present. Otherwise the language-only endpoint is used.
			if (string.IsNullOrEmpty(themeName) || string.IsNullOrEmpty(customerNumber) || string.IsNullOrEmpty(profileToken))
			{
				return await instance.iWalletAPI.GetAppConfig(currentLanguage);
			}
			else
			{
				return await instance.iWalletAPI.GetAppConfigForClient(currentLanguage, customerNumber ?? "", profileToken ?? "");
			}
		}

		public static async Task<UrlConfig> GetUrlConfig()
		{
			return await instance.iWalletAPI.GetUrlConfig();
		}

		public static async Task<MemberVoucher> GetMemberVoucher(string voucherNumber = null)
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			return await instance.iWalletAPI.GetVoucherInfo(voucherNumber, body);
		}

		public static async Task<MemberVoucher> GetMemberVoucherFromVoucherCode(string voucherCode = null)
		{
			var body = new GetUserInfoBody();
			body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
			body.ProfileToken = App.Instance.AppSettings.Token;
			// Before login, the public endpoint is used and only the voucher code is sent.
			if (!App.Instance.IsLoginSuccess)
			{
				return await instance.iWalletAPI.GetVoucherInfoInPublish(voucherCode);
			}

			return await instance.iWalletAPI.GetVoucherInfoFromVoucherCode(voucherCode, body);
		}

		public static async Task<StoreItemModel> GetStore(string storeCode = null)
		{

			return await instance.iWalletAPI.GetStore(storeCode);
		}

		public static async Task<ThemeResponse> GetThemeJsonContent(string themeName, string themeVersion)
		{
			// Joins name and version with a dot; for example, "dark" and "2" become "dark.2".
			return await instance.iWalletAPI.GetThemeJSONContent(themeName + "." + themeVersion);
		}

        public static async Task<UploadReceiptResponse> UploadReceipt(string imageData)
		{                                                                                            
            string device = "";

            // iOS is reported as "iPhone" and Android as "Android"; any other platform sends an
            // empty string.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:

                    device = "iPhone";
                    break;

                case Device.Android:

                    device = "Android";
                    break;

                default:
                    break;
            }

			var body = new UploadReceiptBody()
			{
				MemberNumber = App.Instance.AppSettings.MemberNumber,
				UserToken = App.Instance.AppSettings.Token,
				ImageData = imageData,
				DeviceName = device
			};
			return await proxy.Execute<UploadReceiptResponse>(nameof(UploadReceipt), new object[] { body });
        }

		public static async Task<IList<ReceiptResponse>> GetReceipts()
		{
			// Reads AppSettings.Instance rather than App.Instance.AppSettings, as other methods
			// here do.
			var body = new GetReceiptsBody()
			{
				UserToken = AppSettings.Instance.Token,
				MemberNumber = AppSettings.Instance.MemberNumber
			};
			return await proxy.Execute<IList<ReceiptResponse>>(nameof(GetReceipts), new object[] { body });
		}

		public static async Task<string> GetReceiptImage(string imageName, DateTime? capturedDate)
		{
			var body = new GetReceiptImageBody
			{
				MemberNumber = AppSettings.Instance.MemberNumber,
				ImageName = imageName,
				ReceiptCaptureDate = capturedDate
			};
			// Direct call, so failures propagate without error UI.
			return await instance.iWalletAPI.GetReceiptImage(body);
		}

		public static async Task<string> GetURL(string menuID)
		{
			var body = new GetURLBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token
			};
			return await instance.iWalletAPI.GetURL(menuID, body);
		}

		public static async Task<MobileConfig> GetCustomAppConfig()
		{
			// Builds a whole new service against this base URL. Doing so replaces the static
			// client and proxy, but proxied calls still target the singleton's API.
			var api = WalletService2.CreateServiceFromUrl("http://localhost:8080", null);
			return await api.iWalletAPI.GetCustomAppConfig();
		}

		public static async Task<IList<MemberVoucher>> GetRedeemableVouchersAsync()
		{
			var body = new GetUserInfoBody
			{
				CustomerNumber = App.Instance.AppSettings.CustomerNumber,
				ProfileToken = App.Instance.AppSettings.Token,
			};
			return await proxy.Execute<IList<MemberVoucher>>("GetRedeemableVouchers", new object[] { body });
		}

		public static async Task<bool> CheckUnreadMsg()
		{
			var body = new GetMessagesBody()
			{
				ProfileToken = App.Instance.AppSettings.Token,
				MemberNumber = App.Instance.AppSettings.MemberNumber
			};

			// Goes through the proxy, so a failed check shows an error on the visible page and
			// rethrows.
			return await proxy.Execute<bool>(nameof(CheckUnreadMsg), new object[] { body });
		}
		#endregion

	}
}
