/*
 * Builds a per-carriage passenger count for one seat type in the chosen seat group, using only
 * tickets whose Status does not start with "T". On first navigation it reads the station and seat
 * group from the parameters, lists the seat types in that group that have tickets, selects the
 * first one and calls Loadticket. Picking another seat type moves the highlight and reloads the
 * counts, and tapping a carriage row opens a seat-level list. The shared _task field lets a
 * command start only after the previous navigation task has completed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Prism.Commands;
using Prism.Events;
using Prism.Services;
using Prism.Navigation;

using AppSoatVe.Common.Services;
using AppSoatVe.Common.Models;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;

using Infra.Common.ViewModels;
using Infra.Common.Events;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoLoaiChoHanhKhachTrenTauPageViewModel : BaseViewModel
    {
        IPageDialogService _pageDialogService;
        IEventAggregator _eventAggregator;
        ICommonDataService _commonDataService;
        /// <summary>
        /// Last navigation task started here; the commands check IsCompleted so repeated taps
        /// during a navigation are ignored.
        /// </summary>
        Task _task;

        /// <summary>
        /// Current station, seat group and seat type; they start as empty objects so members can
        /// read them before OnNavigatedTo assigns real values.
        /// </summary>
        HanhTrinh _gaHienTai;
        DMNhomCho _nhomChoHienTai;
        DMLoaiCho _loaiChoHienTai;

        ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem> _data;    // source data     
        ObservableCollection<DMLoaiCho> _dsLoaiCho;

        public BaoCaoLoaiChoHanhKhachTrenTauPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService,
            IEventAggregator eventAggregator,
            ICommonDataService commonDataService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            // The handler runs on the UI thread so it can show a dialog; Destroy removes this
            // subscription.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);
            SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoDoiTuongHanhKhachTrenTauItem>(OnSelectBaoCaoItemCommandExecuted);     // get detail items

            SelectLoaiChoCommand = new DelegateCommand<DMLoaiCho>(OnSelectLoaiChoCommandExecuted);

            _data = new ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem>();
            _dsLoaiCho = new ObservableCollection<DMLoaiCho>();

            // An empty placeholder, so the first seat type selection has an object to deselect.
            _loaiChoHienTai = new DMLoaiCho();
            _gaHienTai = new HanhTrinh();
            _nhomChoHienTai = new DMNhomCho();
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs only on a fresh navigation; coming back from the detail page keeps the existing
            // lists instead of adding the seat types to _dsLoaiCho a second time.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _gaHienTai = parameters.GetValue<HanhTrinh>("gahientai");
                _nhomChoHienTai = parameters.GetValue<DMNhomCho>("nhomchohientai");

                var listLoaiCho = _commonDataService.getListLoaiCho();
                if(listLoaiCho != null && listLoaiCho.Count() > 0)
                {
                    var lists = listLoaiCho.Where(x => x.NhomCho == _nhomChoHienTai.NhomCho);
                    if(lists != null && lists.Count() > 0)
                    {
                        foreach ( var loaicho in lists)
                        {
                           // A seat type is listed only if at least one ticket of that type
                           // exists, counting tickets at every station.
                           if(_commonDataService.getListTicket().Where(x => x.LoaiCho == loaicho.LoaiCho && !x.Status.StartsWith("T")).Any())
                            {
                                // Clears any IsSelected flag already set on the item, so only the
                                // default choice below is highlighted.
                                if(loaicho.IsSelected)
                                {
                                    loaicho.IsSelected = false;
                                }
                                _dsLoaiCho.Add(loaicho);
                            }
                         }

                        // The first listed seat type is the default; with none, the placeholder
                        // stays current and Loadticket still runs.
                        if(_dsLoaiCho.Count() > 0)
                        {
                            _loaiChoHienTai = _dsLoaiCho[0];
                            _loaiChoHienTai.IsSelected = true;
                            _loaiChoHienTai.RaiseObjChange();
                        }

                        Loadticket();

                        // NhomChoText reads a field that was assigned directly, so bindings need
                        // an explicit notification.
                        RaisePropertyChanged("DSLoaiCho");
                        RaisePropertyChanged("NhomChoText");
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Cần nạp danh mục loại chỗ, Hiện chưa có dữ liệu", "Đóng thông báo");
                    }
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Cần nạp danh mục loại chỗ, Hiện chưa có dữ liệu", "Đóng thông báo");
                }        
            }
        }
        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

        
        /// <summary>
        /// Derived from the current seat group and returns null when there is none.
        /// </summary>
        public string NhomChoText
        {
            get
            {
                if(_nhomChoHienTai != null)
                return "Nhóm chỗ : " + _nhomChoHienTai.TenNhomCho;
                return null;
            }
        }
        public DMLoaiCho LoaiChoHienTai
        {
            get { return _loaiChoHienTai; }
            set { SetProperty(ref _loaiChoHienTai, value); }
        }
        public ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }
        public ObservableCollection<DMLoaiCho> DSLoaiCho
        {
            get { return _dsLoaiCho; }
            set { SetProperty(ref _dsLoaiCho, value); }
        }
        // button 
        public DelegateCommand GoBackCommand { get; }

        /// <summary>
        /// Goes back only when no navigation is in progress, and stores the task so the other
        /// commands wait for it.
        /// </summary>
        void OnBackCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }
        public DelegateCommand<BaoCaoDoiTuongHanhKhachTrenTauItem> SelectBaoCaoItemCommand { get; }
        public async void OnSelectBaoCaoItemCommandExecuted(BaoCaoDoiTuongHanhKhachTrenTauItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // "Tổng" is the total row that Loadticket appends, and tapping it does nothing.
                if (item != null && !string.IsNullOrEmpty(item.ToaSo) && item.ToaSo != "Tổng")
                {
                    string toa = "";
                    var list = new List<DMTicket>();
                    toa = "Toa " + item.ToaSo + " (" + _loaiChoHienTai.TenLoaiCho + ")";

                    // "Tất cả" means no station filter. Otherwise a ticket matches when the
                    // passenger is aboard at the station, with both ends inclusive: a ticket from
                    // km 100 to km 250 matches stations at km 100, 180 and 250.
                    if (_gaHienTai != null && _gaHienTai.TenGa != "Tất cả")
                    {
                        list = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T") && x.GaDiKm <= _gaHienTai.Km
                        && _gaHienTai.Km <= x.GaDenKm
                        && x.ToaSo == item.ToaSo && x.LoaiCho == _loaiChoHienTai.LoaiCho).OrderBy(x => x.ChoSo).ToList();
                    }
                    else
                    {
                        list = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")
                        && x.ToaSo == item.ToaSo && x.LoaiCho == _loaiChoHienTai.LoaiCho).OrderBy(x => x.ChoSo).ToList();
                    }
                    if (list != null && list.Count > 0)
                    {
                        // Maps each ticket, already sorted by seat number, to the row shape the
                        // detail page shows.
                        var data = new ObservableCollection<ChiTietVeTheoToaXeItem>(list.Select(t =>
                        {
                            return new ChiTietVeTheoToaXeItem()
                            {
                                ChoSo = t.ChoSo,
                                GaDi = t.MaGaDi,
                                GaDen = t.MaGaDen,
                                HoTen = t.TenKH,
                                CMND = t.CMND,
                            };
                        }));

                        NavigationParameters param = new NavigationParameters();
                        param.Add("mota", toa);
                        param.Add("list", data);
                        // The task is stored before it is awaited, so the guard sees the
                        // navigation as running until it completes.
                        await (_task = _navigationService.NavigateAsync("danhsachvetheotoa", param));
                    }
                }               
            }
        }
        public DelegateCommand<DMLoaiCho> SelectLoaiChoCommand { get; }
        /// <summary>
        /// Expects a non-null item; RaiseObjChange on both the old and the new item redraws their
        /// highlight before the counts reload.
        /// </summary>
        public void OnSelectLoaiChoCommandExecuted(DMLoaiCho loaiCho)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _loaiChoHienTai.IsSelected = false;
                _loaiChoHienTai.RaiseObjChange();

                _loaiChoHienTai = loaiCho;
                _loaiChoHienTai.IsSelected = true;
                _loaiChoHienTai.RaiseObjChange();

                Loadticket();
            }
        }

        // Event Aggregator
        async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Shows only error messages that have text; other codes are ignored.
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
        }


        /// <summary>
        /// Produces one row per carriage that has tickets of the current seat type, then a "Tổng"
        /// row with their sum. For example, 3 tickets in carriage 1, none in 2 and 5 in 3 give the
        /// rows 1:3, 3:5 and Tổng:8. When there are no rows, Data stays the same collection, now
        /// cleared.
        /// </summary>
        public void Loadticket()
        {
            _data.Clear();

            // The query is deferred, so it is evaluated again for each carriage in the loop below.
            var listTicket = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T"));
            if (_gaHienTai != null && _gaHienTai.TenGa != "Tất cả")
            {
                // Replaces the unfiltered query with the aboard-at-station filter that the detail
                // command uses.
                listTicket = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T") && x.GaDiKm <= _gaHienTai.Km && _gaHienTai.Km <= x.GaDenKm);
            }

            var list = new List<BaoCaoDoiTuongHanhKhachTrenTauItem>();
            if (_loaiChoHienTai != null)
            {
                // Carriages are sorted by ToaSo as strings, so "10" comes before "2".
                foreach (var toaXe in _commonDataService.getListToaXe().OrderBy(x => x.ToaSo))
                {
                        var datalist = listTicket.Where(i => i.LoaiCho == _loaiChoHienTai.LoaiCho && i.ToaSo == toaXe.ToaSo);
                        // Count() runs the deferred query again, and carriages with no tickets get
                        // no row.
                        if (datalist != null && datalist.Count() > 0)
                        {
                            var baocao = new BaoCaoDoiTuongHanhKhachTrenTauItem()
                            {
                                ToaSo = toaXe.ToaSo,                              
                                SoLuong = datalist.Count(),
                            };
                            list.Add(baocao);
                        }                  
                }
            }
            
            if (list.Count > 0)
            {
                {
                    BaoCaoDoiTuongHanhKhachTrenTauItem item = new BaoCaoDoiTuongHanhKhachTrenTauItem()
                    {
                        ToaSo = "Tổng",
                        SoLuong = list.Sum(f => f.SoLuong),
                    };
                    list.Add(item);
                }
                // Replaces _data with a new collection instead of filling it in place, so Data
                // must be raised for bindings to pick up the new instance.
                _data = new ObservableCollection<BaoCaoDoiTuongHanhKhachTrenTauItem>(list);
                RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// Lists the seat numbers of tickets in carriage toaSo that board at maGa when type is
        /// "len", or leave at maGa for any other type. The result is "Không có" when there are
        /// none, and the seats follow the service's order.
        /// </summary>
        public string GetThongTinHanhKhachLenXuongTheoToa_MaGa(string toaSo, string maGa, string type)
        {
            string result = "Không có";
            if (type == "len")
            {
                var listLenTrain = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")
                && x.MaGaDi == maGa && x.ToaSo == toaSo);
                if (listLenTrain.Any())
                {
                    // Reset to null so the concatenation below starts from an empty string.
                    result = null;
                    foreach (var item in listLenTrain)
                    {
                        result += item.ChoSo.ToString() + " , ";
                    }
                    // Drops the trailing " , ": seats 5 and 7 build "5 , 7 , ", which becomes "5 ,
                    // 7".
                    result = result.Remove(result.Length - 3);
                }
            }
            else
            {
                var listXuongTrain = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")
                && x.MaGaDen == maGa && x.ToaSo == toaSo);
                if (listXuongTrain.Any())
                {
                    result = null;
                    foreach (var item in listXuongTrain)
                    {
                        result += item.ChoSo.ToString() + " , ";
                    }
                    // Same trim as the boarding branch.
                    result = result.Remove(result.Length - 3);
                }                  
            }
            return result;
        }

    }
}
