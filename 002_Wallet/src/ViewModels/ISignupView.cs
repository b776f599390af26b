/*
 * Declares the signup page contract: building bodies for standard, external and custom signup,
 * receiving results, holding Facebook or Apple profile data, validation and an optional confirm
 * popup.
 */
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface ISignupView: IHeaderBasePageView
    {

        void GetFacebookProfileFinished(FacebookProfile facebookProfile);

        void SignupFinished(LoginResponse signupResponse);

        void SignupWithFacebookFinished(LoginResponse result);

        SignupBody CreateSignupBody();

        /// <summary>
        /// The media code and token are passed in by the caller; the page only wraps them into the
        /// external signup body.
        /// </summary>
        ExternalSignupBody CreateEXternalSignupBody(string mediaCode, string token);

        CustomSignupBody CreateCustomSignupBody();

        void ShowLoading(bool isShow);

        bool Validate();

        void FillContentSectionCheckbox(SignUpContentResponse result);

        void SetFacebookProfile(FacebookProfile facebookProfile);

        void SetAppleProfile(string ids_token);

        /// <summary>
        /// Read-only in the contract, so an implementation needs only a getter.
        /// </summary>
        string SelectedLanguageCode { get; }

        bool EnableConfirmPopup();

        /// <summary>
        /// Takes an already built SignupBody, so the body must exist before the popup is shown.
        /// </summary>
        void ShowConfirmPopup(SignupBody signupBody);
    }
}
