/*
 * View model for a page that reports how many passengers board and leave the train at one chosen
 * station, broken down by coach. When first opened it builds the station list from the shared
 * journey data, keeping only stations that have tickets, and selects the first one. Each station
 * change rebuilds the per-coach rows and a final total row from the shared ticket list. Tapping a
 * coach row shows its boarding and alighting seat numbers in a dialog. A subscribed background
 * event shows any reported error.
 */
using Infra.Common.Events;
using Infra.Common.ViewModels;
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Prism.Events;
using Prism.Commands;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.Common.Services;
using AppSoatVe.BaoCao.Services;
using AppSoatVe.BaoCao.Models;
using System.Collections.ObjectModel;
using System.Linq;
using AppSoatVe.Common.Models;
using AppSoatVe.Common;
using System.Windows.Input;
using System.Collections.Generic;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoHanhKhachLenXuongTauPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Holds only the back-navigation task; every command checks it, so taps are ignored while
        /// going back is still running.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Starts as an empty placeholder so that selecting a station can clear the previous one's
        /// flag even when no station was ever chosen.
        /// </summary>
        private HanhTrinh _gaHienTai;
        ObservableCollection<BaoCaoHanhKhachLenXuongItem> _data;
        ObservableCollection<HanhTrinh> _dsHanhTrinh;

        public BaoCaoHanhKhachLenXuongTauPageViewModel(INavigationService navigationService,
            IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            // Subscribed here and removed in Destroy; the handler runs on the UI thread because it
            // opens a dialog.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);
            SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoHanhKhachLenXuongItem>(OnSelectBaoCaoItemCommandExecuted);
            SelectHanhTrinhCommand = new DelegateCommand<HanhTrinh>(OnSelectHanhTrinhCommandExecuted);
            _data = new ObservableCollection<BaoCaoHanhKhachLenXuongItem>();
            _dsHanhTrinh = new ObservableCollection<HanhTrinh>();
            _gaHienTai = new HanhTrinh();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only on a fresh navigation, so coming back to this page does not add the stations to
            // the list a second time.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                
                ObservableCollection<HanhTrinh> hanhtrinhs = _commonDataService.getListHanhTrinh();
                if(hanhtrinhs!=null && hanhtrinhs.Count() > 0)
                {
                    foreach (var ga in hanhtrinhs)
                    {
                        // A station is kept if some ticket departs there, or if some ticket whose
                        // status does not start with "T" arrives there with GaDenKm at least the
                        // station's Km. The status check applies only to the arrival branch.
                        if (_commonDataService.getListTicket().Where(x => x.MaGaDi == ga.MaGa || (x.MaGaDen == ga.MaGa && x.GaDenKm >= ga.Km && !x.Status.StartsWith("T"))).Any())
                        {
                            // Clears any selection these shared objects already carry, so only the
                            // first kept station ends up selected.
                            if (ga.IsSelected) ga.IsSelected = false;
                            _dsHanhTrinh.Add(ga);
                        }
                    }

                    if (_dsHanhTrinh.Count() > 0)
                    {
                        _gaHienTai = _dsHanhTrinh[0];
                        _gaHienTai.IsSelected = true;
                        _gaHienTai.RaiseObjChange();
                    }
                }
                // Runs even when no station was kept; the placeholder station then matches no
                // tickets, leaving only a zero total row.
                Loadticket();
                RaisePropertyChanged(nameof(DSHanhTrinh));
            }
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

        public HanhTrinh GaHienTai
        {
            get { return _gaHienTai; }
            set { SetProperty(ref _gaHienTai, value); }
        }
        public ObservableCollection<BaoCaoHanhKhachLenXuongItem> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }

        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            get { return _dsHanhTrinh; }
            set { SetProperty(ref _dsHanhTrinh, value); }
        }

        public DelegateCommand GoBackCommand { get; }
        private void OnBackCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        public DelegateCommand<BaoCaoHanhKhachLenXuongItem> SelectBaoCaoItemCommand { get; }
        public async void OnSelectBaoCaoItemCommandExecuted(BaoCaoHanhKhachLenXuongItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The total row has ToaXe "Tổng" and is skipped, since it has no seats of its own.
                if (item!=null && !string.IsNullOrEmpty(item.ToaXe) && item.ToaXe != "Tổng")
                {
                    string dsChoLen = GetThongTinHanhKhachLenXuongTheoToa_MaGa(item.ToaXe, item.MaGa, "len");
                    string dsChoXuong = GetThongTinHanhKhachLenXuongTheoToa_MaGa(item.ToaXe, item.MaGa, "");
                    string message = $"Toa số: {item.ToaXe}\r\n-> Các chỗ lên: \r\n{dsChoLen}\r\n\r\n-> Các chỗ xuống: \r\n{dsChoXuong}";
                    await _pageDialogService.DisplayAlertAsync("Thông tin hành khách lên xuống tàu", message, "Thoát");
                }
            }
        }

        public DelegateCommand<HanhTrinh> SelectHanhTrinhCommand { get; }
        public void OnSelectHanhTrinhCommandExecuted(HanhTrinh hanhTrinh)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The old station is deselected and refreshed before the new one is marked, so
                // exactly one item shows as selected.
                _gaHienTai.IsSelected = false;
                _gaHienTai.RaiseObjChange();
                _gaHienTai = hanhTrinh;
                _gaHienTai.IsSelected = true;
                _gaHienTai.RaiseObjChange();
                Loadticket();
            }
        }

        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Only messages with code "ERROR" and non-empty text produce a dialog; other messages
            // are ignored.
            if(msg.Code=="ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }    
        }

        /// <summary>
        /// Builds one row per coach for the current station, merging boarding and alighting counts,
        /// then appends a total row. Example: coach "1" has 3 boarding tickets and coach "2" has 2
        /// alighting tickets, giving rows "1" 3/0, "2" 0/2 and "Tổng" 3/2.
        /// </summary>
        public void Loadticket()
        {
            // The old collection is cleared and then replaced below, and the view is notified
            // through the Data property.
            _data.Clear();
            // Tickets whose Status starts with "T" are left out of every count.
            IEnumerable<DMTicket> listAllTicket = _commonDataService.getListTicket()
                .Where(x => !x.Status.StartsWith("T"));
            var ticketLens = (from c in listAllTicket
                              where c.MaGaDi == _gaHienTai.MaGa
                              group c by new { c.ToaSo, c.MaGaDi } into grp
                              select new BaoCaoHanhKhachLenXuongItem()
                              {
                                  ToaXe = grp.Key.ToaSo,
                                  MaGa = grp.Key.MaGaDi,
                                  SoLuongLen = grp.Count(),
                                  SoLuongXuong = 0
                              }).Distinct().ToList();
            var ticketXuongs = (from c in listAllTicket
                              where c.MaGaDen == _gaHienTai.MaGa
                              group c by new { c.ToaSo, c.MaGaDen } into grp
                              select new BaoCaoHanhKhachLenXuongItem()
                              {
                                  ToaXe = grp.Key.ToaSo,
                                  MaGa = grp.Key.MaGaDen,
                                  SoLuongLen = 0,
                                  SoLuongXuong = grp.Count()
                              }).Distinct();
            // All boarding rows share the current station, so matching on the coach alone is
            // enough. An alighting-only coach gets a new row with zero boarding.
            foreach(var xuong in ticketXuongs)
            {
                BaoCaoHanhKhachLenXuongItem lenEle = ticketLens.Where(f => f.ToaXe == xuong.ToaXe).FirstOrDefault();
                if (lenEle != null)
                {
                    lenEle.SoLuongXuong = xuong.SoLuongXuong;
                }    
                else
                {
                    ticketLens.Add(new BaoCaoHanhKhachLenXuongItem
                    {
                        ToaXe = xuong.ToaXe,
                        MaGa = xuong.MaGa,
                        SoLuongLen =0,
                        SoLuongXuong = xuong.SoLuongXuong
                    });
                }    
            }    
            // Coaches are ordered by the ToaXe string, so "10" sorts before "2".
            var result = ticketLens
                .OrderBy(x => x.ToaXe);

            // The boarding total is summed after the merge, so it includes the added zero rows.
            // The alighting total re-runs the deferred alighting query.
            BaoCaoHanhKhachLenXuongItem tong = new BaoCaoHanhKhachLenXuongItem
            {
                ToaXe = "Tổng",
                MaGa = "",
                SoLuongLen = ticketLens.Sum(f=>f.SoLuongLen),
                SoLuongXuong = ticketXuongs.Sum(f=>f.SoLuongXuong)
            };
            _data = new ObservableCollection<BaoCaoHanhKhachLenXuongItem>(result);
            _data.Add(tong);
            RaisePropertyChanged(nameof(Data));
        }

        /// <summary>
        /// Returns the seat numbers of the coach's tickets, joined by " , ", that board at maGa
        /// when type is "len" and alight there for any other type. Returns "Không có" when there
        /// are none. Tickets whose status starts with "T" are excluded.
        /// </summary>
        public string GetThongTinHanhKhachLenXuongTheoToa_MaGa(string toaSo, string maGa, string type)
        {
            string dsChoSo = "Không có";
            if (type == "len")
            {
                IEnumerable<DMTicket> listTicket = _commonDataService.getListTicket()
                    .Where(x => !x.Status.StartsWith("T") && x.MaGaDi == maGa && x.ToaSo == toaSo);
                if (listTicket.Any())
                {
                    // Starts from null because appending a string to null in C# gives just the
                    // appended string.
                    dsChoSo = null;
                    foreach (var ticket in listTicket)
                    {
                        dsChoSo += ticket.ChoSo.ToString() + " , ";
                    }
                    // Removes the trailing " , " (three characters): "12 , 15 , " becomes "12 ,
                    // 15".
                    dsChoSo = dsChoSo.Remove(dsChoSo.Length - 3);
                }
            }
            else
            {
                // Same as the boarding branch, but matches the arrival station MaGaDen.
                IEnumerable<DMTicket> listTicket = _commonDataService.getListTicket()
                   .Where(x => !x.Status.StartsWith("T") && x.MaGaDen == maGa && x.ToaSo == toaSo);
                if (listTicket.Any())
                {
                    dsChoSo = null;
                    foreach (var ticket in listTicket)
                    {
                        dsChoSo += ticket.ChoSo.ToString() + " , ";
                    }
                    // Same trimming of the trailing three-character separator.
                    dsChoSo = dsChoSo.Remove(dsChoSo.Length - 3);
                }    
            }
            
            return dsChoSo;
        }
    }
}
