/*
 * Wraps each remote call of the authentication module as a one-line request through
 * DBApiAdapterBase, returning its Task<ResponseDetail<T>> without awaiting or inspecting it. Three
 * base addresses from Configuration are used: Mobile_api for the newer password change,
 * KeyCloak_Root for the OpenID Connect token and logout endpoints, and SoatVe_api for the device,
 * version and older account calls. Every call passes a fresh GUID formatted with "N" (32 hex
 * digits, no hyphens) as its last argument. The SoatVe_api calls go through MakeRequest1 or
 * MakeRequest2, which also take the caller's user name.
 */
using AppSoatVe.Authentication.Models;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.DTO;
using System;
using System.Threading.Tasks;

namespace AppSoatVe.Authentication.Adapter
{
    public static class DatabaseApiAdapter
    {
        public static Task<ResponseDetail<bool>> ChangePasswordAsync(string UserID, string MatKhauMoi, string MaCT, string access_token = "")
        {
            // The body is an anonymous object, so its property names NewPassword, Password and
            // MaCT are exactly what the server receives; renaming them changes the request.
            return DBApiAdapterBase.MakeRequest<bool>(RestfulApiMethod.POST, Configuration.Mobile_api, $"api/NhanVien/ThayDoiMatKhau", new { NewPassword = MatKhauMoi, Password=UserID, MaCT=MaCT }, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<TokenInfo>> Login(LoginInfo input, string access_token = "")
        {
            // LoginKeyCloakAsync calls this with an empty access_token and grant_type "password"
            // in the body.
            return DBApiAdapterBase.MakeRequest<TokenInfo>(RestfulApiMethod.FORM, Configuration.KeyCloak_Root, $"protocol/openid-connect/token", input, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<TokenInfo>> RequestToken(TokenRequest input, string access_token = "")
        {
            // Same endpoint and method as Login; only the body type differs, so which grant is
            // requested depends on the grant_type the caller puts in TokenRequest.
            return DBApiAdapterBase.MakeRequest<TokenInfo>(RestfulApiMethod.FORM, Configuration.KeyCloak_Root, $"protocol/openid-connect/token", input, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<TokenInfo>> Logout(LogoutInfo input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<TokenInfo>(RestfulApiMethod.FORM, Configuration.KeyCloak_Root, $"protocol/openid-connect/logout", input, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<DeviceInfo>> CheckDeviceAsync(CheckDeviceInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<DeviceInfo>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/Device/CheckDevice", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Thông tin thiết bị
        /// </summary>
        /// <param name="input"></param>
        /// <param name="access_token"></param>
        /// <returns></returns>
        public static Task<ResponseDetail<DeviceInfoNew>> InformNewDeviceAsync(DeviceInfoInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<DeviceInfoNew>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/Device/InformNewDevice", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        // kiểm tra phiên bản ứng dụng
        public static Task<ResponseDetail<DeviceInfo>> CheckVersionAsync(CheckUpdateInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<DeviceInfo>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/CheckTicket/CheckVersion", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<LoginData>> LoginOld(LoginInput input, string userName, string access_token = "")
        {
            // Only this call uses MakeRequest2; AuthenticationService.LoginOld passes an empty
            // access_token here.
            return DBApiAdapterBase.MakeRequest2<LoginData>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/Account/Login", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<ChangePasswordData>> ChangePasswordOldAsync(ChangePasswordInput input, string userName, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest1<ChangePasswordData>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/Account/ChangePassword", input, access_token, userName, Guid.NewGuid().ToString("N"));
        }

         public static Task<ResponseDetail<LogoutOutput>> LogoutOld(string userName, string access_token = "")
        {
            // Sends a null body, so the session is identified only by userName and access_token,
            // which AuthenticationService.Logout takes from Settings.Current.
            return DBApiAdapterBase.MakeRequest1<LogoutOutput>(RestfulApiMethod.POST, Configuration.SoatVe_api, $"api/Account/Logout", null, access_token, userName, Guid.NewGuid().ToString("N"));
        }

    }
}
