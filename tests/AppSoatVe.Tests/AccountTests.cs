using AppSoatVe.Authentication.Services;
using AppSoatVe.Authentication.ViewModels;
using AppSoatVe.Common.Events;
using AppSoatVe.Initialization.ViewModels;
using Infra.Common.Helpers;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AppSoatVe.Tests
{
    public class AccountTests
    {
        [Fact]
        public async Task ChangePassword_RefusesAMismatchAndAShortPassword()
        {
            using var app = await AuthApp.Start();
            await app.Navigate("ChangePassword");
            var change = app.Screen<ChangePasswordViewModel>();

            await AuthApp.Ui(() =>
            {
                change.NewPassword = "abc123";
                change.ConfirmPassword = "abc124";
                change.OkCommand.Tap();
            });
            var mismatch = await AuthApp.Dialog();
            Assert.Equal("Xác nhận mật khẩu chưa chính xác. Kiểm tra lại", mismatch.Message);
            mismatch.Answer("Đồng ý");

            await AuthApp.Ui(() =>
            {
                change.NewPassword = change.ConfirmPassword = "abc12";
                change.OkCommand.Tap();
            });
            Assert.Equal("Mật khẩu phải có 6 ký tự trở lên. Kiểm tra lại", (await AuthApp.Dialog()).Message);
        }

        [Fact]
        public async Task ChangePassword_ConfirmedByTheServer_TheNewPasswordSignsIn()
        {
            using var app = await AuthApp.Start();
            await app.SignIn();
            await app.Navigate("ChangePassword");
            var change = app.Screen<ChangePasswordViewModel>();

            await AuthApp.Ui(() =>
            {
                change.Password = "SoatVe@123";
                change.NewPassword = change.ConfirmPassword = "MatKhau@456";
                change.OkCommand.Tap();
            });
            (await AuthApp.Dialog()).Answer("Tiếp tục");
            var done = await AuthApp.Dialog();
            Assert.Equal("Thay đổi mât khẩu thành công", done.Message);
            done.Answer("Đóng thông báo");

            await AuthApp.Until(() => HeadlessScreen.CurrentPage is AuthApp.NapDuLieuPage);
            Assert.True(await app.Resolve<IAuthenticationService>().LoginOld("soatve01", "MatKhau@456", "SV-DEVICE-0001"));
        }

        [Fact]
        public async Task AccountDetail_RefusesABadPhoneNumber()
        {
            using var app = await AuthApp.Start();
            await app.Navigate("AccountDetail");
            var account = app.Screen<AccountDetailViewModel>();

            await AuthApp.Ui(() =>
            {
                account.UserProfile.DienThoai = "12345";
                account.SaveCommand.Tap();
            });

            Assert.Equal("Bạn nhập số điện thoại chưa đúng định dạng! Nhập lại.", (await AuthApp.Dialog()).Message);
        }

        [Fact]
        public async Task AccountDetail_SavesTheProfileOnTheServer()
        {
            using var app = await AuthApp.Start();
            await app.SignIn();
            await app.Navigate("AccountDetail");
            var account = app.Screen<AccountDetailViewModel>();

            await AuthApp.Ui(() =>
            {
                account.UserProfile.TenNV = "Trần Bình";
                account.UserProfile.DienThoai = "0912 345 678";
                account.SaveCommand.Tap();
            });
            (await AuthApp.Dialog()).Answer("Đồng ý");

            Assert.Equal("Cập nhật thông tin tài khoản thành công.", (await AuthApp.Dialog()).Message);
            Assert.Equal("Trần Bình", Settings.Current.UserFullName);
            // The server gives the new name at the next sign-in.
            Settings.Current.UserFullName = null;
            Assert.True(await app.Resolve<IAuthenticationService>().LoginOld("soatve01", "SoatVe@123", "SV-DEVICE-0001"));
            Assert.Equal("Trần Bình", Settings.Current.UserFullName);
        }

        [Fact]
        public async Task Logout_EndsTheSessionOnTheServer_AndClearsTheStoredTokens()
        {
            using var app = await AuthApp.Start();
            await app.SignIn();
            var token = Settings.Current.AccessToken;

            // The login page publishes true, which then ends the process; false takes the same
            // path up to that point.
            app.Events.GetEvent<DoLogout>().Publish(false);

            Assert.False(await Settings.FinishClearResourceForLogoutTask.Task);
            await AuthApp.Until(() => app.Resolve<IDataService>().GetSettings().AccessToken == null);
            Assert.Null(Settings.Current.RefreshToken);
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, app.Server.Url + "soatve/api/Account/Logout");
            request.Headers.TryAddWithoutValidation("Authorization", token);
            Assert.Equal(HttpStatusCode.Unauthorized, (await http.SendAsync(request)).StatusCode);
        }

        [Fact]
        public async Task SessionRestore_NeedsTheWholeCachedSession()
        {
            using var app = await AuthApp.Start();
            await app.SignIn();
            var auth = app.Resolve<IAuthenticationService>();

            // As at the next start of the app.
            Settings.Current = new SettingInfo();
            Assert.True(auth.doLogin());
            Assert.Equal("soatve01", Settings.Current.UserName);
            Assert.Null(Settings.Current.UserProfile.ThietBiID);

            app.Resolve<IDataService>().CleanSettings();
            Assert.False(auth.doLogin());
        }
    }
}
