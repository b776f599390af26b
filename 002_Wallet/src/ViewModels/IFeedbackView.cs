/*
 * Feedback contract: builds the form, validates, creates the field list SubmitFeedback posts, and
 * composes WhatsApp text.
 */
using System.Collections.Generic;
using Wallet.Models;
using Wallet.Models.Network.Requests;

namespace Wallet.ViewModels
{
    public interface IFeedbackView : IHeaderBasePageView
    {
        /// <summary>
        /// Returns false with the failure described in error when input is invalid.
        /// </summary>
        bool Validate(out Error error);
        void FeedbackFinished();
        void LoadLoggedUserInfo();
        void BuildFeedbackForm();
        IList<SubmitFeedbackField> CreateSendFeedbackBody();
        bool IsSelectedWhatsApp();
        string GetStoreName();
        string ComposeWhatsAppMsg();
    }
}
