// Stand-in for the railway's account server: sign-in, and the token every other call must carry.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace AppSoatVe.Server.Endpoints
{
    public static class AuthEndpoints
    {
        public const string LoginPath = "/soatve/api/Account/Login";

        /// <summary>
        /// Calls made before there is a session: the sign-in, the device check and registration,
        /// and the push token.
        /// </summary>
        public static readonly string[] Anonymous = { LoginPath, AccountEndpoints.Device + "CheckDevice", AccountEndpoints.Device + "InformNewDevice", AccountEndpoints.NhanVien + "DangKyThietBiFireBase" };

        public class LoginInput
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public string DeviceKey { get; set; }
            public string DeviceSecret { get; set; }
        }

        public static void Map(WebApplication app)
        {
            // Every call but the anonymous ones, the public web pages (/web/...) and the file store
            // (/files/..., which signs its accounts in itself) must carry
            // "Bearer <userClientId><access_token>" of an issued, unexpired token.
            app.Use(async (ctx, next) =>
            {
                if (!Anonymous.Any(x => string.Equals(ctx.Request.Path, x, StringComparison.OrdinalIgnoreCase)) && !ctx.Request.Path.StartsWithSegments("/web")
                    && !ctx.Request.Path.StartsWithSegments("/files"))
                {
                    var state = ctx.RequestServices.GetRequiredService<ServerState>();
                    if (UserOf(state, ctx) == null)
                    {
                        ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return;
                    }
                }
                await next();
            });

            app.MapPost(LoginPath, (LoginInput input, ServerState state) =>
            {
                lock (state.Lock)
                {
                    var user = state.Seed.Users.FirstOrDefault(x => string.Equals(x.UserName, input.UserName, StringComparison.OrdinalIgnoreCase));
                    if (user == null || user.Password != input.Password)
                        return Refuse("Thông tin đăng nhập không chính xác");
                    if (!state.Seed.Devices.Any(x => x.DeviceKey == input.DeviceKey))
                        return Refuse("Thông tin thiết bị không chính xác");

                    var accessToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
                    state.Tokens[user.UserClientId + accessToken] = new IssuedToken { User = user, Expires = DateTime.Now.AddMinutes(state.Seed.TokenMinutes) };
                    return Results.Json(new
                    {
                        userName = user.UserName,
                        displayName = user.DisplayName,
                        userClientId = user.UserClientId,
                        access_token = accessToken,
                        refresh_token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
                        MaCT = user.MaCT
                    });
                }
            });
        }

        /// <summary>
        /// The user whose valid token the request carries, or null.
        /// </summary>
        public static SeedUser UserOf(ServerState state, HttpContext ctx)
        {
            var key = TokenOf(ctx);
            if (key == null)
                return null;
            lock (state.Lock)
            {
                IssuedToken token;
                return state.Tokens.TryGetValue(key, out token) && token.Expires > DateTime.Now ? token.User : null;
            }
        }

        /// <summary>
        /// "<userClientId><access_token>" from the Authorization header, or null. The app keeps the
        /// token with its "Bearer " and sends it as is or, through MakeRequest, with a second one.
        /// </summary>
        public static string TokenOf(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ", StringComparison.Ordinal))
                return null;
            header = header.Substring(7);
            return header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring(7) : header;
        }

        private static IResult Refuse(string description) =>
            Results.Json(new { error = "invalid_grant", error_description = description }, statusCode: StatusCodes.Status400BadRequest);
    }
}
