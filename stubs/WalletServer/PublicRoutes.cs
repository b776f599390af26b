// The loyalty backend stand-in: routes of IWalletAPI.2 for passwords, stores, news, messages, receipts and content.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet;
using Wallet.Models;
using Wallet.Models.Network;
using Wallet.Models.Network.Requests;
using Wallet.Models.Network.Responses;
using Wallet.Models.Settings;

namespace WalletServer
{
    public static partial class Program
    {
        static void MapPublic(WebApplication app, State state)
        {
            // The base URL the app goes on with: this server.
            app.MapGet("/setting/mobile-url", (HttpRequest request) =>
                Json(new UrlConfig { Url = BaseUrl(request), RequestTimeOut = (int?)state.Seed["requestTimeOut"] ?? 30 }));

            // The e-mail claim of the Apple identity token.
            app.MapPost("/apple/payload", async (HttpRequest request) =>
            {
                var body = await Body<ApplePayloadBody>(request);
                var claims = Claims(body?.ID_Token);
                return claims == null ? Fail(400, 1000, "Invalid identity token") : Json(new ApplePayloadResponse { Email = (string)claims["email"] });
            });

            app.MapPost("/forgotPassword", async (HttpRequest request) =>
            {
                var body = await Body<ForgotPasswordBody>(request);
                var member = state.ByEmail(body?.EmailAddress) ?? state.ByMobile(body?.MobileNumberCountryCode, body?.MobileNumber);
                return member == null ? Fail(400, 1000, "No account was found with these details") : Json(NewPassword(state, member));
            });

            app.MapPost("/customize/send-email-verification-code", async (HttpRequest request) =>
            {
                var body = await Body<ForgotPasswordV2Body>(request);
                var member = state.ByEmail(body?.Email);
                if (member == null)
                {
                    return Fail(400, 1000, "No account was found with this e-mail address");
                }
                // The e-mail links to the page that sets the new password, as the code's link does.
                state.Info("Password link for {0} by email: {1}", member.CustomerNumber, ResetLink(state, member, request));
                return Json(true);
            });

            app.MapPost("/customize/send-mobile-verification-code", async (HttpRequest request) =>
            {
                var body = await Body<ForgotPasswordV2Body>(request);
                var member = state.ByMobile(body?.MobileCountryCode, body?.MobileNumber);
                return member == null ? Fail(400, 1000, "No account was found with this mobile number") : Json(IssueCode(state, member, "mobile"));
            });

            // A right code gives a one-time link to the page that sets the new password.
            app.MapPost("/customize/validate-mobile-verification-code", async (HttpRequest request) =>
            {
                var body = await Body<ValidateMobileVerificationCodeBody>(request);
                var member = state.ByMobile(body?.MobileCountryCode, body?.MobileNumber);
                lock (state.Lock)
                {
                    string code;
                    if (member == null || !state.VerificationCodes.TryGetValue(member.CustomerNumber, out code) || code != body.VerificationCode?.Trim())
                    {
                        return Fail(400, 1, "The verification code is incorrect");
                    }
                    state.VerificationCodes.Remove(member.CustomerNumber);
                    return Json(new ValidateMobileVerificationCodeResponse { isSuccess = true, VerifyLink = ResetLink(state, member, request) });
                }
            });

            app.MapGet("/reset-password", (string ticket) =>
                state.ResetTickets.ContainsKey(ticket ?? "")
                    ? Results.Content("<html><body><form method=\"post\"><input type=\"hidden\" name=\"ticket\" value=\"" + ticket + "\"/>"
                        + "<input type=\"password\" name=\"password\"/><button type=\"submit\">Set password</button></form></body></html>", "text/html")
                    : Results.NotFound());

            app.MapPost("/reset-password", async (HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                lock (state.Lock)
                {
                    Member member;
                    if (!state.ResetTickets.TryGetValue(form["ticket"].ToString(), out member) || string.IsNullOrEmpty(form["password"]))
                    {
                        return Results.BadRequest();
                    }
                    state.ResetTickets.Remove(form["ticket"].ToString());
                    member.Password = form["password"];
                    // The app's web view goes back to login on any message from the page.
                    return Results.Content("<html><body>Your password has been changed."
                        + "<script>if (window.invokeCSharpAction) invokeCSharpAction('done');</script></body></html>", "text/html");
                }
            });

            app.MapPost("/changePassword", async (HttpRequest request) =>
            {
                var body = await Body<ChangePasswordBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    // A wrong current password is refused as the login refuses it: the profile
                    // form stops its save only on an error answer.
                    if (member.Password != body.OldPassword)
                    {
                        return Fail(400, 1001, "The current password is incorrect");
                    }
                    if (string.IsNullOrEmpty(body.Password))
                    {
                        return Json(false);
                    }
                    member.Password = body.Password;
                    member.NeedPasswordChange = false;
                    return Json(true);
                }
            });

