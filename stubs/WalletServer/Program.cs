// The stand-in for the loyalty backend of 002_Wallet: the IWalletAPI routes the app calls, in memory, seeded from seed.json.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace WalletServer
{
    public static partial class Program
    {
        // The app's own JSON settings, with 24-hour time on the way out; dates are UTC.
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-ddTHH:mm:ssZ",
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            NullValueHandling = NullValueHandling.Ignore,
            ContractResolver = new AppModelResolver()
        };

        /// <summary>
        /// The app's classes fill device and session data in their constructors (LoginBody makes a
        /// PushTokenBody from App.Instance), and some getters read the app's settings. There is no
        /// phone here: their objects are made without running a constructor, and only properties
        /// that can be set go on the wire.
        /// </summary>
        class AppModelResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                var ns = objectType.Namespace ?? "";
                if ((ns == "Wallet" || ns.StartsWith("Wallet.")) && !objectType.IsValueType && !objectType.IsAbstract)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!property.Writable)
                {
                    property.ShouldSerialize = instance => false;
                }
                return property;
            }
        }

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// Builds the server on the address of --urls (default http://127.0.0.1:5080), with the
        /// state seeded from the JSON file beside the program (or the file of --seed).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            // Only the loopback address is served; --urls gives the port.
            var urls = (builder.Configuration["urls"] ?? "http://127.0.0.1:5080").Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(u => new UriBuilder(u.Replace("://*", "://localhost").Replace("://+", "://localhost")) { Host = "127.0.0.1" }.Uri.ToString().TrimEnd('/'));
            builder.WebHost.UseUrls(urls.ToArray());
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("WalletServer", LogLevel.Information);

            var state = State.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            state.Log = app.Services.GetService(typeof(ILoggerFactory)) is ILoggerFactory f ? f.CreateLogger("WalletServer") : null;

            // The app's LoggingHandler sends the SvcAuth header of its config; a seed with svcAuth set
            // requires it on every API call (the password and Apple pages open in a web view, without it).
            app.Use(async (context, next) =>
            {
                if (!string.IsNullOrEmpty(state.SvcAuth) && context.Request.Headers["SvcAuth"] != state.SvcAuth
                    && !context.Request.Path.StartsWithSegments("/reset-password") && !context.Request.Path.StartsWithSegments("/apple/signin"))
                {
                    await Fail(401, 401, "Unauthorized").ExecuteAsync(context);
                    return;
                }
                await next();
            });

            MapPublic(app, state);
            MapAccount(app, state);
            MapVouchers(app, state);
            return app;
        }

        static partial void MapAccount(WebApplication app, State state);

        static partial void MapVouchers(WebApplication app, State state);

        public static async Task<T> Body<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                var text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text, JsonSettings);
            }
        }

        public static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value, JsonSettings), "application/json");
        }

        /// <summary>
        /// The error body the app reads with GetErrorCode: 9 is an expired token, 1000 an unknown
        /// account, 1001 a wrong password; 3 shows the message and, on a member page, logs out;
        /// 1 (Error.ErrorCodeEnum.Generic) only shows the message.
        /// </summary>
        public static IResult Fail(int status, int errorCode, string message)
        {
            var error = new Wallet.Error { ErrorCode = errorCode, Message = message };
            return Results.Content(JsonConvert.SerializeObject(error, JsonSettings), "application/json", null, status);
        }

        public static IResult TokenExpired()
        {
            return Fail(401, 9, "Your session has expired. Please log in again.");
        }

        public static string BaseUrl(HttpRequest request)
        {
            return request.Scheme + "://" + request.Host;
        }
    }
}
