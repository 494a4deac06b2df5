/*
 * Background profile save and avatar update; results arrive as Prism events, not as task values.
 */
using Infra.Common.Form.Models;
using System.Threading.Tasks;

namespace AppSoatVe.Initialization.Services
{
    public interface IStaffProfileService
    {
        Task CapNhatThongTinNhanVien(NhanVienModel input);
        Task UpdateAvatar(NhanVienModel UserProfile, string source);
    }
}