            // A fresh one-time code for the back of the membership card.
            app.MapPost("/MemberOTCIdentifier", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetMemberIdentifierBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    var code = member.MemberNumber + "-" + state.NewCode(6);
                    state.OneTimeCodes[member.CustomerNumber] = code;
                    return Json(new MemberOTCIdentifierResponse { Code = code });
                }
            });

            app.MapPost("/pre-signin", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var minAge = (int?)state.Seed["minAgeRestriction"] ?? 0;
                return Json(new PreSignResponse { RequireAgreeContactConsent = !member.ContactConsent, RequireUpdateDOB = minAge > 0 && member.Dob == null, MinAgeRestriction = minAge });
            });

            // Accepting the contact consent, with a birth date where the minimum age asks for one,
            // lets the member in.
            app.MapPost("/post-signin", async (HttpRequest request) =>
            {
                var body = await Body<UpdateContactConsentBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var minAge = (int?)state.Seed["minAgeRestriction"] ?? 0;
                var dob = body.Dob ?? member.Dob;
                if (minAge > 0 && (dob == null || dob.Value.AddYears(minAge) > DateTime.UtcNow))
                {
                    return Fail(400, 3, "Members must be at least " + minAge + " years old");
                }
                lock (state.Lock)
                {
                    member.ContactConsent = true;
                    member.Dob = dob;
                }
                return Results.Ok();
            });

            app.MapPost("/profile/invite-friend-content", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var content = state.Section<InviteFriendContentResponse>("inviteFriend") ?? new InviteFriendContentResponse();
                content.PersonalCode = member.ReferralCode;
                return Json(content);
            });

            // An existing member by e-mail, mobile or member number; error 1000 for a new one.
            app.MapPost("/customize/profile-info", async (HttpRequest request) =>
            {
                var body = await Body<CheckProfileInfoBody>(request);
                var member = state.ByEmail(body?.Email) ?? state.ByMobile(body?.MobileCountryCode, body?.MobileNumber)
                    ?? (string.IsNullOrEmpty(body?.MemberNumber) ? null : state.ByMemberNumber(body.MemberNumber));
                if (member == null)
                {
                    return Fail(400, 1000, "Member not found");
                }
                return Json(new CheckProfileInfoResponse { CustomerNumber = member.CustomerNumber, EmailAddress = member.Email, MobileNumber = member.Mobile });
            });

            // Stock of a product code in each store, nearest first to the member's join store.
            app.MapPost("/getStockBalance", async (HttpRequest request) =>
            {
                var body = await Body<ScanForSizeBody>(request);
                var stock = state.Section<List<StockBalance>>("stock") ?? new List<StockBalance>();
                var found = stock.Where(s => string.Equals(s.BarCode, body?.Barcode?.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                if (found.Count == 0)
                {
                    return Fail(404, 1000, "Product not found");
                }
                return Json(new ScanForSizeResponse { CustommerID = body.CustomerNumber, StockBalances = found, StockUpdateTime = DateTime.UtcNow });
            });

            app.MapPost("/getBrands", () =>
                Json((state.Section<List<BrandInfo>>("brands") ?? new List<BrandInfo>()).Where(b => b.Active).ToList()));

            app.MapPost("/getBrandDetails", async (HttpRequest request) =>
            {
                var body = await Body<BrandDetailBody>(request);
                return Json(state.Seed["brandDetails"]?[body?.BrandCode ?? ""]?.ToObject<List<BrandDetailResponse>>() ?? new List<BrandDetailResponse>());
            });

            app.MapPost("/getStoreLocatorDetails", async (HttpRequest request) =>
            {
                var body = await Body<GetStoreDetailBody>(request);
                var brand = (state.Section<List<BrandInfo>>("brands") ?? new List<BrandInfo>()).FirstOrDefault(b => b.BrandCode == body?.BrandCode);
                return Json(new GetStoreDetailResponse
                {
                    BrandName = brand?.BrandName,
                    StoreItemModels = Stores(state).Where(s => s.BrandCode == body?.BrandCode).Select(s => s.Item).ToList()
                });
            });

            // Keyword and brand filter, nearest first; a position of -100,-100 means none is known.
            app.MapPost("/searchStoreLocator", async (HttpRequest request) =>
            {
                var body = await Body<SearchLocatorBody>(request) ?? new SearchLocatorBody();
                var keyword = body.SearchValue?.Trim() ?? "";
                var hasPosition = Math.Abs(body.Latitude) <= 90 && Math.Abs(body.Longitude) <= 180;
                var stores = Stores(state)
                    .Where(s => string.IsNullOrEmpty(body.BrandCode) || string.Equals(body.BrandCode, "All", StringComparison.OrdinalIgnoreCase) || s.BrandCode == body.BrandCode)
                    .Where(s => keyword.Length == 0
                        || (s.Item.StoreName?.Text ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
                        || (s.Item.Address?.Text ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0
                        || (s.Item.BrandName ?? "").IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(s => s.Item)
                    .ToList();
                foreach (var store in stores)
                {
                    store.Distance = hasPosition ? DistanceKm(body.Latitude, body.Longitude, store.Position) : (double?)null;
                }
                return Json(stores.OrderBy(s => s.Distance ?? double.MaxValue).ThenBy(s => s.StoreName?.Text).ToList());
            });

            app.MapGet("/store-locator/{storeCode}", (string storeCode) =>
            {
                var store = Stores(state).FirstOrDefault(s => string.Equals(s.Code, storeCode, StringComparison.OrdinalIgnoreCase));
                // An unknown store is an empty answer: the app then leaves the store list shown.
                return Json(store?.Item);
            });

            // Each surprise code counts once per member and adds its points.
            app.MapPost("/scanForSurprises", async (HttpRequest request) =>
            {
                var body = await Body<ScanForSubpriseBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var surprise = state.Seed["surprises"]?.FirstOrDefault(s => (string)s["code"] == body.ScannedQRCode?.Trim());
                lock (state.Lock)
                {
                    if (surprise == null)
                    {
                        return Fail(400, 1, "This code is not recognised");
                    }
                    if (member.ScannedSurprises.Contains((string)surprise["code"]))
                    {
                        return Fail(400, 1, "This code has already been used");
                    }
                    member.ScannedSurprises.Add((string)surprise["code"]);
                    member.Points += (double?)surprise["points"] ?? 0;
                    return Json(new ScanForSurpriseResponse { Success = true });
                }
            });

            app.MapPost("/customize/member/additional-points", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetAdditionalPointBody>(request))?.ProfileToken);
                return member == null ? TokenExpired() : Json(member.AdditionalPoints);
            });

            app.MapPost("/getMemberTransactions", async (HttpRequest request) =>
            {
                var body = await Body<MemberTransactionBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var list = member.Transactions.OrderByDescending(t => t.Date).ToList();
                for (var i = 0; i < list.Count; i++)
                {
                    list[i].Index = i;
                }
                return Json(list);
            });

            app.MapPost("/transaction/sku-items", async (HttpRequest request) =>
            {
                var body = await Body<SkuItemBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                List<SkuItemResponse> items;
                return Json(member.SkuItems.TryGetValue(body.ReceiptNo ?? "", out items) ? items : new List<SkuItemResponse>());
            });

            app.MapGet("/setting/media-transactions", () =>
                Json(state.Section<List<MobileTransactionSetting>>("mediaTransactions") ?? new List<MobileTransactionSetting>()));

            app.MapGet("/getHomePage", () => Json(News(state, n => (bool?)n["home"] == true)));

            app.MapPost("/getNewsPromotion", async (HttpRequest request) =>
            {
                var brandCode = (await Body<NewsAndPromotionBody>(request))?.BrandCode;
                var all = string.IsNullOrEmpty(brandCode) || string.Equals(brandCode, "All", StringComparison.OrdinalIgnoreCase);
                return Json(News(state, n => all || (string)n["brandCode"] == brandCode));
            });

            app.MapGet("/getMobileExclusivePage", () => Json(News(state, n => (bool?)n["mobileExclusive"] == true)));

            app.MapPost("/getPushMessages", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetMessagesBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    return Json(new GetMessagesResponse { Messages = member.Messages.OrderByDescending(m => m.SendDate).ToList() });
                }
            });

            // The header's badge: how many of the member's messages are still unread.
            app.MapPost("/push-message/unread-count", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetMessagesBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    return Json(new NumberUnreadMsgResponse { Count = member.Messages.Count(m => !m.IsRead) });
                }
            });

            app.MapPost("/push-message/unread-check", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetMessagesBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    return Json(member.Messages.Any(m => !m.IsRead));
                }
            });

            app.MapPut("/ReadMessage", async (HttpRequest request) =>
            {
                var id = (await Body<ReadMessageBody>(request))?.ID;
                lock (state.Lock)
                {
                    var message = state.Members.SelectMany(m => m.Messages).FirstOrDefault(m => m.ID == id);
                    if (message == null)
                    {
                        return Fail(404, 1000, "Message not found");
                    }
                    message.IsRead = true;
                    return Results.Ok();
                }
            });

            app.MapGet("/profile/utilize-reward-code", () =>
                Json(state.Section<UtilizeRewardCodeResponse>("utilizeRewardCode") ?? new UtilizeRewardCodeResponse()));

            app.MapGet("/getMembershipDetailAndFaqContent", () =>
                Json(state.Section<GetMembershipDetailAndFaqContentResponse>("membershipContent") ?? new GetMembershipDetailAndFaqContentResponse()));

            app.MapPost("/embed-cms-content/{menuID}", (string menuID) =>
            {
                var html = (string)state.Seed["htmlContent"]?[menuID];
                // No content is an empty answer, for which the page says it has no content.
                return Json(html == null ? null : new HtmlContentResponse { Content = html });
            });

            // The page of a custom menu, as plain text, for the signed-in member when there is one.
            app.MapPost("/embed-page/Menu/url/{menuID}", async (string menuID, HttpRequest request) =>
            {
                var body = await Body<GetURLBody>(request);
                var url = (string)state.Seed["menuUrls"]?[menuID];
                if (url == null)
                {
                    // No page is an empty answer: the app opens the menu's own address.
                    return Results.Text("");
                }
                var member = state.ByToken(body?.ProfileToken);
                if (member != null)
                {
                    url += (url.Contains("?") ? "&" : "?") + "customerNumber=" + Uri.EscapeDataString(member.CustomerNumber);
                }
                return Results.Text(url);
            });

            app.MapGet("/theme/{themeVersion}", (string themeVersion) =>
            {
                var theme = state.Seed["themes"]?[themeVersion];
                return theme == null ? Fail(404, 1000, "Unknown theme") : Json(theme.ToObject<ThemeResponse>());
            });

            // The settings, config, sign-up content and feedback form are served as the seed
            // writes them in the shape of MobileSetting, InitialData, SignUpContentResponse,
            // CYLEBEXSignUpContentResponse and DynamicForm: their getters read the phone's settings.
            app.MapGet("/getSettings", () => Json(state.Seed["settings"] ?? new JObject()));

            // The config's menus ("menuItems" before login, "MenuItemAfterLogin") are those of /access-menu-items.
            app.MapGet("/game/{file}", (string file) =>
            {
                var path = Path.Combine(AppContext.BaseDirectory, "game", Path.GetFileName(file));
                return File.Exists(path) ? Results.File(path, "image/png") : Fail(404, 1000, "No such picture");
            });

            app.MapGet("/setting/mobile-config", (HttpRequest request) =>
            {
                var config = (JObject)(state.Seed["mobileConfig"]?.DeepClone() ?? new JObject());
                var appConfig = config["AppConfig"] as JObject ?? new JObject();
                appConfig["menuItems"] = JArray.FromObject(Menu(state, false), JsonSerializer.Create(JsonSettings));
                appConfig["MenuItemAfterLogin"] = JArray.FromObject(Menu(state, true), JsonSerializer.Create(JsonSettings));
                // The wheel's piece pictures are served here; the seed names them by path.
                foreach (var pie in appConfig["gameSetting"]?["Pies"] ?? new JArray())
                {
                    if (((string)pie["ImageLink"])?.StartsWith("/") == true)
                    {
                        pie["ImageLink"] = BaseUrl(request) + (string)pie["ImageLink"];
                    }
                }
                // Sign in with Apple opens in a web view: the seed names the page by path.
                if (((string)appConfig["externalLoginType"]?["appleUrl"])?.StartsWith("/") == true)
                {
                    appConfig["externalLoginType"]["appleUrl"] = BaseUrl(request) + (string)appConfig["externalLoginType"]["appleUrl"];
                }
                config["AppConfig"] = appConfig;
                return Json(config);
            });

            // The Apple sign-in stand-in: no Apple ID signs in here, so it never calls back with a token.
            app.MapGet("/apple/signin", () => Results.Content("<html><body>Sign in with Apple is not available.</body></html>", "text/html"));

            app.MapGet("/getSignUpFormContent", () => Json(state.Seed["signUpContent"] ?? new JObject()));

            app.MapGet("/customize/signup-content", () => Json(state.Seed["cylebexSignUpContent"] ?? new JObject()));

            app.MapGet("/setting/feedbacks", () => Json(state.Seed["feedbackForm"] ?? new JArray()));

            app.MapPost("/feedback/submit", async (HttpRequest request) =>
            {
                var fields = await Body<List<SubmitFeedbackField>>(request);
                if (fields == null || fields.Count == 0)
                {
                    return Fail(400, 1, "The feedback is empty");
                }
                lock (state.Lock)
                {
                    state.Feedback.Add(fields);
                }
                state.Info("Feedback: {0}", string.Join("; ", fields.Select(f => f.ItemCode + "=" + f.ItemValue)));
                return Results.Ok();
            });

            // A photographed receipt waits for review.
            app.MapPost("/member/scan-receipt", async (HttpRequest request) =>
            {
                var body = await Body<UploadReceiptBody>(request);
                var member = state.ByToken(body?.UserToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                if (string.IsNullOrEmpty(body.ImageData))
                {
                    return Fail(400, 1, "The receipt image is empty");
                }
                var receipt = AddReceipt(state, member, body, null);
                return Json(new UploadReceiptResponse { ReceiptName = receipt.ImageName, ReceiptStatus = receipt.ReceiptStatus });
            });

            // A receipt QR code holds "store code;receipt number;dd/MM/yyyy HH:mm:ss;amount", as the
            // app's scanner checks it; each receipt number counts once.
            app.MapPost("/member/scan-receipt-qrcode", async (HttpRequest request) =>
            {
                var body = await Body<UploadReceiptBody>(request);
                var member = state.ByToken(body?.UserToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var parts = (body.ImageData ?? "").Split(';');
                if (parts.Length != 4 || string.IsNullOrWhiteSpace(parts[1]))
                {
                    return Fail(400, 1, "The QR code is not a receipt");
                }
                lock (state.Lock)
                {
                    if (state.Members.Any(m => m.Receipts.Any(r => r.ReceiptNo == parts[1].Trim())))
                    {
                        return Fail(400, 1, "This receipt has already been submitted");
                    }
                }
                var receipt = AddReceipt(state, member, body, parts);
                return Json(new UploadReceiptResponse { ReceiptName = receipt.ImageName, ReceiptStatus = receipt.ReceiptStatus });
            });

            app.MapPost("/member/receipts", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetReceiptsBody>(request))?.UserToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    // The list leaves the image out; /member/receipt/image gives it.
                    return Json(member.Receipts.OrderByDescending(r => r.ReceiptCaptureDate).Select(r => new ReceiptResponse
                    {
                        ImageName = r.ImageName, ImageLocation = r.ImageLocation, MemberNumber = r.MemberNumber, ReceiptNo = r.ReceiptNo,
                        Amount = r.Amount, TransactionDate = r.TransactionDate, ReceiptCaptureDate = r.ReceiptCaptureDate,
                        ReceiptStatus = r.ReceiptStatus, QualifiedStatus = r.QualifiedStatus, Comment = r.Comment
                    }).ToList());
                }
            });

            app.MapPost("/member/receipt/image", async (HttpRequest request) =>
            {
                var body = await Body<GetReceiptImageBody>(request);
                var receipt = state.ByMemberNumber(body?.MemberNumber)?.Receipts.FirstOrDefault(r => r.ImageName == body.ImageName);
                return receipt == null ? Fail(404, 1000, "Receipt not found") : Results.Text(receipt.ImageData ?? "");
            });
        }

        /// <summary>
        /// The claims of an identity token (a JWT); the signature is the identity provider's to check.
        /// </summary>
        static JObject Claims(string token)
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length < 2)
            {
                return null;
            }
            try
            {
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A one-time link to the page that sets the member's password.
        /// </summary>
        static string ResetLink(State state, Member member, HttpRequest request)
        {
            var ticket = Guid.NewGuid().ToString("N");
            lock (state.Lock)
            {
                state.ResetTickets[ticket] = member;
            }
            return BaseUrl(request) + "/reset-password?ticket=" + ticket;
        }

        /// <summary>
        /// The old flow's e-mail holds a new password, with which the member logs in.
        /// </summary>
        static bool NewPassword(State state, Member member)
        {
            var password = "Pw" + state.NewCode(6);
            lock (state.Lock)
            {
                member.Password = password;
            }
            state.Info("New password for {0} by email: {1}", member.CustomerNumber, password);
            return true;
        }

        static bool IssueCode(State state, Member member, string channel)
        {
            var code = state.NewCode(6);
            lock (state.Lock)
            {
                state.VerificationCodes[member.CustomerNumber] = code;
            }
            // Sending the code is the mail and SMS service's job; the stand-in prints it.
            state.Info("Verification code for {0} by {1}: {2}", member.CustomerNumber, channel, code);
            return true;
        }

        static ReceiptResponse AddReceipt(State state, Member member, UploadReceiptBody body, string[] qr)
        {
            var now = DateTime.UtcNow;
            var receipt = new ReceiptResponse
            {
                ImageName = member.MemberNumber + "_" + now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture),
                MemberNumber = member.MemberNumber,
                ImageData = qr == null ? body.ImageData : null,
                ReceiptCaptureDate = now,
                ReceiptStatus = "Pending",
                QualifiedStatus = "Pending",
                Comment = body.DeviceName
            };
            if (qr != null)
            {
                decimal amount;
                DateTime date;
                receipt.ReceiptNo = qr[1].Trim();
                if (decimal.TryParse(qr[3], NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                {
                    receipt.Amount = amount;
                }
                if (DateTime.TryParseExact(qr[2], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    receipt.TransactionDate = date;
                }
            }
            lock (state.Lock)
            {
                member.Receipts.Add(receipt);
            }
            return receipt;
        }

        /// <summary>
        /// A guest gets the public entries; a member gets all but the login entry.
        /// </summary>
        /// <summary>
        /// A guest gets the public items and the tab bar's member-only tabs, which ask for a login.
        /// </summary>
        static List<MenuItem> Menu(State state, bool member)
        {
            return state.MenuItems.Where(m => member ? m.Id != MenuItem.LoginMenuId : m.IsPublic || m.IsTabItem).ToList();
        }

        class StoreRecord
        {
            public string Code;
            public string BrandCode;
            public StoreItemModel Item;
        }

        static List<StoreRecord> Stores(State state)
        {
            return (state.Seed["stores"] as JArray ?? new JArray()).Select(s => new StoreRecord
            {
                Code = (string)s["code"],
                BrandCode = (string)s["brandCode"],
                Item = s.ToObject<StoreItemModel>()
            }).ToList();
        }

        static List<NewsPromotionResponse> News(State state, Func<JToken, bool> filter)
        {
            return (state.Seed["news"] as JArray ?? new JArray()).Where(filter).Select(n => n.ToObject<NewsPromotionResponse>()).ToList();
        }

        /// <summary>
        /// Great-circle distance in kilometres to a store position written "lat,lng".
        /// </summary>
        static double? DistanceKm(double latitude, double longitude, Position position)
        {
            var parts = (position?.Text ?? "").Split(',');
            double lat, lng;
            if (parts.Length < 2 || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
            {
                return null;
            }
            const double rad = Math.PI / 180;
            var a = Math.Pow(Math.Sin((lat - latitude) * rad / 2), 2)
                + Math.Cos(latitude * rad) * Math.Cos(lat * rad) * Math.Pow(Math.Sin((lng - longitude) * rad / 2), 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
