/*
 * Integer status codes grouped by tens: 1200–1202 general failures, 1210 login, 1220–1221 token
 * refresh, 1230 logout.
 */
namespace AppSoatVe.Authentication.Services
{
    public class AuthServiceStatus
    {
        public const int UnknownError = 1200;
        public const int ServerFail = 1201;
        public const int InternetFail = 1202;

        public const int LoginSuccess = 1210;
        public const int RefreshTokenSuccess = 1220;
        public const int RefreshTokenError = 1221;
        public const int LogoutSuccess = 1230;
    }
}
