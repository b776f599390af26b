/*
 * Wraps a Refit client for the wallet backend in static methods that fill request bodies from the
 * saved customer number, profile token and member number, then call the API. Calls take one of two
 * routes. Some go straight to the client, so any failure reaches the caller untouched. Others go
 * through ExceptionProxy, which finds the client method by name, reports a failure, shows a
 * matching error on the page at the top of the navigation stack and rethrows. One shared instance
 * is built from the app config, and several member-info calls write the member number and join
 * location code back to settings for later voucher, message and receipt calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using Refit;
using Wallet.Helpers;
using Wallet.Models.Network.Base;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Settings;
using Wallet.Scenes.MyBenifits;
using Wallet.Utils;
using Wallet.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Task = System.Threading.Tasks.Task;

namespace Wallet.Models.Network
{
    /// <summary>
    /// Static facade: the constructor is private, callers use only the static methods, and every
    /// method except GetCustomAppConfig works through the shared instance.
    /// </summary>
    public class WalletService
    {
        /// <summary>
        /// Keeps no state and reads WalletService.instance on each call, so whichever
        /// ExceptionProxy object sits in the static proxy field, requests always go to the shared
        /// client.
        /// </summary>
        class ExceptionProxy
        {
            /// <summary>
            /// Calls the client method named methodName with parameters in the order that method
            /// declares them, e.g. GetMemberBenefits passes (type, body). T selects the result:
            /// object means the target returns a plain Task and null comes back; any other T must
            /// match the Task&lt;T&gt; the method returns, or the cast below throws and lands in
            /// the general catch block.
            /// </summary>
            public async Task<T> Execute<T>(string methodName, params object[] parameters)
            {

                try
                {
                    // The lookup is by name on the client's runtime type. Wrappers whose own name
                    // matches the client method pass nameof, and the rest pass a literal, so
                    // renaming a wrapper that uses nameof also changes which endpoint it calls.
                    var method = WalletService.instance.iWalletAPI.GetType().GetTypeInfo().GetDeclaredMethod(methodName);
                    // An unknown name becomes an InvalidOperationException that carries the name,
                    // and the first catch block reports it and shows it like any other failure.
                    if (method == null)
                        throw new InvalidOperationException(methodName);
                    if (typeof(T) == typeof(object)) // if this is a Task and not Task<TResult>, don't await to return result and just return null default
                    {
                        // Awaiting the untyped Task still lets a failed request throw here, so
                        // errors from endpoints with no result reach the same catch blocks.
                        await (Task)method.Invoke(WalletService.instance.iWalletAPI, parameters);
                        return default(T);
                    }

                    // Failures of the awaited task arrive as their own exception types, which lets
                    // the catch blocks below tell server error responses, network errors and
                    // timeouts apart.
                    return await (Task<T>)method.Invoke(WalletService.instance.iWalletAPI, parameters);
                }

                catch (InvalidOperationException e)
                {
                    // Every catch block runs the same steps in the same order. It fills the shared
                    // exception report on App.Instance, sends it, clears the loading screen on the
                    // current page, shows an error built from the exception, then rethrows, so
                    // callers still see the failure. Only the error shown differs between blocks.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();

                    // The page to notify comes from the detail page's navigation stack. With one
                    // page the Detail itself is used; with more, the top page is used. That page
                    // must implement IHeaderBasePageView, or the cast throws from inside the
                    // catch.
                    var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                    // With an empty stack neither branch runs, the exception is not rethrown, and
                    // Execute falls through to return default(T).
                    if (navStack.Count == 1) // Case as first page
                    {
                        var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                        baseView.ShowLoadingScreen(false);
                        // For a name that is missing from the client, the message passed to
                        // Errors.InvalidOperation is the method name.
                        baseView.DisplayLoadError(Errors.InvalidOperation(e.Message));
                        throw e;
                    }

                    if (navStack.Count > 1) // case general
                    {
                        // Count - 1 is the page pushed last, e.g. with three pages on the stack
                        // the page at index 2 is notified.
                        var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.InvalidOperation(e.Message));
                        throw e;
                    }
                }
                catch (ApiException e)
                {
                    // An ApiException means the server answered with a non-success status.
                    // GetErrorCode turns its body or status into the Error shown to the user.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();

                    var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                    if (navStack.Count == 1) // Case as first page
                    {
                        var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(GetErrorCode(e));
                        throw e;
                    }

                    if (navStack.Count > 1) // case general
                    {
                        var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(GetErrorCode(e));
                        throw e;
                    }
                }
                catch (HttpRequestException e)
                {
                    // An HttpRequestException covers failures to reach the server, such as a
                    // dropped connection, and is shown as a network issue.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();

                    var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                    if (navStack.Count == 1) // Case as first page
                    {
                        var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.NetworkIssue());
                        throw e;
                    }

                    if (navStack.Count > 1) // case general
                    {
                        var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.NetworkIssue());
                        throw e;
                    }
                }
                catch (TaskCanceledException e)
                {
                    // HttpClient reports its own Timeout, set from the configured request timeout
                    // when the client is built, as TaskCanceledException. This block therefore
                    // shows a time-out error.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();

                    var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                    if (navStack.Count == 1) // Case as first page
                    {
                        var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.RequestTimeOut());
                        throw e;
                    }

                    if (navStack.Count > 1) // case general
                    {
                        var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.RequestTimeOut());
                        throw e;
                    }
                }
                catch (Exception e)
                {
                    // Any other exception ends up here and is shown as a generic error, including
                    // one raised by the reflective call itself.
                    App.Instance.ExceptionReportModel.StackTrace = e.StackTrace;
                    App.Instance.ExceptionReportModel.ExceptionMessage = e.Message;
                    App.Instance.SendExceptionReport();

                    var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                    if (navStack.Count == 1) // Case as first page
                    {
                        var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.SomethingWrong());
                        throw e;
                    }

                    if (navStack.Count > 1) // case general
                    {
                        var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                        baseView.ShowLoadingScreen(false);
                        baseView.DisplayLoadError(Errors.SomethingWrong());
                        throw e;
                    }
                }
                // Reached only when a catch block found an empty navigation stack. The caller then
                // gets null, false or zero and no exception.
                return default(T);
            }
        }

        /// <summary>
        /// Client for all regular requests; its HttpClient sends through LoggingHandler.
        /// </summary>
        IWalletAPI iWalletAPI;
        /// <summary>
        /// Second client on the same base address, whose HttpClient sends through
        /// ExceptionLoggingHandler; only SendExceptionLog uses it.
        /// </summary>
        IWalletAPI iExceptionAPI;

        /// <summary>
        /// Builds the Error shown for a failed request. It first reads the response body as an
        /// Error. If that read throws, it falls back to the HTTP status and the exception message,
        /// e.g. a 502 whose body can't be read as an Error yields ErrorCode 502.
        /// </summary>
        public static Error GetErrorCode(ApiException e)
        {
            try
            {
                return e.GetContentAs<Error>();
            }
            catch (Exception)
            {
                return new Error
                {
                    ErrorCode = (int)e.StatusCode,
                    Message = e.Message
                };
            }
        }

        /// <summary>
        /// Has no initializer of its own. CreateServiceFromUrl assigns it while the shared instance
        /// is built, so it is already set when any wrapper runs.
        /// </summary>
        static WalletService.ExceptionProxy proxy;

        /// <summary>
        /// Private, so instances come only from CreateServiceFromUrl.
        /// </summary>
        WalletService()
        {
        }

        /// <summary>
        /// Builds a service whose two clients share the base address, service auth value, optional
        /// secret key, request timeout and JSON settings. Each call also replaces the static proxy
        /// with a fresh ExceptionProxy.
        /// </summary>
        private static WalletService CreateServiceFromUrl(string baseUrl, string svcAuth, string secretKey = null)
        {
            
            var handler = new LoggingHandler(new HttpClientHandler()) { SvcAuth = svcAuth, SecretKey = secretKey };
                
            // The timeout is a whole number of seconds from the config, e.g. RequestTimeOut 30
            // gives new TimeSpan(0, 0, 30). Dates in bodies and responses are written and read
            // through Newtonsoft with the given DateFormatString.
            var iWalletAPI = RestService.For<IWalletAPI>(new HttpClient(handler)
            {
                BaseAddress = new Uri(baseUrl), Timeout = new TimeSpan(0, 0, App.Instance.ConfigModel.RequestTimeOut)
            }, new RefitSettings() { ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings() { DateFormatString = "yyyy-MM-ddThh:mm:ssZ" }) });

            var exceptionHandler = new ExceptionLoggingHandler(new HttpClientHandler()) { SvcAuth = svcAuth, SecretKey = secretKey };

            var iExceptionAPI = RestService.For<IWalletAPI>(new HttpClient(exceptionHandler)
            {
                BaseAddress = new Uri(baseUrl), Timeout = new TimeSpan(0, 0, App.Instance.ConfigModel.RequestTimeOut)
            }, new RefitSettings() { ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings() { DateFormatString = "yyyy-MM-ddThh:mm:ssZ" }) });

            proxy = new ExceptionProxy();
            
            return new WalletService() { iWalletAPI = iWalletAPI, iExceptionAPI = iExceptionAPI };
        }

        /// <summary>
        /// Created during type initialization, no later than the first use of a static member.
        /// App.Instance.ConfigModel must therefore be loaded by then, and its URL and auth values
        /// are read only at that moment.
        /// </summary>
        static readonly WalletService instance = CreateServiceFromUrl(App.Instance.ConfigModel.BASE_URL, App.Instance.ConfigModel.SVC_AUTH);

        /// <summary>
        /// Hands a mailto: URI to the platform launcher, which opens the mail app with the address
        /// filled in; nothing is sent by this call.
        /// </summary>
        public static async Task SendEmail(string address)
        {
            await Launcher.OpenAsync(new Uri("mailto:" + address));
        }

        /// <summary>
        /// Shows the network error on the current page and returns false when the device lacks
        /// internet access; otherwise returns true. Unlike the proxy, it uses else, so any stack
        /// size other than one notifies the top page.
        /// </summary>
        public static bool CheckNetworkConnectivity()
        {
            // Anything short of full internet access counts as offline, including constrained or
            // local-only access.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                var navStack = ((FlyoutPage)App.Instance.MainContentPage).Detail.Navigation
                        .NavigationStack;

                if (navStack.Count == 1) // Case as first page
                {
                    var baseView = (IHeaderBasePageView)((FlyoutPage)App.Instance.MainContentPage).Detail;
                    baseView.ShowLoadingScreen(false);
                    baseView.DisplayLoadError(Errors.NetworkIssue());
                }
                else
                {
                    var baseView = (IHeaderBasePageView)navStack[navStack.Count - 1];
                    baseView.ShowLoadingScreen(false);
                    baseView.DisplayLoadError(Errors.NetworkIssue());
                }
                return false;
            }
            return true;
        }

        #region Auth APIs
        /// <summary>
        /// Calls the client directly, so a failed login throws to the caller with no report or
        /// error screen. mobileCode and mobileNumber default to empty strings for email-only
        /// logins.
        /// </summary>
        public static async Task<LoginResponse> LoginTask(string email, string password, string fbToken, string mobileCode = "", string mobileNumber = "")
      {
            // A missing or empty saved language falls back to en-US. LoginWithFacebook,
            // LoginWithOpenID and GetAppConfig repeat the same rule.
            var languageCode = AppSettings.Instance.CurrentLanguageCode;

            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "en-US";
            }
            
            // Every platform other than Android is sent as iPhone.
            var mediaCode = Device.RuntimePlatform.Equals("Android") ? MediaCode.Android : MediaCode.iPhone ;

            var body = new LoginBody(email, password, mediaCode, mobileCode, mobileNumber)
            {
                FacebookToken = fbToken
            };

            return await instance.iWalletAPI.Login(languageCode, body); 
        }

        public static async Task<LoginResponse> LoginWithFacebook(string token)
        {
            var languageCode = AppSettings.Instance.CurrentLanguageCode;

            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "en-US";
            }

            return await instance.iWalletAPI.LoginWithFacebook(languageCode, new LoginWithFacebookBody() { FacebookToken = token });
        }

        /// <summary>
        /// mediaCode is put into the body unchanged, alongside the provider token.
        /// </summary>
        public static async Task<LoginResponse> LoginWithOpenID(string mediaCode, string token)
        {
            var languageCode = AppSettings.Instance.CurrentLanguageCode;

            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "en-US";
            }

            return await instance.iWalletAPI.LoginWithOpenID(languageCode, new LoginWithOpenIdBody { MediaCode = mediaCode, Token = token });
        }

        /// <summary>
        /// Wraps the Apple identity token as ID_Token and returns whatever payload the server
        /// answers with.
        /// </summary>
        public static async Task<ApplePayloadResponse> GetEmailFromApple(string token)
        {
            return await instance.iWalletAPI.GetEmailFromApple(new ApplePayloadBody() { ID_Token = token });
        }

        /// <summary>
        /// Reset request keyed by email only. The V2 methods below use a different body that
        /// carries either an email or mobile details.
        /// </summary>
        public static async Task<bool> ForgotPassword(string email)
        {
            var body = new ForgotPasswordBody();
            body.EmailAddress = email;

            return await instance.iWalletAPI.ForgotPassword(body);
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

        /// <summary>
        /// Direct call that sends the mobile number, its country code and the code the user
        /// entered.
        /// </summary>
        public static async Task<ValidateMobileVerificationCodeResponse> ValidateMobileVerificationCode(string countryCode, string mobileNumber, string verificationCode)
        {
            var body = new ValidateMobileVerificationCodeBody();
            body.MobileCountryCode = countryCode;
            body.MobileNumber = mobileNumber;
            body.VerificationCode = verificationCode;

            return await instance.iWalletAPI.ValidateMobileVerificationCode(body);
        }

        /// <summary>
        /// Restores a session from the saved customer number and profile token. It returns null
        /// without a request when the token is null or either value is empty. The response then
        /// overwrites the stored member number and join location code, which later voucher and
        /// message calls read.
        /// </summary>
        public static async Task<MemberInfoResponse> GetMemberInfoAutoLogin()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetMemberInfoBody();

            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            if (string.IsNullOrEmpty(body.CustomerNumber) || string.IsNullOrEmpty(body.ProfileToken))
            {
                return null;
            }

            var res = await instance.iWalletAPI.GetMemberInfoAutoLogin(body);

            // When the response or its summary is null, both settings become null rather than
            // keeping their old values.
            App.Instance.AppSettings.MemberNumber = res?.MembershipSummary?.MemberNo;
            App.Instance.AppSettings.MemberLocationCode = res?.MembershipSummary?.JoinLocationCode;

            return res;
        }

        /// <summary>
        /// Goes through the proxy, so a failure is reported and shown on the page before it is
        /// rethrown.
        /// </summary>
        public static async Task<bool> ChangePassword(string oldPassword, string newPassword)
        {
            var body = new ChangePasswordBody()
            {
                Password = newPassword,
                OldPassword = oldPassword,
                CustomerNumber = App.Instance.AppSettings.CustomerNumber,
                ProfileToken = App.Instance.AppSettings.Token
            };

            return await proxy.Execute<bool>(nameof(ChangePassword), body);
        }

        /// <summary>
        /// Works like GetMemberInfoAutoLogin but through the proxy, and checks only that the token
        /// is not null; an empty customer number still sends a request.
        /// </summary>
        public static async Task<MemberInfoResponse> GetMemberInfo()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetUserInfoBody();

            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            var res = await proxy.Execute<MemberInfoResponse>(nameof(GetMemberInfo), body);

            App.Instance.AppSettings.MemberNumber = res?.MembershipSummary?.MemberNo;
            App.Instance.AppSettings.MemberLocationCode = res?.MembershipSummary?.JoinLocationCode;

            return res;
        }

        /// <summary>
        /// Skips the request when the token is null. Unlike the member-info calls, it stores
        /// nothing.
        /// </summary>
        public static async Task<MemberOTCIdentifierResponse> GetMemberOTCIdentifier()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetMemberIdentifierBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            var res = await proxy.Execute<MemberOTCIdentifierResponse>(nameof(GetMemberOTCIdentifier), body);

            return res;
        }

        /// <summary>
        /// To enable application/Promotion pre-sign in
        /// </summary>
        /// <returns></returns>
        public static async Task<PreSignResponse> PreSignIn()
        {
            // Returns null without a request when no token is saved. The call is direct, so
            // failures reach the caller.
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
            return await instance.iWalletAPI.PreSignIn(body);
        }

        /// <summary>
        /// To enable application/Promotion post sign-in and update birthday
        /// </summary>
        /// <returns></returns>
        public static async Task PostSignIn(DateTime? dob)
        {
            // No token check here, so the body carries whatever token is saved, null included; dob
            // is sent even when null.
            var body = new UpdateContactConsentBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
            body.Dob = dob;
            await instance.iWalletAPI.PostSignIn(body);
        }
        #endregion

        #region HomePage APIs
        /// <summary>
        /// newsID goes as its own argument beside the body; direct call.
        /// </summary>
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

            return await proxy.Execute<InviteFriendContentResponse>(nameof(GetInviteFriendContent), body);
        }
        #endregion

        #region MyBenefits APIs

        /// <summary>
        /// type is passed before the body because Execute forwards the parameters to the client
        /// method in that order.
        /// </summary>
        public static async Task<IList<BenifitModel>> GetMemberBenefits(string type)
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            return await proxy.Execute<IList<BenifitModel>>(nameof(GetMemberBenefits), type, body);
        }

        /// <summary>
        /// Returns null without a request when the customer number or token is empty. Otherwise,
        /// like GetMemberInfo, it writes the summary's member number and join location code back to
        /// settings.
        /// </summary>
        public static async Task<GetMembershipSummaryResponse> GetMemberPoints()
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            if (string.IsNullOrEmpty(body.CustomerNumber) || string.IsNullOrEmpty(body.ProfileToken))
            {
                return null;
            }

            var res = await proxy.Execute<GetMembershipSummaryResponse>(nameof(GetMemberPoints), body);

            App.Instance.AppSettings.MemberNumber = res?.MembershipSummary?.MemberNo;
            App.Instance.AppSettings.MemberLocationCode = res?.MembershipSummary?.JoinLocationCode;

            return res;
        }

        public static async Task<IList<MemberVoucher>> GetListVouchers(string status)
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
            return await instance.iWalletAPI.GetListVouchers(status, body);
        }

        #endregion

        #region MenuPage APIs

        /// <summary>
        /// Same request and settings update as GetMemberInfo, but it calls the client directly. A
        /// failure therefore throws to the caller with no report and no error screen.
        /// </summary>
        public static async Task<MemberInfoResponse> GetMemberInfoWithoutAlert()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetUserInfoBody();

            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            if (string.IsNullOrEmpty(body.CustomerNumber) || string.IsNullOrEmpty(body.ProfileToken))
            {
                return null;
            }

            var res = await instance.iWalletAPI.GetMemberInfo(body);

            App.Instance.AppSettings.MemberNumber = res?.MembershipSummary?.MemberNo;
            App.Instance.AppSettings.MemberLocationCode = res?.MembershipSummary?.JoinLocationCode;

            return res;
        }

        /// <summary>
        /// Returns null without a request when the account number or token is empty.
        /// </summary>
        public static async Task<StoredValueAccountTransactionResponse> GetStoredValueAccountDetail(string accountNumber)
        {
            var body = new StoredValueAccountBody();
            body.AccountNumber = accountNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            if (string.IsNullOrEmpty(body.AccountNumber) || string.IsNullOrEmpty(body.ProfileToken))
            {
                return null;
            }

            return await instance.iWalletAPI.StoredValueAccount(body);
        }

        public static async Task<IList<MenuItem>> GetMenus()
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;

            return await proxy.Execute<IList<MenuItem>>(nameof(GetMenus), body);
        }

        
        /// <summary>
        /// memberNumber defaults to empty; all four values go to the server as given.
        /// </summary>
        public static async Task<CheckProfileInfoResponse> CheckProfileInfo(string email, string countryCode, string phoneNumber, string memberNumber = "")
        {
            var body = new CheckProfileInfoBody() { Email = email, MobileCountryCode = countryCode, MobileNumber = phoneNumber, MemberNumber = memberNumber };
            return await instance.iWalletAPI.CheckProfileInfo(body);
        }

        #endregion

        #region ScanForReward APIs

        /// <summary>
        /// location_code must not be null, since Equals is called on it. An empty string falls back
        /// to the member's stored join location, which the member-info calls fill in.
        /// </summary>
        public static async Task<UseVoucherResponse> UseVoucher(string voucherNumber, string location_code)
        {
            var body = new UseVoucherBody();

            body.ProfileToken = App.Instance.AppSettings.Token;
            body.VoucherNumber = voucherNumber;
            body.DeviceId = Hardware.DeviceId;

            if (location_code.Equals(""))
            {
                body.LocationCode = App.Instance.AppSettings.MemberLocationCode;
            }
            else
            {
                body.LocationCode = location_code;
            }


            // DeviceType is set only for iOS and Android; on any other platform it is left
            // unassigned.
            if (Device.RuntimePlatform == "iOS")
            {
                body.DeviceType = "iOS";
            }

            if (Device.RuntimePlatform == "Android")
            {
                body.DeviceType = "Android";
            }

            return await instance.iWalletAPI.UseVoucher(body);
        }

        /// <summary>
        /// Builds a redemption for exactly one voucher, taking member number and location from
        /// settings. A member-info call must have filled those first, or they are sent as null.
        /// </summary>
        public static async Task<RedeemResponse> RedeemVoucher(MemberVoucher voucher)
        {
            var body = new RedeemVoucherBody();

            body.ProfileToken = App.Instance.AppSettings.Token;
            body.MemberNumber = App.Instance.AppSettings.MemberNumber;
            body.LocationCode = App.Instance.AppSettings.MemberLocationCode;
            body.DeviceId = Hardware.DeviceId;

            if (Device.RuntimePlatform == "iOS")
            {
                body.DeviceType = "iOS";
            }

            if (Device.RuntimePlatform == "Android")
            {
                body.DeviceType = "Android";
            }

            body.VoucherDetails = new List<IssuedVoucherBody>();
            body.VoucherDetails.Add(new IssuedVoucherBody() { VoucherCode = voucher.VoucherCode, VoucherText = voucher.VoucherDescription });

            return await proxy.Execute<RedeemResponse>(nameof(RedeemVoucher), body);
        }
        #endregion

        #region ScanForSize APIs

        /// <summary>
        /// Sends the scanned barcode with the customer number only; no token is included.
        /// </summary>
        public static async Task<ScanForSizeResponse> ScanForSize(string code)
        {
            var body = new ScanForSizeBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.Barcode = code;

            return await proxy.Execute<ScanForSizeResponse>(nameof(ScanForSize), body);
        }

        #endregion

        #region StoreLocator APIs

        public static async Task<IList<BrandInfo>> GetBrands()
        {
            var body = new GetBrandsBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber };
            return await proxy.Execute<IList<BrandInfo>>(nameof(GetBrands), body);
        }

        /// <summary>
        /// When curPosition is null, both coordinates are sent as -100 in place of a position. The
        /// client method's name differs from the wrapper's, hence the literal.
        /// </summary>
        public static async Task<IList<StoreItemModel>> GetSearchLocator(string searchValue, string brandCode, Plugin.Geolocator.Abstractions.Position curPosition)
        {
            var body = new SearchLocatorBody() {
                SearchValue = searchValue,
                BrandCode = brandCode,
                Latitude = curPosition == null ? -100 : curPosition.Latitude,
                Longitude = curPosition == null ? -100 : curPosition.Longitude
            };

            return await proxy.Execute<IList<StoreItemModel>>("GetSearchStoreLocator", body);
        }

        public static async Task<GetStoreDetailResponse> GetStoreDetail(string brandCode)
        {
            var body = new GetStoreDetailBody() { BrandCode = brandCode, CustomerNumber = App.Instance.AppSettings.CustomerNumber };
            return await proxy.Execute<GetStoreDetailResponse>(nameof(GetStoreDetail), body);
        }
        #endregion

        #region ScanForSurprise APIs

        /// <summary>
        /// Needs the member number in settings as well as the customer number and token.
        /// </summary>
        public static async Task<ScanForSurpriseResponse> ScanForSubprise(string code)
        {
            var body = new ScanForSubpriseBody()
            {
                CustomerNumber = App.Instance.AppSettings.CustomerNumber,
                ProfileToken = App.Instance.AppSettings.Token,
                MemberNumber = App.Instance.AppSettings.MemberNumber,
                ScannedQRCode = code
            };
                
            return await proxy.Execute<ScanForSurpriseResponse>(nameof(ScanForSubprise), body);
        }
        #endregion

        #region Registration APIs
        /// <summary>
        /// The signup wrappers pass the caller's body unchanged. The proxy ones show errors on the
        /// page, while the two Customize ones call directly and add App.Instance.AssignAllChannels
        /// as a second argument.
        /// </summary>
        public static async Task<LoginResponse> Signup(SignupBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(Signup), body);
        }

        public static async Task<LoginResponse> SignupWithFacebook(SignupBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(SignupWithFacebook), body);
        }

        public static async Task<LoginResponse> CustomizeSignup(SignupBody body)
        {
            return await instance.iWalletAPI.CustomizeSignup(body, App.Instance.AssignAllChannels);
        }

        public static async Task<LoginResponse> CustomizeExternalSignup(ExternalSignupBody body)
        {
            return await instance.iWalletAPI.CustomizeExternalSignup(body, App.Instance.AssignAllChannels);
        }


        public static async Task<LoginResponse> CYLEBEXSignup(CustomSignupBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(CYLEBEXSignup), body);
        }
        #endregion

        #region Facebook

        public static async Task<LoginResponse> CustomizeSignupWithFacebook(SignupBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(CustomizeSignupWithFacebook), body);
        }

        public static async Task<LoginResponse> CYLEBEXSignupWithFacebook(CustomSignupBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(CYLEBEXSignupWithFacebook), body);
        }
        #endregion

        #region Transaction

        /// <summary>
        /// Makes two requests. First it calls GetMemberInfo through the proxy, which also refreshes
        /// the stored member number. Then it fetches the transaction list for that member. Returns
        /// null when no member number comes back, e.g. when no token is saved.
        /// </summary>
        public static async Task<List<MemberTransactionResponse>> GetMemberTransactions()
        {
            var memberInfo = await GetMemberInfo();
            var memberNumber = memberInfo?.MembershipSummary?.MemberNo ?? string.Empty;

            if (!string.IsNullOrWhiteSpace(memberNumber))
            {
                var body = new MemberTransactionBody()
                {
                    MemberNumber = memberNumber,
                    ProfileToken = App.Instance.AppSettings.Token
                };
                return await proxy.Execute<List<MemberTransactionResponse>>(nameof(GetMemberTransactions), body);
            }

            return null;
        }

        #endregion

        #region Profile

        public static async Task<LoginResponse> CreatePassword(CreatePasswordBody body)
        {
            return await proxy.Execute<LoginResponse>(nameof(CreatePassword), body);
        }

        /// <summary>
        /// Takes no arguments, so Execute invokes the client method with an empty parameter array.
        /// </summary>
        public static async Task<MobileSetting> GetSetting()
        {
            return await proxy.Execute<MobileSetting>(nameof(GetSetting));
        }

        public static async Task<IList<MobileTransactionSetting>> GetMobileTransactionSetting()
        {
            return await instance.iWalletAPI.GetMobileTransactionSetting();
        }
        
        public static async Task<ProfileInfoResponse> GetProfileInfo()
        {
            var body = new GetProfileBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token };
            return await proxy.Execute<ProfileInfoResponse>(nameof(GetProfileInfo), body);
        }

        /// <summary>
        /// Also sends the member number from settings, so it depends on an earlier member-info
        /// call.
        /// </summary>
        public static async Task<IList<AdditionPoint>> GetAdditionalPoints()
        {
            var body = new GetAdditionalPointBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token, MemberNumber = App.Instance.AppSettings.MemberNumber };
            return await proxy.Execute<IList<AdditionPoint>>(nameof(GetAdditionalPoints), body);
        }

        /// <summary>
        /// Returns null without a request when the token is null.
        /// </summary>
        public static async Task<CustomizeProfileResponse> GetProfileForFeedback()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }
            var body = new GetProfileBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token };
            return await proxy.Execute<CustomizeProfileResponse>(nameof(GetProfileForFeedback), body);
        }

        /// <summary>
        /// Calls the client method GetCustomizeProfile; the literal is needed because the wrapper's
        /// name differs.
        /// </summary>
        public static async Task<CustomizeProfileResponse> GetCustomizeProfileInfo()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetProfileBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token };
            return await proxy.Execute<CustomizeProfileResponse>("GetCustomizeProfile", body);
        }

        /// <summary>
        /// Returns null without a request when the token is null; it calls the client method
        /// GetDemoProfile by literal name.
        /// </summary>
        public static async Task<ProfileInfoResponse> GetDemoProfileInfo()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }

            var body = new GetProfileBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token };
            return await proxy.Execute<ProfileInfoResponse>("GetDemoProfile", body);
        }

        /// <summary>
        /// Execute&lt;object&gt; awaits a plain Task and discards the result. The update and submit
        /// calls below work the same way.
        /// </summary>
        public static async Task UpdateCustomizeProfile(UpdateCustomizeProfileBody body)
        {
            await proxy.Execute<object>(nameof(UpdateCustomizeProfile), body);
        }

        public static async Task UpdateProfileInfo(UpdateProfileBody body)
        {
            await proxy.Execute<object>(nameof(UpdateProfileInfo), body);
        }

        public static async Task UpdateDemoProfileInfo(UpdateProfileBody body)
        {
            await proxy.Execute<object>("UpdateDemoProfile", body);
        }

        public static async Task SubmitContactPref(SubmitContactPrefBody body)
        {
            await proxy.Execute<object>(nameof(SubmitContactPref), body);
        }

        #endregion

        #region NEWS AND PROMOTIONS

        public static async Task<IList<NewsPromotionResponse>> GetNewsAndPromotionHomePage()
        {
            return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetNewsAndPromotionHomePage));
        }
        
        #endregion

        #region Facebook Login

        /// <summary>
        /// Fetches the user's profile from the Facebook Graph API, not the wallet backend, using a
        /// new HttpClient, and maps the JSON into FacebookProfile. A non-success status makes
        /// GetStringAsync throw HttpRequestException, and nothing here catches it.
        /// </summary>
        public static async Task<FacebookProfile> GetFacebookProfile(string accessToken)
        {
            var URL = "https://graph.facebook.com/v2.7/me/?fields=email,first_name,last_name,gender,picture,birthday&access_token=" + accessToken;

            string json;
            using (var client = new HttpClient())
            {
                json = await client.GetStringAsync(URL);
            }

            return JsonConvert.DeserializeObject<FacebookProfile>(json);
        }

        public static async Task<IList<NewsPromotionResponse>> GetNewsAndPromotionByBrand(string brandCode)
        {
            var body = new NewsAndPromotionBody() { BrandCode = brandCode };
            return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetNewsAndPromotionByBrand), body);
        }

        #endregion

        #region Stores Detail

        public static async Task<IList<BrandDetailResponse>> GetBrandDetail(string brandCode)
        {
            var body = new BrandDetailBody() { BrandCode = brandCode };
            return await proxy.Execute<IList<BrandDetailResponse>>(nameof(GetBrandDetail), body);
        }

        #endregion

        #region MOBILE EXCLUSIVES

        public static async Task<IList<NewsPromotionResponse>> GetMobileExclusives()
        {
            return await proxy.Execute<IList<NewsPromotionResponse>>(nameof(GetMobileExclusives));
        }

        #endregion

        #region Messages

        /// <summary>
        /// Returns null without a request when the token is null; otherwise it sends the token and
        /// the stored member number.
        /// </summary>
        public static async Task<GetMessagesResponse> GetMessages()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }
            return await proxy.Execute<GetMessagesResponse>(nameof(GetMessages), new GetMessagesBody() { ProfileToken = App.Instance.AppSettings.Token, MemberNumber = App.Instance.AppSettings.MemberNumber });
        }

        /// <summary>
        /// Same inputs as GetMessages, but a direct call, so failures show no error screen.
        /// </summary>
        public static async Task<NumberUnreadMsgResponse> GetNumberUnreadMessages()
        {
            if (App.Instance.AppSettings.Token == null)
            {
                return null;
            }
            return await instance.iWalletAPI.GetNumberUnreadMessages(new GetMessagesBody() { ProfileToken = App.Instance.AppSettings.Token, MemberNumber = App.Instance.AppSettings.MemberNumber });
        }

        /// <summary>
        /// Only the message ID is sent; no token goes with it.
        /// </summary>
        public static async Task ReadMessage(string id)
        {
            await proxy.Execute<object>(nameof(ReadMessage), new ReadMessageBody() { ID = id });
        }


        #endregion

        #region Sign Up Content
        public static async Task<SignUpContentResponse> GetSignUpFormContent()
        {
            return await proxy.Execute<SignUpContentResponse>(nameof(GetSignUpFormContent));
        }

        public static async Task<CYLEBEXSignUpContentResponse> GetCYLEBEXSignUpFormContent()
        {
            return await proxy.Execute<CYLEBEXSignUpContentResponse>(nameof(GetCYLEBEXSignUpFormContent));
        }

        #endregion

        #region Tracking

        /// <summary>
        /// Sends exactly one tracking action per call, tagged with the device ID, the platform
        /// media code and the app version as MediaSource.
        /// </summary>
        public static async Task<bool> TrackingAction(DateTime actionDateTime, InteractionCode action, string interactionData = null)
        {
            var body = new TrackingActionBody()
            {
                ProfileToken = App.Instance.AppSettings.Token,
                CustomerNumber = App.Instance.AppSettings.CustomerNumber,
                DeviceId = Hardware.DeviceId,
                MediaCode = Device.RuntimePlatform.Equals("Android") ? MediaCode.Android : MediaCode.iPhone,
                MediaSource = Hardware.GetAppVersion(),
                Actions = new List<TrackingAction>()
            };

            body.Actions.Add(new TrackingAction() { InteractionData = interactionData, ActionDateTime = actionDateTime, ActionCode = action });

            return await instance.iWalletAPI.TrackingAction(body);
        }

        #endregion

        #region Utilize reward code
        public static async Task<UtilizeRewardCodeResponse> GetUtilizeRewardCode()
        {
            return await instance.iWalletAPI.GetUtilizeRewardCode();
        }
        #endregion

        #region Membership Detail

        public static async Task<GetMembershipDetailAndFaqContentResponse> GetMembershipDetailAndFaqContent()
        {
            return await proxy.Execute<GetMembershipDetailAndFaqContentResponse>(nameof(GetMembershipDetailAndFaqContent));
        }

        public static async Task<HtmlContentResponse> GetEmbedCmsContentFromMenuID(string menuID)
        {
            return await instance.iWalletAPI.GetEmbedCmsContentFromMenuID(menuID);
        }
        #endregion

        #region FeedBack

        public static async Task<IList<DynamicForm>> GetFeedbackForm()
        {
            return await proxy.Execute<IList<DynamicForm>>(nameof(GetFeedbackForm));
        }

        /// <summary>
        /// The field list itself is the only argument passed to the client method.
        /// </summary>
        public static async Task SubmitFeedback(IList<SubmitFeedbackField> feedBackFields)
        {
            await proxy.Execute<Object>(nameof(SubmitFeedback), feedBackFields);
        }

        #endregion

        #region Exception

        /// <summary>
        /// Uses the second client, so exception logs go through ExceptionLoggingHandler and not
        /// through LoggingHandler.
        /// </summary>
        public static async Task SendExceptionLog(IList<Wallet.Models.JsonModels.ExceptionReportModel> listExceptions)
        {
            await instance.iExceptionAPI.SendExceptionLog(listExceptions);
        }
        #endregion

        /// <summary>
        /// Direct call with the position and search distance as given.
        /// </summary>
        public static async Task<IList<GetNearestStoreResponse>> GetNearestStore(double lat, double lon, double distance)
        {
            return await instance.iWalletAPI.GetNearestStore(new GetNearestStoreBody() { Latitude = lat, Longitude = lon, Distance = distance});
        }
        /// <summary>
        /// Chooses between two endpoints. When both the customer number and the token are
        /// non-empty, it asks for the client-specific config; otherwise it asks for the generic
        /// config for the language.
        /// </summary>
        public static async Task<InitialData> GetAppConfig(string themeName = null)
        {
            var languageCode = AppSettings.Instance.CurrentLanguageCode;

            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = "en-US";
            }

            var customerNumber = App.Instance.AppSettings.CustomerNumber;
            var token = App.Instance.AppSettings.Token;

            if (!string.IsNullOrEmpty(customerNumber) && !string.IsNullOrEmpty(token))
            {
                return await instance.iWalletAPI.GetAppConfigForClient(languageCode, customerNumber ?? "", token ?? "");
            }
            else
            {
                return await instance.iWalletAPI.GetAppConfig(languageCode);
            }
        }
        /// <summary>
        /// voucherNumber may be null and is passed through as is.
        /// </summary>
        public static async Task<MemberVoucher> GetMemberVoucher(string voucherNumber = null)
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
            return await instance.iWalletAPI.GetVoucherInfo(voucherNumber, body);
        }

        /// <summary>
        /// A user who is not logged in gets the public lookup by code alone. Otherwise the code is
        /// sent with the customer number and token.
        /// </summary>
        public static async Task<MemberVoucher> GetMemberVoucherFromVoucherCode(string voucherCode = null)
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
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

        /// <summary>
        /// Joins name and version with a dot, e.g. theme "blue" with version "3" becomes "blue.3".
        /// </summary>
        public static async Task<ThemeResponse> GetThemeJsonContent(string themeName, string themeVersion)
        {
            return await instance.iWalletAPI.GetThemeJSONContent(themeName + "." + themeVersion);
        }
        /// <summary>
        /// Maps the platform to the device name iPhone or Android; other platforms send an empty
        /// string. ScanQrReceipt builds the same body for a different endpoint.
        /// </summary>
        public static async Task<UploadReceiptResponse> UploadReceipt(string imageData)
        {
            var deviceName = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    deviceName = "iPhone";
                    break;
                case Device.Android:
                    deviceName = "Android";
                    break;
            }
            var body = new UploadReceiptBody()
            {
                MemberNumber = App.Instance.AppSettings.MemberNumber,
                UserToken = App.Instance.AppSettings.Token,
                ImageData = imageData,
                DeviceName = deviceName
            };
            return await proxy.Execute<UploadReceiptResponse>(nameof(UploadReceipt), body);
        }

        public static async Task<UploadReceiptResponse> ScanQrReceipt(string imageData)
        {
            var deviceName = "";
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    deviceName = "iPhone";
                    break;
                case Device.Android:
                    deviceName = "Android";
                    break;
            }
            var body = new UploadReceiptBody()
            {
                MemberNumber = App.Instance.AppSettings.MemberNumber,
                UserToken = App.Instance.AppSettings.Token,
                ImageData = imageData,
                DeviceName = deviceName
            };
            return await proxy.Execute<UploadReceiptResponse>(nameof(ScanQrReceipt), body);
        }

        /// <summary>
        /// Reads the token and member number from AppSettings.Instance rather than
        /// App.Instance.AppSettings.
        /// </summary>
        public static async Task<IList<ReceiptResponse>> GetReceipts()
        {
            return await proxy.Execute<IList<ReceiptResponse>>(nameof(GetReceipts), new GetReceiptsBody() { UserToken = AppSettings.Instance.Token, MemberNumber = AppSettings.Instance.MemberNumber });
        }

        /// <summary>
        /// data must not be null; its date, location code and receipt number identify the receipt.
        /// </summary>
        public static async Task<IList<SkuItemResponse>> GetSkuItems(MemberTransactionResponse data)
        {
            return await instance.iWalletAPI.GetSkuItems(new SkuItemBody() { ProfileToken = App.Instance.AppSettings.Token, Date = data.Date, LocationCode = data.LocationCode, ReceiptNo = data.ReceiptNo });
        }

        /// <summary>
        /// capturedDate may be null and is sent as is.
        /// </summary>
        public static async Task<string> GetReceiptImage(string imageName, DateTime? capturedDate)
        {
            return await instance.iWalletAPI.GetReceiptImage(new GetReceiptImageBody() { MemberNumber = AppSettings.Instance.MemberNumber, ImageName = imageName, ReceiptCaptureDate = capturedDate });
        }

        public static async Task<string> GetURL(string menuID)
        {
            return await instance.iWalletAPI.GetURL(menuID, new GetURLBody() { CustomerNumber = App.Instance.AppSettings.CustomerNumber, ProfileToken = App.Instance.AppSettings.Token });
        }

        /// <summary>
        /// Builds a separate service against a local base address, with no service auth, and calls
        /// it directly. The shared instance is left alone, though the static proxy is replaced by a
        /// fresh ExceptionProxy.
        /// </summary>
        public static async Task<MobileConfig> GetCustomAppConfig()
        {
            var api = CreateServiceFromUrl("http://localhost:8080", null);
            return await api.iWalletAPI.GetCustomAppConfig();
        }

        /// <summary>
        /// The client method is GetRedeemableVouchers, so the wrapper's Async suffix rules out
        /// nameof.
        /// </summary>
        public static async Task<IList<MemberVoucher>> GetRedeemableVouchersAsync()
        {
            var body = new GetUserInfoBody();
            body.CustomerNumber = App.Instance.AppSettings.CustomerNumber;
            body.ProfileToken = App.Instance.AppSettings.Token;
            return await proxy.Execute<IList<MemberVoucher>>("GetRedeemableVouchers", body);
        }

        /// <summary>
        /// Unlike GetNumberUnreadMessages, this goes through the proxy and has no token check. If a
        /// failure meets an empty navigation stack, it yields false.
        /// </summary>
        public static async Task<bool> CheckUnreadMsg()
        {
            return await proxy.Execute<bool>(nameof(CheckUnreadMsg), new GetMessagesBody() { ProfileToken = App.Instance.AppSettings.Token, MemberNumber = App.Instance.AppSettings.MemberNumber });
        }
    }
}
