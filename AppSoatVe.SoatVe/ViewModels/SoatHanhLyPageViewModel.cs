/*
 * This view model runs a baggage-check screen for one train at a time. The first forward
 * navigation checks the stored config and asks the service for trains. The train, car, drop-off
 * station and parcel lists then arrive through event-aggregator events, handled on the UI thread.
 * Picking a train, car, stage (Loai) or drop-off station leads to TimKiem, which sends one parcel
 * search and keeps its task in _task. Until that task completes, further searches, the station
 * picker and refusals are ignored. The parcel reply handler builds grouped rows, ends loading and
 * re-searches if the stage changed meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using AppSoatVe.Common.Dto;
using AppSoatVe.SoatVe.Services;
using System.Collections.ObjectModel;
using AppSoatVe.SoatVe.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.Controls.Popups;
using Rg.Plugins.Popup.Services;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Services;
using Plugin.Toast;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class SoatHanhLyPageViewModel : ChildBaseViewModel
    {
        private ISoatVeService _soatVeService;
        private ICommonDataService _commonDataService;
        public static int _gaid = 0;
        /// <summary>
        /// Shared gate for TimKiem, the station picker command and the refuse command: each runs
        /// only when this is null or completed. It holds whichever of the last search, navigation
        /// or refusal was started last, so a search asked for during a refusal is dropped.
        /// </summary>
        public Task _task;
        /// <summary>
        /// Rows bound through Data. TimKiem empties it in place, and the parcel reply handler swaps
        /// in a new collection.
        /// </summary>
        private ObservableCollection<KienHangTheoTauItem> _data;

        /// <summary>
        /// Drop-off stations of the current train. After a load, index 0 is the "Tất cả ga" entry
        /// with GaID -1. The whole collection is passed to the station search page.
        /// </summary>
        public ObservableCollection<ListGaXuongByTauMobileItem> _dsGaXuong;

        /// <summary>
        /// The parcel whose refusal request is in flight. The refuse reply handler marks it refused
        /// and then clears it.
        /// </summary>
        public KienHangTheoTauItem _kienHangTuChoi { get; set; }

        /// <summary>
        /// True only when a train with a TauID is set and the stage is not LenTau. When false,
        /// TimKiem drops the car and station filters.
        /// </summary>
        private bool _isShowFilter;

        private ObservableCollection<ListXeByTauMobileItem> _dsXe;
        /// <summary>
        /// Set to -1 until a car list arrives. The car list handler writes it directly, which skips
        /// the IndexXe setter and so starts no search.
        /// </summary>
        private int _indexXe;

        private ObservableCollection<ThongTinTauItem> _dsTau;
        private int _indexTau;

        /// <summary>
        /// Current stage as the int of LoaiLayDs. It is compared with _loaiTimKiem once a parcel
        /// reply is shown.
        /// </summary>
        private int _loai;
        // The kind of the last search sent.
        private int _loaiTimKiem;

        /// <summary>
        /// Selected train. TimKiem does nothing while this is null or its TauID is null.
        /// </summary>
        private ThongTinTauItem _tau;
        private bool _isLoading;
        private string _trongLuongText;
        private string _thanhTienText;

        /// <summary>
        /// Rows built by the parcel reply handler and then copied into a separate collection for
        /// Data.
        /// </summary>
        public ObservableCollection<KienHangTheoTauItem> DataBak { get; set; }
        /// <summary>
        /// Current car filter. An item without SoHieuXe means no car filter is sent.
        /// </summary>
        public ListXeByTauMobileItem _xe { get; set; }
        public ListGaXuongByTauMobileItem _gaXuong { get; set; }

        [Obsolete]
        public SoatHanhLyPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ISoatVeService soatVeService, ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _commonDataService = commonDataService;

            TimKiemGaXuongCommand = new DelegateCommand(OnTimKiemGaXuongCommandExecuted);
            TuChoiKienHangCommand = new DelegateCommand<KienHangTheoTauItem>(OnTuChoiKienHangCommandExecuted);
            // The screen starts on the LenTau stage, so the filter is hidden and the "Ga lên tàu"
            // column label is shown.
            _loai = (int)LoaiLayDs.LenTau;
            _isShowFilter = false;
            _dsXe = new ObservableCollection<ListXeByTauMobileItem>();
            _data = new ObservableCollection<KienHangTheoTauItem>();
            _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>();
            this.DataBak = new ObservableCollection<KienHangTheoTauItem>();
            _dsTau = new ObservableCollection<ThongTinTauItem>();
            // -1 in both indexes means nothing has been picked yet.
            _indexXe = -1;
            _indexTau = -1;
            _isLoading = false;
            _xe = new ListXeByTauMobileItem();
            _tau = new ThongTinTauItem();

            // Handlers run on the UI thread because they change bound collections and raise
            // property changes. Destroy must unsubscribe these same five handlers.
            _eventAggregator.GetEvent<FinishLoadHanhLy_KienHangTheoTauEvent>().Subscribe(onFinishLoadHanhLy_KienHangTheoTauEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLoadHanhLy_ListGaXuongTheoTauEvent>().Subscribe(onFinishLoadDSGaXuongByTauHanhLyEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLoadHanhLy_ListXeTheoTauEvent>().Subscribe(onFinishLoadDSXeByTauHanhLyEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLoadDSTauHanhLyEvent>().Subscribe(onFinishLoadDSTauHanhLyEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishHanhLy_RefuseKienHangEvent>().Subscribe(onFinishRefuseKienHangEvent, ThreadOption.UIThread);
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A new navigation loads the train list. A back navigation carries the result of a
            // page opened from here.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // Station staff need MaGa in the config and everyone else needs MacTau. If the
                // needed value is missing, an alert is shown and nothing loads, so DSTau stays
                // empty and IsKhongCoTau stays true.
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienGa)
                {
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa nạp dữ liệu ga, vui lòng kiểm tra lại.", "Đóng thông báo");
                        return;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MacTau))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa nạp dữ liệu tàu, vui lòng kiểm tra lại.", "Đóng thông báo");
                        return;
                    }
                }
                // Station staff send no train code. Others send their own train code, and GaID is
                // always 0 here.
                string macTau = null;
                if (_commonDataService.GetConfigData().ChucDanh != ChucDanh.NhanVienGa)
                {
                    macTau = _commonDataService.GetConfigData().MacTau;
                }

                // Awaiting this only waits for the request. The train list itself comes later
                // through FinishLoadDSTauHanhLyEvent.
                await _soatVeService.LoadDSTauHanhLyAsync(new KienHangInput { MacTau = macTau, GaID = 0, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });
            }
            else if (parameters.GetNavigationMode() == NavigationMode.Back)
            {
                // A "tau" value coming back replaces the train, recomputes filter visibility from
                // the stage the same way the Loai setter does, and searches.
                if (parameters.GetValue<ThongTinTauItem>("tau") is ThongTinTauItem it)
                {
                    _tau = it;
                    if (_loai != (int)LoaiLayDs.LenTau)
                    {
                        _isShowFilter = true;
                    }
                    else
                    {
                        _isShowFilter = false;
                    }

                    this.RaisePropertyChanged(nameof(GaXuongText));
                    this.RaisePropertyChanged(nameof(IsShowFilter));

                    TimKiem();
                }

                // A "gaxuong" value comes back from the station search page. If "tau" was also
                // present, this second TimKiem is dropped while the first search's _task is still
                // running.
                if (parameters.GetValue<ListGaXuongByTauMobileItem>("gaxuong") is ListGaXuongByTauMobileItem xItem)
                {
                    _gaXuong = xItem;
                    this.RaisePropertyChanged(nameof(GaXuongText));

                    TimKiem();
                }
            }
        }

        /// <summary>
        /// Unsubscribes the five handlers from the constructor so this instance stops reacting to
        /// later service events.
        /// </summary>
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishLoadHanhLy_KienHangTheoTauEvent>().Unsubscribe(onFinishLoadHanhLy_KienHangTheoTauEvent);
            _eventAggregator.GetEvent<FinishLoadHanhLy_ListXeTheoTauEvent>().Unsubscribe(onFinishLoadDSXeByTauHanhLyEvent);
            _eventAggregator.GetEvent<FinishLoadHanhLy_ListGaXuongTheoTauEvent>().Unsubscribe(onFinishLoadDSGaXuongByTauHanhLyEvent);
            _eventAggregator.GetEvent<FinishLoadDSTauHanhLyEvent>().Unsubscribe(onFinishLoadDSTauHanhLyEvent);
            _eventAggregator.GetEvent<FinishHanhLy_RefuseKienHangEvent>().Unsubscribe(onFinishRefuseKienHangEvent);
        }

        public ObservableCollection<KienHangTheoTauItem> Data
        {
            get => _data;
            set => SetProperty(ref _data, value, () =>
            {
                RaisePropertyChanged("Data");
            }, nameof(Data));
        }

        public bool IsShowFilter
        {
            get => _isShowFilter;
            set => SetProperty(ref _isShowFilter, value, () =>
            {
                RaisePropertyChanged("IsShowFilter");
            }, nameof(IsShowFilter));
        }

        public ObservableCollection<ListXeByTauMobileItem> DSXe
        {
            get => _dsXe;
            set => SetProperty(ref _dsXe, value, () =>
            {
                RaisePropertyChanged("DSXe");
            }, nameof(DSXe));
        }

        /// <summary>
        /// Setting this picks the car at that index and searches. While DSXe is not empty, the
        /// value must be a valid index into it.
        /// </summary>
        public int IndexXe
        {
            get => _indexXe;
            set
            {
                SetProperty(ref _indexXe, value, () =>
                {
                    RaisePropertyChanged("IndexXe");
                }, nameof(IndexXe));

                // With an empty car list only the index is stored, and no search runs.
                if (_dsXe != null && _dsXe.Count > 0)
                {
                    _xe = _dsXe[_indexXe];
                    TimKiem();
                }
            }
        }

        public ObservableCollection<ThongTinTauItem> DSTau
        {
            get => _dsTau;
            set => SetProperty(ref _dsTau, value, () =>
            {
                RaisePropertyChanged("DSTau");
            }, nameof(DSTau));
        }

        /// <summary>
        /// Setting this picks the train at that index and clears the car and station filters. While
        /// DSTau is not empty, the value must be a valid index.
        /// </summary>
        public int IndexTau
        {
            get => _indexTau;
            set
            {
                SetProperty(ref _indexTau, value, () =>
                {
                    RaisePropertyChanged("IndexTau");
                }, nameof(IndexTau));

                // Picking a train reloads its stations and cars and then searches. Those two loads
                // are not awaited, so the search runs with no car or station filter, as the
                // pickers show until the new lists come.
                if (_dsTau != null && _dsTau.Count > 0)
                {
                    // Replacing _xe and _gaXuong with empty items here keeps the old train's car
                    // or station from being sent in the new train's search.
                    _tau = _dsTau[_indexTau];
                    _xe = new ListXeByTauMobileItem();
                    _gaXuong = new ListGaXuongByTauMobileItem();

                    _soatVeService.LoadHanhLy_ListGaXuongTheoTauAsync(new KienHangTheoTauInput { TauID = _tau.TauID, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });
                    _soatVeService.LoadHanhLy_ListXeTheoTauAsync(new KienHangTheoTauInput { TauID = _tau.TauID, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });

                    TimKiem();
                }
            }
        }

        /// <summary>
        /// Both flags depend only on whether the train list has entries. The train handler raises
        /// both after each successful load.
        /// </summary>
        public bool IsKhongCoTau => !IsCoTau;
        public bool IsCoTau => _dsTau != null && _dsTau.Count > 0;

        /// <summary>
        /// The setter searches even when the value is unchanged. Example: picking DenKeHang with a
        /// train set makes _isShowFilter true, so TimKiem keeps the car and station filters. If a
        /// search is running, TimKiem returns, and the reply handler starts the new stage's search.
        /// </summary>
        public int Loai
        {
            get => _loai;
            set
            {
                SetProperty(ref _loai, value, nameof(Loai));

                // Without a train the filter stays hidden whatever the stage is.
                if (_tau != null && _tau.TauID != null)
                {
                    if (_loai != (int)LoaiLayDs.LenTau)
                    {
                        _isShowFilter = true;
                    }
                    else
                    {
                        _isShowFilter = false;
                    }
                }
                else
                {
                    _isShowFilter = false;
                }
                this.RaisePropertyChanged(nameof(ColumnText));
                this.RaisePropertyChanged(nameof(IsShowFilter));

                TimKiem();
            }
        }

        public ThongTinTauItem Tau
        {
            get => _tau;
            set => SetProperty(ref _tau, value, () =>
            {
                RaisePropertyChanged("Tau");
            }, nameof(Tau));
        }

        /// <summary>
        /// Shows the placeholder when no station is chosen or it has no name, which includes the
        /// empty item that TimKiem puts in when the filter is off.
        /// </summary>
        public string GaXuongText
        {
            get
            {
                if (_gaXuong == null || (_gaXuong != null && _gaXuong.TenGa == null))
                {
                    return "Nhập ga xuống...";
                }
                return _gaXuong.TenGa;
            }
        }
        /// <summary>
        /// The column label follows the stage. Any stage other than LenTau and DenKeHang gets "Ga
        /// vào sổ", the label for the register station.
        /// </summary>
        public string ColumnText
        {
            get
            {
                if (_loai == (int)LoaiLayDs.LenTau)
                {
                    return "Ga lên tàu";
                }
                else if (_loai == (int)LoaiLayDs.DenKeHang)
                {
                    return "Ga đến KH";
                }

                return "Ga vào sổ";
            }
        }
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value, () =>
            {
                RaisePropertyChanged("IsLoading");
            }, nameof(IsLoading));
        }
        /// <summary>
        /// Computed from IsLoading and Data, so it must be raised by hand after either one changes.
        /// TimKiem and the reply handler both do this.
        /// </summary>
        public bool IsShowDanhSach
        {
            get
            {
                if (!IsLoading && (Data != null && Data.Count > 0))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Totals are copied from each parcel reply as the service sends them.
        /// </summary>
        public string TrongLuongText { get => _trongLuongText; set => SetProperty(ref _trongLuongText, value, () =>
        {
            RaisePropertyChanged(nameof(TrongLuongText));
        }, nameof(TrongLuongText)); }

        public string ThanhTienText { get => _thanhTienText; set => SetProperty(ref _thanhTienText, value, () =>
        {
            RaisePropertyChanged(nameof(ThanhTienText));
        }, nameof(ThanhTienText)); }

        public DelegateCommand TimKiemGaXuongCommand { get; }

        /// <summary>
        /// Opens the drop-off station picker with the list and the current station name. The
        /// navigation task is stored in _task, so a second tap or a search during the navigation is
        /// ignored.
        /// </summary>
        public async void OnTimKiemGaXuongCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (_dsGaXuong != null && _dsGaXuong.Count > 0)
                {
                    NavigationParameters parameters = new NavigationParameters();
                    
                    parameters.Add("dsgaxuong", _dsGaXuong);
                    parameters.Add("thongtinga", _gaXuong?.TenGa);

                    _task = _navigationService.NavigateAsync("SoatHanhLyTimGaXuongPage", parameters);
                }
                else
                {// Nếu danh sách ga xuống hiện tại rỗng load lại danh sách đó.

                    // The reloaded list only arrives later through the station event, so the user
                    // has to tap again once it has come.
                    await _soatVeService.LoadHanhLy_ListGaXuongTheoTauAsync(new KienHangTheoTauInput { TauID = _tau?.TauID, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });

                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Chưa có dữ liệu danh sách ga xuống, Đang lấy danh sách ga!", "Đóng thông báo");
                }
            }
        }

        public DelegateCommand<KienHangTheoTauItem> TuChoiKienHangCommand { get; }

        [Obsolete]
        public async void OnTuChoiKienHangCommandExecuted(KienHangTheoTauItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (item != null)
                {
                    await PopupNavigation.PushAsync(new GhiChuTuChoiKienHangPage(_pageDialogService), true);

                    // A fresh TaskCompletionSource is stored in the static GhiChuTask, and this
                    // awaits its Task until something gives the source a result.
                    var ghiChu = await (GhiChuTuChoiKienHangPage.GhiChuTask = new TaskCompletionSource<string>()).Task;

                    // A null or empty note shows an alert and sends no request. Declining the
                    // confirmation also sends nothing.
                    if (!string.IsNullOrEmpty(ghiChu))
                    {
                        if (await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn có chắc chắn muốn từ chối kiện hàng này không?", "Có", "Không"))
                        {
                            // The item is remembered before the request so the refuse reply
                            // handler knows which row to update.
                            _kienHangTuChoi = item;
                            _task = _soatVeService.HanhLy_RefuseKienHangMobileAsync(new KienHangMobileInput { LoaiTN = 4, Username = Settings.Current.UserName, KienHangID = item.KienHangID.Value, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy), MaCT = item.MaCTSoHuuTau, TauID = item.TauID, GaID = item.GaLenTauID.Value, GhiChu = ghiChu });
                        }
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa nhập ghi chú khi từ chối sẽ không thực hiện được chức năng này. Xin cảm ơn.", "Đóng thông báo");
                    }
                }
            }
        }

        /// <summary>
        /// Refills the car list in place when a non-empty list arrives. An empty or missing list
        /// leaves the old cars, and an error shows a toast only when it carries a message.
        /// </summary>
        void onFinishLoadDSXeByTauHanhLyEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (msg.Data is ListXeTheoTauOutput output && output.data != null && output.data.Count() > 0 && _dsXe != null)
                {
                    _dsXe.Clear();
                    foreach (var item in output.data)
                    {
                        _dsXe.Add(item);
                    }

                    // Example: 3 cars become 4 entries with "Tất cả" at index 0. A single car
                    // stays alone at index 0 with no "Tất cả" entry.
                    if (output.data.Count() > 1)
                    {
                        _dsXe.Insert(0, new ListXeByTauMobileItem { PhanLoaiXe = null, SoHieuXe = "Tất cả" });
                    }

                    // Writing the field skips the IndexXe setter, so loading the list selects the
                    // first entry without starting a search.
                    _indexXe = 0;

                    this.RaisePropertyChanged(nameof(DSXe));
                    this.RaisePropertyChanged(nameof(IndexXe));
                }
            }
            else if (!string.IsNullOrEmpty(msg.Message))
            {
                CrossToastPopUp.Current.ShowToastMessage("Load danh sách tàu hành lý có lỗi.");
            }
        }
        /// <summary>
        /// Builds a new station list from a non-empty reply and selects the "Tất cả ga" entry. This
        /// starts no search.
        /// </summary>
        void onFinishLoadDSGaXuongByTauHanhLyEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (msg.Data is ListGaXuongTheoTauOutput output && output.data != null && output.data.Count() > 0)
                {
                    _dsGaXuong = new ObservableCollection<ListGaXuongByTauMobileItem>(output.data.ToList());

                    _dsGaXuong.Insert(0, new ListGaXuongByTauMobileItem { TenGa = "Tất cả ga", KeyWord = "tat ca ga", GaID = -1 });

                    // The selected station becomes "Tất cả ga", which TimKiem turns into an empty
                    // item when the filter is on.
                    _gaXuong = _dsGaXuong[0];

                    this.RaisePropertyChanged(nameof(GaXuongText));
                }
            }
            else if (!string.IsNullOrEmpty(msg.Message))
            {
                CrossToastPopUp.Current.ShowToastMessage("Load danh sách tàu hành lý có lỗi.");
            }
        }
        /// <summary>
        /// A non-empty train list replaces DSTau, and the index moves to 0 through the field.
        /// Because the field is written directly, the IndexTau setter's station load, car load and
        /// search do not run here.
        /// </summary>
        void onFinishLoadDSTauHanhLyEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (msg.Data is IEnumerable<ThongTinTauItem> listdata && listdata != null)
                {
                    // An empty list keeps the previous trains, but IsCoTau and IsKhongCoTau are
                    // still raised.
                    if (listdata.Count() > 0)
                    {
                        _dsTau = new ObservableCollection<ThongTinTauItem>(listdata.ToList());

                        _indexTau = 0;

                        this.RaisePropertyChanged(nameof(DSTau));
                        this.RaisePropertyChanged(nameof(IndexTau));
                    }

                    this.RaisePropertyChanged(nameof(IsCoTau));
                    this.RaisePropertyChanged(nameof(IsKhongCoTau));
                }
            }
            else if (!string.IsNullOrEmpty(msg.Message))
            {
                CrossToastPopUp.Current.ShowToastMessage("Load danh sách tàu hành lý có lỗi.");
            }
        }

        /// <summary>
        /// On success, the remembered parcel is marked refused, its refuse button is hidden and its
        /// row is told to refresh. The success toast is shown even when no parcel was remembered.
        /// </summary>
        void onFinishRefuseKienHangEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                if (_kienHangTuChoi != null)
                {
                    _kienHangTuChoi.TauDaXN = (int)HangHoaTauDaXN.TuChoi;
                    _kienHangTuChoi.IsShowTuChoi = false;
                    _kienHangTuChoi.RaiseObjChange();
                    _kienHangTuChoi = null;
                }

                CrossToastPopUp.Current.ShowToastMessage("Từ chối kiện hàng thành công.");
            }
            else if (!string.IsNullOrEmpty(msg.Message))
            {
                CrossToastPopUp.Current.ShowToastMessage("Từ chối kiện hàng có lỗi. Vui lòng thử lại");
            }
        }

        /// <summary>
        /// Builds the rows from a parcel reply without checking msg.Code. Example: station A with 2
        /// parcels and station B with 1 give A1(Index 1), A2(Index 2), "Cộng A", B1(Index 1), "Cộng
        /// B", so 5 rows. A station whose data is null or empty adds no subtotal row.
        /// </summary>
        async void onFinishLoadHanhLy_KienHangTheoTauEvent(BackGrndMsg msg)
        {
            if (msg.Data is KienHangTheoTauOutput data)
            {
                this.ThanhTienText = data.ThanhTienText;
                this.TrongLuongText = data.TrongLuongText;
                if (data.PrintItems != null)
                {
                    // A search can start before the reply of the previous one is shown, so the
                    // rows are those of this reply alone.
                    this.DataBak.Clear();

                    // Load danh sách để sử dụng print.
                    foreach (var item in data.PrintItems)
                    {
                        if (item.data != null && item.data.Count() > 0)
                        {
                            // Numbering restarts at 1 for each station group.
                            int i = 1;
                            foreach (var hangHoa in item.data)
                            {
                                // The stage is read at the time the reply arrives, not when the
                                // request was sent. Changing Loai during a load therefore styles
                                // the rows by the new stage, until that stage's own search,
                                // started once this reply is shown, replaces them.
                                if (_loai == (int)LoaiLayDs.LenTau)
                                {
                                    hangHoa.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;
                                    hangHoa.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    hangHoa.TenGaHienThi = hangHoa.TenGaLenTau;
                                    hangHoa.ThongTinText = hangHoa.TenHang + "\n" + hangHoa.KienHangID + " (" + hangHoa.RefID + ") - " + hangHoa.SoHieuXe + "\n" + hangHoa.TenGaXuongKH;
                                    // In the LenTau stage the refuse button is shown unless the
                                    // parcel is already refused. In the other stages it is never
                                    // shown.
                                    if (hangHoa.TauDaXN != null && hangHoa.TauDaXN == (int)HangHoaTauDaXN.TuChoi)
                                    {
                                        hangHoa.IsShowTuChoi = false;
                                    }
                                    else
                                    {
                                        hangHoa.IsShowTuChoi = true;
                                    }
                                }
                                else if (_loai == (int)LoaiLayDs.DenKeHang)
                                {
                                    hangHoa.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;
                                    hangHoa.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    hangHoa.IsShowTuChoi = false;
                                    hangHoa.TenGaHienThi = hangHoa.TenGaXuongKH;
                                    hangHoa.ThongTinText = hangHoa.TenHang + "\n" + hangHoa.KienHangID + " (" + hangHoa.RefID + ") - " + hangHoa.SoHieuXe + "\n" + hangHoa.TenGaLenTau;
                                }
                                else
                                {
                                    hangHoa.IndexIconKhoDaXN = (int)TrangThaiXacNhanHangHoa.ChuaXN;
                                    hangHoa.IndexIconTauDaXN = (int)TrangThaiXacNhanHangHoa.DaXN;
                                    hangHoa.IsShowTuChoi = false;
                                    hangHoa.TenGaHienThi = hangHoa.TenGaVaoSo;
                                    hangHoa.ThongTinText = hangHoa.TenHang + "\n" + hangHoa.KienHangID + " (" + hangHoa.RefID + ") - " + hangHoa.SoHieuXe + "\n" + hangHoa.TenGaXuongKH;
                                }
                                hangHoa.Index = i;
                                hangHoa.IsNotGroup = true;
                                hangHoa.IsGroup = false;
                                this.DataBak.Add(hangHoa);
                                i++;
                            }

                            // The subtotal row carries the station's weight and amount and is
                            // flagged IsGroup so the list can style it apart from parcel rows.
                            this.DataBak.Add(new KienHangTheoTauItem { TenGaGroup = "Cộng " + item.TenGa, TrongLuongTT = item.TrongLuongTT, ThanhTien = item.ThanhTien, IsGroup = true, IsNotGroup = false, IsShowTuChoi = false });
                        }
                    }

                    // A separate collection is made, so clearing DataBak in a later TimKiem does
                    // not clear the rows already bound.
                    _data = new ObservableCollection<KienHangTheoTauItem>(DataBak);
                }
                else
                {
                    // A reply without PrintItems shows an empty list, while the totals above are
                    // still updated.
                    _data = new ObservableCollection<KienHangTheoTauItem>();
                }
            }

            // Rows are already in _data, but the list is only told about them after this
            // one-second delay and the end of loading.
            await Task.Delay(1000);
            IsLoading = false;

            RaisePropertyChanged("IsShowDanhSach");
            RaisePropertyChanged("Data");
            // A stage picked while this search ran is searched now.
            if (_loaiTimKiem != _loai) TimKiem();
        }

        /// <summary>
        /// Sends one parcel search for the current train, stage, car and station. It does nothing
        /// while _task is running or no train with a TauID is set, and in that case IsLoading is
        /// left unchanged.
        /// </summary>
        private void TimKiem()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (_tau != null && _tau.TauID != null)
                {
                    IsLoading = true;
                    RaisePropertyChanged("IsShowDanhSach");

                    DataBak.Clear();
                    // Both lists are emptied before the request, so the old rows go while it runs.
                    _data.Clear();
                    RaisePropertyChanged("Data");

                    if (this.IsShowFilter)
                    {
                        // With the filter on, a null car or the "Tất cả" entry becomes an empty
                        // item so no car number is sent.
                        if (_xe == null || (_xe != null && !string.IsNullOrEmpty(_xe.SoHieuXe) && _xe.SoHieuXe == "Tất cả"))
                        {
                            _xe = new ListXeByTauMobileItem();
                        }

                        // Likewise, "Tất cả ga", whose GaID is -1, becomes an empty item. A
                        // station with GaID 7 would be sent as GaXuongID 7.
                        if (_gaXuong == null || (_gaXuong != null && !string.IsNullOrEmpty(_gaXuong.TenGa) && _gaXuong.TenGa == "Tất cả ga"))
                        {
                            _gaXuong = new ListGaXuongByTauMobileItem();
                        }
                    }
                    else
                    {
                        // With the filter off, both filters are reset, so GaXuongText shows the
                        // placeholder.
                        _xe = new ListXeByTauMobileItem();
                        _gaXuong = new ListGaXuongByTauMobileItem();
                    }

                    _loaiTimKiem = _loai;
                    // The service call's task becomes the gate. Its rows come back through
                    // FinishLoadHanhLy_KienHangTheoTauEvent.
                    _task = _soatVeService.LoadHanhLy_KienHangTheoTauAsync(new KienHangTheoTauInput { Kieu = _loai, TauID = _tau.TauID, SoHieuXe = _xe.SoHieuXe, GaXuongID = _gaXuong.GaID, ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy) });
                }
            }
        }
    }
}
