/*
 * Exposes the authentication flows to the app; callers learn most outcomes from events published
 * by the implementation rather than from the returned Task. Logout is not part of it;
 * AuthenticationService runs it when DoLogout is published.
 */
using AppSoatVe.Authentication.Models;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.DTO;
using Infra.Common.Events;
using System.Threading.Tasks;

namespace AppSoatVe.Authentication.Services
{
    public interface IAuthenticationService
    {
        Task ChangePassword(string userID, string matKhauMoi, string maCT);
        Task<bool> LoginKeyCloakAsync(string username, string password);
        bool doLogin();

        //old api
        Task<bool> LoginOld(string userName, string password, string deviceID);
        Task ChangePasswordOld(ChangePasswordInput input);
        Task InformNewDeviceAsync(DeviceInfoInput input);
        Task<ResponseDetail<DeviceInfo>> CheckDeviceAsync(CheckDeviceInput input);
    }
}
