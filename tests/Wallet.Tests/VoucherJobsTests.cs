using System;
using System.Linq;
using System.Threading.Tasks;
using FormsHost;
using Wallet.Models.Network;
using Wallet.Scenes.RedemptionCatalogue;
using Wallet.Views;
using Xunit;

namespace Wallet.Tests
{
    [Collection("Phone")]
    public class VoucherJobsTests
    {
        readonly PhoneSession session;

        public VoucherJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Runs a call on the main loop, as the pages make it, and waits for its result.
        /// </summary>
        T Call<T>(Func<Task<T>> call)
        {
            Task<T> task = null;
            Phone.Loop.Invoke(() => task = call());
            session.Until(() => task != null && task.IsCompleted, 10);
            return task.Result;
        }

        [Fact]
        public void MyVouchers_EachStatusTabListsItsVouchers()
        {
            SignedIn.Start(session);
            SignedIn.Tab<VoucherListPage>(session, "My Vouchers");
            Assert.True(session.Until(() => session.Screen().Contains("Free coffee"), 10), session.Screen());

            session.Do("tap " + session.Find("[tap] Used"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("Member gift: umbrella"), 10), session.Screen());
            session.Do("tap " + session.Find("[tap] Expired"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("Summer sale 15% off"), 10), session.Screen());
        }

        [Fact]
        public void Catalogue_RedeemingARewardTakesItsPoints_AndTooFewPointsOfferNoRedeem()
        {
            SignedIn.Start(session);
            SignedIn.Tab<RedemptionCataloguePage>(session, "Rewards");
            Assert.True(session.Until(() => session.Find("RM50 shopping voucher") > 0, 10), session.Screen());

            // 2,000 points against 1,200: the page shows the points still missing and no button.
            SignedIn.Tap<VoucherDetailPageV2>(session, "RM50 shopping voucher");
            Assert.True(session.Until(() => session.Screen().Contains("800"), 10), session.Screen());
            Assert.DoesNotContain("REDEEM", session.Screen());
            session.Do("tap " + session.Find("(Back_MenuButton)"), 1000);

            session.WaitFor<RedemptionCataloguePage>(10);
            session.Until(() => session.Find("Free coffee") > 0, 10);
            SignedIn.Tap<VoucherDetailPageV2>(session, "Free coffee");
            session.Until(() => session.Find("[button] REDEEM") > 0, 10);
            session.Do("tap " + session.Find("[button] REDEEM"), 1000);
            session.Do("tap " + session.Find("[button] CONFIRM"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("successfully added Free coffee"), 10), session.Screen());
            SignedIn.Tap<RedemptionCataloguePage>(session, "SEE MORE REWARDS");
            Assert.True(session.Until(() => session.Screen().Contains("1,100"), 10), session.Screen());
        }

        [Fact]
        public void RewardCode_FromTheSideMenu_VerifiesAPromoCode()
        {
            SignedIn.Start(session);
            session.Do("tap " + session.Find("(Home_MenuButton)"), 1000);
            SignedIn.Tap<Wallet.Scenes.RewardUtilize.RewardUtilizePage>(session, "[row] Reward Code");
            Assert.True(session.Until(() => session.Screen().Contains("Show this code to the cashier"), 10), session.Screen());

            session.Do("type " + session.Find("[entry]") + " SURPRISE-XMAS");
            session.Do("tap " + session.Find("VERIFY YOUR CODE"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("successfully verified"), 10), session.Screen());
        }

        [Fact]
        public void RedeemAndUse_ShortPointsAreRefused_AndAUsedVoucherCannotBeUsedAgain()
        {
            SignedIn.Start(session);
            var rewards = Call(() => WalletService.GetRedeemableVouchersAsync());
            var big = rewards.First(r => r.VoucherCode == "RW-50OFF");

            var refused = Call(() => WalletService.RedeemVoucher(big));
            Assert.False(refused.IsSuccess);
            Assert.Contains("not have enough points", refused.ErrorMessage);
            Assert.Equal(1200, Call(() => WalletService.GetMemberPoints()).MembershipSummary.AccountSummary.balance);

            // The welcome voucher is used once in store, then shows as used and is refused again.
            Assert.True(Call(() => WalletService.UseVoucher("V0001", "S001")).IsSuccessfull);
            Assert.Contains(Call(() => WalletService.GetListVouchers("USED")), v => v.VoucherNumber == "V0001");
            Assert.False(Call(() => WalletService.UseVoucher("V0001", "S001")).IsSuccessfull);
        }
    }
}
