/*
 * Supplies a built-in table of countries and moves chosen countries out of that table into a
 * caller's picker data. GetCountryAndCode returns a new dictionary keyed by country name, where
 * each value is a two-item list holding a letter code and a dialing code. BringCountryToTop takes
 * one name out of such a dictionary and turns it into a display string. That string is stored in a
 * name-to-code map and also appended to a display list. Because each moved entry is removed, the
 * dictionary passed in is shared, mutable state, and what remains in it afterwards excludes every
 * country already moved.
 */
using System.Collections.Generic;

namespace Wallet.Helpers
{
    /// <summary>
    /// Holds only static members, so callers use it through the type name and never need an
    /// instance.
    /// </summary>
    public class StaticDataSourceHelper
    {
        /// <summary>
        /// Each value list has exactly two items: index 0 is a two-letter code and index 1 is a
        /// dialing code kept as text. Dialing codes are text because some entries hold a hyphenated
        /// form such as "1-268" or several codes joined by commas, as in "1-809, 1-829, 1-849".
        /// Several names share a dialing code, for example "Canada" and "USA" both map to "1". This
        /// is allowed because the key is the name, not the code. Lookups use the default comparer,
        /// so they are case-sensitive: "india" will not match "India".
        /// </summary>
        public static Dictionary<string, IList<string>> GetCountryAndCode()
        {
            // A fresh dictionary and fresh lists are built on every call. A caller that removes
            // entries, as BringCountryToTop does, therefore affects only its own copy and never
            // what later callers receive. The collection initializer calls Add for each pair, so a
            // repeated country name in this table would throw ArgumentException at run time rather
            // than overwrite the earlier entry.
            return new Dictionary<string, IList<string>>
            {
                 {"Afghanistan",new List<string> { "AF", "93"} },
                 {"Albania",new List<string> { "AL", "355"} },
                 {"Algeria",new List<string> { "DZ", "213"} },
                 {"Andorra",new List<string> { "AD", "376"} },
                 {"Angola",new List<string> { "AO", "244"} },
                 {"Antigua",new List<string> { "AG", "1-268"} },
                 {"Argentina",new List<string> { "AR", "54"} },
                 {"Armenia",new List<string> { "AM", "374"} },
                 {"Australia",new List<string> { "AU", "61"} },
                 {"Austria",new List<string> { "AT", "43"} },
                 {"Azerbaijan",new List<string> { "AZ", "994"} },
                 {"Bahamas",new List<string> { "BS", "1-242"} },
                 {"Bahrain",new List<string> { "BH", "973"} },
                 {"Bangladesh" ,new List<string> { "BD", "880"} },
                 {"Barbados" ,new List<string> { "BB", "1-246"} },
                 {"Belarus" ,new List<string> { "BY", "375"} },
                 {"Belgium" ,new List<string> { "BE", "32"} },
                 {"Belize" ,new List<string> { "BZ", "501"} },
                 {"Benin" ,new List<string> { "BJ", "229"} },
                 {"Bhutan" ,new List<string> { "BT", "975"} },
                 {"Bolivia" ,new List<string> { "BO", "591"} },
                 {"Bosnia" ,new List<string> { "BA", "387"} },
                 {"Brazil" ,new List<string> { "BR", "55"} },
                 {"Brunei" ,new List<string> { "BN", "673"} },
                 {"Bulgaria" ,new List<string> { "BG", "359"} },
                 {"Burkina Faso" ,new List<string> { "BF", "226"} },
                 {"Burundi" ,new List<string> { "BI", "257"} },
                 {"Cambodia" ,new List<string> { "KH", "855"} },
                 {"Cameroon" ,new List<string> { "CM", "237"} },
                 {"Canada" ,new List<string> { "CA", "1"} },
                 {"Central Africa" ,new List<string> { "CF", "236"} },
                 {"Chad" ,new List<string> { "TD", "235"} },
                 {"Chile" ,new List<string> { "CL", "56"} },
                 {"China" ,new List<string> { "CN", "86"} },
                 {"Colombia" ,new List<string> { "CO", "57"} },
                 {"Comora" ,new List<string> { "KM", "269"} },
                 {"Congo" ,new List<string> { "CD", "243"} },
                 {"Costa Rica" ,new List<string> { "CR", "506"} },
                 {"Croatia" ,new List<string> { "HR", "385"} },
                 {"Cuba" ,new List<string> { "CU", "53"} },
                 {"Cyprus" ,new List<string> { "CY", "357"} },
                 {"Czech Republic" ,new List<string> { "CZ", "420"} },
                 {"Denmark" ,new List<string> { "DK", "45"} },
                 {"Djibouti" ,new List<string> { "DJ", "253"} },
                 {"Dominican Republic" ,new List<string> { "DO", "1-809, 1-829, 1-849"} },
                 {"East Timor" ,new List<string> { "TP", "670"} },
                 {"Ecuador" ,new List<string> { "EC", "593"} },
                 {"Egypt" ,new List<string> { "EG", "20"} },
                 {"Eritrea" ,new List<string> { "ER","291"} },
                 {"Estonia" ,new List<string> { "EE", "372"} },
                 {"Ethiopia" ,new List<string> { "ET", "251"} },
                 {"Fiji" ,new List<string> { "FJ", "679"} },
                 {"Finland" ,new List<string> { "FI", "358"} },
                 {"France" ,new List<string> { "FR", "33"} },
                 {"Gabon" ,new List<string> { "GA", "241"} },
                 {"Gambia" ,new List<string> { "GM", "220"} },
                 {"Georgia" ,new List<string> { "GE", "995"} },
                 {"Germany" ,new List<string> { "DE", "49"} },
                 {"Ghana" ,new List<string> { "GH", "233"} },
                 {"Great Brittain" ,new List<string> { "GB", "44"} },
                 {"Greece" ,new List<string> { "GR", "30"} },
                 {"Grenada" ,new List<string> { "GD", "1-473"} },
                 {"Guatemala" ,new List<string> { "GT", "502"} },
                 {"Guinea" ,new List<string> { "GN", "224"} },
                 {"Guyana" ,new List<string> { "GY", "592"} },
                 {"Haiti" ,new List<string> { "HT", "509"} },
                 {"Honduras" ,new List<string> { "HN", "504"} },
                 {"Hong Kong" ,new List<string> { "HK", "852"} },
                 {"Hungary" ,new List<string> { "HU", "36"} },
                 {"Iceland" ,new List<string> { "IS", "354"} },
                 {"India" ,new List<string> { "IN", "91"} },
                 {"Indonesia" ,new List<string> { "ID", "62"} },
                 {"Iran" ,new List<string> { "IR", "98"} },
                 {"Iraq" ,new List<string> { "IQ", "964"} },
                 {"Ireland" ,new List<string> { "IE", "353"} },
                 {"Israel" ,new List<string> { "IL", "972"} },
                 {"Italy" ,new List<string> { "IT", "39"} },
                 {"Ivory Coast" ,new List<string> { "CI", "225"} },
                 {"Jamaica" ,new List<string> { "JM", "1-876"} },
                 {"Japan" ,new List<string> { "JP", "81"} },
                 {"Jordan" ,new List<string> { "JO", "962"} },
                 {"Kazakhstan" ,new List<string> { "KZ", "7"} },
                 {"Kenya" ,new List<string> { "KE", "254"} },
                 {"Kirghizistan" ,new List<string> { "KG", "996"} },
                 {"Korea" ,new List<string> { "KR", "82"} },
                 {"Kuwait" ,new List<string> { "KW", "965"} },
                 {"Laos" ,new List<string> { "LA", "856"} },
                 {"Latvia" ,new List<string> { "LV", "371"} },
                 {"Lebanon" ,new List<string> { "LB", "961"} },
                 {"Liberia" ,new List<string> { "LR", "231"} },
                 {"Libya" ,new List<string> { "LY", "218"} },
                 {"Liechtenstein" ,new List<string> { "LI", "423"} },
                 {"Lithuania" ,new List<string> { "LT", "370"} },
                 {"Luxembourg" ,new List<string> { "LU", "352"} },
                 {"Macedonia" ,new List<string> { "MK", "389"} },
                 {"Malawi" ,new List<string> { "MW", "265"} },
                 {"Malaysia" ,new List<string> { "MY", "60"} },
                 {"Maldives" ,new List<string> { "MV", "960"} },
                 {"Mali" ,new List<string> { "ML", "223"} },
                 {"Malta" ,new List<string> { "MT", "356"} },
                 {"Marshall Islands" ,new List<string> { "MH", "692"} },
                 {"Mauritania" ,new List<string> { "MR", "222"} },
                 {"Mauritius" ,new List<string> { "MU", "230"} },
                 {"Mexico" ,new List<string> { "MX", "52"} },
                 {"Micronesia" ,new List<string> { "FM", "691"} },
                 {"Moldova" ,new List<string> { "MD", "373"} },
                 {"Monaco" ,new List<string> { "MC", "377"} },
                 {"Mongolia" ,new List<string> { "MN", "976"} },
                 {"Morocco" ,new List<string> { "MO", "212"} },
                 {"Mozambic" ,new List<string> { "MZ", "258"} },
                 {"Myanmar" ,new List<string> { "MM", "95"} },
                 {"Namibia" ,new List<string> { "NA", "264"} },
                 {"Nauru" ,new List<string> { "NR", "674"} },
                 {"Nepal" ,new List<string> { "NP", "977"} },
                 {"Netherlands" ,new List<string> { "NL", "31"} },
                 {"New Guinea" ,new List<string> { "PG", "675"} },
                 {"New Zealand" ,new List<string> { "NZ", "64"} },
                 {"Nicaragua" ,new List<string> { "NI", "505"} },
                 {"Niger" ,new List<string> { "NE", "227"} },
                 {"Nigeria" ,new List<string> { "NG", "234"} },
                 {"Norway" ,new List<string> { "NO", "47"} },
                 {"Oman" ,new List<string> { "OM", "968"} },
                 {"Pakistan" ,new List<string> { "PK", "92"} },
                 {"Palau" ,new List<string> { "PW", "680"} },
                 {"Panama" ,new List<string> { "PA", "507"} },
                 {"Paraguay" ,new List<string> { "PY", "595"} },
                 {"Peru" ,new List<string> { "PE", "51"} },
                 {"Philippines" ,new List<string> { "PH", "63"} },
                 {"Poland" ,new List<string> { "PL", "48"} },
                 {"Portugal" ,new List<string> { "PT", "351"} },
                 {"Qatar" ,new List<string> { "QA", "974"} },
                 {"Romania" ,new List<string> { "RO", "40"} },
                 {"Russia" ,new List<string> { "RU", "7"} },
                 {"Rwanda" ,new List<string> { "RW", "250"} },
                 {"Saint Lucia" ,new List<string> { "LC", "1-758"} },
                 {"Samoa" ,new List<string> { "WS", "685"} },
                 {"San Marino" ,new List<string> { "SM", "378"} },
                 {"Sao Tome" ,new List<string> { "ST", "239"} },
                 {"Saudi Arabia" ,new List<string> { "SA", "966"} },
                 {"Senegal" ,new List<string> { "SN", "221"} },
                 {"Serbia" ,new List<string> { "CS", "381"} },
                 {"Seychelles" ,new List<string> { "SC", "248"} },
                 {"Sierra Leone" ,new List<string> { "SL", "232"} },
                 {"Singapore" ,new List<string> { "SG", "65"} },
                 {"Slovakia" ,new List<string> { "SK", "421"} },
                 {"Slovenia" ,new List<string> { "SI", "386"} },
                 {"Solomon Islands" ,new List<string> { "SB", "677"} },
                 {"Somalia" ,new List<string> { "SO", "252"} },
                 {"South Africa" ,new List<string> { "ZA", "27"} },
                 {"Spain" ,new List<string> { "ES", "34"} },
                 {"Sri Lanka" ,new List<string> { "LK", "94"} },
                 {"Sudan" ,new List<string> { "SD", "249"} },
                 {"Surinam" ,new List<string> { "SR", "597"} },
                 {"Swaziland" ,new List<string> { "SZ", "268"} },
                 {"Sweden" ,new List<string> { "SE", "46"} },
                 {"Swizerland" ,new List<string> { "CH", "41"} },
                 {"Syria" ,new List<string> { "SY", "963"} },
                 {"Tadzhikistan" ,new List<string> { "TJ", "992"} },
                 {"Taiwan" ,new List<string> { "TW", "886"} },
                 {"Tanzania" ,new List<string> { "TZ", "255"} },
                 {"Thailand" ,new List<string> { "TH", "66"} },
                 {"Togo" ,new List<string> { "TG", "228"} },
                 {"Tonga" ,new List<string> { "TO", "676"} },
                 {"Trinidad & Tobago" ,new List<string> { "TT", "1-868"} },
                 {"Tunisia" ,new List<string> { "TN", "216"} },
                 {"Turkey" ,new List<string> { "TR", "90"} },
                 {"Turkmenistan" ,new List<string> { "TM", "993"} },
                 {"Tuvalu" ,new List<string> { "TV", "688"} },
                 {"Uganda" ,new List<string> { "UG", "256"} },
                 {"Ukraina" ,new List<string> { "UA", "380"} },
                 {"United Arab Emirates" ,new List<string> { "AE", "971"} },
                 {"United Kingdom" ,new List<string> { "UK", "44"} },
                 {"Uruguay" ,new List<string> { "UY", "598"} },
                 {"USA" ,new List<string> { "US", "1"} },
                 {"Uzbekistan" ,new List<string> { "UZ", "998"} },
                 {"Vanuatu" ,new List<string> { "VU", "678"} },
                 {"Venezuela" ,new List<string> { "VE", "58"} },
                 {"Vietnam" ,new List<string> { "VN", "84"} },
                 {"Yemen" ,new List<string> { "YE", "967"} },
                 {"Zambia" ,new List<string> { "ZM", "260"} },
                 {"Zimbabwe" ,new List<string> { "ZW", "263"} },
            };
        }

