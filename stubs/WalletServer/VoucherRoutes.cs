// The loyalty backend stand-in: vouchers, the rewards catalogue and the menu of IWalletAPI.2.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Wallet;
using Wallet.Models;
using Wallet.Models.Network.Responses;

namespace WalletServer
{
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
                    foreach (var voucher in member.Vouchers.Where(v => v.Status == VoucherType.Active && Expired(v)))
                    {
                        voucher.Status = VoucherType.Expired;
                    }
                    var wanted = status.ToUpperInvariant() == VoucherType.Used
                        ? new[] { VoucherType.Used, VoucherType.Collected, VoucherType.FullyUtilized }
                        : new[] { status.ToUpperInvariant() };
                    return Json(member.Vouchers.Where(v => wanted.Contains(v.Status)).ToList());
                }
            });

            app.MapPost("/getMemberRedeemableVouchers", () => Json(state.Rewards));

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
                    .Select(d => state.Rewards.FirstOrDefault(r => r.VoucherCode == d.VoucherCode))
                    .ToList();
                if (rewards.Count == 0 || rewards.Any(r => r == null))
                {
                    return Json(new RedeemResponse { IsSuccess = false, ErrorMessage = "This reward is not available" });
                }
                lock (state.Lock)
                {
                    var cost = rewards.Sum(r => r.CostValue ?? 0);
                    if (member.Points < cost)
                    {
                        return Json(new RedeemResponse { IsSuccess = false, ErrorMessage = "You do not have enough points for this reward" });
                    }
                    member.Points -= cost;
                    member.PointsHistory.Insert(0, new PointHistory { Category = "Redeem", Date = DateTime.UtcNow, Balance = -cost, Description = string.Join(", ", rewards.Select(r => r.VoucherName)) });
                    MemberVoucher issued = null;
                    foreach (var reward in rewards)
                    {
                        issued = JObject.FromObject(reward).ToObject<MemberVoucher>();
                        issued.VoucherNumber = "V" + DateTime.UtcNow.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + state.NewCode(4);
                        issued.RefNumber = "REF" + state.NewCode(8);
                        issued.Status = VoucherType.Active;
                        issued.CollectedDate = DateTime.UtcNow;
                        issued.RemainingUtilizedQuantity = 1;
                        member.Vouchers.Add(issued);
                    }
                    state.Info("{0} redeemed {1} for {2} points", member.MemberNumber, string.Join(",", rewards.Select(r => r.VoucherCode)), cost);
                    return Json(new RedeemResponse { IsSuccess = true, VoucherInfo = new VoucherInfo { VoucherNumber = issued.VoucherNumber, ReferenceNumber = issued.RefNumber } });
                }
            });

            // Using a voucher spends one of its uses; the last one marks it USED. The app takes any
            // answer as used: a refusal is an error.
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
                    var voucher = member.Vouchers.FirstOrDefault(v => v.VoucherNumber == body.VoucherNumber);
                    if (voucher == null || voucher.Status != VoucherType.Active || Expired(voucher))
                    {
                        return Fail(400, 1, "This voucher can no longer be used");
                    }
                    // The location is a store's code: the cashier's, the one the member types or the store QR's.
                    var store = (state.Seed["stores"] as JArray ?? new JArray()).FirstOrDefault(s => (string)s["code"] == body.LocationCode);
                    if (store == null)
                    {
                        return Fail(400, 1, "No store has this code");
                    }
                    voucher.RemainingUtilizedQuantity = Math.Max(voucher.RemainingUtilizedQuantity - 1, 0);
                    voucher.UtilizeDate = DateTime.UtcNow;
                    voucher.UtilizeLocationName = (string)store["storeName"]?["text"] ?? body.LocationCode;
                    if (voucher.RemainingUtilizedQuantity == 0)
                    {
                        voucher.Status = VoucherType.Used;
                    }
                    return Json(new UseVoucherResponse { IsSuccessfull = true });
                }
            });

            // A signed-in member's own voucher by number or code, else the catalogue reward of that code.
            app.MapPost("/voucher-info/{voucherCode}", async (string voucherCode, HttpRequest request) =>
            {
                var member = state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken);
                MemberVoucher voucher;
                lock (state.Lock)
                {
                    voucher = member?.Vouchers.FirstOrDefault(v => v.VoucherNumber == voucherCode)
                        ?? member?.Vouchers.FirstOrDefault(v => v.VoucherCode == voucherCode && v.Status == VoucherType.Active)
                        ?? state.Rewards.FirstOrDefault(r => r.VoucherCode == voucherCode);
                }
                return voucher == null ? Fail(404, 1000, "Voucher not found") : Json(voucher);
            });

            app.MapPost("/access-menu-items", async (HttpRequest request) =>
                Json(Menu(state, state.ByToken((await Body<GetUserInfoBody>(request))?.ProfileToken) != null)));
        }

        static bool Expired(MemberVoucher voucher)
        {
            return voucher.ExpiryDate.HasValue && voucher.ExpiryDate.Value.ToUniversalTime() < DateTime.UtcNow;
        }
    }
}
