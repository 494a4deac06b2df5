using AppSoatVe.Authentication.ViewModels;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.Server;
using AppSoatVe.SoatVe.Controls.Popups;
using AppSoatVe.SoatVe.ViewModels;
using AppSoatVe.SoatVe.Views;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The luggage and parcel screens in the app itself (001's App) on the train chief's session,
    /// against the server replacement. The run is SE1's of yesterday, the first the train pickers
    /// show.
    /// </summary>
    public sealed class LuggageTests : IDisposable
    {
        private readonly AppSession _session = new AppSession("truongtau01", "TruongTau@123");
        private readonly Application _previous = Application.Current;
        private App _app;
        private int _sends;

        // The device's services AuthApp registers (device id, sound).
        static LuggageTests() => RuntimeHelpers.RunClassConstructor(typeof(AuthApp).TypeHandle);

        private ICommonDataService Data => _app.Container.Resolve<ICommonDataService>();

        private SeedKienHang Item(int id) => _session.Server.State.Seed.KienHang.Single(x => x.KienHangID == id);

        /// <summary>
        /// Starts the app (no session is kept, so it shows Login) with SE1 of yesterday loaded by a
        /// train chief, and opens a menu page.
        /// </summary>
        private async Task<T> Open<T>(string page)
        {
            if (_app == null)
            {
                _app = await HeadlessScreen.RunOnUiAsync(() => new App());
                await AuthApp.Until(() => HeadlessScreen.CurrentPage?.BindingContext is LoginViewModel);
                var config = Data.GetConfigData();
                config.ChucDanh = ChucDanh.TieuTruong;
                config.MacTau = "SE1";
                config.NgayXP = DateTime.Today.AddDays(-1);
                _app.Container.Resolve<IEventAggregator>().GetEvent<FinishCheckHanhLyEvent>().Subscribe(x => { if (x.Data is BarCode) Interlocked.Increment(ref _sends); }, ThreadOption.PublisherThread, true);
            }
            var result = await HeadlessScreen.RunOnUiAsync(() => _app.Container.Resolve<INavigationService>().NavigateAsync("/NavigationPage/" + page));
            if (!result.Success)
                throw result.Exception;
            await AuthApp.Until(() => HeadlessScreen.CurrentPage.BindingContext is T);
            return (T)HeadlessScreen.CurrentPage.BindingContext;
        }

        /// <summary>
        /// Checks in the label onto the train: the camera reads it on the scan page.
        /// </summary>
        private async Task<BarCode> Scan(int label)
        {
            var vm = await Open<BarCodeHanhLyPageViewModel>("BarCodeHanhLyPage");
            await AuthApp.Until(() => vm.DSTau.Count == 2);
            await AuthApp.Ui(() => vm.CheckInCommand.Tap());
            await AuthApp.Until(() => HeadlessScreen.CurrentPage is BarCodeScanPage);
            var frame = TicketCheckTests.QrPng(label.ToString());
            Assert.True(await HeadlessScreen.RunOnUiAsync(() => DeviceCamera.HandInFrame(frame)));
            await AuthApp.Until(() => Data.getListCheckHanhLy().Any());
            return Data.getListCheckHanhLy().Single();
        }

        /// <summary>
        /// Picks a station on the station search page by typing part of its name.
        /// </summary>
        private static async Task PickStation(string typed, string name)
        {
            await AuthApp.Until(() => HeadlessScreen.CurrentPage is SoatHanhLyTimGaXuongPage);
            var page = HeadlessScreen.CurrentPage;
            await AuthApp.Ui(() =>
            {
                page.FindByName<Entry>("txtGaXuong").Text = typed;
                var list = page.FindByName<ListView>("countryListView");
                int index = ((IEnumerable<ListGaXuongByTauMobileItem>)list.ItemsSource).ToList().FindIndex(x => x.TenGa == name);
                ((IListViewController)list).NotifyRowTapped(index, null);
            });
        }

        /// <summary>
        /// Refuses a row of the list with a note typed in the popup, and confirms.
        /// </summary>
        private static async Task Refuse(ICommand command, object row, string note)
        {
            Page Popup() => Application.Current.MainPage.Navigation.ModalStack.LastOrDefault();
            await AuthApp.Ui(() => command.Execute(row));
            await AuthApp.Until(() => Popup() is GhiChuTuChoiKienHangPage && GhiChuTuChoiKienHangPage.GhiChuTask?.Task.IsCompleted == false);
            await AuthApp.Ui(() =>
            {
                Popup().FindByName<Entry>("txtxGhiChu").Text = note;
                ((IButtonController)Popup().FindByName<Button>("btnOk")).SendClicked();
            });
            (await AuthApp.Dialog()).Answer("Có");
        }

        /// <summary>
        /// "Index id" for an item or order, "Cộng station weight amount" for a station's total.
        /// </summary>
        private static string[] Rows(IEnumerable<HangHoaRow> rows) => rows.Select(x => x switch
        {
            KienHangTheoTauItem k => k.IsGroup ? k.TenGaGroup + " " + k.TrongLuongText + " " + k.ThanhTienText : k.Index + " " + k.KienHangID,
            DonHangTheoTauItem d => d.IsGroup ? d.TenGaGroup + " " + d.TrongLuongText + " " + d.ThanhTienText : d.Index + " " + d.donHangID,
            _ => null
        }).ToArray();

        [Fact]
        public async Task Scan_OntoTheTrain_IsSentOnce_AndMarkedSent()
        {
            var code = await Scan(5108);
            Assert.Equal((2, 3002L), (code.Loai, code.TauID.Value));
            await AuthApp.Until(() => code.StatusUpload == BarCodeStatus.Sent);
            // The upload loop looks for the next label 200 ms after each send.
            await Task.Delay(600);
            Assert.Equal(1, _sends);
            var item = Item(5108);
            Assert.Equal(((int)LoaiLayDs.TrenTau, (int)HangHoaTauDaXN.DaXN, (string)null), (item.Kieu, item.TauDaXN, item.Kho));
        }

        [Fact]
        public async Task Scan_OfAnItemAlreadyOnBoard_IsRefused_AndMarkedErrorSending()
        {
            var code = await Scan(5104);
            await AuthApp.Until(() => code.StatusUpload == BarCodeStatus.ErrorSending);
            Assert.Equal((int)LoaiLayDs.TrenTau, Item(5104).Kieu);
        }

        [Fact]
        public async Task LuggageList_GroupsByStationWithTotals_AndFiltersByDropOffStation()
        {
            var vm = await Open<SoatHanhLyPageViewModel>("SoatHanhLyPage");
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            Assert.Equal(new[] { "1 5108", "2 5109", "Cộng Quảng Ngãi 76 490.000", "1 5110", "Cộng Diêu Trì 8 70.000" }, Rows(vm.Data));
            Assert.Equal(("84 kg", "560.000 đ"), (vm.TrongLuongText, vm.ThanhTienText));

            await AuthApp.Ui(() => vm.Loai = (int)LoaiLayDs.TrenTau);
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            Assert.Equal(new[] { "1 5107", "Cộng Diêu Trì 27 230.000", "1 5104", "Cộng Nha Trang 45 380.000", "1 5105", "2 5106", "Cộng Sài Gòn 49.5 470.000" }, Rows(vm.Data));

            await AuthApp.Ui(() => vm.TimKiemGaXuongCommand.Tap());
            await PickStation("sai", "Sài Gòn");
            await AuthApp.Until(() => vm.GaXuongText == "Sài Gòn" && !vm.IsLoading && vm.Data.Count > 0);
            Assert.Equal(new[] { "1 5105", "2 5106", "Cộng Sài Gòn 49.5 470.000" }, Rows(vm.Data));
            Assert.Equal(("49.5 kg", "470.000 đ"), (vm.TrongLuongText, vm.ThanhTienText));
        }

        [Fact]
        public async Task RefusingAnItem_SendsTheNote_AndTheItemShowsRefusedAfterReload()
        {
            var vm = await Open<SoatHanhLyPageViewModel>("SoatHanhLyPage");
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            await Refuse(vm.TuChoiKienHangCommand, vm.Data.Single(x => x.KienHangID == 5109), "Bao bì rách");
            await AuthApp.Until(() => Item(5109).TauDaXN == (int)HangHoaTauDaXN.TuChoi);
            Assert.Equal("Bao bì rách", Item(5109).GhiChu);

            vm = await Open<SoatHanhLyPageViewModel>("SoatHanhLyPage");
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            var refused = vm.Data.Single(x => x.KienHangID == 5109);
            Assert.Equal(((int?)HangHoaTauDaXN.TuChoi, false), (refused.TauDaXN, refused.IsShowTuChoi));
            Assert.True(vm.Data.Single(x => x.KienHangID == 5108).IsShowTuChoi);
        }

        [Fact]
        public async Task ParcelOrders_GroupByStationWithTotals_AndFilterByStation()
        {
            var vm = await Open<ThongTinHangLePageViewModel>("ThongTinHangLePage");
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            Assert.Equal(new[] { "1 7001", "2 7002", "Cộng Quảng Ngãi 57 690.000", "1 7003", "Cộng Diêu Trì 80.5 960.000", "1 7004", "Cộng Nha Trang 20 260.000" }, Rows(vm.Data));
            Assert.Equal(("157.5 kg", "1.910.000 đ"), (vm.TrongLuongText, vm.ThanhTienText));

            await AuthApp.Ui(() => vm.TimKiemGaXuongCommand.Tap());
            await PickStation("dieu", "Diêu Trì");
            await AuthApp.Until(() => vm.GaXuongText == "Diêu Trì" && !vm.IsLoading && vm.Data.Count > 0);
            Assert.Equal(new[] { "1 7003", "Cộng Diêu Trì 80.5 960.000" }, Rows(vm.Data));
        }

        [Fact]
        public async Task RefusingAnOrder_SendsTheNote_AndMarksItsRow()
        {
            var vm = await Open<ThongTinHangLePageViewModel>("ThongTinHangLePage");
            await AuthApp.Until(() => !vm.IsLoading && vm.Data.Count > 0);
            var order = vm.Data.Single(x => x.donHangID == 7002);
            await Refuse(vm.TuChoiDonHangCommand, order, "Khách hủy gửi");
            await AuthApp.Until(() => order.TauDaXN == (int)HangHoaTauDaXN.TuChoi);
            var onServer = _session.Server.State.Seed.DonHang.Single(x => x.DonHangID == 7002);
            Assert.Equal(((int)HangHoaTauDaXN.TuChoi, "Khách hủy gửi"), (onServer.TauDaXN, onServer.GhiChu));
            Assert.False(order.IsShowTuChoi);
        }

        public void Dispose()
        {
            foreach (var dialog in HeadlessScreen.Dialogs.ToList())
                dialog.Answer(dialog.Cancel ?? dialog.Buttons.Last());
            Application.Current = _previous;
            _session.Dispose();
        }
    }
}
