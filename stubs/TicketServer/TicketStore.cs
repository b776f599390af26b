// Stand-in for the train-ticket backend: its in-memory state, seeded from tickets.json, and the work of each call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Wallet.Core.Models;

namespace TicketServer
{
    public class TicketStore
    {
        /// <summary>Wrong passwords in a row after which the server asks for a reCAPTCHA.</summary>
        private const int RecaptchaAfterFailures = 3;
        private const int MinimumDelayMinutes = 15;

        private readonly object _lock = new object();
        private readonly Dictionary<string, Member> _members = new Dictionary<string, Member>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Member> _sessions = new Dictionary<string, Member>();
        private readonly Dictionary<DateTime, byte[]> _seeds = new Dictionary<DateTime, byte[]>();
        private int _nextClaim = 1;

        public List<Station> Stations { get; private set; }
        public List<DelayRepayRequest> Claims { get; } = new List<DelayRepayRequest>();
        public List<EmailModel> Feedback { get; } = new List<EmailModel>();

        /// <summary>Reads the seed file; ticket days and times in it are counted from today.</summary>
        public static TicketStore Load(string path, DateTime now)
        {
            var seed = JsonSerializer.Deserialize<SeedFile>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            var store = new TicketStore { Stations = seed.Stations };
            foreach (var member in seed.Members)
            {
                foreach (var ticket in member.Tickets)
                {
                    ticket.Place(now);
                }
                store._members[member.Email] = member;
            }
            return store;
        }

        public LoginResponse Login(LoginRequest request)
        {
            lock (_lock)
            {
                Member member;
                if (request == null || request.Email == null || !_members.TryGetValue(request.Email.Trim(), out member))
                {
                    return new LoginResponse();
                }
                if (member.Password != request.Password)
                {
                    member.Failures++;
                    return new LoginResponse { RecaptchaRequired = member.Failures >= RecaptchaAfterFailures };
                }
                member.Failures = 0;
                var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
                _sessions[token] = member;
                return new LoginResponse { Token = token, FirstName = member.FirstName };
            }
        }

        public Member Session(string authorization)
        {
            const string Bearer = "Bearer ";
            if (authorization == null || !authorization.StartsWith(Bearer, StringComparison.Ordinal))
            {
                return null;
            }
            Member member;
            lock (_lock)
                return _sessions.TryGetValue(authorization.Substring(Bearer.Length), out member) ? member : null;
        }

        /// <summary>After too many wrong passwords the member's sessions are held until a reCAPTCHA (or a right password).</summary>
        public bool RecaptchaRequired(Member member)
        {
            lock (_lock)
                return member.Failures >= RecaptchaAfterFailures;
        }

        public List<Ticket> Tickets(Member member)
        {
            lock (_lock)
                return member.Tickets.Cast<Ticket>().ToList();
        }

        public SeedResponse Seed(DateTime date)
        {
            lock (_lock)
            {
                byte[] seed;
                if (!_seeds.TryGetValue(date.Date, out seed))
                {
                    seed = RandomNumberGenerator.GetBytes(16);
                    _seeds[date.Date] = seed;
                }
                return new SeedResponse { Date = date.Date, Seed = Convert.ToBase64String(seed) };
            }
        }

        public bool SetDeviceName(Member member, DeviceNameRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.DeviceGuid) || string.IsNullOrWhiteSpace(request.DeviceDescription))
            {
                return false;
            }
            lock (_lock)
                member.Devices[request.DeviceGuid] = request.DeviceDescription.Trim();
            return true;
        }

        /// <summary>
        /// Accepts a claim for a journey on one of the member's tickets that has taken place,
        /// between known stations, delayed long enough, and not claimed before.
        /// </summary>
        public DelayRepayResponse Claim(Member member, DelayRepayRequest request, DateTime now)
        {
            lock (_lock)
            {
                var ticket = member.Tickets.FirstOrDefault(t => t.IssuerRef == request.IssuerRef && t.Direction == request.Direction);
                var valid = ticket != null
                    && request.DelayMinutes >= MinimumDelayMinutes
                    && ticket.TravelDateFrom <= now
                    && Stations.Any(s => s.Code == request.OrigCRS)
                    && Stations.Any(s => s.Code == request.DestCRS)
                    && !Claims.Any(c => c.IssuerRef == request.IssuerRef && c.Direction == request.Direction);
                if (!valid)
                {
                    return new DelayRepayResponse { Success = false };
                }
                Claims.Add(request);
                return new DelayRepayResponse { Success = true, Reference = string.Format("DR{0:D6}", _nextClaim++) };
            }
        }

        public bool AddFeedback(EmailModel email)
        {
            if (email == null || string.IsNullOrWhiteSpace(email.FeedbackText))
            {
                return false;
            }
            lock (_lock)
                Feedback.Add(email);
            return true;
        }

        public class SeedFile
        {
            public List<Member> Members { get; set; }
            public List<Station> Stations { get; set; }
        }

        public class Member
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string FirstName { get; set; }
            public List<SeedTicket> Tickets { get; set; } = new List<SeedTicket>();
            public Dictionary<string, string> Devices { get; } = new Dictionary<string, string>();
            public int Failures { get; set; }
        }

        /// <summary>A ticket of the seed file, its dates given as days and times from today.</summary>
        public class SeedTicket : Ticket
        {
            public int DayOffset { get; set; }
            /// <summary>Departure time "HH:mm", or minutes from now when DepartsInMinutes is set.</summary>
            public string Departure { get; set; }
            public int? DepartsInMinutes { get; set; }
            public int JourneyMinutes { get; set; }
            public int ValidDays { get; set; } = 1;

            public void Place(DateTime now)
            {
                var from = DepartsInMinutes.HasValue
                    ? now.AddMinutes(DepartsInMinutes.Value)
                    : now.Date.AddDays(DayOffset).Add(TimeSpan.Parse(Departure ?? "00:00"));
                from = from.AddSeconds(-from.Second).AddMilliseconds(-from.Millisecond);
                TravelDateFrom = from;
                TravelDateUntil = from.AddMinutes(JourneyMinutes);
                StartDate = from.Date;
                ExpiryDate = from.Date.AddDays(ValidDays - 1);
            }
        }
    }
}
