namespace AppSoatVe.Authentication.Models
{
    /// <summary>
    /// Lower-case property names match the identity server's form field names.
    /// </summary>
    public class LoginInfo
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string username { get; set; }

        public string password { get; set; }
        public string grant_type { get; set; }
    }

    /// <summary>
    /// Request body for the account API login. DeviceSecret is always sent as null.
    /// </summary>
    public class LoginInput
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DeviceKey { get; set; }
        public string DeviceSecret { get; set; }
    }
}
