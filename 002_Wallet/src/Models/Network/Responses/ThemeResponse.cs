/*
 * Theme payload with a name, a revision and JSON content; the revision arrives as a string and is
 * read as an integer on request.
 */
using System;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Responses
{
    public class ThemeResponse
    {
        [JsonProperty("themeName")]
        public string ThemeName { get; set; }

        [JsonProperty("RevisionNumber")]
        public string RevisionNumber { get; set; }

        [JsonProperty("themeJSONContent")]
        public string ThemeJSONContent { get; set; }

        /// <summary>
        /// Int32.Parse turns "12" into 12 but throws on null, empty or non-numeric text.
        /// </summary>
        public int GetRevisionNumber()
        {
            return Int32.Parse(RevisionNumber);
        }
    }
}
