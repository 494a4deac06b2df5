using AppSoatVe.Common.Adapter;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.Cells.SoDoToa;
using AppSoatVe.SoatVe.Controls.SoDoToa;
using AppSoatVe.SoatVe.Models;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Views;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The ticket-check screens' jobs through their view models, against the server replacement.
    /// </summary>
    public class SoatVeJobTests
    {
        private static string Today => DateTime.Today.ToString("yyyy-MM-dd");

        [Fact]
        public async Task DataLoad_TrainStaff_LoadsTheRouteCoachesAndTickets()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("se1", DateTime.Today);

            Assert.Equal("SE1", screen.Config.MacTau);
            var route = screen.App.Data.getListHanhTrinh();
            Assert.Equal(11, route.Count);
            Assert.Equal(("HNO", 0), (route.First().MaGa, route.First().Km));
            Assert.Equal(("SGO", 1726), (route.Last().MaGa, route.Last().Km));
            Assert.Equal(new[] { "NgoiMemA2T80L", "NgoiMem56", "NamKhoang6", "GP", "NamKhoang4", "NamKhoang4An20" }, screen.App.Data.getListToaXe().Select(x => x.ToaXe));
            Assert.Equal(18, screen.App.Data.getListTicket().Count);
        }

        [Fact]
        public async Task DataLoad_StationStaff_PicksTheStation_ThenLoadsItsTrains()
        {
            using var screen = new SoatVeScreen("nvga01", "NhanVienGa@123");
            await screen.App.Common.GetListDoiTuongAsync();
            await screen.App.Common.GetListLoaiChoAsync();
            await screen.App.Common.LoadHanhLy_ListGaAllAsync(new KienHangTheoTauInput { ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });
            screen.Config.ChucDanh = ChucDanh.GA;
            var vm = screen.Open<NapDuLieuPageViewModel>();

            vm.GaText = "vinh";
            SoatVeScreen.Tap(vm.TextChangedGaCommand, "vinh");
            SoatVeScreen.Tap(vm.SelectItemGaCommand, Assert.Single(vm.DSGa));
            var loaded = screen.App.Next<FinishNapDuLieuEvent, BackGrndMsg>();
            SoatVeScreen.Tap(vm.NapDuLieuCommand);
            await SoatVeScreen.Answer("Tiếp tục");
            await loaded;

            Assert.Equal("VIN", screen.Config.MaGa);
            await SoatVeScreen.Until(() => screen.App.Data.getListMacTau().Count == 3, "the station's trains");
            Assert.Equal(new[] { "NA1", "SE1", "SE2" }, screen.App.Data.getListMacTau().Select(x => x.MacTau).OrderBy(x => x));
            Assert.Equal(71000121, Assert.Single(screen.App.Data.getListTicket()).TicketId);
        }

        [Fact]
        public async Task SeatMap_MarksCheckedSeats_AndASeatOpensItsTicket()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("SE1", DateTime.Today);
            var vm = screen.Open<SoDoToaPageViewModel>();
            vm.SelectedToaXeIndex = 0;

            var coach = (DMToaXe)Assert.Single(vm.DataSource);
            Assert.Equal("SE1 (SL HK 18/236 - P1) - Toa 1 (SL HK 3/80)", vm.MoTaText);
            var cell = (ViewCell)new SoDoToaTemplateSelector().SelectTemplate(coach, new ListView { BindingContext = vm }).CreateContent();
            cell.BindingContext = coach;
            var seats = ((IElementController)cell.View).Descendants().OfType<sodotoa_bed_item>().ToDictionary(x => ((DMTicket)x.BindingContext).ChoSo);
            Assert.Equal(80, seats.Count);
            Assert.Equal((71000101, true, "#0EEAFF"), Seat(seats[5]));
            Assert.Equal((71000103, false, "#DF5327"), Seat(seats[12]));
            Assert.Equal(-1, ((DMTicket)seats[33].BindingContext).GiaVe);

            Tap(seats[33]);
            Tap(seats[12]);
            var (name, parameters) = await screen.Navigated();
            Assert.Equal("chitietve", name);
            Assert.Equal(71000103, parameters.GetValue<DMTicket>("ve").TicketId);
        }

        private static (long, bool, string) Seat(sodotoa_bed_item seat)
        {
            var ticket = (DMTicket)seat.BindingContext;
            return (ticket.TicketId, ticket.IsTicketValidated, ticket.BackgroundImg);
        }

        private static void Tap(sodotoa_bed_item seat) => ((TapGestureRecognizer)seat.Content.GestureRecognizers.Single()).SendTapped(seat.Content);

        [Fact]
        public async Task History_SendsThePendingChecks()
        {
            using var screen = new SoatVeScreen();
            await screen.App.Common.MarkValidated(new DMTicket { TicketId = 71000105 }, null);
            var vm = screen.Open<LichSuSoatVePageViewModel>();
            Assert.Equal(1, vm.SoLuongLichSuSoatVe);

            SoatVeScreen.Tap(vm.LogLichSuSoatVeCommand);
            await SoatVeScreen.Until(() => vm.SoLuongLichSuSoatVe == 0 && !vm.IsLoading, "the upload");

            Assert.False(Configuration.isStopServiceGuiDuLieu);
            var onServer = await DatabaseApiAdapter.GetLichSuSoatVeAllAsync(new GetValidationLogsAllInput { ListTicketId = "SE1@" + Today }, Settings.Current.UserName, Settings.Current.AccessToken);
            Assert.Single(onServer.Data, x => x.TicketId == 71000105);
        }

        [Fact]
        public async Task CheckRequests_ListsThePendingOnes_AndOneOpensItsTicket()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("SE1", DateTime.Today);
            screen.App.Data.getListTicketCheck().Clear();
            screen.Config.ChucDanh = ChucDanh.SoatVe;
            var vm = screen.Open<YeuCauSoatVePageViewModel>();

            await SoatVeScreen.Until(() => vm.ItemCount == 2, "the requests");
            Assert.Equal(new long[] { 71000103, 71000111 }, vm.Items.Select(x => x.TicketId).OrderBy(x => x));
            Assert.Equal(2, screen.Config.Yeucaumoi);
            SoatVeScreen.Tap(vm.SelectedItemCommand, vm.Items.Single(x => x.TicketId == 71000111));
            var (name, parameters) = await screen.Navigated();
            Assert.Equal(("chitietve", 71000111), (name, parameters.GetValue<DMTicket>("ve").TicketId));
        }

        [Fact]
        public async Task CrewTasks_TrainChiefAssignsATask()
        {
            using var screen = new SoatVeScreen("truongtau01", "TruongTau@123");
            await screen.App.Common.GetListCongViecAsync();
            screen.Config.ChucDanh = ChucDanh.TRUONGTAU;
            screen.Config.MacTau = "SE1";
            screen.Config.NgayXP = DateTime.Today;
            var vm = screen.Open<PhanCongLamViecPageViewModel>();

            await SoatVeScreen.Until(() => vm.DSNhanVien.Count == 2, "the crew");
            var member = vm.DSNhanVien.Single(x => x.MaNV == "soatve02");
            Assert.Equal("Chưa phân công", member.CongViecText);
            SoatVeScreen.Tap(vm.ChonCongViecCommand, member);
            await SoatVeScreen.Answer("Trực toa hàng");
            await SoatVeScreen.Until(() => member.DMCongViecID == 3, "the chosen task");
            SoatVeScreen.Tap(vm.PhanCongCommand);
            await SoatVeScreen.Answer("Có");
            Assert.Equal("Phân công công việc cho danh sách nhân viên thành công", await screen.Toast());

            var crew = screen.App.Next<FinishGetDSNhanVienPhanCongEvent, BackGrndMsg>();
            await screen.App.Common.GetDSNhanVienPhanViecByMacTauNgayXPAsync(new GetDSNhanVienPhanViecByMacTauNgayXPInput { MacTau = "SE1", NgayXP = DateTime.Today.ToString("MM-dd-yyyy") });
            var saved = ((GetListPhanCongViecByMacTauNgayXPOutput)(await crew).Data).data.Single(x => x.MaNV == "soatve02");
            Assert.Equal(((short?)3, "truongtau01"), (saved.DMCongViecID, saved.NguoiPhanCong));
        }

        [Fact]
        public async Task Settings_DeviceIdSoundVibrationIntervalAndPassword()
        {
            using var screen = new SoatVeScreen();
            var vm = screen.Open<ThietLapPageViewModel>();
            ThietLapItem Row(ThietLapItemType type) => vm.DSDanhMuc.Single(x => x.Type == type);

            Assert.Equal(("SV-DEVICE-0001", true), (Row(ThietLapItemType.mathietbi).GhiChu, Row(ThietLapItemType.mathietbi).IsShowGhiChu));
            SoatVeScreen.Tap(vm.SelectItemCommand, Row(ThietLapItemType.tattiengsoatve));
            SoatVeScreen.Tap(vm.SelectItemCommand, Row(ThietLapItemType.tatrungsoatve));
            Assert.Equal((true, true), (screen.Config.IsSound, screen.Config.IsVibrate));
            Assert.Equal("Tắt tiếng soát vé", Row(ThietLapItemType.tattiengsoatve).TieuDe);

            SoatVeScreen.Tap(vm.SelectItemCommand, Row(ThietLapItemType.chukynapdulieu));
            await SoatVeScreen.Answer("15 phút");
            await SoatVeScreen.Until(() => screen.Config.FetchingInterval == 15, "the new interval");
            Assert.Equal("15 phút", Row(ThietLapItemType.chukynapdulieu).GhiChu);

            SoatVeScreen.Tap(vm.SelectItemCommand, Row(ThietLapItemType.doimatkhau));
            Assert.Equal("ChangePassword", (await screen.Navigated()).Name);
        }

        /// <summary>
        /// The device's app information once the store holds a newer version (no app name, as
        /// when none is registered).
        /// </summary>
        private sealed class StoreHasNewerVersion : IAssemblyInfoService
        {
            public bool IsLatestVersion() => false;
            public string GetAppName() => null;
            public string GetAssemblyVersion() => throw new NotSupportedException();
            public bool isApplicationInTheBackground() => throw new NotSupportedException();
            public string GetAssemblyBuild() => throw new NotSupportedException();
            public void OpenAppStore(string url) => throw new NotSupportedException();
            public string GetDeviceID() => throw new NotSupportedException();
            public void OpenAppSettings() => throw new NotSupportedException();
            public string GetOsVersion() => throw new NotSupportedException();
            public Task<bool> CheckAndRequestStoragePermission() => throw new NotSupportedException();
            public Task<bool> CheckAndRequestCameraPermission() => throw new NotSupportedException();
            public string GetOutputPath(string path, string ext, long index = 0) => throw new NotSupportedException();
            public string GetUniquePath(string path, string name) => throw new NotSupportedException();
        }

        [Fact]
        public async Task Settings_ReloadCatalogue_AndCheckVersion()
        {
            using var screen = new SoatVeScreen();
            var before = DependencyService.Get<IAssemblyInfoService>();
            DependencyService.RegisterSingleton<IAssemblyInfoService>(new StoreHasNewerVersion());
            try
            {
                Settings.Current.UpdateVersionURL = Configuration.Server + "store";
                var vm = screen.Open<ThietLapPageViewModel>();

                SoatVeScreen.Tap(vm.SelectItemCommand, vm.DSDanhMuc.Single(x => x.Type == ThietLapItemType.napdanhmucdoituong));
                Assert.Equal("Nạp danh mục đối tượng thành công", await screen.Toast());
                Assert.Equal(9, screen.App.Data.getListDoiTuong().Count);

                var version = screen.App.Next<UpdateAppVersionEvent, bool>();
                SoatVeScreen.Tap(vm.SelectItemCommand, vm.DSDanhMuc.Single(x => x.Type == ThietLapItemType.kiemtraphienban));
                Assert.False(await version);
            }
            finally
            {
                // Other tests keep the device information they registered.
                if (before != null) DependencyService.RegisterSingleton(before);
            }
        }

        [Fact]
        public async Task Timetable_ShowsTheRunsBetweenTheRouteEnds()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("SE1", DateTime.Today);
            var vm = screen.Open<GioTauGiaVePageViewModel>();

            Assert.Equal(Configuration.Server + "web/giotau/HNO/SGO/" + Today, vm.Url);
            var page = await HeadlessScreen.RunOnUiAsync(() => new GioTauGiaVePage { BindingContext = vm });
            Assert.Equal(vm.Url, ((UrlWebViewSource)((StackLayout)page.Content).Children.OfType<WebView>().Single().Source).Url);
            var html = await new HttpClient().GetStringAsync(vm.Url);
            Assert.Contains("<td>SE1</td><td>" + DateTime.Today.ToString("dd/MM") + " 19:25</td>", html);
        }

        [Fact]
        public async Task TicketsByStation_OpensTheSeatsLeftOfTheStation()
        {
            using var screen = new SoatVeScreen();
            await screen.LoadTrain("SE1", DateTime.Today);
            var vm = screen.Open<VeConTauGaPageViewModel>();
            Uri opened = null;
            var hook = HeadlessScreen.OpenUri;
            HeadlessScreen.OpenUri = x => opened = x;
            try
            {
                vm.SelectedGaIndex = 3;
                SoatVeScreen.Tap(vm.XemVeConTauGaCommand);
            }
            finally
            {
                HeadlessScreen.OpenUri = hook;
            }

            Assert.Equal(Configuration.Server + "web/vecon?ga=VIN&mactau=SE1&ngayxp=" + Today, opened?.ToString());
            var html = await new HttpClient().GetStringAsync(opened);
            Assert.Contains("<tr><td>1</td><td>NgoiMemA2T80L</td><td>80</td><td>2</td><td>78</td></tr>", html);
        }
    }
}
