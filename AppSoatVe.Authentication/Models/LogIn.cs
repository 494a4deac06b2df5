/*
 * Request and answer shapes for the two login paths: LoginInfo is the password-grant body sent to
 * the token endpoint, while LoginInput and LoginData are the request and answer of the account
 * API.
 */
namespace AppSoatVe.Authentication.Models
{
    public class LoginInfo
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string username { get; set; }

        public string password { get; set; }
        public string grant_type { get; set; }
    }

    public class LoginInput
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// LoginOld fills DeviceKey with the device ID and leaves DeviceSecret null.
        /// </summary>
        public string DeviceKey { get; set; }
        public string DeviceSecret { get; set; }
    }

    /// <summary>
    /// Answer of the account API login.
    /// </summary>
    public class LoginData
    {
        public string userName { get; set; }
        public string displayName { get; set; }
        public string userClientId { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string MaCT { get; set; }
    }
}
