/*
 * Unit tests of MemberVoucher's status checks and of its Reset method; they need no phone session,
 * so they sit outside the "Phone" collection.
 */
using Wallet.Models;
using Xunit;

namespace Wallet.Tests
{
    public class MemberVoucherTests
    {
        [Fact]
        public void Status_CollectedCountsAsUsed_AndAMissingStatusTakesTheListType()
        {
            // CurrentVoucherType is static and shared by every MemberVoucher, so finally restores
            // "NONE" even when an assertion fails, and other tests see the default.
            try
            {
                // COLLECTED counts as both collected and used, but not as recently used.
                var collected = new MemberVoucher { Status = "COLLECTED" };
                Assert.True(collected.isCollectedStatus());
                Assert.True(collected.isUsedStatus());
                Assert.False(collected.isRecentlyUsedVoucher());

                MemberVoucher.CurrentVoucherType = "REDEEM";
                // A voucher with no Status of its own takes REDEEM from the list type.
                var reward = new MemberVoucher();
                Assert.True(reward.isRedeemStatus());
                Assert.False(reward.isActiveStatus());
                // The voucher's own status wins over the list type.
                Assert.True(new MemberVoucher { Status = "active" }.isActiveStatus());
            }
            finally
            {
                MemberVoucher.CurrentVoucherType = "NONE";
            }
        }

        [Fact]
        public void Reset_TurnsTheCardBackToItsFrontAndTellsTheBinding()
        {
            var voucher = new MemberVoucher { IsClicked = true, IsBackView = true };
            string changed = null;
            // The handler keeps only the last property name raised, so the check is that
            // IsBackView is announced last.
            voucher.PropertyChanged += (s, e) => changed = e.PropertyName;

            voucher.Reset();

            Assert.False(voucher.IsClicked);
            Assert.False(voucher.IsBackView);
            Assert.Equal(nameof(MemberVoucher.IsBackView), changed);
        }
    }
}
