/*
 * Declares the profile page contract: receiving and saving profile data, changing the password,
 * feedback and account deletion, with the page building the request bodies.
 */
using System;
using System.Collections.Generic;

using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IProfileView : IHeaderBasePageView
    {
        void GetProfileFinished(ProfileResponse result);
        void UpdateProfileFinished();
        void UpdatePasswordFinished();
        void ShowLoading(bool isShow, string msg = null);
        bool Validate();
        UpdateProfileBody CreateUpdateProfileBody();
        ChangePasswordBody GetChangePasswordBody();
        /// <summary>
        /// The redirect comes in as an action, so the implementation decides whether and when to
        /// run it.
        /// </summary>
        void ProcessSaveUnchanged(Action redirect);
        /// <summary>
        /// Returns a list of feedback fields rather than a single body object.
        /// </summary>
        IList<SubmitFeedbackField> CreateSendFeedbackBody();
        void RequestDeleteAccountFinished();
    }
}
