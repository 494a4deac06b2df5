/*
 * Builds a per-station ticket report for the train. For the current station it takes tickets that
 * leave that station, go further down the line and have a status not starting with "T", and sums
 * them per coach and, within each coach, per destination. Opening the page lists only stations
 * that have such tickets and picks the first; choosing another station rebuilds the report.
 * Loadticket stores all detail rows in the static _DataFactory and fills Data with one collapsed
 * header per coach plus a "Tổng" total header; HeaderSelectedCommand copies a coach's rows into
 * its header when the header is tapped.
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
using Xamarin.Forms.Internals;

namespace AppSoatVe.BaoCao.ViewModels
{
    public class BaoCaoDoanTauTheoGaPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;
        /// <summary>
        /// Last back-navigation task; while it runs, both the back command and station selection
        /// are ignored.
        /// </summary>
        private Task _task;

        /// <summary>
        /// Starts as an empty HanhTrinh so Loadticket can run even when no station qualifies.
        /// </summary>
        private HanhTrinh _gaHienTai;
        private ObservableCollection<HanhTrinh> _dsHanhTrinh;

        /// <summary>
        /// Replaced as a whole on every Loadticket, so all headers come back collapsed; it has no
        /// setter notification, hence the raise by name in Loadticket.
        /// </summary>
        public ObservableCollection<Grouping<SelectCategoryViewModel, BaoCaoDoanTauByGaItem>> Data { get; set; }

        /// <summary>
        /// A new command is built on each read. A tap flips Selected: selecting a coach header
        /// fills it with that coach's _DataFactory rows in stored order, and deselecting clears it.
        /// The "Tổng" header only toggles its flag and never gets rows.
        /// </summary>
        public DelegateCommand<Grouping<SelectCategoryViewModel, BaoCaoDoanTauByGaItem>> HeaderSelectedCommand
        {
            get
            {
                return new DelegateCommand<Grouping<SelectCategoryViewModel, BaoCaoDoanTauByGaItem>>((g) =>
                {
                    if (g is null)
                    {
                        return;
                    }


                    g.Key.Selected = !g.Key.Selected;

                    if (g.Key.Selected && g.Key.Category.Toa != "Tổng")
                    {
                        _DataFactory.Where<BaoCaoDoanTauByGaItem>(i => i.Category.Toa == g.Key.Category.Toa)
                            .ForEach(g.Add);
                    }
                    else
                    {
                        g.Clear();
                    }
                });
            }
        }

        #region constructor
        /// <summary>
        /// _DataFactory is static, so every instance shares it, and the latest Loadticket replaces
        /// it for all of them.
        /// </summary>
        public BaoCaoDoanTauTheoGaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService,
            IEventAggregator eventAggregator, ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);
            SelectHanhTrinhCommand = new DelegateCommand<HanhTrinh>(OnSelectHanhTrinhCommandExecuted);

            _dsHanhTrinh = new ObservableCollection<HanhTrinh>();
            _gaHienTai = new HanhTrinh();
            _DataFactory = new ObservableCollection<BaoCaoDoanTauByGaItem>();        
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The report is built when the page is opened. Coming back leaves the lists as they
            // are.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                var hanhTrinhs = _commonDataService.getListHanhTrinh();
                if (hanhTrinhs != null && hanhTrinhs.Count() > 0)
                {
                    // A station is kept only if some ticket departs from it to a point further on
                    // with a status not starting with "T", which is the filter Loadticket uses. A
                    // station at km 120 is kept by a ticket to km 200 but not by one ending at km
                    // 120.
                    foreach (var ga in hanhTrinhs)
                    {
                        if (_commonDataService.getListTicket().Where(x => x.MaGaDi == ga.MaGa && x.GaDenKm > ga.Km && !x.Status.StartsWith("T")).Any())
                        {
                            // Leftover flags are cleared so only the station chosen below shows as
                            // selected.
                            if (ga.IsSelected)
                            {
                                ga.IsSelected = false;
                            }

                            _dsHanhTrinh.Add(ga);
                        }
                    }

                    if (_dsHanhTrinh.Count() > 0)
                    {
                        // Set on the field, not GaHienTai, so no GaHienTai change is raised;
                        // RaiseObjChange refreshes the item itself.
                        _gaHienTai = _dsHanhTrinh[0];
                        _gaHienTai.IsSelected = true;
                        _gaHienTai.RaiseObjChange();
                    }
                }

                Loadticket();

                // Raised by name because the list was filled through the field, not the setter.
                RaisePropertyChanged("DSHanhTrinh");
            }
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }
        #endregion

        #region Properties
        public HanhTrinh GaHienTai
        {
            get { return _gaHienTai; }
            set { SetProperty(ref _gaHienTai, value); }
        }

        public static IList<BaoCaoDoanTauByGaItem> _DataFactory { get; private set; }

        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            get { return _dsHanhTrinh; }
            set { SetProperty(ref _dsHanhTrinh, value); }
        }
        #endregion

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

        #region SelectHanhTrinhCommand
        public DelegateCommand<HanhTrinh> SelectHanhTrinhCommand { get; }
        /// <summary>
        /// The old station is unselected and refreshed before the new one is selected, so only one
        /// stays highlighted; then the report is rebuilt.
        /// </summary>
        public void OnSelectHanhTrinhCommandExecuted(HanhTrinh hanhTrinh)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _gaHienTai.IsSelected = false;
                _gaHienTai.RaiseObjChange();

                _gaHienTai = hanhTrinh;
                _gaHienTai.IsSelected = true;
                _gaHienTai.RaiseObjChange();

                Loadticket();
            }
        }
        #endregion
        /// <summary>
        /// Runs on the UI thread. It shows an alert only when Code is "ERROR" and Message is
        /// non-empty.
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
            // This is a deferred query, so it is run again over the returned list each time it is
            // enumerated below.
            var dsTicket = _commonDataService.getListTicket().Where(x => x.MaGaDi == _gaHienTai.MaGa && x.GaDenKm > _gaHienTai.Km && !x.Status.StartsWith("T"));

            Data = new ObservableCollection<Grouping<SelectCategoryViewModel, BaoCaoDoanTauByGaItem>>();
            _DataFactory = new ObservableCollection<BaoCaoDoanTauByGaItem>();

            // Coach order from getListToaXe fixes header order in Data. Coaches without matching
            // tickets get neither rows nor a header.
            foreach (var toa in _commonDataService.getListToaXe())
            {
                var toaTicket = dsTicket.Where(z => z.ToaSo == toa.ToaSo);
                if (toaTicket.Any())
                {
                    // GroupBy keeps the order in which keys first appear, so sorting first puts
                    // the nearest destination first: tickets to B (km 80), A (km 40), B give A
                    // then B.
                    var groups = toaTicket
                    .OrderBy(item => item.GaDenKm)
                    .GroupBy(x => { return x.MaGaDen; },
                         (key, group) => new { Key = key, Items = group.ToList() }
                    );

                    var baoCaoDoanTauThuList = new List<BaoCaoDoanTauByGaItem>();
                    int i = 0;
                    foreach (var item in groups)
                    {
                        // Km adds each ticket's travelled distance GaDenKm − GaDiKm. Two tickets
                        // from km 10 to 50 at 30000 each give Km 80, TienThu 60000, SoVeBan 2.
                        var aggregate = item.Items.Aggregate(
                            new { TongKm = 0, TongTienThu = 0 },
                            (t, pd) => new { TongKm = t.TongKm + (pd.GaDenKm - pd.GaDiKm), TongTienThu = t.TongTienThu + pd.TienThu });
                        baoCaoDoanTauThuList.Add(new BaoCaoDoanTauByGaItem()
                        {
                            MaGaDen = item.Key,
                            Km = aggregate.TongKm,
                            TienThu = aggregate.TongTienThu,
                            SoVeBan = item.Items.Count(),
                        });

                        i++;
                    }

                    if (baoCaoDoanTauThuList != null && baoCaoDoanTauThuList.Any())
                    {
                        // The coach header is summed over all of its tickets, so it equals the sum
                        // of its destination rows.
                        var toaAggregate = toaTicket.Aggregate(
                            new { TongKm = 0, TongTienThu = 0 },
                            (t, pd) => new { TongKm = t.TongKm + (pd.GaDenKm - pd.GaDiKm), TongTienThu = t.TongTienThu + pd.TienThu });

                        BaoCaoDoanTauByGaItemGroup categoryToa = new BaoCaoDoanTauByGaItemGroup()
                        {
                            Toa = toa.ToaSo,
                            Km = toaAggregate.TongKm,
                            TienThu = toaAggregate.TongTienThu,
                            SoVeBan = toaTicket.Count(),
                        };

                        foreach (var baoCaoDoanTauThu in baoCaoDoanTauThuList)
                        {
                            // Each row points at the one header object shared by its coach; header
                            // building later reads that Category.
                            _DataFactory.Add(new BaoCaoDoanTauByGaItem()
                            {
                                Category = categoryToa,
                                MaGaDen = baoCaoDoanTauThu.MaGaDen,
                                Km = baoCaoDoanTauThu.Km,
                                SoVeBan = baoCaoDoanTauThu.SoVeBan,
                                TienThu = baoCaoDoanTauThu.TienThu
                            });
                        }
                    }
                }
            }

            // Summed before the total row is added, so it covers only coach rows and nothing is
            // counted twice.
            BaoCaoDoanTauByGaItemGroup baoCaoDoanTauByGaItemGroup = new BaoCaoDoanTauByGaItemGroup()
            {
                Toa = "Tổng",
                Km = _DataFactory.Sum(f => f.Km),
                TienThu = _DataFactory.Sum(f => f.TienThu),
                SoVeBan = _DataFactory.Sum(f => f.SoVeBan),
            };

            _DataFactory.Add(new BaoCaoDoanTauByGaItem()
            {
                Category = baoCaoDoanTauByGaItemGroup,
                MaGaDen = "",
                Km = baoCaoDoanTauByGaItemGroup.Km,
                SoVeBan = baoCaoDoanTauByGaItemGroup.SoVeBan,
                TienThu = baoCaoDoanTauByGaItemGroup.TienThu
            });

            // Makes one header per distinct Toa from the first row's category, with coaches first
            // and "Tổng" last. Each header starts with an empty list and Selected false.
            _DataFactory.Select(x => new SelectCategoryViewModel { Category = x.Category, Selected = false })
                .GroupBy(sc => new { sc.Category.Toa })
               .Select(g => g.First())
               .ToList()
               .ForEach(sc => Data.Add(new Grouping<SelectCategoryViewModel, BaoCaoDoanTauByGaItem>(sc, new List<BaoCaoDoanTauByGaItem>())));

            RaisePropertyChanged("Data");
        }
    }
}
