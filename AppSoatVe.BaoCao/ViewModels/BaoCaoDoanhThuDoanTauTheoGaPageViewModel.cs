/*
 * Builds a per-station revenue report for a train from the locally held ticket list, with a
 * per-station view and a cumulative view. On a fresh navigation the station list is copied from
 * the common data service, and Loadticket builds one row per station plus a closing total row,
 * then replaces Data. The two ItemSelect flags act as a pair of tabs whose IsSelected values stay
 * opposite, and each tab command rebuilds the report for the mode now chosen. A shared _task holds
 * the last navigation, so back and row taps start no new navigation, and tab taps are ignored,
 * until that navigation completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.FormUtils;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoDoanhThuDoanTauTheoGaPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Last navigation started here. Commands act only while it is null or completed, which
        /// keeps repeated taps from stacking navigations.
        /// </summary>
        private Task _task = null;

        private ItemSelect _baoCaoTheoGa;
        public ItemSelect BaoCaoTheoGa
        {
            set => SetProperty(ref _baoCaoTheoGa, value);
            get { return _baoCaoTheoGa; }
        }

        private ItemSelect _baoCaoCongDon;
        public ItemSelect BaoCaoCongDon
        {
            set => SetProperty(ref _baoCaoCongDon, value);
            get { return _baoCaoCongDon; }
        }
        private ObservableCollection<BaoCaoDoanhThuDoanTauTheoGaItem> _data;
        public ObservableCollection<BaoCaoDoanhThuDoanTauTheoGaItem> Data
        {
            set => SetProperty(ref _data, value);
            get { return _data; }
        }
        private ObservableCollection<HanhTrinh> _dsHanhTrinh;
        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            set => SetProperty(ref _dsHanhTrinh, value);
            get { return _dsHanhTrinh; }
        }

        public BaoCaoDoanhThuDoanTauTheoGaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            this.GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            this.SelectCongDonCommand = new DelegateCommand(OnSelectCongDonCommandExecuted);
            this.SelectTheoGaCommand = new DelegateCommand(OnSelectTheoGaCommandExecuted);
            this.SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoDoanhThuDoanTauTheoGaItem>(OnSelectBaoCaoItemCommandExecuted);

            _data = new ObservableCollection<BaoCaoDoanhThuDoanTauTheoGaItem>();
            _dsHanhTrinh = new ObservableCollection<HanhTrinh>();

            // Per-station mode starts selected, matching the Loadticket(true) call made in
            // OnNavigatedTo.
            this._baoCaoTheoGa = new ItemSelect() { TieuDe = "THEO GA", IsSelected = true };
            this._baoCaoCongDon = new ItemSelect() { TieuDe = "CỘNG DỒN", IsSelected = false };
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Only a new navigation fills the station list, so coming back to this page does not
            // append the stations a second time.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                var dsHanhTrinh = _commonDataService.getListHanhTrinh();
                if (dsHanhTrinh != null && dsHanhTrinh.Count() > 0)
                {
                    foreach (var ga in dsHanhTrinh)
                    {
                        _dsHanhTrinh.Add(ga);
                    }
                }
                Loadticket(true);
                // The stations were added to the backing field, not through the property setter,
                // so the property change is raised by name here.
                RaisePropertyChanged("DSHanhTrinh");
            }
        }

        public override void Destroy()
        {
        }

        #region "Command"
        public DelegateCommand GoBackCommand { get; }
        private void OnBackCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        public DelegateCommand SelectTheoGaCommand { get; }
        private void OnSelectTheoGaCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The cumulative flag is inverted and per-station is set to its opposite, so any
                // tap switches mode: TheoGa true / CongDon false becomes TheoGa false / CongDon
                // true.
                _baoCaoCongDon.IsSelected = !_baoCaoCongDon.IsSelected;
                _baoCaoTheoGa.IsSelected = !_baoCaoCongDon.IsSelected;

                RaisePropertyChanged("BaoCaoCongDon");
                RaisePropertyChanged("BaoCaoTheoGa");

                if (_baoCaoTheoGa.IsSelected)
                {
                    Loadticket(true);
                }
                else
                {
                    Loadticket(false);
                }
            }
        }
        public DelegateCommand SelectCongDonCommand { get; }
        private void OnSelectCongDonCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // Same flip as the per-station command, so tapping either tab toggles the mode
                // rather than forcing one.
                _baoCaoCongDon.IsSelected = !_baoCaoCongDon.IsSelected;
                _baoCaoTheoGa.IsSelected = !_baoCaoCongDon.IsSelected;

                RaisePropertyChanged("BaoCaoCongDon");
                RaisePropertyChanged("BaoCaoTheoGa");
                if (_baoCaoTheoGa.IsSelected)
                {
                    Loadticket(true);
                }
                else
                {
                    Loadticket(false);
                }
            }
        }

        public DelegateCommand<BaoCaoDoanhThuDoanTauTheoGaItem> SelectBaoCaoItemCommand { get; }
        public void OnSelectBaoCaoItemCommandExecuted(BaoCaoDoanhThuDoanTauTheoGaItem item)
        {
            if (item != null)
            {
                // The total row carries a HanhTrinh named "Tổng" and nothing else, so it opens no
                // station ticket list.
                if(item.Ga.TenGa!="Tổng")
                if (_task == null || (_task != null && _task.IsCompleted))
                {
                    NavigationParameters nav = new NavigationParameters();
                        nav.Add("ga", item.Ga);
                        _task = _navigationService.NavigateAsync("danhsachvetheoga", nav);
                }
            }
        }
        #endregion

        #region "Event"
        /// <summary>
        /// Shows an error dialog only when the message code is "ERROR" and a message text is
        /// present. Other codes are ignored.
        /// </summary>
        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Nếu code = ERROR
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }
        #endregion


        #region "Method"
        /// <summary>
        /// Rebuilds the report for the chosen mode and publishes it by replacing Data with a new
        /// collection.
        /// </summary>
        public async void Loadticket(bool isTheoGa)
        {
            
            // Empties the collection currently bound to the view while the new rows are built.
            _data.Clear();

            // Tickets whose status starts with "T" are left out of every row and the total. Where
            // is deferred, so this filter runs again on each Sum, Count and loop below.
            var visibleTickets = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T"));
            List<BaoCaoDoanhThuDoanTauTheoGaItem> listReport = new List<BaoCaoDoanhThuDoanTauTheoGaItem>();

            var total = new BaoCaoDoanhThuDoanTauTheoGaItem();
            // Passenger-kilometres: each ticket adds the distance between its arrival and
            // departure kilometre marks, e.g. 10 to 50 adds 40.
            total.HKKM = visibleTickets.Sum(f => f.GaDenKm - f.GaDiKm);
            total.TienThu = visibleTickets.Sum(f => f.TienThu);
            total.SoHanhKhach = visibleTickets.Count();
            total.Ga = new HanhTrinh { TenGa = "Tổng" };
            // With no stations the alert is awaited, and the report still ends with just the total
            // row.
            if (_dsHanhTrinh.Count <= 0) {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Không có dữ liệu hành trình", "Đóng thông báo");
            }
            
            foreach (var ga in _dsHanhTrinh)
            {
                IEnumerable<DMTicket> vesXuatBen;
                if (isTheoGa)
                {
                    // Counts tickets on board when leaving this station: a ticket from km 10 to km
                    // 50 counts at stations at km 10 and km 30, but not at km 50.
                    vesXuatBen = visibleTickets.Where(x => x.GaDiKm <= ga.Km && ga.Km < x.GaDenKm);
                }
                else
                {
                    // Cumulative view counts every ticket boarded at or before this station, so
                    // the same km 10 to 50 ticket also counts at km 50 and beyond.
                    vesXuatBen = visibleTickets.Where(x => x.GaDiKm <= ga.Km);
                }
                int sumHkkm = 0;
                int sumTien = 0;
                int sumHk = 0;

                foreach (var s in vesXuatBen)
                {
                    sumHkkm += s.GaDenKm - s.GaDiKm;
                    sumTien += s.TienThu;
                    sumHk++;
                }
                // vesXuatBen is always assigned above, so the count comes from Count(), which
                // matches sumHk.
                listReport.Add(new BaoCaoDoanhThuDoanTauTheoGaItem { Ga = ga, HKKM = sumHkkm, TienThu = sumTien, SoHanhKhach = vesXuatBen == null ? sumHk : vesXuatBen.Count() });
            }

            // The total is added last, so it is the final row of the list.
            listReport.Add(total);


            Data = new ObservableCollection<BaoCaoDoanhThuDoanTauTheoGaItem>(listReport);
        }

        /// <summary>
        /// Lists the seat numbers in one car for tickets boarding at maGa when type is "len",
        /// otherwise for tickets leaving at maGa. Returns "Không có" when no ticket matches.
        /// </summary>
        public string GetThongTinHanhKhachLenXuongTheoToa_MaGa(string toaSo, string maGa, string type)
        {
            string thongTinHanhKhach = "Không có";
            #region "Lấy thông tin hanh khách lên, xuống ở ga này"

            if (type == "len")
            {
                var listTicket = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T") && x.MaGaDi == maGa && x.ToaSo == toaSo);
                if (listTicket.Any())
                {
                    // Starting from null gives no leading separator, and Remove cuts the trailing
                    // " , ": seats 5 and 7 give "5 , 7 , ", which becomes "5 , 7".
                    thongTinHanhKhach = null;
                    foreach (var vh in listTicket)
                    {
                        thongTinHanhKhach = thongTinHanhKhach + vh.ChoSo.ToString() + " , ";
                    }
                    thongTinHanhKhach = thongTinHanhKhach.Remove(thongTinHanhKhach.Length - 3);
                }
            }
            else
            {
                var listTicket = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T") && x.MaGaDen == maGa && x.ToaSo == toaSo);
                if (listTicket.Any())
                {
                    thongTinHanhKhach = null;
                    foreach (var vh in listTicket)
                    {
                        thongTinHanhKhach = thongTinHanhKhach + vh.ChoSo.ToString() + " , ";
                    }
                    thongTinHanhKhach = thongTinHanhKhach.Remove(thongTinHanhKhach.Length - 3);
                }
            }

            #endregion

            return thongTinHanhKhach;
        }
        #endregion

    }

    /// <summary>
    /// Pairs a report category group with a flag saying whether it is chosen.
    /// </summary>
    public class SelectCategoryViewModel
    {
        public BaoCaoDoanTauByGaItemGroup Category { get; set; }
        public bool Selected { get; set; }
    }
}
