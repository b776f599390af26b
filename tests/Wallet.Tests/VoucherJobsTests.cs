/*
 * Drives the wallet app on the phone as a user through its voucher and reward flows: listing
 * vouchers by status, redeeming from the catalogue, verifying reward codes, and using vouchers by
 * taps, a cashier's store code or a scanned store QR. Each test signs in through SignedIn, finds
 * screen elements by their text as indexes, and waits with Until for the screen to show the
 * outcome. Server-side results are read by calling WalletService on the main loop through Call and
 * Refusal, which return voucher lists, points balances and error messages. Every test shares the
 * one PhoneSession of the Phone collection and its server state.
 */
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
    /// <summary>
    /// The Phone collection gives the class the shared PhoneSession fixture, and xUnit runs the
    /// tests of one collection one after another rather than in parallel.
    /// </summary>
    [Collection("Phone")]
    public class VoucherJobsTests
    {
        readonly PhoneSession session;

        /// <summary>
        /// xUnit passes the collection's PhoneSession here; every helper and test uses this one
        /// instance.
        /// </summary>
        public VoucherJobsTests(PhoneSession session) => this.session = session;

        /// <summary>
        /// Runs a call on the main loop, as the pages make it, and waits for its result.
        /// </summary>
        T Call<T>(Func<Task<T>> call)
        {
            // The task is created inside Invoke so the WalletService call starts on the main loop;
            // the local stays null until the loop has run the lambda, which is why the wait checks
            // for null before IsCompleted.
            Task<T> task = null;
            Phone.Loop.Invoke(() => task = call());
            session.Until(() => task != null && task.IsCompleted, 10);
            // Result returns the value, or throws the task's failure wrapped in an
            // AggregateException, so a refused call fails the test here rather than yielding a
            // default.
            return task.Result;
        }

        /// <summary>
        /// The message of the server's refusal of a call made on the main loop.
        /// </summary>
        string Refusal(Func<Task> call)
        {
            Task task = null;
            Phone.Loop.Invoke(() => task = call());
            session.Until(() => task != null && task.IsCompleted, 10);
            // The call is expected to fail: task.Exception is the AggregateException and its
            // InnerException is cast to Refit.ApiException, so a call that succeeds (null
            // Exception) or fails with another exception type throws here instead of giving a
            // message.
            return WalletService.GetErrorCode((Refit.ApiException)task.Exception.InnerException).Message;
        }

        [Fact]
        public void MyVouchers_EachStatusTabListsItsVouchers()
        {
            SignedIn.Start(session);
            SignedIn.Tab<VoucherListPage>(session, "My Vouchers");
            // The list opens showing Free coffee before any status tab is tapped; each later tap
            // is followed by a wait for that tab's own voucher.
            Assert.True(session.Until(() => session.Screen().Contains("Free coffee"), 10), session.Screen());

            // Find returns the index of the element whose description matches, and the tap command
            // takes that index.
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

            // Back returns to the catalogue, and the wait for Free coffee lets its rows load again
            // before the tap.
            session.WaitFor<RedemptionCataloguePage>(10);
            session.Until(() => session.Find("Free coffee") > 0, 10);
            SignedIn.Tap<VoucherDetailPageV2>(session, "Free coffee");
            session.Until(() => session.Find("[button] REDEEM") > 0, 10);
            // REDEEM opens a confirmation, and only its CONFIRM button carries out the redemption.
            session.Do("tap " + session.Find("[button] REDEEM"), 1000);
            session.Do("tap " + session.Find("[button] CONFIRM"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("successfully added Free coffee"), 10), session.Screen());
            SignedIn.Tap<RedemptionCataloguePage>(session, "SEE MORE REWARDS");
            // 1,100 is the 1,200 balance less the 100 points Free coffee costs (the sort test
            // shows it at 100), read on the catalogue that SEE MORE REWARDS opens.
            Assert.True(session.Until(() => session.Screen().Contains("1,100"), 10), session.Screen());
        }

        [Fact]
        public void RedeemTab_RewardPages_ShowTheCostShortPointsAndRedeemMessages()
        {
            SignedIn.Start(session);
            SignedIn.Tab<VoucherListPage>(session, "My Vouchers");
            // Rows of this list read cost then name; at 2000 points this reward costs more than
            // the member's 1,200, so its button reads Not enough points.
            SignedIn.Tap<VoucherDetailPage>(session, "[row] 2000 points RM50 shopping voucher");
            Assert.True(session.Until(() => session.Screen().Contains("Cost: 2000 points"), 10), session.Screen());
            // Find gives 0 when nothing matches, so a non-zero index proves the button is on
            // screen.
            Assert.NotEqual(0, session.Find("[button] Not enough points"));

            session.Do("back", 1000);
            SignedIn.Tap<VoucherDetailPage>(session, "[row] 100 points Free coffee");
            // Settled yields the index of the Redeem button, used in the tap like a Find result.
            session.Do("tap " + SignedIn.Settled(session, "[button] Redeem"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("The reward is now in your wallet."), 10), session.Screen());
        }

        [Fact]
        public void RewardCode_FromTheSideMenu_VerifiesAPromoCode()
        {
            SignedIn.Start(session);
            session.Do("tap " + session.Find("(Home_MenuButton)"), 1000);
            SignedIn.Tap<Wallet.Scenes.RewardUtilize.RewardUtilizePage>(session, "[row] Reward Code");
            Assert.True(session.Until(() => session.Screen().Contains("Show this code to the cashier"), 10), session.Screen());

            // A code the server refuses shows its message, not the success.
            session.Do("type " + session.Find("[entry]") + " NO-SUCH-CODE");
            session.Do("tap " + session.Find("VERIFY YOUR CODE"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("This code is not recognised"), 10), session.Screen());
            // The success text must be absent, so the refused code was not also counted as
            // verified.
            Assert.DoesNotContain("successfully verified", session.Screen());
            session.Do("tap " + session.Find("[button] OK"), 1000);

            // SURPRISE-XMAS is a code the server accepts; the scan test uses the same code to add
            // points.
            session.Do("type " + session.Find("[entry]") + " SURPRISE-XMAS");
            session.Do("tap " + session.Find("VERIFY YOUR CODE"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("successfully verified"), 10), session.Screen());

            // With the server gone the page shows the error and the app keeps running.
            session.Do("tap " + session.Find("[button] OK"), 1000);
            // ServerDown stops the server for the rest of this test, so the next verify gets no
            // reply.
            session.ServerDown();
            session.Do("type " + session.Find("[entry]") + " SURPRISE-XMAS");
            // Printed performs the tap and returns what was printed meanwhile; no Exception text
            // there means the app handled the failure and showed it as a message.
            var printed = StoreJobsTests.Printed(session, "tap " + session.Find("VERIFY YOUR CODE"));
            Assert.DoesNotContain("Exception", printed);
            Assert.Contains("Something went wrong", session.Screen());
        }

        /// <summary>
        /// Opens an active voucher of the member from the My Vouchers tab on its detail page.
        /// </summary>
        VoucherDetailPage OpenActive(string name)
        {
            // Each call reopens My Vouchers and picks Active, as an earlier step may have left
            // another status tab selected.
            SignedIn.Tab<VoucherListPage>(session, "My Vouchers");
            session.Do("tap " + SignedIn.Settled(session, "[tap] Active"), 1500);
            // A row is found by the [row] prefix plus the voucher name; Tap returns the detail
            // page it waits for.
            return SignedIn.Tap<VoucherDetailPage>(session, "[row] " + name);
        }

        Wallet.Models.MemberVoucher Used(string number)
        {
            // Reads the server's USED list through Call; null means the voucher has not been used
            // yet, which the tests check before and after confirming.
            return Call(() => WalletService.GetListVouchers("USED")).FirstOrDefault(v => v.VoucherNumber == number);
        }

        [Fact]
        public void HomeVoucher_ShowsItsCard_AndFlipsToItsTermsAndNumber()
        {
            SignedIn.Start(session);
            // The home card reads '1 left' then the voucher name; a positive index means it was
            // found.
            int card = SignedIn.Settled(session, "[tap] 1 left RM10 welcome voucher");
            Assert.True(card > 0, session.Screen());
            session.Do("tap " + card, 1500);
            // Tapping flips the card: the back shows the terms, Voucher No: with the number on its
            // own line, and the Tap to use prompt.
            Assert.True(session.Until(() => session.Screen().Contains("One voucher per purchase. Voucher No:\nV0001 Tap to use voucher"), 10), session.Screen());
        }

        [Fact]
        public void UseVoucher_TapToUseOnTheHomeCard_TakesTwoTaps()
        {
            SignedIn.Start(session);
            session.Do("tap " + SignedIn.Settled(session, "[tap] 1 left RM10 welcome voucher"), 1500);
            session.Do("tap " + SignedIn.Settled(session, "[tap] Tap to use voucher"), 1000);
            // One tap only arms the use: V0001 is not in the USED list until the second tap
            // confirms.
            Assert.Null(Used("V0001"));
            session.Do("tap " + SignedIn.Settled(session, "[tap] Tap again to confirm"), 1500);
            Assert.True(session.Until(() => !session.Screen().Contains("RM10 welcome voucher"), 10), session.Screen());
            // Once used, the card leaves the home page and the server records the store where it
            // was used.
            Assert.Equal("Urban Threads KLCC", Used("V0001").UtilizeLocationName);

            SignedIn.Tab<VoucherListPage>(session, "My Vouchers");
            session.Do("tap " + SignedIn.Settled(session, "[tap] Used"), 1500);
            Assert.True(session.Until(() => session.Screen().Contains("V0001 RM10 welcome voucher"), 10), session.Screen());
        }

        [Fact]
        public void UseVoucher_TheLastOneOnTheHomePage_LeavesNoCard()
        {
            SignedIn.Start(session);
            int card = SignedIn.Settled(session, "[tap] 1 left RM10 welcome voucher");
            // The server's lists are edited under its own lock; keeping only V0001 and no rewards
            // leaves the welcome voucher as the sole home card, so using it leaves the page with
            // none.
            lock (session.ServerState.Lock)
            {
                session.ServerState.ByEmail("alice@example.com").Vouchers.RemoveAll(v => v.VoucherNumber != "V0001");
                session.ServerState.Rewards.Clear();
            }
            // card is the index read before the server edit; the screen has not reloaded, so it
            // still points at the welcome voucher.
            session.Do("tap " + card, 1500);
            session.Do("tap " + SignedIn.Settled(session, "[tap] Tap to use voucher"), 1000);
            session.Do("tap " + SignedIn.Settled(session, "[tap] Tap again to confirm"), 1500);
            // The use completes asynchronously, so the USED list is polled rather than read once.
            Assert.True(session.Until(() => Used("V0001") != null, 10));
            Assert.True(session.Until(() => !session.Screen().Contains("RM10 welcome voucher"), 10), session.Screen());
        }

        [Fact]
        public void UseVoucher_InFrontOfTheCashier_FromItsDetailPage()
        {
            SignedIn.Start(session);
            OpenActive("RM10 welcome voucher");
            // The detail header joins the voucher number, the validity date and the remaining
            // count on one line.
            Assert.True(session.Until(() => session.Screen().Contains("Voucher No V0001 Valid until 30 Jun 2027 1 left"), 10), session.Screen());
            session.Do("tap " + SignedIn.Settled(session, "TAP IN FRONT OF CASHIER"), 1000);
            session.Do("tap " + SignedIn.Settled(session, "TAP AGAIN TO CONFIRM"), 1500);
            // Both TAP buttons are gone once the voucher is used.
            Assert.True(session.Until(() => !session.Screen().Contains("[button] TAP"), 10), session.Screen());
            Assert.Equal("Urban Threads KLCC", Used("V0001").UtilizeLocationName);
        }

        /// <summary>Birthday cake slice, ENTER CODE TO USE, the store code typed and confirmed.</summary>
        void UseBirthdayCakeSliceWithStoreCode(string storeCode)
        {
            SignedIn.Start(session);
            OpenActive("Birthday cake slice");
            session.Do("tap " + SignedIn.Settled(session, "ENTER CODE TO USE"), 1000);
            // Both boxes ticked, the blank button under its label goes on to the code.
            session.Do("tap " + SignedIn.Settled(session, "[button] [ ]"));
            session.Do("tap " + SignedIn.Settled(session, "[button] [ ]"));
            // The label's index minus one picks that button, which comes just before its label in
            // the screen's numbering.
            session.Do("tap " + (SignedIn.Settled(session, "CONTINUE") - 1), 1000);
            session.Do("type " + SignedIn.Settled(session, "[entry]") + " " + storeCode);
            // CONFIRM is reached the same way, one index before its label.
            session.Do("tap " + (SignedIn.Settled(session, "CONFIRM") - 1), 1500);
        }

        [Fact]
        public void UseVoucher_WithTheCodeTheCashierEnters()
        {
            UseBirthdayCakeSliceWithStoreCode("S002");
            Assert.True(session.Until(() => session.Screen().Contains("You have used this voucher."), 10), session.Screen());
            // S002 names Urban Threads Pavilion, the store the server records for this use.
            Assert.Equal("Urban Threads Pavilion", Used("V0005").UtilizeLocationName);
        }

        [Fact]
        public void UseVoucher_ACodeNoStoreHas_IsRefused_AndTheVoucherStaysActive()
        {
            UseBirthdayCakeSliceWithStoreCode("S999");
            // A voucher with uses left shows the server's reason, not the no-quantity-left message.
            Assert.True(session.Until(() => session.Screen().Contains("No store has this code"), 10), session.Screen());
            Assert.DoesNotContain("You have used this voucher.", session.Screen());
            // V0005 is still in the ACTIVE list, so the refused code used none of its quantity.
            Assert.Contains(Call(() => WalletService.GetListVouchers("ACTIVE")), v => v.VoucherNumber == "V0005");
        }

        [Fact]
        public void UseVoucher_ByScanningTheStoresQrCode_AndAnotherCodeIsRefused()
        {
            SignedIn.Start(session);
            OpenActive("Free gift wrapping");
            SignedIn.Tap<CustomScanPage>(session, "SCAN STORE QR TO USE");
            // Text typed into the camera element is taken as the scanned QR content; a plain web
            // address is not a store code.
            session.Do("type " + SignedIn.Settled(session, "[camera]") + " http://example.com/menu", 1500);
            session.WaitFor<VoucherDetailPage>(10);
            Assert.True(session.Until(() => session.Screen().Contains("This is not a store QR code."), 10), session.Screen());
            session.Do("tap " + session.Find("[button] OK"), 1000);

            SignedIn.Tap<CustomScanPage>(session, "SCAN STORE QR TO USE");
            // A tenantcode=S003 payload is accepted, and the voucher is used at Sole Street Mid
            // Valley.
            session.Do("type " + SignedIn.Settled(session, "[camera]") + " tenantcode=S003", 1500);
            session.WaitFor<VoucherDetailPage>(10);
            Assert.True(session.Until(() => Used("V0006") != null, 10));
            Assert.Equal("Sole Street Mid Valley", Used("V0006").UtilizeLocationName);
        }

        [Fact]
        public void Catalogue_FiltersByCategory_AndSortsByPoints()
        {
            SignedIn.Start(session);
            SignedIn.Tab<RedemptionCataloguePage>(session, "Rewards");
            // Newest (highest item id) first by default.
            Assert.True(session.Until(() => session.Screen().Contains("[row] Shopping RM50 shopping voucher 2,000 points →\n"), 10), session.Screen());

            session.Do("tap " + SignedIn.Settled(session, "[tap] Filter All"));
            session.Do("tap " + session.Find("[choice] Merchandise"), 1000);
            Assert.True(session.Until(() => session.Screen().Contains("[tap] Filter Merchandise"), 10), session.Screen());
            // Exactly one row remains after the Merchandise filter.
            Assert.Single(session.Screen().Split('\n'), line => line.Contains("[row]"));
            Assert.Contains("Canvas tote bag", session.Screen());

            session.Do("tap " + session.Find("[tap] Filter Merchandise"));
            session.Do("tap " + session.Find("[choice] All"), 1000);
            session.Do("tap " + SignedIn.Settled(session, "[tap] Sort by"));
            session.Do("tap " + session.Find("[choice] Points: Lowest To Highest"), 1000);
            // With All restored, all three rewards return, ascending by cost: 100, 500, 2,000.
            var rows = session.Screen().Split('\n').Where(line => line.Contains("[row]")).ToList();
            Assert.Equal(3, rows.Count);
            Assert.Contains("Free coffee 100", rows[0]);
            Assert.Contains("Canvas tote bag 500", rows[1]);
            Assert.Contains("RM50 shopping voucher 2,000", rows[2]);
        }

        [Fact]
        public void ScanForSurprise_FromTheRewardCodePage_AddsItsPointsOnce()
        {
            SignedIn.Start(session);
            session.Do("tap " + session.Find("(Home_MenuButton)"), 1000);
            SignedIn.Tap<Wallet.Scenes.RewardUtilize.RewardUtilizePage>(session, "[row] Reward Code");
            session.Do("tap " + SignedIn.Settled(session, "SCAN QR CODE FOR PROMO"), 1500);
            // The scan page is recognised by the current page's type name.
            Assert.True(session.Until(() => Phone.CurrentPage.GetType().Name == "ScanForSurprisePage", 10), session.Screen());

            session.Do("type " + SignedIn.Settled(session, "[camera]") + " reward=SURPRISE-XMAS", 1500);
            Assert.True(session.Until(() => session.Screen().Contains("You found a surprise!"), 10), session.Screen());
            // 1,225 is the 1,200 starting balance plus the 25 points this code adds.
            Assert.Equal(1225, Call(() => WalletService.GetMemberPoints()).MembershipSummary.AccountSummary.balance);

            // The scanner runs again once the message is closed; the same code counts once only.
            session.Do("tap " + session.Find("[button] OK"), 1000);
            session.Do("type " + SignedIn.Settled(session, "[camera]") + " reward=SURPRISE-XMAS", 1500);
            Assert.True(session.Until(() => session.Screen().Contains("This code has already been used"), 10), session.Screen());
            // The balance is still 1,225, so the second scan added nothing.
            Assert.Equal(1225, Call(() => WalletService.GetMemberPoints()).MembershipSummary.AccountSummary.balance);
        }

        [Fact]
        public void RedeemAndUse_ShortPointsAreRefused_AndAUsedVoucherCannotBeUsedAgain()
        {
            SignedIn.Start(session);
            // The rewards are fetched from the server directly, and RW-50OFF is picked by its
            // voucher code.
            var rewards = Call(() => WalletService.GetRedeemableVouchersAsync());
            var big = rewards.First(r => r.VoucherCode == "RW-50OFF");

            // RedeemVoucher reports a refusal through IsSuccess and ErrorMessage rather than
            // throwing.
            var refused = Call(() => WalletService.RedeemVoucher(big));
            Assert.False(refused.IsSuccess);
            Assert.Contains("not have enough points", refused.ErrorMessage);
            // The balance stays at 1,200, so the refused redemption took no points.
            Assert.Equal(1200, Call(() => WalletService.GetMemberPoints()).MembershipSummary.AccountSummary.balance);

            // The welcome voucher is used once in store (a code that names no store is refused),
            // then shows as used and is refused again.
            Assert.Equal("No store has this code", Refusal(() => WalletService.UseVoucher("V0001", "S999")));
            Assert.True(Call(() => WalletService.UseVoucher("V0001", "S001")).IsSuccessfull);
            Assert.Contains(Call(() => WalletService.GetListVouchers("USED")), v => v.VoucherNumber == "V0001");
            // Using the same voucher again is refused with its own message, distinct from the
            // unknown-store one.
            Assert.Equal("This voucher can no longer be used", Refusal(() => WalletService.UseVoucher("V0001", "S001")));
        }
    }
}
