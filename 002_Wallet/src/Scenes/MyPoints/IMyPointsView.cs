/*
 * Points screen contract showing additional points, membership summary and point history.
 */
using System.Collections.Generic;
using Wallet.ViewModels;
using Wallet.Models;

namespace Wallet.Scenes.MyPoints
{
    public interface IMyPointsView : IHeaderBasePageView
    {
        void UpdateAdditionalPoints(IList<AdditionPoint> listPoints);
        void DisplayUserInfo(MembershipSummary result);
        void DisplayPointHistory(IList<PointHistory> result);
    }
}
