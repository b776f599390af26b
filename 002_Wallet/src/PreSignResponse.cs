/*
 * Pre-sign response saying whether contact consent or a date-of-birth update is required, plus the
 * minimum age restriction.
 */
using Newtonsoft.Json;
namespace Wallet
{
    public class PreSignResponse
    {
        [JsonProperty("requireAgreeContactConsent")]
        public bool RequireAgreeContactConsent { get; set; }

        [JsonProperty("requireUpdateDOB")]
        public bool RequireUpdateDOB { get; set; }

        [JsonProperty("minAgeRestriction")]
        public int MinAgeRestriction { get; set; }
    }
}
