using AppSoatVe.Authentication.Services;
using AppSoatVe.Authentication.ViewModels;
using AppSoatVe.Authentication.Views;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Adapter;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Plugin.InputKit.Shared.Controls;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AppSoatVe.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task Login_WithEmptyFields_ShowsTheirMessages()
        {
            using var app = await AuthApp.Start();
            var login = app.Screen<LoginViewModel>();

            await AuthApp.Ui(() => login.LoginCommand.Tap());

            Assert.Equal("Chưa nhập tài khoản đăng nhập", login.TaiKhoanMsg);
            Assert.Equal("Chưa nhập mật khẩu đăng nhập", login.MatKhauMsg);
            Assert.False(login.IsLoading);
        }

        [Fact]
        public async Task Login_WithAWrongPassword_ShowsTheServersMessage()
        {
            using var app = await AuthApp.Start();
            var login = app.Screen<LoginViewModel>();

            await AuthApp.Ui(() =>
            {
                login.UserName = "soatve01";
                login.Password = "sai-mat-khau";
                login.LoginCommand.Tap();
            });

            await AuthApp.Until(() => login.IsShowMessage);
            Assert.Equal("Thông tin đăng nhập không chính xác, vui lòng kiểm tra lại tài khoản và mật khẩu!", login.Message);
            Assert.Null(Settings.Current.AccessToken);
        }

        [Fact]
        public async Task Login_AsStationStaff_StoresTheSession_LoadsTheCatalogues_AndOpensTheDataLoad()
        {
            using var app = await AuthApp.Start();
            var loadStarted = new TaskCompletionSource();
            app.Events.GetEvent<StartNapDuLieuServiceEvent>().Subscribe(() => loadStarted.TrySetResult(), Prism.Events.ThreadOption.PublisherThread, true);
            var uploadStarted = app.Next<FinishLogLichSuSoatVeEvent, BackGrndMsg>();
            var page = (Login)HeadlessScreen.CurrentPage;
            // The radio button labelled "NV Ga".
            await AuthApp.Ui(() => ((RadioButton)page.FindByName("RdbNhanVienTau")).IsChecked = true);

            await app.SignIn();

            var saved = app.Resolve<IDataService>().GetSettings();
            Assert.Equal("soatve01", saved.UserName);
            Assert.Equal("SV-DEVICE-0001", saved.DeviceID);
            Assert.StartsWith("Bearer 102", saved.AccessToken);
            Assert.Equal("Trần Thị Bình", saved.UserProfile.TenNV);
            var data = app.Resolve<ICommonDataService>();
            Assert.NotEmpty(data.getListDoiTuong());
            Assert.NotEmpty(data.getListLoaiCho());
            Assert.Equal(ChucDanh.TieuThuong, data.GetConfigData().ChucDanh);
            Assert.NotEmpty(data.getListGaHangHoa());
            Assert.Equal("SUCCESS", (await uploadStarted).Code);
            await loadStarted.Task.WaitAsync(TimeSpan.FromSeconds(5));
        }

        [Fact]
        public async Task Login_OnAnUnknownDevice_OpensFirstTimeVerify_WhichGetsARegistrationCode()
        {
            Environment.SetEnvironmentVariable("APPSOATVE_DEVICE_ID", "SV-DEVICE-MOI");
            try
            {
                using var app = await AuthApp.Start();
                var login = app.Screen<LoginViewModel>();

                await AuthApp.Ui(() =>
                {
                    login.UserName = "soatve01";
                    login.Password = "SoatVe@123";
                    login.LoginCommand.Tap();
                });

                await AuthApp.Until(() => HeadlessScreen.CurrentPage is FirstTimeVerify);
                var verify = app.Screen<FirstTimeVerifyViewModel>();
                Assert.Equal(2, verify.Status);
                Assert.Contains("cung cấp mã đăng ký thiết bị", verify.MoTa);
                await AuthApp.Until(() => verify.DeviceName == "DK0001");
                Assert.Equal("Thông tin thiết bị không chính xác", login.Message);
                // The server now waits to register the device.
                var check = await app.Resolve<IAuthenticationService>().CheckDeviceAsync(new CheckDeviceInput { DeviceKey = "SV-DEVICE-MOI" });
                Assert.Equal(3, check.Data.Status);
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPSOATVE_DEVICE_ID", null);
            }
        }

        [Fact]
        public async Task ExpiredToken_BringsLoginBack_AndTheSameUsersLoginResumesTheWaitingCall()
        {
            using var app = await AuthApp.Start();
            await app.SignIn();
            Settings.Current.AccessToken = "Bearer 102het-han";
            var renew = app.Next<RenewTockenEvent, string>();
            var loaded = app.Next<FinishNapDanhMucDoiTuongEvent, BackGrndMsg>();

            _ = app.Resolve<ICommonService>().GetListDoiTuongAsync();
            await renew;
            // What App does on RenewTockenEvent.
            await AuthApp.Ui(() => Settings.NavigationService.NavigateAsync("Login", new NavigationParameters { { "IsRenewSession", true } }));
            var expired = await AuthApp.Dialog();
            Assert.Equal("Phiên đăng nhập đã hết hạn. Vui lòng đăng nhập lại", expired.Message);
            expired.Answer("Đóng thông báo");
            await app.SignIn(password: "SoatVe@123");

            Assert.Equal("SUCCESS", (await loaded).Code);
            Assert.Null(DBApiAdapterBase.RenewTokenTask);
            Assert.NotEqual("Bearer 102het-han", Settings.Current.AccessToken);
        }

        [Fact]
        public async Task RenewingTheSession_AsAnotherUser_AsksToLogOutFirst()
        {
            using var app = await AuthApp.Start();
            Settings.Current.UserName = "soatve01";
            await app.Navigate("Login", new NavigationParameters { { "IsRenewSession", true } });
            (await AuthApp.Dialog()).Answer("Đóng thông báo");
            var login = app.Screen<LoginViewModel>();

            await AuthApp.Ui(() =>
            {
                login.UserName = "soatve02";
                login.Password = "SoatVe@123";
                login.LoginCommand.Tap();
            });
            var ask = await AuthApp.Dialog();
            Assert.Contains("cần phải đăng xuất", ask.Message);
            // "Đăng xuất" would log out and end the process (DoLogout(true)).
            ask.Answer("Không");

            await AuthApp.Until(() => login.UserName == "soatve01");
            Assert.Null(Settings.Current.AccessToken);
        }
    }
}
