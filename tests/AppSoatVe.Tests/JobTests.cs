using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using System.Linq;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The account jobs on the phone, as a user does them.
    /// </summary>
    public class AccountJobTests
    {
        [Fact]
        public void Login_WithEmptyFields_SaysWhatIsMissing()
        {
            using var phone = new Phone();
            var screen = phone.Until("ĐĂNG NHẬP");
            screen = phone.Tap("ĐĂNG NHẬP");
            Assert.Contains("Chưa nhập tài khoản đăng nhập", screen);
            Assert.Contains("Chưa nhập mật khẩu đăng nhập", screen);
        }

        [Fact]
        public void Login_WithAWrongPassword_ShowsTheServersRefusal()
        {
            using var phone = new Phone();
            phone.Until("ĐĂNG NHẬP");
            phone.Type("Tài khoản", "soatve01");
            phone.Type("Mật khẩu", "sai-mat-khau");
            phone.Tap("ĐĂNG NHẬP");
            phone.Until("Thông tin đăng nhập không chính xác");
            Assert.Empty(phone.Server.State.Tokens);
        }

        [Fact]
        public void Login_OnAnUnknownDevice_OpensFirstTimeVerify_WithARegistrationCode()
        {
            using var phone = new Phone("SV-DEVICE-MOI");
            phone.Until("ĐĂNG NHẬP");
            phone.Type("Tài khoản", "soatve01");
            phone.Type("Mật khẩu", "SoatVe@123");
            phone.Tap("ĐĂNG NHẬP");
            var screen = phone.Until("DK0001");
            Assert.Contains("cung cấp mã đăng ký thiết bị", screen);
            Assert.Equal("DK0001", phone.Server.State.InformedDevices.Single(x => x.DeviceKey == "SV-DEVICE-MOI").DeviceName);
        }

        [Fact]
        public void Login_AsTrainStaff_OpensTheDataLoad_OnASessionOfTheServer()
        {
            using var phone = new Phone();
            var screen = phone.LoginAs();
            Assert.Contains("Ngày xuất phát", screen);
            Assert.Equal("soatve01", phone.Server.State.Tokens.Values.Single().User.UserName);
            Assert.Equal(ChucDanh.SoatVeTau, phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh);
        }

        [Fact]
        public void Relaunch_RestoresTheSession_WithoutTheLogin()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Relaunch();
            var screen = phone.Until("Nhập mác tàu");
            Assert.DoesNotContain("ĐĂNG NHẬP", screen);
            Assert.Single(phone.Server.State.Tokens);
            // App sets LAI_TAU on a restored session, as written.
            Assert.Equal(ChucDanh.LAI_TAU, phone.Resolve<ICommonDataService>().GetConfigData().ChucDanh);
        }

        [Fact]
        public void ChangePassword_FromTheSettings_TheServerTakesTheNewOne()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Thiết lập");
            phone.Tap("Đổi mật khẩu");
            phone.Type("Mật khẩu hiện tại", "SoatVe@123");
            phone.Type("(Mật khẩu mới)", "MatKhau@456");
            phone.Type("Nhập lại mật khẩu mới", "MatKhau@456");
            phone.Tap("ĐỒNG Ý");
            phone.Run("answer Tiếp tục");
            Assert.Contains("Thay đổi mât khẩu thành công", phone.Until("alert:"));
            Assert.Equal("MatKhau@456", phone.Server.State.Seed.Users.Single(x => x.UserName == "soatve01").Password);
        }

        [Fact]
        public void AccountDetail_SavesTheNameAndPhoneOnTheServer()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Tài khoản");
            phone.Type("Trần Thị Bình", "Trần Bình");
            phone.Type("Số điện thoại", "0912 345 678");
            phone.Tap("LƯU");
            Assert.Contains("Cập nhật thông tin tài khoản thành công.", phone.Run("answer Đồng ý"));
            var profile = phone.Server.State.Profiles["soatve01"];
            Assert.Equal(("Trần Bình", "0912 345 678"), (profile.TenNV, profile.DienThoai));
        }

        [Fact]
        public void Logout_OnAnExpiredSession_AsAnotherUser_AsksToLogOut()
        {
            using var phone = new Phone();
            phone.LoginAs();
            lock (phone.Server.State.Lock) phone.Server.State.Tokens.Clear();
            phone.Menu("Thiết lập");
            phone.Tap("Nạp danh mục đối tượng");
            phone.Until("Phiên đăng nhập đã hết hạn");
            phone.Run("answer Đóng thông báo");
            phone.Type("soatve01", "soatve02");
            phone.Type("Mật khẩu", "SoatVe@123");
            var screen = phone.Tap("ĐĂNG NHẬP");
            // "Đăng xuất" logs out and then kills the process, as written: the dialog is left open.
            Assert.Contains("cần phải đăng xuất khỏi ứng dụng", screen);
            Assert.Contains("[Đăng xuất] [Không]", screen);
        }
    }
}
