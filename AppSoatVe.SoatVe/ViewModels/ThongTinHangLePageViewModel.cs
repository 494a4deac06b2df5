/*
 * Drives a page that lists DonHangTheoTauItem rows for the configured MacTau and NgayXP, filtered
 * by a chosen _gaXuong entry, and lets the user refuse one row with a note. Requests go out
 * through ISoatVeService, and their results come back as Prism events. The constructor subscribes
 * to these events on the UI thread, and Destroy unsubscribes from them. The shared _task field
 * lets a search, the selection page or a refusal start only when the previous one has completed. A
 * search sets IsLoading and clears the rows. The reply handler then rebuilds Data with a subtotal
 * row per group, clears IsLoading, and reruns the search if Loai changed meanwhile.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Controls.Popups;
using AppSoatVe.SoatVe.Events;
using AppSoatVe.SoatVe.Views;
using AppSoatVe.SoatVe.Services;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Plugin.Toast;
using Prism.AppModel;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AppSoatVe.SoatVe.ViewModels
{
    /// <summary>
    /// _eventAggregator, _pageDialogService and _navigationService used below come from
    /// ChildBaseViewModel, whose constructor receives the same services.
    /// </summary>
    public class ThongTinHangLePageViewModel : ChildBaseViewModel
    {
        private ISoatVeService _soatVeService;
        private ICommonDataService _commonDataService;
        public static int _gaid;
        /// <summary>
        /// Holds the last started service call or navigation. TimKiem,
        /// OnTimKiemGaXuongCommandExecuted and OnTuChoiDonHangCommandExecuted each check
        /// IsCompleted on it first, so none of them starts while another is still running.
        /// </summary>
        public Task _task;
        /// <summary>
        /// Rows shown by the page, with detail rows and subtotal rows mixed. The reply handler
        /// replaces the whole collection instead of editing it, so notifications for Data are
        /// raised by hand.
        /// </summary>
        private ObservableCollection<DonHangTheoTauItem> _data;
        /// <summary>
        /// Entries offered on the selection page. onFinishLoadDSGaAllTacNghiepEvent fills it with
        /// an extra first entry whose GaID is -1.
        /// </summary>
        public ObservableCollection<ListGaXuongByTauMobileItem> _dsGaXuong;
        private bool _isShowFilter;
        private string _macTau;
        private DateTime _ngayXP;
        /// <summary>
        /// Kind of list requested, stored as an int of LoaiLayDs and starting at LenTau. It also
        /// decides each row's icons and whether its refuse button shows.
        /// </summary>
        private int _loai;
        // The kind of the last search sent.
        private int _loaiTimKiem;
        private bool _isLoading;
        private string _trongLuongText;
        private string _thanhTienText;
        [Obsolete]
        public ThongTinHangLePageViewModel(INavigationService navigationService,
                IPageDialogService pageDialogService, IEventAggregator eventAggregator,
             ISoatVeService soatVeService, ICommonDataService commonDataService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _commonDataService = commonDataService;
            TimKiemGaXuongCommand = new DelegateCommand(OnTimKiemGaXuongCommandExecuted);
            TuChoiDonHangCommand = new DelegateCommand<DonHangTheoTauItem>(OnTuChoiDonHangCommandExecuted);
            _loai = (int)LoaiLayDs.LenTau;
            _data = new ObservableCollection<DonHangTheoTauItem>();
            _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>();
            DataBak = new ObservableCollection<DonHangTheoTauItem>();
            _isLoading = false;
            _isShowFilter = true;
            // For the ChucDanh.NV_ga role MacTau stays null, so searches go out without a MacTau
            // value; other roles search the configured one.
            _macTau = _commonDataService.GetConfigData().ChucDanh == ChucDanh.NV_ga ? null : _commonDataService.GetConfigData().MacTau;
            _ngayXP = _commonDataService.GetConfigData().NgayXP;
            // Subscribing here, before any request is sent, lets the replies to the calls made in
            // OnNavigatedTo reach these handlers. UIThread lets the handlers set bound properties
            // directly.
            _eventAggregator.GetEvent<FinishLoadHangLe_ListGaAllEvent>().Subscribe(onFinishLoadDSGaAllTacNghiepEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishHangLe_RefuseDonHangEvent>().Subscribe(onFinishRefuseDonHangEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLoadHangLe_DonHangTheoTauEvent>().Subscribe(onFinishLoadHangLe_DonHangTheoTauEvent, ThreadOption.UIThread);
        }

        /// <summary>
        /// Only a New navigation loads data: a role-dependent config check must pass, then the
        /// entry list is requested before the first search. A Back navigation from the selection
        /// page brings the picked entry under "gaxuong".
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NV_ga)
                {
                    // Without a configured MaGa (or MacTau for other roles), only the alert is
                    // shown: nothing is requested and the list stays empty.
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", $"Bạn chưa nạp dữ liệu ga, vui lòng kiểm tra lại.", "Đóng thông báo");
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MacTau))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", $"Bạn chưa nạp dữ liệu tàu, vui lòng kiểm tra lại.", "Đóng thông báo");
                        return;
                    }
                }

                // The entry list itself arrives through FinishLoadHangLe_ListGaAllEvent. TimKiem
                // tolerates a null _gaXuong, so the search below does not depend on it.
                await _soatVeService.LoadHangLe_ListAllGaTacNghiepAsync();
                TimKiem();
            }
            else if (parameters.GetNavigationMode() == Prism.Navigation.NavigationMode.Back)
            {
                // A Back navigation without a "gaxuong" value keeps the current selection and does
                // not search.
                ListGaXuongByTauMobileItem ga = parameters.GetValue<ListGaXuongByTauMobileItem>("gaxuong");
                if (ga != null)
                {
                    _gaXuong = ga;
                    RaisePropertyChanged(nameof(GaXuongText));
                    TimKiem();
                }
            }
        }

        /// <summary>
        /// Unsubscribes all three handlers so the event aggregator stops calling into this view
        /// model once the page is destroyed.
        /// </summary>
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishLoadHangLe_ListGaAllEvent>().Unsubscribe(onFinishLoadDSGaAllTacNghiepEvent);
            _eventAggregator.GetEvent<FinishHangLe_RefuseDonHangEvent>().Unsubscribe(onFinishRefuseDonHangEvent);
            _eventAggregator.GetEvent<FinishLoadHangLe_DonHangTheoTauEvent>().Unsubscribe(onFinishLoadHangLe_DonHangTheoTauEvent);
        }

        /// <summary>
        /// Row waiting for a refusal reply. It is set just before the request and cleared by
        /// onFinishRefuseDonHangEvent after a successful reply; after an error reply it stays set.
        /// </summary>
        public DonHangTheoTauItem _DonHangTuChoi { get; set; }
        #region Properties
        /// <summary>
        /// Working list that the reply handler fills before copying it into a new Data collection.
        /// </summary>
        public ObservableCollection<DonHangTheoTauItem> DataBak { get; set; }
        public ObservableCollection<DonHangTheoTauItem> Data { get => _data; set => SetProperty(ref _data, value, () => RaisePropertyChanged(nameof(Data))); }

        /// <summary>
        /// Current selection; its GaID goes into every search. TimKiem swaps a null or "Tất cả ga"
        /// selection for a new empty item, so the -1 GaID of that entry is never sent.
        /// </summary>
        public ListGaXuongByTauMobileItem _gaXuong { get; set; }

        public bool IsShowFilter { get => _isShowFilter; set => SetProperty(ref _isShowFilter, value, () => RaisePropertyChanged(nameof(IsShowFilter))); }

        public string MacTau { get => _macTau; set => SetProperty(ref _macTau, value, () => RaisePropertyChanged(nameof(MacTau))); }

        public DateTime NgayXP { get => _ngayXP; set => SetProperty(ref _ngayXP, value, () => RaisePropertyChanged(nameof(NgayXP))); }

        /// <summary>
        /// Computed, so TimKiem and the reply handler raise it by hand. It is true only once
        /// loading has ended with no rows, so the empty view and the loading state never show
        /// together.
        /// </summary>
        public bool IsKhongCoDuLieu => !IsCoDuLieu && !IsLoading;

        public bool IsCoDuLieu => _data != null && _data.Count > 0;

        public int Loai
        {
            set
            {
                // The result of SetProperty is ignored, so setting the same value again still
                // reruns the search.
                SetProperty(ref _loai, value);
                // Any change of kind reruns the search. The search is skipped if an earlier call
                // in _task is still running; that call's reply then starts it.
                RaisePropertyChanged(nameof(IsShowFilter));
                TimKiem();
            }
            get => _loai;
        }

        /// <summary>
        /// Shows the placeholder "Nhập ga..." whenever the selection is null or has no TenGa. It is
        /// computed, so code that changes _gaXuong raises GaXuongText itself.
        /// </summary>
        public string GaXuongText => _gaXuong == null || (_gaXuong != null && string.IsNullOrEmpty(_gaXuong.TenGa)) ? "Nhập ga..." : _gaXuong.TenGa;
        public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value, () => RaisePropertyChanged(nameof(IsLoading))); }
        /// <summary>
        /// Same test as IsCoDuLieu &amp;&amp; !IsLoading, but read through Data.
        /// </summary>
        public bool IsShowDanhSach
        {
            get
            {
                if (IsLoading == false)
                {
                    if (Data != null && Data.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public string TrongLuongText { get => _trongLuongText;
            set => SetProperty(ref _trongLuongText, value, () => RaisePropertyChanged(nameof(TrongLuongText))); }
        public string ThanhTienText { get => _thanhTienText;
            set => SetProperty(ref _thanhTienText, value, () => RaisePropertyChanged(nameof(ThanhTienText))); }
        #endregion
        #region Commands
        public DelegateCommand TimKiemGaXuongCommand { get; }
        /// <summary>
        /// Once the list is loaded, this passes it and the selected name to the selection page.
        /// Until then it requests the list again and tells the user the list is being fetched.
        /// </summary>
        public async void OnTimKiemGaXuongCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (_dsGaXuong != null && _dsGaXuong.Count > 0)
                {
                    NavigationParameters parameters = new NavigationParameters
                    {
                        { "dsgaxuong", _dsGaXuong },
                        { "thongtinga", _gaXuong?.TenGa},
                    };

                    // The navigation task is stored in _task, so searches and refusals wait until
                    // the navigation completes.
                    _task = _navigationService.NavigateAsync(nameof(SoatHanhLyTimGaXuongPage), parameters);
                }
                else
                {
                    await _soatVeService.LoadHangLe_ListAllGaTacNghiepAsync();
                    await _pageDialogService.DisplayAlertAsync("Thông báo", $"Chưa có dữ liệu danh sách ga xuống, Đang lấy danh sách ga!", "Đóng thông báo");
                }
            }
        }

        public DelegateCommand<DonHangTheoTauItem> TuChoiDonHangCommand { get; }
        [Obsolete]
        public async void OnTuChoiDonHangCommandExecuted(DonHangTheoTauItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (item != null)
                {
                    await PopupNavigation.PushAsync(new GhiChuTuChoiKienHangPage(_pageDialogService), true);
                    // Waits for whatever result is set on the static GhiChuTask source. A null or
                    // empty string leads to the alert below, and no request is sent.
                    var result = await (GhiChuTuChoiKienHangPage.GhiChuTask = new TaskCompletionSource<string>()).Task;
                    if (!string.IsNullOrEmpty(result))
                    {
                        var answer = await _pageDialogService.DisplayAlertAsync("Thông báo", $"Bạn có chắc chắn muốn từ chối đơn hàng này không?", "Có", "Không");
                        if (answer)
                        {
                            // Remembered so the reply handler can update this row; only one
                            // pending row is tracked at a time.
                            _DonHangTuChoi = item;
                            _task = _soatVeService.HangLe_RefuseDonHangMobileAsync(new RefuseDonHangTheoTauInput
                            {
                                Username = Settings.Current.UserName,
                                DonHangID = item.donHangID.Value,
                                ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy),
                                NgayXP = item.NgayXP,
                                MacTau = item.MacTau,
                                GhiChu = result
                            });
                        }
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", $"Bạn chưa nhập ghi chú khi từ chối sẽ không thực hiện được chức năng này. Xin cảm ơn.", "Đóng thông báo");
                    }               
                }
            }
        }
        #endregion

        #region EventHandler
        /// <summary>
        /// Replaces _dsGaXuong with the received list plus a catch-all entry at index 0 (GaID -1),
        /// and selects that entry, even when the user had picked another. An empty list or a Data
        /// of another type keeps the old list.
        /// </summary>
        private void onFinishLoadDSGaAllTacNghiepEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (msg.Data is IEnumerable<ListGaXuongByTauMobileItem> lstGaAllItems)
                {
                    if (lstGaAllItems != null && lstGaAllItems.Count() > 0)
                    {
                        _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>(lstGaAllItems);
                        _dsGaXuong.Insert(0, new ListGaXuongByTauMobileItem { TenGa = "Tất cả ga", KeyWord = "tat ca ga", GaID = -1 });
                        _gaXuong = _dsGaXuong[0];
                        RaisePropertyChanged(nameof(GaXuongText));
                    }
                }
            }
            else
            {
                // On ERROR a toast appears only when Message has text, and the toast shows a fixed
                // text, not Message.
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage($"Load danh sách tàu hành lý có lỗi.");
                }
            }
        }

        /// <summary>
        /// On success, marks the remembered row as refused and hides its refuse button.
        /// RaiseObjChange then refreshes that one row; the list is not reloaded.
        /// </summary>
        private void onFinishRefuseDonHangEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (_DonHangTuChoi != null)
                {
                    _DonHangTuChoi.TauDaXN = (int)HangHoaTauDaXN.TuChoi;
                    _DonHangTuChoi.IsShowTuChoi = false;
                    _DonHangTuChoi.RaiseObjChange();
                    _DonHangTuChoi = null;
                }

                CrossToastPopUp.Current.ShowToastMessage($"Từ chối đơn hàng thành công.");
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage($"Từ chối đơn hàng có lỗi. Vui lòng thử lại");
                }
            }
        }

        /// <summary>
        /// Flattens the reply: for each PrintItems entry with data, its rows numbered from 1, then
        /// one subtotal row with IsGroup set. For example, entries with 3 and 2 rows give 7 rows:
        /// 1, 2, 3, subtotal, 1, 2, subtotal. Entries without data add no row at all.
        /// </summary>
        private async void onFinishLoadHangLe_DonHangTheoTauEvent(BackGrndMsg msg)
        {
            // If Data is not a DonHangTheoTauOutput, the rows stay as TimKiem cleared them, and
            // only the loading state below changes.
            if (msg.Data is DonHangTheoTauOutput resultOutput)
            {
                ThanhTienText = resultOutput.TongTienThuText;
                TrongLuongText = resultOutput.TrongLuongText;
                if (resultOutput.PrintItems != null && resultOutput.PrintItems.Count > 0)
                {
                    // A search can start before the reply of the previous one is shown, so the
                    // rows are those of this reply alone.
                    DataBak.Clear();
                    foreach (var item in resultOutput.PrintItems)
                    {
                        if (item.data != null && item.data.Count() > 0)
                        {
                            var index = 1;
                            foreach (var v in item.data)
                            {
                                // _loai is read when the reply arrives, so a kind changed during
                                // the search styles these rows by the new kind until the rerun
                                // replaces them. Only LenTau rows not yet refused show the refuse
                                // button.
                                if (_loai == (int)LoaiLayDs.LenTau)
                                {
                                    v.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;        
                                    v.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    v.IsShowTuChoi = v.TauDaXN == (int)HangHoaTauDaXN.TuChoi ? false : true;
                                }
                                else if (_loai == (int)LoaiLayDs.TrenTau)
                                {
                                    v.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;
                                    v.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    v.IsShowTuChoi = false;
                                }
                                else
                                {
                                    v.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    v.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;
                                    v.IsShowTuChoi = false;
                                }

                                v.Index = index;
                                v.IsNotGroup = true;
                                v.IsGroup = false;
                                DataBak.Add(v);
                                index++;
                            }

                            DataBak.Add(new DonHangTheoTauItem
                            {
                                TenGaGroup = $"Cộng {item.TenGa}",
                                TrongLuongTT = item.TrongLuongTT,
                                TongTienThu = item.TongTienThu,
                                IsGroup = true,
                                IsNotGroup = false,
                                IsShowTuChoi = false
                            });
                        }
                    }
                    // Assigning the field skips the Data setter, so the change is announced only
                    // after the delay below.
                    _data = new ObservableCollection<DonHangTheoTauItem>(DataBak);
                }
                else
                {
                    _data = new ObservableCollection<DonHangTheoTauItem>();
                }
            }

            // IsLoading stays true for one more second after the reply is processed; after that,
            // IsLoading and the three dependent properties are raised together.
            await Task.Delay(1000);
            IsLoading = false;
            RaisePropertyChanged(nameof(IsKhongCoDuLieu));
            RaisePropertyChanged(nameof(IsShowDanhSach));
            RaisePropertyChanged(nameof(Data));
            // A kind picked while this search ran is searched now.
            if (_loaiTimKiem != _loai) TimKiem();
        }
        #endregion

        /// <summary>
        /// Returns without doing anything while _task is running, including a pending navigation or
        /// refusal. A skipped call is not queued; only a Loai change is caught up later, by the
        /// check at the end of the reply handler.
        /// </summary>
        private void TimKiem()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                IsLoading = true;
                RaisePropertyChanged(nameof(IsKhongCoDuLieu));
                // Both lists are cleared before a new query, so the old rows go while it runs.
                DataBak.Clear();
                _data.Clear();
                RaisePropertyChanged(nameof(IsShowDanhSach));
                RaisePropertyChanged(nameof(Data));

                // With IsShowFilter false the selection is always replaced by a new empty item;
                // with it true, only a null or catch-all selection is.
                if (IsShowFilter)
                {
                    if (_gaXuong == null || (_gaXuong != null && !string.IsNullOrEmpty(_gaXuong.TenGa) && _gaXuong.TenGa == "Tất cả ga"))
                    {
                        _gaXuong = new ListGaXuongByTauMobileItem();
                    }
                }
                else
                {
                    _gaXuong = new ListGaXuongByTauMobileItem();
                }

                _loaiTimKiem = _loai;
                // The reply arrives through FinishLoadHangLe_DonHangTheoTauEvent. NgayXP is read
                // from config rather than from the NgayXP property, so changing the property does
                // not change the search date.
                _task = _soatVeService.LoadHangLe_DonHangTheoTauAsync(new DonHangTheoTauInput
                {
                    Kieu = _loai,
                    NgayXP = _commonDataService.GetConfigData().NgayXP,
                    MacTau = MacTau,
                    GaID = _gaXuong.GaID,
                    ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy)
                });
            }
        }
    }
}
