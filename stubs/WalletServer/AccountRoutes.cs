// The loyalty backend stand-in: sign-in, sign-up, member, profile, settings and logging routes of IWalletAPI.2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet;
using Wallet.Models;
using Wallet.Models.JsonModels;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Scenes.MyBenifits;

namespace WalletServer
{
    public static partial class Program
    {
        static partial void MapAccount(WebApplication app, State state)
        {
            // The user id is the e-mail address; the mobile tab sends the country code and number.
            app.MapPost("/signin", async (HttpRequest request) =>
            {
                var body = await Body<LoginBody>(request);
                var member = state.ByEmail(body?.UserId) ?? state.ByMobile(body?.MobileCountryCode, body?.MobileNumber)
                    ?? state.ByMobile(null, body?.UserId);
                if (member == null)
                {
                    return Fail(400, 1000, "No account was found with these details");
                }
                if (member.Password == null || member.Password != body.Password)
                {
                    return Fail(400, 1001, "The password is incorrect");
                }
                if (member.Status == "LOCKED")
                {
                    return Fail(400, 1004, "This account is locked");
                }
                return SignedIn(state, member);
            });

            app.MapPost("/fbsignin", async (HttpRequest request) =>
            {
                var token = (await Body<LoginWithFacebookBody>(request))?.FacebookToken;
                var member = string.IsNullOrEmpty(token) ? null : state.Members.FirstOrDefault(m => m.FacebookToken == token);
                return member == null ? Fail(400, 1000, "No account is linked to this Facebook login") : SignedIn(state, member);
            });

            app.MapPost("/external-signin", async (HttpRequest request) =>
            {
                var subject = Subject((await Body<LoginWithOpenIdBody>(request))?.Token);
                var member = subject == null ? null : state.Members.FirstOrDefault(m => m.OpenIdToken == subject);
                return member == null ? Fail(400, 1000, "No account is linked to this Apple ID") : SignedIn(state, member);
            });

            app.MapPost("/signup", async (HttpRequest request) => SignUp(state, await Body<SignupBody>(request), false, null));

            app.MapPost("/fbsignup", async (HttpRequest request) => SignUp(state, await Body<SignupBody>(request), false, null));

            // SignupBody sends contactPreferences as a list, CustomSignupBody as one object.
            // The confirmation e-mail of a member who chose no password links to the page that sets one.
            app.MapPost("/customize/signup", async (HttpRequest request, bool? assignAllChannels, bool? includeSendEmail) =>
            {
                var body = await AnySignupBody(request);
                int before = state.Members.Count;
                var result = SignUp(state, body, assignAllChannels == true, null);
                var member = state.Members.Count > before ? state.Members.Last() : null;
                if (includeSendEmail == true && member?.Email != null && string.IsNullOrEmpty(member.Password))
                {
                    state.Info("Confirmation e-mail to {0}: {1}", member.Email, ResetLink(state, member, request));
                }
                return result;
            });

            app.MapPost("/customize/fbsignup", async (HttpRequest request) => SignUp(state, await AnySignupBody(request), false, null));

            app.MapPost("/customize/external-signup", async (HttpRequest request, bool? assignAllChannels) =>
            {
                var body = await Body<ExternalSignupBody>(request);
                var subject = Subject(body?.Token);
                return subject == null ? Fail(400, 3, "Invalid identity token") : SignUp(state, body, assignAllChannels == true, subject);
            });

            // GetMemberInfo and GetMemberInfoAutoLogin post the same fields.
            app.MapPost("/MemberInfo", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                return member == null ? TokenExpired() : Json(MemberInfo(state, member));
            });

            app.MapPost("/MemberPoints", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                return member == null ? TokenExpired() : Json(new GetMembershipSummaryResponse { MembershipSummary = Membership(state, member) });
            });

            app.MapPost("/StoredValueAccount", async (HttpRequest request) =>
            {
                var body = await Body<StoredValueAccountBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var account = member.StoredValueAccounts.FirstOrDefault(a => a.AccountNumber == body.AccountNumber);
                return account == null ? Fail(404, 1000, "Account not found") : Json(account);
            });

            app.MapPost("/MemberBenefits/{type}", async (string type, HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                return member == null ? TokenExpired() : Json(member.Benefits.ToObject<List<BenifitModel>>());
            });

