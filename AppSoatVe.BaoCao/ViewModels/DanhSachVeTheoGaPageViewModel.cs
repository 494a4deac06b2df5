/*
 * Lists the active tickets (Status not starting with "T") that board and that leave at one
 * station, as one flat table for display. The station comes from the "ga" navigation parameter.
 * Boarding rows come first, sorted by coach then seat, followed by their total row. A blank row, a
 * "HK xuống" heading and a column header row then introduce the alighting rows and their total.
 * The table is rebuilt on every navigation to the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class DanhSachVeTheoGaPageViewModel : BaseViewModel
    {

        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        private Task _task;
        private ObservableCollection<ChiTietVeTheoGaItem> _data;

        public DanhSachVeTheoGaPageViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IEventAggregator eventAggregator
            , ICommonDataService commonDataService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);
            _data = new ObservableCollection<ChiTietVeTheoGaItem>();
            _ga = new HanhTrinh();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs for every navigation mode, so the table is recomputed from the current ticket
            // data also when returning to this page.
            _ga = parameters.GetValue<HanhTrinh>("ga");
            Loadticket();
        }

        public override void Destroy()
        {
        }

        #region properties 

        /// <summary>
        /// The station being reported. Loadticket reads only its MaGa, matching it against each
        /// ticket's boarding and alighting station codes.
        /// </summary>
        private HanhTrinh _ga { get; set; }
        public ObservableCollection<ChiTietVeTheoGaItem> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }
        #endregion

        #region Commands

        #region Back Command

        public DelegateCommand GoBackCommand { get; }

        private void OnBackCommandExecuted()
        {
            if (_task == null || _task.IsCompleted)
                _task = _navigationService.GoBackAsync();
        }
        #endregion

        #endregion

        #region Event
        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }

        #endregion

        #region Valid Data

        public void Loadticket()
        {
            var tickets = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T")); 
            var baocao = new List<ChiTietVeTheoGaItem>();

            // Boarding tickets match on MaGaDi. Each row names the destination, and its HKKM is
            // the distance travelled, e.g. GaDiKm 100 to GaDenKm 250 gives "150".
            var len = tickets.Where(t => t.MaGaDi == _ga.MaGa);
            if (len != null)
            {
                // This total row is built before the ticket rows but added after them. Besides the
                // summed HKKM and TienThu, it puts the number of boarding tickets in the ToaSo
                // column.
                var tongLen = new ChiTietVeTheoGaItem()
                {
                    HKKM =len != null ? (len.Sum(f => f.GaDenKm - f.GaDiKm)).ToString() : "0" ,
                    TienThu =len != null ? (len.Sum(f => f.TienThu)).ToString() : "0",
                    ToaSo = len != null ? (len.Count()).ToString() : "0",
                    MaGa = "Tổng",
                };
                // Sorted by ToaSo as text, then by ChoSo.
                foreach (var item in len.OrderBy(x => x.ToaSo).ThenBy(x => x.ChoSo))
                {
                    baocao.Add(new ChiTietVeTheoGaItem()
                    {
                        MaGa = item.MaGaDen,
                        HKKM = (item.GaDenKm - item.GaDiKm).ToString(),
                        TienThu = (item.TienThu).ToString(),
                        ToaSo = item.ToaSo,
                        ChoSo = item.ChoSo.ToString(),
                    });
                }
                baocao.Add(tongLen);
            }

            // These separator rows are added even when no ticket leaves at this station. The third
            // row holds column titles as cell text.
            baocao.Add(new ChiTietVeTheoGaItem() { MaGa = "", HKKM = "", TienThu = "", ChoSo = "", ToaSo = "" });
            baocao.Add(new ChiTietVeTheoGaItem() { MaGa = "HK xuống", HKKM = "", TienThu = "", ChoSo = "", ToaSo = "" });
            baocao.Add(new ChiTietVeTheoGaItem() { MaGa = "Ga đi", HKKM = "HKKM", TienThu = "Tiền thu", ChoSo = "Chỗ", ToaSo = "Toa " });

            // Alighting tickets match on MaGaDen and keep the ticket list's order. Each row names
            // the origin station. Their total row carries the summed HKKM and TienThu but no
            // ticket count.
            var xuong = tickets.Where(t => t.MaGaDen == _ga.MaGa);
            if (xuong != null)
            {
                var baocaoxuong = new ChiTietVeTheoGaItem();
                baocaoxuong.HKKM = xuong != null ? (xuong.Sum(f => f.GaDenKm - f.GaDiKm)).ToString() : "0";
                baocaoxuong.TienThu = xuong != null ? (xuong.Sum(f => f.TienThu)).ToString() : "0";
                baocaoxuong.MaGa = "Tổng";
                foreach (var item in xuong)
                {
                    baocao.Add(new ChiTietVeTheoGaItem()
                    {
                        MaGa = item.MaGaDi,
                        HKKM = (item.GaDenKm - item.GaDiKm).ToString(),
                        TienThu = (item.TienThu).ToString(),
                        ToaSo = item.ToaSo,
                        ChoSo = item.ChoSo.ToString(),
                    });
                }
                baocao.Add(baocaoxuong);
            }
            // Assigning through Data raises the property change, so the bound list shows the new
            // table.
            Data = new ObservableCollection<ChiTietVeTheoGaItem>(baocao);
        }
        #endregion
    }
}
