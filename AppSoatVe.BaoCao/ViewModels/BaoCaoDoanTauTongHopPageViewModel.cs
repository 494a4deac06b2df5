/*
 * Computes a per-coach summary of tickets whose status does not start with "T": travelled km,
 * fares, ticket count, how many of those tickets were checked, and the checked percentage. A
 * "Tổng" total row follows the coach rows. The figures are built once, when the page is opened
 * fresh, and put into Data as a new collection. Tickets, coaches and check history all come from
 * ICommonDataService. Error messages published with the report event are shown as alerts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppSoatVe.BaoCao.Events;
using AppSoatVe.BaoCao.Models;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoDoanTauTongHopPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Pending back-navigation task; a new GoBackAsync starts only after it has completed.
        /// </summary>
        private Task _task;
        private ObservableCollection<BaoCaoTongHopDoanTauItem> _data;
        public BaoCaoDoanTauTongHopPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);
            SelectBaoCaoItemCommand = new DelegateCommand<DMBaoCaoItem>(OnSelectBaoCaoItemCommandExecuted);

            _data = new ObservableCollection<BaoCaoTongHopDoanTauItem>();            
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Figures are computed when the page is opened.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                Loadticket();
            }
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

        public ObservableCollection<BaoCaoTongHopDoanTauItem> Data
        {
            get { return _data; }
            set { SetProperty(ref _data, value); }
        }
        #region GoBackCommand

        public DelegateCommand GoBackCommand { get; }

        private void OnBackCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        #endregion

        #region SelectBaoCaoItemCommand
        public DelegateCommand<DMBaoCaoItem> SelectBaoCaoItemCommand { get; }
        public void OnSelectBaoCaoItemCommandExecuted(DMBaoCaoItem item)
        {
        }
        #endregion

        /// <summary>
        /// Runs on the UI thread. It alerts only when Code is "ERROR" and Message is non-empty.
        /// </summary>
        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            if (msg.Code == "ERROR" && !String.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }

        public void Loadticket()
        {
            var danhsach = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T"));
            var data = new List<BaoCaoTongHopDoanTauItem>();
            // Running total; each coach adds its figures inside the loop, and coaches with no
            // tickets add zeros.
            BaoCaoTongHopDoanTauItem ttongHop = new BaoCaoTongHopDoanTauItem();
            ttongHop.Km = 0;
            ttongHop.TienThu = 0;
            ttongHop.SoVe = 0;
            ttongHop.SoVeSoat = 0;
            ttongHop.Toa = new DMToaXe { SubIndex = "Tổng" };

            // Every coach gets a row, in getListToaXe order, even with no tickets, so the table
            // lists the whole train.
            foreach (var toaxe in _commonDataService.getListToaXe())
            {
                var listTicket = danhsach.Where(x => x.ToaSo == toaxe.ToaSo);
                int valSoVe = 0, valThanhTien = 0, valSoVeSoat = 0, valKm = 0;
                if (listTicket != null && listTicket.Count() > 0)
                {
                    // Km sums each ticket's travelled distance GaDenKm − GaDiKm.
                    valKm = listTicket.Sum(x => x.GaDenKm - x.GaDiKm);
                    valThanhTien = listTicket.Sum(x => x.TienThu);
                    valSoVe = listTicket.Count();

                    // Uploaded and not-yet-uploaded check history are both used, so a check counts
                    // before it is uploaded.
                    var vlg = _commonDataService.getListLichSuSoatVe().Concat(_commonDataService.getListLichSuSoatVeChuaUpload());
                    if (vlg != null && vlg.Count() > 0)
                    {
                        // The TicketId join keeps only checks for this coach's tickets. Grouping
                        // by TicketId counts each ticket once however often it was checked: with 8
                        // tickets, one checked twice and two checked once, SoVeSoat is 3.
                        var validationLog = vlg.Join(listTicket,
                            item => item.TicketId, tc => tc.TicketId,
                            (log, t) => new { log.TicketId, t.MacTau, t.ToaSo })
                            .GroupBy(t => t.TicketId)
                            .Select(grp => grp.First()).ToList();

                        if (validationLog != null && validationLog.Count() > 0)
                        {
                            valSoVeSoat = validationLog.Count();
                        }
                    }
                    
                    // SoVe is at least 1 in this branch, so the ratio is defined: 3 checked of 8
                    // gives 37.5.
                    data.Add(new BaoCaoTongHopDoanTauItem()
                    {
                        Toa = new DMToaXe { SubIndex = toaxe.ToaSo ?? "" },
                        Km = valKm,
                        TienThu = valThanhTien,
                        SoVe = valSoVe,
                        SoVeSoat = valSoVeSoat,
                        TylePhanTram = Math.Round((decimal)valSoVeSoat / (decimal)valSoVe * 100, 2)
                    });
                }
                else
                {
                    data.Add(new BaoCaoTongHopDoanTauItem
                    {
                        Toa = new DMToaXe { SubIndex = toaxe.ToaSo ?? "" },
                        Km = 0,
                        TienThu = 0,
                        SoVe = 0,
                        SoVeSoat = 0,
                        TylePhanTram = 0
                    });
                }
                ttongHop.Km += valKm;
                ttongHop.TienThu += valThanhTien;
                ttongHop.SoVe += valSoVe;
                ttongHop.SoVeSoat += valSoVeSoat;
            }

            // With no tickets at all, the total's percentage is not computed. Otherwise it comes
            // from the summed counts, not from an average of the coach percentages.
            if (ttongHop.SoVe > 0)
            {
                ttongHop.TylePhanTram = Math.Round((decimal)ttongHop.SoVeSoat / (decimal)ttongHop.SoVe * 100, 2);
            }
            data.Add(ttongHop);
            // Assigned through the setter, so SetProperty tells bindings about the new collection.
            Data = new ObservableCollection<BaoCaoTongHopDoanTauItem>(data);
        }
    }
}
