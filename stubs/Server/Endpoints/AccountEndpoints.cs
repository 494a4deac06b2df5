// Stand-in for the railway's account and staff servers: sign-out, password change, the device
// check and registration, and the staff profile (read and saved) and push token.
using AppSoatVe.Authentication.Models;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using Infra.Common.DTO;
using Infra.Common.Form.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Linq;

namespace AppSoatVe.Server.Endpoints
{
    public static class AccountEndpoints
    {
        private const string Account = "/soatve/api/Account/";
        public const string Device = "/soatve/api/Device/";
        public const string NhanVien = "/mobile/api/NhanVien/";
        private const string DanhMucNhanVien = "/danhmuc/api/NhanVien/";

        public static void Map(WebApplication app)
        {
            // The token the request carries ends its session.
            app.MapPost(Account + "Logout", (ServerState s, HttpContext ctx) =>
            {
                lock (s.Lock)
                    s.Tokens.Remove(AuthEndpoints.TokenOf(ctx));
                return new LogoutOutput { Status = 0 };
            });

            app.MapPost(Account + "ChangePassword", (ChangePasswordInput input, ServerState s, HttpContext ctx) =>
            {
                var user = AuthEndpoints.UserOf(s, ctx);
                lock (s.Lock)
                {
                    if (input.OldPassword != user.Password)
                        return new ChangePasswordData { Status = 1, ErrorMsg = "Mật khẩu hiện tại không chính xác" };
                    if (input.NewPassword == null || input.NewPassword.Length < 6 || input.NewPassword != input.ConfirmPassword)
                        return new ChangePasswordData { Status = 2, ErrorMsg = "Mật khẩu mới không hợp lệ" };
                    user.Password = input.NewPassword;
                    return new ChangePasswordData { Status = 0 };
                }
            });

            // 0 registered, 2 unknown, 3 registration asked for and not yet granted.
            app.MapPost(Device + "CheckDevice", (CheckDeviceInput input, ServerState s) =>
            {
                lock (s.Lock)
                    return new DeviceInfo
                    {
                        Status = s.Seed.Devices.Any(x => x.DeviceKey == input.DeviceKey) ? 0
                            : s.InformedDevices.Any(x => x.DeviceKey == input.DeviceKey) ? 3 : 2
                    };
            });

            // Records the device and answers the code the user gives the hotline; a device keeps
            // its code or registered name.
            app.MapPost(Device + "InformNewDevice", (DeviceInfoInput input, ServerState s) =>
            {
                lock (s.Lock)
                {
                    var device = s.Seed.Devices.Concat(s.InformedDevices).FirstOrDefault(x => x.DeviceKey == input.DeviceKey);
                    if (device == null)
                    {
                        device = new SeedDevice { DeviceKey = input.DeviceKey, DeviceName = "DK" + (s.InformedDevices.Count + 1).ToString("D4") };
                        s.InformedDevices.Add(device);
                    }
                    return new DeviceInfoNew { DeviceName = device.DeviceName };
                }
            });

            // The signed-in user's own profile; the name shows at the next sign-in.
            app.MapPost(NhanVien + "CapNhatThongTinNhanVien", (NhanVienModel input, ServerState s, HttpContext ctx) =>
            {
                var user = AuthEndpoints.UserOf(s, ctx);
                lock (s.Lock)
                {
                    user.DisplayName = input.TenNV;
                    s.Profiles[user.UserName] = input;
                }
                return new ResponseDetail<int> { Data = 1 };
            });

            // The staff member named by Code: the seed's, with the file store's key of their MaCT and the phone and
            // photo last saved; no data for a name the seed lacks.
            app.MapGet(DanhMucNhanVien + "GetNhanVienByUserName", (string Code, ServerState s) =>
            {
                lock (s.Lock)
                {
                    var user = s.Seed.Users.FirstOrDefault(x => x.UserName == Code);
                    if (user == null)
                        return new ResponseDetail<NhanVienModel>();
                    NhanVienModel saved;
                    string key;
                    s.Profiles.TryGetValue(user.UserName, out saved);
                    s.Seed.FileAccounts.TryGetValue(user.MaCT, out key);
                    return new ResponseDetail<NhanVienModel> { Data = new NhanVienModel { UserName = user.UserName, TenNV = user.DisplayName, MaCT = user.MaCT, FileAPIKey = key, DienThoai = saved?.DienThoai, Avarta = saved?.Avarta } };
                }
            });

            app.MapPost(NhanVien + "DangKyThietBiFireBase", (ThietBiFireBaseModel input, ServerState s) =>
            {
                lock (s.Lock)
                    s.PushTokens[input.ThietBiID] = input.FireBaseToken;
                return new ResponseDetail<int> { Data = 1 };
            });
        }
    }
}
