/*
 * Adds a handler for membership detail and FAQ content, and a way to show raw HTML, to the header
 * page.
 */
using Wallet.Models.Network.Responses;

namespace Wallet.ViewModels
{
    public interface IHtmlContentView : IHeaderBasePageView
    {
        void GetMembershipDetailAndFaqContentFinish(GetMembershipDetailAndFaqContentResponse MembershipDetailAndFaqContent);
        void ShowHtmlContent(string htmlContent);
    }
}
