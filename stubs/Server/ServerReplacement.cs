// Stand-in for the railway's backend servers (ticket check, luggage, staff): a loopback web server
// that answers the app's calls from data.json and from what the app sends.
using AppSoatVe.Server.Endpoints;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text.Json.Serialization.Metadata;

namespace AppSoatVe.Server
{
    public static class ServerReplacement
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        public static void Main(string[] args)
        {
            var app = Build(args.Contains("--urls") ? args : args.Concat(new[] { "--urls", DefaultUrl }).ToArray());
            app.Run();
        }

        /// <summary>
        /// Starts a server with a fresh copy of data.json on url, by default on a free loopback
        /// port. Dispose stops it.
        /// </summary>
        public static RunningServer Start(string url = null)
        {
            var app = Build(new[] { "--urls", url ?? "http://127.0.0.1:0" });
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningServer(app, address.TrimEnd('/') + "/");
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(ServerState.Load());
            // Property names as the app's classes spell them; enums as numbers, as the app sends them.
            // The models' display colours stay out of the answers.
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.TypeInfoResolver = new DefaultJsonTypeInfoResolver
                {
                    Modifiers = { t => { foreach (var p in t.Properties.Where(p => p.PropertyType == typeof(Xamarin.Forms.Color)).ToList()) t.Properties.Remove(p); } }
                };
            });

            var app = builder.Build();
            AuthEndpoints.Map(app);
            CommonEndpoints.Map(app);
            StoreEndpoints.Map(app);
            SoatVeEndpoints.Map(app);
            AccountEndpoints.Map(app);
            HanhLyEndpoints.Map(app);
            FileEndpoints.Map(app);
            return app;
        }
    }

    public sealed class RunningServer : IDisposable
    {
        private readonly WebApplication _app;

        /// <summary>
        /// Root address ending in '/', e.g. "http://127.0.0.1:41234/".
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The server's data, for tests that change what the servers hold.
        /// </summary>
        public ServerState State => _app.Services.GetRequiredService<ServerState>();

        internal RunningServer(WebApplication app, string url)
        {
            _app = app;
            Url = url;
        }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
