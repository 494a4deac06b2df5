using System;

namespace AppSoatVe.Common.Configuration
{
    /// <summary>
    /// The app's client at the identity server. Kept in this assembly so that the namespace does not
    /// hide Infra.Common.Config.Configuration from code in AppSoatVe.Common.
    /// </summary>
    public static class SystemConfig
    {
        public static readonly string AppKeyCloak_ClientID = Environment.GetEnvironmentVariable("APPSOATVE_KEYCLOAK_CLIENT") ?? "soatve-mobile";
        public static readonly string AppKeyCloak_SecretKey = Environment.GetEnvironmentVariable("APPSOATVE_KEYCLOAK_SECRET") ?? "";
    }
}
