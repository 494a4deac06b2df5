// Stand-in for the app store's public page of an app: the page shows the newest version the store
// holds (data.json's StoreVersions), where the app's version check reads it.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Net;

namespace AppSoatVe.Server.Endpoints
{
    public static class StoreEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/web/store/apps/details", (string id, ServerState s) =>
            {
                string version;
                lock (s.Lock)
                {
                    if (id == null || !s.Seed.StoreVersions.TryGetValue(id, out version))
                        return Results.NotFound();
                }
                return Results.Content("<html><body><h1>" + WebUtility.HtmlEncode(id) + "</h1>"
                    + "<div class=\"details\"><div>Current Version</div><span><div><span>" + WebUtility.HtmlEncode(version) + "</span></div></span></div>"
                    + "</body></html>", "text/html; charset=utf-8");
            });
        }
    }
}