        /// <summary>
        /// Moves one country from countriesDictionary into pickerSource and displayList.
        /// displayFormat is passed to string.Format with the country name as {0} and the dialing
        /// code as {1}. For example, with the format "{0} (+{1})" and "India", the key is "India
        /// (+91)": pickerSource maps it to "91" and displayList gains it. The method appends, so
        /// the entry comes before only the items added to displayList after this call. Calling it
        /// for several names in turn lists them in the order of the calls. A name that is not
        /// present, including one moved by an earlier call, leaves all three collections unchanged
        /// and raises no error.
        /// </summary>
        public static void BringCountryToTop( string countryName,
                                               Dictionary<string, IList<string>> countriesDictionary,
                                               Dictionary<string, string> pickerSource,
                                               IList<string> displayList,
                                               string displayFormat)
        {
            // The null start value does not affect the result, because the out argument is always
            // assigned by TryGetValue. A null countryName makes TryGetValue throw
            // ArgumentNullException before anything is changed.
            IList<string> country = null;

            // TryGetValue leaves country null if the name is absent. For example, a second call
            // on the same dictionary finds nothing, because the first call already removed it.
            countriesDictionary.TryGetValue(countryName, out country);

            // A null value here means the name was not found, so the removal and both additions
            // are skipped together. This keeps the three collections consistent for unknown names.
            if (country != null)
            {
                // At this point, countriesDictionary has one countr fewer
                countriesDictionary.Remove(countryName);

                // Create name and code and add to dictionary and List
                var newKey = string.Format(displayFormat, countryName, country[1]);

                // Index 1 is the dialing code. Every entry built by GetCountryAndCode has two
                // items, so the index is always present for dictionaries from that source.
                // pickerSource must not already contain newKey, or Add throws ArgumentException.
                // By that point the country has already been removed from countriesDictionary and
                // is not yet in displayList. Keys differ between countries because the name is
                // part of the format, provided displayFormat actually uses {0}.
                pickerSource.Add(newKey, country[1]);
                // displayList receives the same formatted string used as the pickerSource key. A
                // selection read back from the list can therefore be looked up in pickerSource to
                // get the bare dialing code.
                displayList.Add(newKey);
            }
        }
    }
}
