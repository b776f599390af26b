// The loyalty backend stand-in: vouchers, the rewards catalogue and the menu of IWalletAPI.2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Wallet;
using Wallet.Models.Network.Responses;

namespace WalletServer
{
    /// <summary>
    /// Vouchers and menu items are kept as the JSON the app reads into MemberVoucher and MenuItem
    /// (VoucherNumber, VoucherCode, Status, CostValue, ExpiryDate, ...; Id, MenuType,
    /// TargetPageName, ...).
    /// </summary>
    public static partial class Program
    {
        static partial void MapVouchers(WebApplication app, State state)
        {
            // ACTIVE vouchers that have run out turn EXPIRED; USED lists the used and collected ones.
            app.MapPost("/MemberVouchers/{status}", async (string status, HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    foreach (var voucher in member.Vouchers.Where(v => (string)v["Status"] == "ACTIVE" && Expired(v)))
                    {
                        voucher["Status"] = "EXPIRED";
                    }
                    var wanted = status.ToUpperInvariant() == "USED" ? new[] { "USED", "COLLECTED", "FULLYUTILIZED" } : new[] { status.ToUpperInvariant() };
                    return Json(member.Vouchers.Where(v => wanted.Contains((string)v["Status"])).ToList());
                }
            });

            app.MapPost("/getMemberRedeemableVouchers", () => Json(state.Seed["rewards"] ?? new JArray()));

            // Each reward costs its CostValue in points; short points refuse the whole request.
            app.MapPost("/redeem-voucher", async (HttpRequest request) =>
            {
                var body = await Body<RedeemVoucherBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                var rewards = (body.VoucherDetails ?? new List<IssuedVoucherBody>())
                    .Select(d => (state.Seed["rewards"] as JArray ?? new JArray()).FirstOrDefault(r => (string)r["VoucherCode"] == d.VoucherCode))
                    .ToList();
                if (rewards.Count == 0 || rewards.Any(r => r == null))
                {
                    return Json(new RedeemResponse { IsSuccess = false, ErrorMessage = "This reward is not available" });
                }
                lock (state.Lock)
                {
                    var cost = rewards.Sum(r => (double?)r["CostValue"] ?? 0);
                    if (member.Points < cost)
                    {
                        return Json(new RedeemResponse { IsSuccess = false, ErrorMessage = "You do not have enough points for this reward" });
                    }
                    member.Points -= cost;
                    JObject issued = null;
                    foreach (var reward in rewards)
                    {
                        issued = (JObject)reward.DeepClone();
                        issued["VoucherNumber"] = "V" + DateTime.UtcNow.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + state.NewCode(4);
                        issued["RefNumber"] = "REF" + state.NewCode(8);
                        issued["Status"] = "ACTIVE";
                        issued["RemainingUtilizedQuantity"] = 1;
                        member.Vouchers.Add(issued);
                    }
                    state.Info("{0} redeemed {1} for {2} points", member.MemberNumber, string.Join(",", rewards.Select(r => (string)r["VoucherCode"])), cost);
                    return Json(new RedeemResponse { IsSuccess = true, VoucherInfo = new VoucherInfo { VoucherNumber = (string)issued["VoucherNumber"], ReferenceNumber = (string)issued["RefNumber"] } });
                }
            });

            // Using a voucher spends one of its uses; the last one marks it USED.
            app.MapPost("/utilize-voucher", async (HttpRequest request) =>
            {
                var body = await Body<UseVoucherBody>(request);
                var member = state.ByToken(body?.ProfileToken);
                if (member == null)
                {
                    return TokenExpired();
                }
                lock (state.Lock)
                {
                    var voucher = member.Vouchers.FirstOrDefault(v => (string)v["VoucherNumber"] == body.VoucherNumber);
                    if (voucher == null || (string)voucher["Status"] != "ACTIVE" || Expired(voucher))
                    {
                        return Json(new UseVoucherResponse { IsSuccessfull = false });
                    }
                    var left = Math.Max(((int?)voucher["RemainingUtilizedQuantity"] ?? 1) - 1, 0);
                    var store = (state.Seed["stores"] as JArray ?? new JArray()).FirstOrDefault(s => (string)s["code"] == body.LocationCode);
                    voucher["RemainingUtilizedQuantity"] = left;
                    voucher["UtilizeDate"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                    voucher["UtilizeLocationName"] = (string)store?["storeName"]?["text"] ?? body.LocationCode;
                    if (left == 0)
                    {
                        voucher["Status"] = "USED";
                    }
                    return Json(new UseVoucherResponse { IsSuccessfull = true });
                }
            });

            // A signed-in member's own voucher by number or code, else the catalogue reward of that code.
            app.MapPost("/voucher-info/{voucherCode}", async (string voucherCode, HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                JToken voucher;
                lock (state.Lock)
                {
                    voucher = member?.Vouchers.FirstOrDefault(v => (string)v["VoucherNumber"] == voucherCode)
                        ?? member?.Vouchers.FirstOrDefault(v => (string)v["VoucherCode"] == voucherCode && (string)v["Status"] == "ACTIVE")
                        ?? (state.Seed["rewards"] as JArray ?? new JArray()).FirstOrDefault(r => (string)r["VoucherCode"] == voucherCode);
                }
                return voucher == null ? Fail(404, 1000, "Voucher not found") : Json(voucher);
            });

            // A guest gets the public entries; a member gets all but the login entry.
            app.MapPost("/access-menu-items", async (HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                var items = (state.Seed["menuItems"] as JArray ?? new JArray())
                    .Where(m => member != null ? (string)m["Id"] != "menu_login" : (bool?)m["IsPublic"] == true)
                    .ToList();
                return Json(items);
            });
        }

        static bool Expired(JToken voucher)
        {
            var expiry = (DateTime?)voucher["ExpiryDate"];
            return expiry.HasValue && expiry.Value.ToUniversalTime() < DateTime.UtcNow;
        }
    }
}
