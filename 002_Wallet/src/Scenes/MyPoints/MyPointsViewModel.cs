/*
 * A view model for the points screen that fetches membership and additional-point data through
 * WalletService and pushes it to IMyPointsView. GetData returns null when the request fails, after
 * sending an exception report. When that result is passed to FinishLoadData_MemberInfo, a non-null
 * summary is cached in AppSettings and then displayed, while null ends loading with an
 * invalid-membership error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Base;
using Wallet.ViewModels;

namespace Wallet.Scenes.MyPoints
{
    public class MyPointsViewModel : HeaderBasePageViewModel<IMyPointsView>
    {
        public MyPointsViewModel()
        {
        }

        public void BtnUsePoints_Clicked(object sender, EventArgs eventArgs)
        {
            App.Instance.ShowVoucherListPage();
        }

        /// <summary>
        /// Any failure is swallowed silently, and the view then keeps its previous
        /// additional-points display.
        /// </summary>
        public async Task GetAdditionalPoints()
        {
            try
            {
                var result = await WalletService.GetAdditionalPoints();
                View.UpdateAdditionalPoints(result);
            }
            catch (Exception)
            {
            }
        }
        public async Task<MembershipSummary> GetData()
        {
            MembershipSummary result = null;
            try
            {
                result = (await WalletService.GetMemberPoints()).MembershipSummary;
            }
            catch (Exception ex)
            {
                // The report model is filled before SendExceptionReport so that the report carries
                // this exception's trace and message.
                App.Instance.ExceptionReportModel.StackTrace = ex.StackTrace;
                App.Instance.ExceptionReportModel.ExceptionMessage = ex.Message;
                App.Instance.SendExceptionReport();
            }
            return result;
        }

        public void FinishLoadData_PointHistory(System.Collections.Generic.IList<PointHistory> result)
        {
            View.DisplayPointHistory(result);
        }

        public void FinishLoadData_MemberInfo(MembershipSummary result)
        {
            if (result != null)
            {
                // Store the member data from the server in memory
                AppSettings.Instance.UserPoints = result?.AccountSummary?.balance ?? 0;
                AppSettings.Instance.UserChances = result?.ChanceSummary?.Balance ?? 0;
                // Null when the expiry list is null or empty.
                AppSettings.Instance.NearestPointExpiry = result?.PointExpiries?.FirstOrDefault();

                View.DisplayUserInfo(result);
            }
            else
            {
                // The loading screen is hidden first so the error is not left behind it.
                this.View.ShowLoadingScreen(false);
                this.View.DisplayLoadError(Errors.InvalidMembership());
            }
        }
    }
}
