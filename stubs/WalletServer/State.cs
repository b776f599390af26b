// The loyalty backend stand-in's in-memory state, seeded from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet;
using Wallet.Models;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;

namespace WalletServer
{
    /// <summary>
    /// One member account as the backend keeps it; the routes answer with the app's classes made
    /// from it.
    /// </summary>
    public class Member
    {
        public string CustomerNumber { get; set; }
        public string MemberNumber { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string MobileCountryCode { get; set; }
        public string Mobile { get; set; }
        public string Title { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Ic { get; set; }
        public DateTime? Dob { get; set; }
        public string GenderCode { get; set; }
        public string NationalityCode { get; set; }
        public string StateCode { get; set; }
        public string CountryOfResidence { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string PostalCode { get; set; }
        public string LanguagePreference { get; set; }
        public bool ContactConsent { get; set; }
        public bool NeedPasswordChange { get; set; }
        public string Tier { get; set; }
        public string Type { get; set; }
        public string Status { get; set; } = "ACTIVE";
        public double Points { get; set; }
        public string JoinLocationCode { get; set; }
        public string JoinLocationName { get; set; }
        public DateTime? JoinDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string FacebookToken { get; set; }
        public string OpenIdToken { get; set; }
        public string ReferralCode { get; set; }
        public Dictionary<string, string> ContactPreferences { get; set; } = new Dictionary<string, string>();
        public List<StoredValueAccountTransactionResponse> StoredValueAccounts { get; set; } = new List<StoredValueAccountTransactionResponse>();
        public List<MemberTransactionResponse> Transactions { get; set; } = new List<MemberTransactionResponse>();
        public Dictionary<string, List<SkuItemResponse>> SkuItems { get; set; } = new Dictionary<string, List<SkuItemResponse>>();
        public List<AdditionPoint> AdditionalPoints { get; set; } = new List<AdditionPoint>();
        public List<PointExpiry> PointExpiries { get; set; } = new List<PointExpiry>();
        public List<PointHistory> PointsHistory { get; set; } = new List<PointHistory>();
        public List<MessageInfo> Messages { get; set; } = new List<MessageInfo>();
        public List<ReceiptResponse> Receipts { get; set; } = new List<ReceiptResponse>();
        public JArray Benefits { get; set; } = new JArray();
        public List<MemberVoucher> Vouchers { get; set; } = new List<MemberVoucher>();
        public List<string> ScannedSurprises { get; set; } = new List<string>();
    }

    public class State
    {
        public readonly object Lock = new object();
        public ILogger Log;
        public JObject Seed;
        public string SvcAuth;
        public List<Member> Members;
        public List<MemberVoucher> Rewards;
        public List<MenuItem> MenuItems;
        public readonly Dictionary<string, Member> Tokens = new Dictionary<string, Member>();
        public readonly Dictionary<string, string> VerificationCodes = new Dictionary<string, string>();
        public readonly Dictionary<string, Member> ResetTickets = new Dictionary<string, Member>();
        public readonly Dictionary<string, string> OneTimeCodes = new Dictionary<string, string>();
        public readonly List<IList<SubmitFeedbackField>> Feedback = new List<IList<SubmitFeedbackField>>();
        public readonly List<JToken> TrackedActions = new List<JToken>();
        public readonly List<JToken> ExceptionLogs = new List<JToken>();
        readonly Random random = new Random();

        public static State Load(string path)
        {
            var seed = JObject.Parse(File.ReadAllText(path));
            return new State
            {
                Seed = seed,
                SvcAuth = (string)seed["svcAuth"],
                Members = Section<List<Member>>(seed, "members") ?? new List<Member>(),
                Rewards = Section<List<MemberVoucher>>(seed, "rewards") ?? new List<MemberVoucher>(),
                MenuItems = Section<List<MenuItem>>(seed, "menuItems") ?? new List<MenuItem>()
            };
        }

        public static T Section<T>(JObject seed, string name)
        {
            var token = seed[name];
            return token == null ? default(T) : token.ToObject<T>(JsonSerializer.Create(Program.JsonSettings));
        }

        public T Section<T>(string name)
        {
            return Section<T>(Seed, name);
        }

        public Member ByToken(string token)
        {
            Member member;
            return token != null && Tokens.TryGetValue(token, out member) ? member : null;
        }

        public Member ByEmail(string email)
        {
            return string.IsNullOrWhiteSpace(email) ? null : Members.FirstOrDefault(m => string.Equals(m.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Matches the number with or without its leading zero, and the country code without "+".
        /// </summary>
        public Member ByMobile(string countryCode, string mobile)
        {
            if (string.IsNullOrWhiteSpace(mobile))
            {
                return null;
            }
            return Members.FirstOrDefault(m => Digits(m.Mobile).TrimStart('0') == Digits(mobile).TrimStart('0')
                && (string.IsNullOrEmpty(countryCode) || Digits(m.MobileCountryCode) == Digits(countryCode)));
        }

        public Member ByMemberNumber(string memberNumber)
        {
            return Members.FirstOrDefault(m => m.MemberNumber == memberNumber);
        }

        static string Digits(string text)
        {
            return new string((text ?? "").Where(char.IsDigit).ToArray());
        }

        public string NewToken(Member member)
        {
            var token = Guid.NewGuid().ToString("N");
            Tokens[token] = member;
            return token;
        }

        public string NewCode(int digits)
        {
            lock (random)
            {
                return random.Next((int)Math.Pow(10, digits - 1), (int)Math.Pow(10, digits)).ToString();
            }
        }

        public Member AddMember(string email, string countryCode, string mobile, string password)
        {
            var number = Members.Count + 1;
            string customerNumber, memberNumber;
            do
            {
                customerNumber = "C" + number.ToString("D6");
                memberNumber = "M" + number.ToString("D8");
                number++;
            } while (Members.Any(m => m.CustomerNumber == customerNumber || m.MemberNumber == memberNumber));

            var member = new Member
            {
                CustomerNumber = customerNumber,
                MemberNumber = memberNumber,
                Email = email,
                MobileCountryCode = countryCode,
                Mobile = mobile,
                Password = password,
                Tier = "Classic",
                Type = "MEMBER",
                JoinDate = DateTime.UtcNow,
                ExpiryDate = DateTime.UtcNow.Date.AddYears(1),
                ReferralCode = "REF" + NewCode(6)
            };
            Members.Add(member);
            return member;
        }

        public void Info(string message, params object[] args)
        {
            Log?.LogInformation(message, args);
        }
    }
}
