/*
 * Groups member data read from one JSON response: profile and membership summaries, current and
 * renewal qualification criteria, two benefit lists, stored-value accounts and vouchers.
 */
namespace Wallet.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Wallet.Scenes.MyBenifits;

    public class MemberInfoResponse
    {
        [JsonProperty("summary")]
        public ProfileSummary ProfileSummary { get; set; }

        [JsonProperty("membershipSummary")]
        public MembershipSummary MembershipSummary { get; set; }

        [JsonProperty("qualificationCriteria")]
        public QualificationCriteria QualificationInfo { get; set; }

        /// <summary>
        /// Same criteria type as above, filled from the renewal criteria key instead.
        /// </summary>
        [JsonProperty("renewalQualificationCriteria")]
        public QualificationCriteria RenewalQualificationInfo { get; set; }

        [JsonProperty("membershipBenefitSummary")]
        public IList<BenifitModel> BenefitList { get; set; }

        [JsonProperty("membershipBenefitMiniCardSummary")]
        public IList<BenifitModel> BenefitMiniCardsList { get; set; }

        [JsonProperty("memberStoredValueAccounts")]
        public IList<MemberStoredValueAccount> MemberStoredValueAccounts { get; set; }

        /// <summary>
        /// Has no attribute, so Newtonsoft matches this by its property name, ignoring case.
        /// </summary>
        public IList<MemberVoucher> MemberVouchers { get; set; }
    }
}
