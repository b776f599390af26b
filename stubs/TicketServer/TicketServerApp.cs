// Stand-in for the train-ticket backend: the routes that Wallet.Core calls, on 127.0.0.1.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Wallet.Core.Models;

namespace TicketServer
{
    public static class TicketServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5090";

        /// <summary>The server, seeded from tickets.json beside it (or the file named by --seed).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "tickets.json");
            var store = TicketStore.Load(seedPath, DateTime.Now);
            var app = builder.Build();
            Map(app, store);
            return app;
        }

        private static void Map(WebApplication app, TicketStore store)
        {
            app.MapPost("/api/login", (LoginRequest request) =>
            {
                var response = store.Login(request);
                return response.Token != null ? Results.Ok(response) : Results.Json(response, statusCode: StatusCodes.Status401Unauthorized);
            });

            app.MapGet("/api/tickets", (HttpRequest http) =>
            {
                var member = store.Session(http.Headers.Authorization);
                if (member == null)
                {
                    return Results.Unauthorized();
                }
                return store.RecaptchaRequired(member) ? Results.StatusCode(StatusCodes.Status429TooManyRequests) : Results.Ok(store.Tickets(member));
            });

            app.MapGet("/api/seed", (DateTime? date) => Results.Ok(store.Seed(date ?? DateTime.Today)));

            app.MapGet("/api/stations", () => Results.Ok(store.Stations));

            app.MapPost("/api/device", (HttpRequest http, DeviceNameRequest request) =>
            {
                var member = store.Session(http.Headers.Authorization);
                if (member == null)
                {
                    return Results.Unauthorized();
                }
                return store.SetDeviceName(member, request) ? Results.Ok() : Results.BadRequest();
            });

            app.MapPost("/api/delayrepay", (HttpRequest http, DelayRepayRequest request) =>
            {
                var member = store.Session(http.Headers.Authorization);
                return member == null ? Results.Unauthorized() : Results.Ok(store.Claim(member, request, DateTime.Now));
            });

            app.MapPost("/api/feedback", (EmailModel email) => store.AddFeedback(email) ? Results.Ok() : Results.BadRequest());
        }
    }
}