            // Read as ProfileInfoResponse and as CustomizeProfileResponse, whose contactPreferences
            // differ, so this one leaves them out.
            app.MapPost("/getProfileDetails", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetProfileBody>(request))?.ProfileToken);
                return member == null ? TokenExpired() : Json(Profile<ProfileResponse>(member));
            });

            app.MapPost("/customize/profile", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetProfileBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var profile = Profile<ProfileInfoResponse>(member);
                profile.ContactPreferences = member.ContactPreferences.Select(p => new Interest { Code = p.Key, Value = p.Value, Checked = p.Value == "true" }).ToList();
                return Json(profile);
            });

            app.MapPut("/customize/profile", async (HttpRequest request) => await UpdateProfile(state, request));

            app.MapPost("/saveProfileDetails", async (HttpRequest request) => await UpdateProfile(state, request));

            app.MapPut("/profile/contact-preference", async (HttpRequest request) =>
            {
                var body = await Body<SubmitContactPrefBody>(request);
                var member = state.Members.FirstOrDefault(m => m.CustomerNumber == body?.CustomerNumber);
                if (member == null)
                {
                    return Fail(404, 1000, "Member not found");
                }
                lock (state.Lock)
                {
                    foreach (var preference in body.ContactPreferences ?? new List<CodeVal>())
                    {
                        // The app sends each channel as "Y" or "N".
                        member.ContactPreferences[preference.Code] = preference.Value == "Y" ? "true" : "false";
                    }
                }
                return Results.Ok();
            });

            app.MapPost("/news-listing/{newsID}", (string newsID) =>
                Json(state.Seed["newsListing"]?[newsID]?.ToObject<List<CarouselImage>>() ?? new List<CarouselImage>()));

            app.MapPost("/addMediaInteraction", async (HttpRequest request) =>
            {
                var body = await Body<TrackingActionBody>(request);
                if (body?.Actions == null)
                {
                    return Json(false);
                }
                lock (state.Lock)
                {
                    foreach (var action in body.Actions)
                    {
                        state.TrackedActions.Add(JObject.FromObject(new { body.CustomerNumber, body.DeviceId, body.MediaCode, action.ActionCode, action.ActionDateTime, action.InteractionData }));
                    }
                }
                state.Info("Tracked {0} from {1}", string.Join(",", body.Actions.Select(a => a.ActionCode)), body.CustomerNumber ?? "guest");
                return Json(true);
            });

            app.MapPost("/mobile/logging", async (HttpRequest request) =>
            {
                var reports = await Body<List<ExceptionReportModel>>(request) ?? new List<ExceptionReportModel>();
                lock (state.Lock)
                {
                    state.ExceptionLogs.AddRange(reports.Select(r => JObject.FromObject(r, JsonSerializer.Create(JsonSettings))));
                }
                foreach (var report in reports)
                {
                    state.Info("Exception report: {0}\n{1}", report.ExceptionMessage, report.StackTrace);
                }
                return Results.Ok();
            });
        }

        static IResult SignedIn(State state, Member member)
        {
            string token;
            lock (state.Lock)
            {
                token = state.NewToken(member);
            }
            return Json(new LoginResponse
            {
                CustomerNumber = member.CustomerNumber,
                MemberNumber = member.MemberNumber,
                Token = token,
                ExpiryDate = DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                NeedPasswordChange = member.NeedPasswordChange
            });
        }

        static async System.Threading.Tasks.Task<BaseSignupBody> AnySignupBody(HttpRequest request)
        {
            var body = await Body<JObject>(request);
            if (body == null)
            {
                return null;
            }
            var serializer = JsonSerializer.Create(JsonSettings);
            return body["contactPreferences"] is JObject ? (BaseSignupBody)body.ToObject<CustomSignupBody>(serializer) : body.ToObject<SignupBody>(serializer);
        }

        /// <summary>
        /// A new e-mail address and mobile number make a new member, signed in at once.
        /// </summary>
        static IResult SignUp(State state, BaseSignupBody body, bool assignAllChannels, string openIdSubject)
        {
            if (body == null || (string.IsNullOrWhiteSpace(body.Email) && string.IsNullOrWhiteSpace(body.Mobile)))
            {
                return Fail(400, 1, "An e-mail address or mobile number is required");
            }
            Member member;
            lock (state.Lock)
            {
                if (state.ByEmail(body.Email) != null || state.ByMobile(body.MobileCountryCode, body.Mobile) != null)
                {
                    return Fail(400, 1, "An account with this e-mail address or mobile number already exists");
                }
                member = state.AddMember(body.Email?.Trim(), body.MobileCountryCode, body.Mobile, body.Password);
                member.Title = body.Title;
                member.FirstName = body.FirstName;
                member.LastName = body.LastName;
                member.Ic = body.Ic;
                member.Dob = body.Dob;
                member.GenderCode = body.GenderCode;
                member.NationalityCode = body.NationalityCode;
                member.StateCode = body.StateCode;
                member.CountryOfResidence = body.Country;
                member.Address1 = body.Address1;
                member.Address2 = body.Address2;
                member.Address3 = body.Address3;
                member.Address4 = body.Address4;
                member.PostalCode = body.PostalCode;
                member.LanguagePreference = body.LanguagePreference;
                member.JoinLocationCode = body.JoinLocation ?? body.LocationCode;
                member.FacebookToken = body.FacebookToken;
                member.OpenIdToken = openIdSubject;
                member.ContactConsent = true;
                foreach (var channel in new[] { "call", "email", "mail", "sms" })
                {
                    member.ContactPreferences[channel] = assignAllChannels ? "true" : "false";
                }
                var list = (body as SignupBody)?.ContactPreferences;
                foreach (var preference in list ?? new List<Interest>())
                {
                    member.ContactPreferences[preference.Code] = preference.Checked == true || preference.Value == "true" ? "true" : "false";
                }
                var custom = (body as CustomSignupBody)?.ContactPreferences;
                if (custom != null)
                {
                    member.ContactPreferences["call"] = custom.call ? "true" : "false";
                    member.ContactPreferences["email"] = custom.email ? "true" : "false";
                    member.ContactPreferences["mail"] = custom.mail ? "true" : "false";
                    member.ContactPreferences["sms"] = custom.sms ? "true" : "false";
                }
            }
            state.Info("New member {0} ({1})", member.MemberNumber, member.Email ?? member.Mobile);
            return SignedIn(state, member);
        }

        static T Profile<T>(Member member) where T : ProfileResponse, new()
        {
            return new T
            {
                CustomerNumber = member.CustomerNumber, Title = member.Title, FirstName = member.FirstName, LastName = member.LastName,
                Ic = member.Ic, Email = member.Email, GenderCode = member.GenderCode, StateCode = member.StateCode,
                MobileNumber = member.Mobile, MobileCountryCode = member.MobileCountryCode, CountryOfResidence = member.CountryOfResidence,
                Dob = member.Dob, Address1 = member.Address1, Address2 = member.Address2, Address3 = member.Address3, Address4 = member.Address4,
                PostalCode = member.PostalCode, LanguagePreference = member.LanguagePreference
            };
        }

        /// <summary>
        /// UpdateProfileBody and UpdateCustomizeProfileBody both send "profile"; the fields sent
        /// replace the stored ones, and contactPreferences comes as a list or as one object.
        /// </summary>
        static async System.Threading.Tasks.Task<IResult> UpdateProfile(State state, HttpRequest request)
        {
            var body = await Body<JObject>(request);
            var member = state.ByToken((string)body?["profileToken"]);
            if (member == null)
            {
                return TokenExpired();
            }
            var json = body["profile"] as JObject ?? new JObject();
            var preferences = json["contactPreferences"];
            json.Remove("contactPreferences");
            var profile = json.ToObject<ProfileResponse>(JsonSerializer.Create(JsonSettings));
            lock (state.Lock)
            {
                if (!string.IsNullOrWhiteSpace(profile.Email) && profile.Email != member.Email && state.ByEmail(profile.Email) != null)
                {
                    return Fail(400, 1, "This e-mail address belongs to another account");
                }
                member.Title = json["title"] != null ? profile.Title : member.Title;
                member.FirstName = json["firstName"] != null ? profile.FirstName : member.FirstName;
                member.LastName = json["lastName"] != null ? profile.LastName : member.LastName;
                member.Ic = json["ic"] != null ? profile.Ic : member.Ic;
                member.Email = json["email"] != null ? profile.Email : member.Email;
                member.GenderCode = json["genderCode"] != null ? profile.GenderCode : member.GenderCode;
                member.StateCode = json["stateCode"] != null ? profile.StateCode : member.StateCode;
                member.Mobile = json["mobileNumber"] != null ? profile.MobileNumber : member.Mobile;
                member.MobileCountryCode = json["mobileCountryCode"] != null ? profile.MobileCountryCode : member.MobileCountryCode;
                member.CountryOfResidence = json["countryOfResidence"] != null ? profile.CountryOfResidence : member.CountryOfResidence;
                member.Dob = json["dob"] != null ? profile.Dob : member.Dob;
                member.Address1 = json["address1"] != null ? profile.Address1 : member.Address1;
                member.Address2 = json["address2"] != null ? profile.Address2 : member.Address2;
                member.Address3 = json["address3"] != null ? profile.Address3 : member.Address3;
                member.Address4 = json["address4"] != null ? profile.Address4 : member.Address4;
                member.PostalCode = json["postalCode"] != null ? profile.PostalCode : member.PostalCode;
                member.LanguagePreference = json["languagePreference"] != null ? profile.LanguagePreference : member.LanguagePreference;
                if (preferences is JArray)
                {
                    foreach (var preference in preferences.ToObject<List<Interest>>())
                    {
                        member.ContactPreferences[preference.Code] = preference.Checked == true || preference.Value == "true" ? "true" : "false";
                    }
                }
                else if (preferences is JObject)
                {
                    foreach (var channel in (JObject)preferences)
                    {
                        member.ContactPreferences[channel.Key] = (bool?)channel.Value == true ? "true" : "false";
                    }
                }
            }
            return Results.Ok();
        }

        static MembershipSummary Membership(State state, Member member)
        {
            var active = member.Vouchers.Where(v => v.Status == VoucherType.Active && !Expired(v)).ToList();
            var summary = new JObject
            {
                ["accountSummary"] = new JObject { ["name"] = "Points", ["balance"] = member.Points },
                ["chanceSummary"] = new JObject { ["name"] = "Chances", ["balance"] = 0 },
                ["pointsExpiry"] = JArray.FromObject(member.PointExpiries, JsonSerializer.Create(JsonSettings)),
                ["pointsHistory"] = JArray.FromObject(member.PointsHistory, JsonSerializer.Create(JsonSettings)),
                ["type"] = member.Type,
                ["tier"] = member.Tier,
                ["memberNo"] = member.MemberNumber,
                ["validFrom"] = member.JoinDate,
                ["expiryDate"] = member.ExpiryDate,
                ["status"] = member.Status,
                ["joinLocationCode"] = member.JoinLocationCode,
                ["joinLocationName"] = member.JoinLocationName,
                ["voucherSummary"] = new JObject
                {
                    ["activeRecords"] = active.Count,
                    ["activeEarliestExpiry"] = active.Select(v => v.ExpiryDate).Where(d => d.HasValue).DefaultIfEmpty(DateTime.UtcNow.Date.AddYears(1)).Min()
                }
            };
            return summary.ToObject<MembershipSummary>(JsonSerializer.Create(JsonSettings));
        }

        /// <summary>
        /// The member's summary, benefits, stored-value accounts and running vouchers.
        /// </summary>
        static MemberInfoResponse MemberInfo(State state, Member member)
        {
            var info = new MemberInfoResponse
            {
                ProfileSummary = new ProfileSummary
                {
                    CustomerNumber = member.CustomerNumber, Title = member.Title, FirstName = member.FirstName, LastName = member.LastName,
                    Ic = member.Ic, Dob = member.Dob, JoinDate = member.JoinDate, Mobile = member.Mobile, MobileCountryCode = member.MobileCountryCode,
                    Email = member.Email, GenderCode = member.GenderCode, NationalityCode = member.NationalityCode
                },
                MembershipSummary = Membership(state, member),
                BenefitList = member.Benefits.ToObject<List<BenifitModel>>(),
                BenefitMiniCardsList = new List<BenifitModel>(),
                MemberStoredValueAccounts = member.StoredValueAccounts
                    .Select(a => new MemberStoredValueAccount { Name = a.Name, Amount = a.Amount, Currency = a.Currency, AccountNumber = a.AccountNumber }).ToList()
            };
            lock (state.Lock)
            {
                info.MemberVouchers = member.Vouchers.Where(v => v.Status == VoucherType.Active && !Expired(v)).ToList();
            }
            return info;
        }

        /// <summary>
        /// The subject claim of an identity token: the Apple ID the account is linked to.
        /// </summary>
        static string Subject(string token)
        {
            return (string)Claims(token)?["sub"];
        }
    }
}
