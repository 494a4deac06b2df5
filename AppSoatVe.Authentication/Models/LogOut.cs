/*
 * LogoutInfo is the token-server logout body; LogoutOutput is the account API's logout answer,
 * read as success when Status is 0.
 */
namespace AppSoatVe.Authentication.Models
{
    public class LogoutInfo
    {
        public string client_id { get; set; }

        public string client_secret { get; set; }

        public string refresh_token { get; set; }
    }

    public class LogoutOutput
    {
        public int Status { get; set; }
        public string ErrorMsg { get; set; }
    }
}
