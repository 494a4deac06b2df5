/*
 * Backs the app's flyout menu. A tap on a menu entry closes the flyout and navigates to a
 * NavigationPage that wraps the chosen page. The title and request-count texts are not stored;
 * they are rebuilt from the configuration each time a binding reads them. They refresh only when
 * one of the two subscribed events raises their change notice. Destroy removes both subscriptions.
 */
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AppSoatVe.ViewModels
{
    /// <summary>
    /// Menu of the pages that only the menu opens. The header shows the train or station loaded
    /// and the number of new check requests; the pages that change them publish
    /// UpdateTitleMasterPageEvent and UpdateSoYeuCauMoiTextEvent.
    /// </summary>
    public class MenuMasterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// TieuDe is the text shown in the menu; Page is the navigation name placed after
        /// "NavigationPage/".
        /// </summary>
        public class MenuItem
        {
            public string TieuDe { get; set; }
            public string Page { get; set; }
        }

        private readonly ICommonDataService _commonDataService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The list order is the order of the menu, and the list is fixed: nothing adds or removes
        /// entries.
        /// </summary>
        public List<MenuItem> MenuItems { get; } = new List<MenuItem>
        {
            new MenuItem { TieuDe = "Nạp dữ liệu", Page = "NapDuLieuPage" },
            new MenuItem { TieuDe = "Soát vé", Page = "SoatVePage" },
            new MenuItem { TieuDe = "Sơ đồ toa", Page = "SoDoToaPage" },
            new MenuItem { TieuDe = "Lịch sử soát vé", Page = "LichSuSoatVePage" },
            new MenuItem { TieuDe = "Yêu cầu soát vé", Page = "YeuCauSoatVePage" },
            new MenuItem { TieuDe = "Phân công làm việc", Page = "PhanCongLamViecPage" },
            new MenuItem { TieuDe = "Kiểm soát hành lý", Page = "BarCodeHanhLyPage" },
            new MenuItem { TieuDe = "Hành lý trên tàu", Page = "SoatHanhLyPage" },
            new MenuItem { TieuDe = "Thông tin hàng lẻ", Page = "ThongTinHangLePage" },
            new MenuItem { TieuDe = "Vé bổ sung", Page = "VeBoSungPage" },
            new MenuItem { TieuDe = "Báo cáo", Page = "BaoCaoPage" },
            new MenuItem { TieuDe = "Giờ tàu giá vé", Page = "GioTauGiaVePage" },
            new MenuItem { TieuDe = "Vé còn tàu ga", Page = "VeConTauGaPage" },
            new MenuItem { TieuDe = "Thiết lập", Page = "ThietLapPage" },
            new MenuItem { TieuDe = "Tài khoản", Page = "AccountDetail" },
        };

        public DelegateCommand<MenuItem> MenuItemTappedCommand { get; }

        public MenuMasterPageViewModel(INavigationService navigationService, IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _commonDataService = commonDataService;
            _eventAggregator = eventAggregator;
            MenuItemTappedCommand = new DelegateCommand<MenuItem>(OnMenuItemTapped);
            // ThreadOption.UIThread matters here, because RaisePropertyChanged drives the bindings
            // and events may be published from pool threads.
            _eventAggregator.GetEvent<UpdateTitleMasterPageEvent>().Subscribe(OnUpdateTitle, ThreadOption.UIThread);
            _eventAggregator.GetEvent<UpdateSoYeuCauMoiTextEvent>().Subscribe(OnUpdateSoYeuCauMoi, ThreadOption.UIThread);
        }

        /// <summary>
        /// "Tàu SE1 - 13/12/2026 - Toa 3" for train staff, "Ga Hà Nội" for station staff.
        /// </summary>
        public string TieuDe
        {
            get
            {
                // Read fresh on every get, so the title reflects the configuration at the moment
                // of the property change notice.
                var config = _commonDataService.GetConfigData();
                // Station staff always get the station form, whatever train data is stored;
                // without a chosen station they see "Chưa chọn ga".
                if (config.ChucDanh == ChucDanh.GA)
                    return config.Ga == null ? "Chưa chọn ga" : "Ga " + config.Ga.TenGa;
                if (string.IsNullOrEmpty(config.MacTau))
                    return "Chưa nạp dữ liệu tàu";
                // The coach suffix is added only when ToaXeHienTai is non-empty. For example,
                // MacTau "SE1" with no coach gives "Tàu SE1 - " followed by the date alone.
                return "Tàu " + config.MacTau + " - " + config.NgayXP.ToString("dd/MM/yyyy")
                    + (string.IsNullOrEmpty(config.ToaXeHienTai) ? "" : " - Toa " + config.ToaXeHienTai);
            }
        }

        /// <summary>
        /// Concatenation turns Yeucaumoi into text, and a null value leaves only the prefix.
        /// </summary>
        public string SoYeuCauMoiText => "Yêu cầu soát vé mới: " + _commonDataService.GetConfigData().Yeucaumoi;

        private void OnUpdateTitle() => RaisePropertyChanged(nameof(TieuDe));

        private void OnUpdateSoYeuCauMoi() => RaisePropertyChanged(nameof(SoYeuCauMoiText));

        private async void OnMenuItemTapped(MenuItem item)
        {
            // Closes the flyout before navigating, so the new page is not left hidden behind the
            // menu; any other main page is left as it is.
            if (Application.Current.MainPage is FlyoutPage flyout)
                flyout.IsPresented = false;
            await NavigateAsync("NavigationPage/" + item.Page);
        }

        public override void Destroy()
        {
            // Removes the handlers when the view model is destroyed, so they stop raising changes.
            _eventAggregator.GetEvent<UpdateTitleMasterPageEvent>().Unsubscribe(OnUpdateTitle);
            _eventAggregator.GetEvent<UpdateSoYeuCauMoiTextEvent>().Unsubscribe(OnUpdateSoYeuCauMoi);
            base.Destroy();
        }
    }
}
