using AppSoatVe.Common.Events;
using Prism.Events;
using System.Linq;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The account rules on the phone: the password and phone-number checks, the session renewal and what a logout
    /// does before it ends the process.
    /// </summary>
    public class AccountTests
    {
        [Fact]
        public void ChangePassword_RefusesAMismatchAndAShortPassword()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Thiết lập");
            phone.Tap("Đổi mật khẩu");
            phone.Type("(Mật khẩu mới)", "abc123");
            phone.Type("Nhập lại mật khẩu mới", "abc124");
            phone.Tap("ĐỒNG Ý");
            phone.Until("Xác nhận mật khẩu chưa chính xác. Kiểm tra lại");
            phone.Answer("Đồng ý");
            // The new password's two inputs (shown masked).
            phone.Run("type 2 abc12");
            phone.Run("type 3 abc12");
            phone.Tap("ĐỒNG Ý");
            phone.Until("Mật khẩu phải có 6 ký tự trở lên. Kiểm tra lại");
        }

        [Fact]
        public void AccountDetail_RefusesABadPhoneNumber()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Menu("Tài khoản");
            phone.Type("Số điện thoại", "12345");
            phone.Tap("LƯU");
            phone.Until("Bạn nhập số điện thoại chưa đúng định dạng! Nhập lại.");
            Assert.False(phone.OnServer(s => s.Profiles.ContainsKey("soatve01")));
        }

        [Fact]
        public void ExpiredSession_BringsLoginBack_AndTheSameUsersLoginResumesTheWaitingCall()
        {
            using var phone = AccountJobTests.ExpiredDuringACall();
            phone.Type("Mật khẩu", "SoatVe@123");
            phone.Tap("ĐĂNG NHẬP");
            phone.Until("toast: Nạp danh mục đối tượng thành công");
            Assert.Single(phone.OnServer(s => s.Tokens.ToList()));
        }

        /// <summary>
        /// "Đăng xuất" (asked when another user renews the session) logs out and then kills the process; published
        /// with false, DoLogout takes the same path up to the kill.
        /// </summary>
        [Fact]
        public void Logout_EndsTheSessionOnTheServer_AndForgetsItOnTheDevice()
        {
            using var phone = new Phone();
            phone.LoginAs();
            phone.Resolve<IEventAggregator>().GetEvent<DoLogout>().Publish(false);
            phone.UntilTrue(() => phone.OnServer(s => s.Tokens.Count) == 0, "the logout on the server");
            phone.UntilTrue(() => phone.Resolve<AppSoatVe.Authentication.Services.IDataService>().GetSettings().AccessToken == null, "the stored session to go");
            phone.Relaunch();
            phone.Until("ĐĂNG NHẬP");
        }
    }
}
