/*
 * Static wrappers that turn each staff or device call into one DBApiAdapterBase.MakeRequest call
 * and return its ResponseDetail wrapping the typed result. Each method supplies the HTTP verb, a
 * base address from Configuration, a fixed route, the payload, the access token and a new Guid
 * formatted with "N" (32 hex digits, no hyphens) as the last argument. The user lookup goes to
 * DanhMuc_api with GET. Every write goes to Mobile_api with POST and yields an int result.
 */
using System;
using System.Threading.Tasks;
using Infra.Common.Adapter;
using Infra.Common.DTO;
using Infra.Common.Form.Models;
using Infra.Common.Config;

namespace Modules.Authentication.Adapter
{
    public static class DatabaseApiAdapter
    {
        public static Task<ResponseDetail<NhanVienModel>> GetNhanVienByUserNameAsync(string userName, string access_token = "")
        {
            // The user name is wrapped in an anonymous object under the property name Code, and
            // that object is the payload handed to MakeRequest.
            var request = new
            {
                Code = userName
            };

            return DBApiAdapterBase.MakeRequest<NhanVienModel>(RestfulApiMethod.GET, Configuration.DanhMuc_api, "api/NhanVien/GetNhanVienByUserName", request, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<int>> CapNhatThongTinNhanVienAsync(NhanVienModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>(RestfulApiMethod.POST, Configuration.Mobile_api, "api/NhanVien/CapNhatThongTinNhanVien", input, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<int>> CapNhatThietBiDangNhapAsync(ThemMoiDangKyThietBiModel input,  string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>(RestfulApiMethod.POST, Configuration.Mobile_api, "api/NhanVien/DangKyThietBiDangNhap", input, access_token, Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// InitAppService calls this without a token, so the default empty string is passed.
        /// </summary>
        public static Task<ResponseDetail<int>> DangKyThietBiFireBase(ThietBiFireBaseModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>(RestfulApiMethod.POST, Configuration.Mobile_api, "api/NhanVien/DangKyThietBiFireBase", input, access_token, Guid.NewGuid().ToString("N"));
        }

        public static Task<ResponseDetail<int>> XoaThietBiDangNhapAsync(XoaDangKyThietBiModel input, string access_token = "")
        {
            return DBApiAdapterBase.MakeRequest<int>(RestfulApiMethod.POST, Configuration.Mobile_api, "api/NhanVien/XoaDangKyThietBiDangNhap", input, access_token, Guid.NewGuid().ToString("N"));
        }
    }
}
