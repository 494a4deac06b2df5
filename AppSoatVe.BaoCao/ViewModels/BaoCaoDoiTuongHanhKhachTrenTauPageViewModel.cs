/*
 * Builds a per-car passenger count for the selected passenger category and station, and lets the
 * user open one car's ticket list. OnNavigatedTo fills the category list with categories that have
 * active tickets, selects the first, then calls Loadticket, which groups matching tickets by car
 * into Data and adds a total row. Changing the station through GaHienTai or the category through
 * SelectDoiTuongCommand reruns Loadticket. The back and drill-down commands share the _task field,
 * so a new navigation starts only after the previous one has completed. Tickets whose Status
 * starts with "T" are excluded everywhere.
 */
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoDoiTuongHanhKhachTrenTauPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Last navigation started by a command; while it is still running, the back, drill-down
        /// and category commands do nothing.
        /// </summary>
        private Task _task;
        private DMDoiTuong _doiTuongHienTai;
        private HanhTrinh _gaHienTai;
        private ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem> _data;
        private ObservableCollection<DMDoiTuong> _dsDoiTuong;
        private ObservableCollection<HanhTrinh> _danhSachGa;

        public BaoCaoDoiTuongHanhKhachTrenTauPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            // Backend error messages are delivered on the UI thread so the handler can show a
            // dialog; Destroy removes the subscription.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);
            SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoDoiTuongHanhKhachTrenTauItem>(OnSelectBaoCaoItemCommandExecuted);
            SelectDoiTuongCommand = new DelegateCommand<DMDoiTuong>(OnSelectDoiTuongCommandExecuted);
            _data = new ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem>();
            _dsDoiTuong = new ObservableCollection<DMDoiTuong>();
            // Starts as an empty placeholder so the first category selection can clear its
            // IsSelected flag before a real category is assigned.
            _doiTuongHienTai = new DMDoiTuong();
            // Stands for all stations; the filtering code recognises it by TenGa "Tất cả", not by
            // MaGa, and then applies no kilometre filter.
            _gaHienTai = new HanhTrinh() { MaGa = "tatca", TenGa = "Tất cả" };
            _danhSachGa = new ObservableCollection<HanhTrinh>();
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Lists are built only on a fresh navigation; returning from the drill-down page keeps
            // the existing lists and selection instead of appending duplicates.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                var data = _commonDataService.getListDoiTuong();
                if (data != null && data.Count() > 0)
                {
                    foreach (var dt in data)
                    {
                        // A category is listed only if at least one ticket has its MaPT and a
                        // status not starting with "T"; getListTicket is queried once per
                        // category.
                        if (_commonDataService.getListTicket().Where(x => x.MaPt == dt.MaPT && !x.Status.StartsWith("T")).Any())
                        {
                            // Selection flags are cleared so that only the first listed category
                            // ends up marked selected.
                            if (dt.IsSelected)
                            {
                                dt.IsSelected = false;
                            }
                            _dsDoiTuong.Add(dt);
                        }
                    }
                    if (_dsDoiTuong.Count() > 0)
                    {
                        _doiTuongHienTai = _dsDoiTuong[0];
                        _doiTuongHienTai.IsSelected = true;
                        _doiTuongHienTai.RaiseObjChange();
                    }
                    // Runs even when no category qualified; the placeholder category is then used
                    // and Data ends up empty.
                    Loadticket();

                    RaisePropertyChanged(nameof(DSDoiTuong));
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Cần nạp danh mục đối tượng, Hiện chưa có dữ liệu", "Đóng thông báo");
                }

                var hanhTrinhs = _commonDataService.getListHanhTrinh();
                if (hanhTrinhs != null && hanhTrinhs.Count > 0)
                {
                    // The all-stations entry is added first so it heads the station list and
                    // matches the initial GaHienTai.
                    _danhSachGa.Add(_gaHienTai);
                    foreach (var ht in hanhTrinhs)
                    {
                        _danhSachGa.Add(ht);
                    }
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Hiện chưa có dữ liệu về hành trình", "Đóng thông báo");
                }
            }
        }

        public override void Destroy()
        {
            // Pairs with the subscription in the constructor so the aggregator no longer calls
            // this view model after the page is destroyed.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

        public DMDoiTuong DoiTuongHienTai
        {
            get { return _doiTuongHienTai; }
            set
            {
                SetProperty(ref _doiTuongHienTai, value);
            }
        }

        public HanhTrinh GaHienTai
        {
            get { return _gaHienTai; }
            set
            {
                SetProperty(ref _gaHienTai, value);
                // Reloads on every assignment, even when SetProperty finds the value unchanged.
                Loadticket();
            }
        }

        public ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem> Data
        {
            get { return _data; }
            set
            {
                SetProperty(ref _data, value);
            }
        }

        public ObservableCollection<DMDoiTuong> DSDoiTuong
        {
            get { return _dsDoiTuong; }
            set
            {
                SetProperty(ref _dsDoiTuong, value);
            }
        }

        public ObservableCollection<HanhTrinh> DanhSachGa { get => _danhSachGa; set => SetProperty(ref _danhSachGa, value); }

        /// <summary>
        /// Trở về trang chính
        /// </summary>
        public DelegateCommand GoBackCommand { get; }
        private void OnBackCommandExecuted()
        {
            // Ignores repeated taps while an earlier navigation is still in progress.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Chọn dòng đọc dữ liệu người đi tàu
        /// </summary>
        public DelegateCommand<BaoCaoDoiTuongHanhKhachTrenTauItem> SelectBaoCaoItemCommand { get; }
        public async void OnSelectBaoCaoItemCommandExecuted(BaoCaoDoiTuongHanhKhachTrenTauItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The total row and rows without a car number have no ticket list to open.
                if (item != null && !string.IsNullOrEmpty(item.ToaSo) && item.ToaSo != "Tổng")
                {
                    var mota = "";
                    var list = new List<DMTicket>();
                    // With a specific station, only tickets whose journey covers that station's
                    // kilometre are listed, the same rule Loadticket uses for the counts.
                    if (_gaHienTai != null && _gaHienTai.TenGa != "Tất cả")
                    {
                        mota = $"Danh sách hành khách trên toa {item.ToaSo} ({_doiTuongHienTai.TenPT}) ga {_gaHienTai.TenGa}";
                        // Example: a station at Km 100 keeps a ticket from Km 40 to Km 100 but
                        // drops one from Km 120 to Km 300; results are ordered by seat number.
                        list = _commonDataService.getListTicket()
                            .Where(x => !x.Status.StartsWith("T")
                                && x.GaDiKm <= _gaHienTai.Km
                                && _gaHienTai.Km <= x.GaDenKm
                                && x.ToaSo == item.ToaSo
                                && x.MaPt == _doiTuongHienTai.MaPT
                            )
                            .OrderBy(x => x.ChoSo)
                            .ToList();
                    }
                    else
                    {
                        mota = $"Danh sách hành khách trên toa {item.ToaSo} ({_doiTuongHienTai.TenPT})";
                        list = _commonDataService.getListTicket()
                            .Where(x => !x.Status.StartsWith("T") && x.ToaSo == item.ToaSo && x.MaPt == _doiTuongHienTai.MaPT)
                            .OrderBy(x => x.ChoSo)
                            .ToList();
                    }
                    // Nothing is opened when the car has no matching tickets.
                    if (list != null && list.Count > 0)
                    {
                        ObservableCollection<ChiTietVeTheoToaXeItem> ldata = new ObservableCollection<ChiTietVeTheoToaXeItem>(list.Select(t =>
                        {
                            return new ChiTietVeTheoToaXeItem
                            {
                                ChoSo = t.ChoSo,
                                GaDi = t.MaGaDi,
                                GaDen = t.MaGaDen,
                                HoTen = t.TenKH,
                                CMND = t.CMND,
                            };
                        }));

                        var navParams = new NavigationParameters
                        {
                            { "mota", mota },
                            { "list", ldata }
                        };
                        // The task is stored before it is awaited, so the other commands' _task
                        // checks block while this page opens.
                        await (_task = _navigationService.NavigateAsync("danhsachvetheotoa", navParams));
                    }
                }
            }
        }

        /// <summary>
        /// Chọn đối tượng hành khách
        /// </summary>
        public DelegateCommand<DMDoiTuong> SelectDoiTuongCommand { get; }
        public void OnSelectDoiTuongCommandExecuted(DMDoiTuong doiTuong)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The old category is deselected and its change raised before switching, so only
                // one shows as selected; the field is set directly, so no PropertyChanged is
                // raised for DoiTuongHienTai.
                _doiTuongHienTai.IsSelected = false;
                _doiTuongHienTai.RaiseObjChange();
                _doiTuongHienTai = doiTuong;
                _doiTuongHienTai.IsSelected = true;
                _doiTuongHienTai.RaiseObjChange();
                Loadticket();
            }
        }

        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Only messages with Code "ERROR" and a non-empty Message produce a dialog; anything
            // else is ignored.
            if (msg.Code == "ERROR")
            {
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    
                    await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
                }
            }
        }

        public void Loadticket()
        {
            // Empties the collection currently bound to the view; a new collection replaces it at
            // the end.
            _data.Clear();
            List<DMTicket> lvedangsd = new List<DMTicket>();
            // A ticket is on board at the selected station when GaDiKm <= Km <= GaDenKm; the
            // negated comparison below is the upper bound.
            if (_gaHienTai != null && _gaHienTai.TenGa != "Tất cả")
            {
                lvedangsd = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")
                 && x.GaDiKm <= _gaHienTai.Km
                 && !(_gaHienTai.Km > x.GaDenKm)).ToList();
            }
            else
            {
                lvedangsd = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")).OrderBy(o=>o.ToaSo).ToList();
            }
            var listdata = new List<BaoCaoDoiTuongHanhKhachTrenTauItem>();
            if (_doiTuongHienTai != null)
            {
                ObservableCollection<DMToaXe> lttx = _commonDataService.getListToaXe();
                if(lttx.Count>0)
                {
                    // Rows follow the car order given by ToaSoSX, so the sort on ToaSo in the
                    // all-stations query does not change the output order.
                    foreach(var toaxe in lttx.OrderBy(x => x.ToaSoSX))
                    {
                        // The whole filtered ticket list is scanned again for each car.
                        var data = lvedangsd.Where(i => i.ToaSo == toaxe.ToaSo);                      
                        if (data.Count() > 0)
                        {
                            var list = new List<DMTicket>();
                            foreach (var v in data)
                            {
                                if(_doiTuongHienTai.MaPT==v.MaPt)
                                {
                                    list.Add(v);

                                }
                            }
                            // Cars with no tickets of the current category get no row, so Data
                            // lists only occupied cars.
                            if (list.Count > 0)
                            {
                                var item = new BaoCaoDoiTuongHanhKhachTrenTauItem
                                {
                                    ToaSo = toaxe.ToaSo,
                                    SoLuong = list.Count
                                };
                                listdata.Add(item);
                            }

                        }
                    }  
                  
                }
            }
            // Tổng

            if(listdata.Count>0)
            {
                // Example: car 1 with 3 tickets and car 3 with 2 give rows 1:3 and 3:2 plus a
                // "Tổng" row of 5; with no rows, no total is added.
                var tong = new BaoCaoDoiTuongHanhKhachTrenTauItem
                {
                    ToaSo = "Tổng",
                    SoLuong = listdata.Sum(f => f.SoLuong)
                };
                listdata.Add(tong);
            }    

            // A new collection is assigned to the field and Data's change is raised, so the view
            // rebinds to the finished list instead of receiving additions one by one.
            _data = new ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem>(listdata);
            RaisePropertyChanged(nameof(Data));
        }
    }
}
