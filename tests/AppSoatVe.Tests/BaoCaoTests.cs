/*
 * Each test builds a Reports fixture through LoadSE1. It signs in against a server replacement,
 * loads SE1's data and writes a fixed route and coach list into the cache. The fixture also serves
 * as the navigation and dialog service, so a view model's page requests and one-button alerts are
 * recorded instead of shown. Open resolves a view model from the fixture's own container and calls
 * OnNavigatedTo with a New navigation mode. Follow checks the last recorded page name and opens
 * that page with the recorded parameters, which is how a row's drill-down is followed. Commands
 * are executed directly, and the expected rows are rebuilt with LINQ from the Active tickets and
 * compared with the view model's rows as tuples.
 */
using AppSoatVe.BaoCao.ViewModels;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The reports over SE1's tickets of today as the data load caches them. Each report's view model
    /// is built with the services the app gives it and opened as a navigation opens it; expected
    /// figures are counted here from the cached tickets.
    /// </summary>
    public class BaoCaoTests
    {
        /// <summary>
        /// A loaded train. Its route and coaches come from the train load of the ticket-check module,
        /// so they are put in the cache here.
        /// </summary>
        private sealed class Reports : IDisposable, INavigationService, IPageDialogService
        {
            /// <summary>
            /// Route order is the order getListHanhTrinh gives back, and several expected station
            /// lists follow it. Station filters compare a ticket's GaDiKm and GaDenKm with these Km
            /// values.
            /// </summary>
            private static readonly (string MaGa, string TenGa, int Km)[] Route =
            {
                ("HNO", "Hà Nội", 0), ("NBI", "Ninh Bình", 115), ("THO", "Thanh Hóa", 175), ("VIN", "Vinh", 319),
                ("DHO", "Đồng Hới", 522), ("HUE", "Huế", 688), ("DNA", "Đà Nẵng", 791), ("QNG", "Quảng Ngãi", 928),
                ("DTR", "Diêu Trì", 1096), ("NTR", "Nha Trang", 1315), ("SGO", "Sài Gòn", 1726)
            };

            /// <summary>
            /// This container is separate from App.Container and holds only the events, the data
            /// service and this fixture. Resolve&lt;T&gt; builds each view model from these through
            /// its constructor.
            /// </summary>
            private readonly UnityContainer _unity = new UnityContainer();
            public AppSession App { get; } = new AppSession();
            /// <summary>
            /// NavigatedTo and Parameters keep only the latest NavigateAsync call, so a second
            /// navigation overwrites the first.
            /// </summary>
            public string NavigatedTo { get; private set; }
            public INavigationParameters Parameters { get; private set; }
            public List<string> Alerts { get; } = new List<string>();

            /// <summary>
            /// A ticket whose Status starts with "T" is left out of every expected figure. The
            /// station list at 674 is the one place that also looks at those tickets.
            /// </summary>
            public IEnumerable<DMTicket> Active => App.Data.getListTicket().Where(x => !x.Status.StartsWith("T"));
            /// <summary>
            /// Both ends are inclusive, so a THO (175) to VIN (319) ticket counts at THO, at VIN
            /// and at any station between them. The revenue report at 741 excludes the destination
            /// instead.
            /// </summary>
            public IEnumerable<DMTicket> OnBoardAt(HanhTrinh ga) => Active.Where(t => t.GaDiKm <= ga.Km && ga.Km <= t.GaDenKm);
            /// <summary>
            /// Single throws if the code is missing from the cached route or appears more than
            /// once.
            /// </summary>
            public HanhTrinh Ga(string maGa) => App.Data.getListHanhTrinh().Single(x => x.MaGa == maGa);

            public static async Task<Reports> LoadSE1()
            {
                var r = new Reports();
                var data = r.App.Data;
                var config = data.GetConfigData();
                // The config object is changed in place. The meal test at 709 relies on
                // GetConfigData returning this same object, so that a role change there reaches
                // the next view model.
                config.ChucDanh = ChucDanh.SoatVeTau;
                config.MacTau = "SE1";
                config.NgayXP = DateTime.Today;
                await r.App.Common.GetListDoiTuongAsync();
                await r.App.Common.GetListLoaiChoAsync();
                // The wait subscribes before NapDuLieusAsync starts, because Next only sees
                // payloads published after it subscribes. A load event raised earlier would be
                // missed, and the wait would fail after 15 s.
                var loaded = r.App.Next<FinishNapDuLieuEvent, BackGrndMsg>();
                await r.App.Common.NapDuLieusAsync();
                Assert.Equal("SUCCESS", (await loaded).Code);

                // Cleared first: an earlier session's save timer may have stored these lists.
                data.getListHanhTrinh().Clear();
                // The coach order set here, "1" to "5" with "3P" after "3", is the row order that
                // the coach summaries and ByStation headers are expected to follow.
                data.getListToaXe().Clear();
                foreach (var ga in Route)
                    data.getListHanhTrinh().Add(new HanhTrinh { MaGa = ga.MaGa, TenGa = ga.TenGa, Km = ga.Km });
                foreach (var toa in new[] { "1", "2", "3", "3P", "4", "5" })
                    data.getListToaXe().Add(new DMToaXe { ToaSo = toa });

                r._unity.RegisterInstance(r.App.Events);
                r._unity.RegisterInstance(data);
                // Registering the fixture under both interfaces routes every navigation and alert
                // the view model makes back to the methods below.
                r._unity.RegisterInstance<INavigationService>(r);
                r._unity.RegisterInstance<IPageDialogService>(r);
                return r;
            }

            /// <summary>
            /// The page's view model as a forward navigation with these parameters opens it.
            /// </summary>
            public T Open<T>(INavigationParameters parameters = null) where T : BaseViewModel
            {
                // Each call resolves a new view model, so nothing carries over from an earlier
                // Open. The meal test reopens the page after editing a slot for this reason.
                var vm = _unity.Resolve<T>();
                var p = new NavigationParameters { { KnownInternalParameters.NavigationMode, NavigationMode.New } };
                foreach (var e in parameters ?? new NavigationParameters())
                    p.Add(e.Key, e.Value);
                // OnNavigatedTo is the only lifecycle call made; the caller's parameters sit in
                // the same collection as the New mode.
                vm.OnNavigatedTo(p);
                return vm;
            }

            /// <summary>
            /// The page the last navigation asked for, opened with its parameters.
            /// </summary>
            public T Follow<T>(string name) where T : BaseViewModel
            {
                // If the tap did not navigate, NavigatedTo still holds an older name or null, and
                // this assertion fails before any page is opened.
                Assert.Equal(name, NavigatedTo);
                return Open<T>(Parameters);
            }

            public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);
            public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
            {
                NavigatedTo = name;
                Parameters = parameters;
                return Task.FromResult<INavigationResult>(null);
            }
            public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);
            /// <summary>
            /// Going back is neither recorded nor acted on.
            /// </summary>
            public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => Task.FromResult<INavigationResult>(null);

            public Task DisplayAlertAsync(string title, string message, string cancelButton)
            {
                Alerts.Add(message);
                return Task.CompletedTask;
            }
            /// <summary>
            /// The confirm dialog always answers false and the action sheet answers with its cancel
            /// button, so a view model asking either takes its "no" path. Only the one-button alert
            /// is recorded in Alerts.
            /// </summary>
            public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton) => Task.FromResult(false);
            public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons) => Task.FromResult(cancelButton);

            public void Dispose() => App.Dispose();
        }

        /// <summary>
        /// A tap on a control bound to the command, as the page's XAML binds it.
        /// </summary>
        private static void Tap(ICommand command, object parameter = null) => command.Execute(parameter);

        /// <summary>
        /// The tuple is (name, count, passenger-km, money). For example, HNO→VIN (0→319, 500) and
        /// THO→VIN (175→319, 200) give (name, 2, 463, 700).
        /// </summary>
        private static (string, int, int, int) Sums(string name, IEnumerable<DMTicket> tickets)
            => (name, tickets.Count(), tickets.Sum(t => t.GaDenKm - t.GaDiKm), tickets.Sum(t => t.TienThu));

        /// <summary>
        /// One row per coach (in the given order) that has a ticket, then the total.
        /// </summary>
        private static IEnumerable<(string, int)> PerCoach(IEnumerable<string> coaches, IEnumerable<DMTicket> tickets)
        {
            // Coaches with no ticket are dropped, and the total sums only the rows shown. For
            // example, coaches 1, 2 and 3 holding 4, 0 and 2 tickets give (1,4), (3,2), (Tổng,6).
            var rows = coaches.Select(toa => (toa, tickets.Count(t => t.ToaSo == toa))).Where(x => x.Item2 > 0).ToList();
            return rows.Append(("Tổng", rows.Sum(x => x.Item2)));
        }

        [Fact]
        public async Task TrainSummary_OpenedFromTheMenu_CountsEachCoachOnce_AndTheTotal()
        {
            using var r = await Reports.LoadSE1();
            var data = r.App.Data;
            // Coach "6" has no tickets, and the two logs are not yet uploaded. The summary must
            // therefore keep a zero row for a coach with no tickets, unlike PerCoach, and count
            // checks from both histories.
            data.getListToaXe().Add(new DMToaXe { ToaSo = "6" });
            data.getListLichSuSoatVeChuaUpload().Add(new ValidationLog { TicketId = 71000101 });
            data.getListLichSuSoatVeChuaUpload().Add(new ValidationLog { TicketId = 71000109 });

            var vm = r.Open<BaoCaoDoanTauTongHopPageViewModel>();

            // A set is used, so a ticket found in both the uploaded and the unuploaded history is
            // counted once.
            var checkedIds = data.getListLichSuSoatVe().Concat(data.getListLichSuSoatVeChuaUpload()).Select(x => x.TicketId).ToHashSet();
            (string, int, int, int, decimal, int) Row(string name, List<DMTicket> ts)
            {
                int soat = ts.Count(t => checkedIds.Contains(t.TicketId));
                // The percentage is soat*100/count rounded to two places, so 1 checked of 3 gives
                // 33.33. A coach with no tickets gives 0 instead of dividing by zero.
                return (name, ts.Sum(t => t.GaDenKm - t.GaDiKm), soat, ts.Count, ts.Count == 0 ? 0 : Math.Round(soat * 100m / ts.Count, 2), ts.Sum(t => t.TienThu));
            }
            // Every cached coach gives a row, "6" included, and the total covers all active
            // tickets.
            var expected = data.getListToaXe().Select(toa => Row(toa.ToaSo, r.Active.Where(t => t.ToaSo == toa.ToaSo).ToList()))
                .Append(Row("Tổng", r.Active.ToList()));
            Assert.Equal(expected, vm.Data.Select(x => (x.Toa.SubIndex, x.Km, x.SoVeSoat, x.SoVe, x.TylePhanTram, x.TienThu)));
            Assert.Equal(0, vm.Data.Single(x => x.Toa.SubIndex == "6").SoVe);
        }

        [Fact]
        public async Task ByStation_OpenedFromTheMenu_ListsBoardingStations_AndGroupsEachCoachByDestination()
        {
            using var r = await Reports.LoadSE1();
            // Only tickets that start here and end further down the line count as boarding at this
            // station.
            IEnumerable<DMTicket> Boarding(HanhTrinh ga) => r.Active.Where(t => t.MaGaDi == ga.MaGa && t.GaDenKm > ga.Km);
            IEnumerable<(string, int, int, int)> Headers(HanhTrinh ga)
            {
                var ts = Boarding(ga).ToList();
                // The Sums tuple is reordered to (coach, km, count, money) to match the header
                // fields compared at 651. Coaches keep the cache order, and coaches with no
                // boarding tickets are skipped.
                return r.App.Data.getListToaXe().Where(toa => ts.Any(t => t.ToaSo == toa.ToaSo))
                    .Select(toa => ts.Where(t => t.ToaSo == toa.ToaSo)).Select(g => Sums(g.First().ToaSo, g))
                    .Append(Sums("Tổng", ts)).Select(x => (x.Item1, x.Item3, x.Item2, x.Item4));
            }

            var vm = r.Open<BaoCaoDoanTauTheoGaPageViewModel>();

            // Only stations where an active ticket boards are listed, in route order.
            Assert.Equal(r.App.Data.getListHanhTrinh().Where(ga => Boarding(ga).Any()).Select(ga => ga.MaGa), vm.DSHanhTrinh.Select(ga => ga.MaGa));
            var hno = vm.DSHanhTrinh[0];
            Assert.True(hno.IsSelected);
            Assert.Equal(Headers(hno), vm.Data.Select(g => (g.Key.Category.Toa, g.Key.Category.Km, g.Key.Category.SoVeBan, g.Key.Category.TienThu)));
            // The first station starts selected, and every coach group starts collapsed, with
            // headers only.
            Assert.All(vm.Data, g => Assert.Empty(g));

            var coach1 = vm.Data[0];
            Tap(vm.HeaderSelectedCommand, coach1);
            // A header tap fills that coach's group with one row per destination, ordered by
            // destination km.
            var expected = Boarding(hno).Where(t => t.ToaSo == "1").OrderBy(t => t.GaDenKm).GroupBy(t => t.MaGaDen).Select(g => Sums(g.Key, g));
            Assert.Equal(expected, coach1.Select(x => (x.MaGaDen, x.SoVeBan, x.Km, x.TienThu)));
            // The check for more than one row makes sure the grouping by destination was actually
            // exercised.
            Assert.True(coach1.Count > 1);

            var vin = vm.DSHanhTrinh.Single(ga => ga.MaGa == "VIN");
            Tap(vm.SelectHanhTrinhCommand, vin);
            // Choosing VIN clears HNO's selection and rebuilds the headers for VIN.
            Assert.False(hno.IsSelected);
            Assert.Equal(Headers(vin), vm.Data.Select(g => (g.Key.Category.Toa, g.Key.Category.Km, g.Key.Category.SoVeBan, g.Key.Category.TienThu)));
        }

        [Fact]
        public async Task BoardingAndAlighting_PerCoachAtTheChosenStation_AndTheSeatsOfACoach()
        {
            using var r = await Reports.LoadSE1();
            var all = r.App.Data.getListTicket();

            var vm = r.Open<BaoCaoHanhKhachLenXuongTauPageViewModel>();

            // A station is listed if any ticket boards there, even one left out of Active, or if
            // an active ticket alights there.
            var stations = r.App.Data.getListHanhTrinh().Where(ga => all.Any(t => t.MaGaDi == ga.MaGa) || r.Active.Any(t => t.MaGaDen == ga.MaGa && t.GaDenKm >= ga.Km));
            Assert.Equal(stations.Select(ga => ga.MaGa), vm.DSHanhTrinh.Select(ga => ga.MaGa));
            Tap(vm.SelectHanhTrinhCommand, vm.DSHanhTrinh.Single(ga => ga.MaGa == "VIN"));
            var len = r.Active.Where(t => t.MaGaDi == "VIN").ToList();
            var xuong = r.Active.Where(t => t.MaGaDen == "VIN").ToList();
            // Coaches appear when they have boarding or alighting passengers here, ordered by
            // coach name, with boarding and alighting counts side by side.
            var expected = len.Concat(xuong).Select(t => t.ToaSo).Distinct().OrderBy(x => x)
                .Select(toa => (toa, len.Count(t => t.ToaSo == toa), xuong.Count(t => t.ToaSo == toa)))
                .Append(("Tổng", len.Count, xuong.Count));
            Assert.Equal(expected, vm.Data.Select(x => (x.ToaXe, x.SoLuongLen, x.SoLuongXuong)));

            var row = vm.Data.First(x => x.SoLuongXuong > 1);
            Tap(vm.SelectBaoCaoItemCommand, row);
            // The row tap shows exactly one alert, and its message ends with that coach's
            // alighting seats joined by " , ".
            Assert.EndsWith(string.Join(" , ", xuong.Where(t => t.ToaSo == row.ToaXe).Select(t => t.ChoSo)), Assert.Single(r.Alerts));
        }

        [Fact]
        public async Task Meals_ForTheCrewAssistant_CountPassengersOnBoardInTheWindow_LessExcludedStations()
        {
            using var r = await Reports.LoadSE1();
            var meals = r.App.Data.getListCauHinhSuatAn();
            // The trip must overlap the window strictly. A ticket arriving exactly at the window's
            // start, or departing exactly at its end, is not counted.
            bool OnBoard(DMTicket t, DateTime from, DateTime to) => t.NgayGioDen > from && t.NgayGioDi < to;
            var slot = meals[0];
            IEnumerable<(string, int, string)> Expected(DateTime to)
            {
                // The exclusion lists are comma-separated km values, matched against a ticket's
                // origin and destination km. int.Parse would throw on the ";" list set at the end
                // of the test, so Expected is not used after that.
                var exDi = slot.LoaiTruGaDiKM.Split(',').Select(int.Parse).ToList();
                var exDen = slot.LoaiTruGaDenKM.Split(',').Select(int.Parse).ToList();
                var fed = r.Active.Where(t => OnBoard(t, slot.NgayGioAnTu, to) && !exDi.Contains(t.GaDiKm) && !exDen.Contains(t.GaDenKm)).ToList();
                return fed.GroupBy(t => t.ToaSo).OrderBy(g => g.Key).Select(g => (g.Key, g.Count(), string.Join(" , ", g.Select(t => t.ChoSo))))
                    .Append(("Tổng", fed.Count, null));
            }

            var checker = r.Open<BaoCaoSuatAnTrenTauPageViewModel>();
            // With the ticket-checker role set by LoadSE1, the report offers no meal slots and no
            // rows. Only the crew assistant role lists them.
            Assert.Empty(checker.DSMenuSuatAn);
            Assert.Empty(checker.Data);

            r.App.Data.GetConfigData().ChucDanh = ChucDanh.TroLyDoanTau;
            var vm = r.Open<BaoCaoSuatAnTrenTauPageViewModel>();

            // A slot is offered only if some active passenger is on board during its window, and
            // it is keyed as LoaiBua|NgaySo.
            Assert.Equal(meals.Where(m => r.Active.Any(t => OnBoard(t, m.NgayGioAnTu, m.NgayGioAnDen))).Select(m => m.LoaiBua + "|" + m.NgaySo), vm.DSMenuSuatAn.Select(m => m.Key));
            Assert.Equal("Tối " + DateTime.Today.ToString("dd/MM"), vm.DSMenuSuatAn[0].TieuDe);
            Assert.Equal(Expected(slot.NgayGioAnDen), vm.Data.Select(x => (x.ToaSo, x.SoLuong, x.ListChos)));

            // Moving the end time to 23:00 today recomputes the rows. The next assertion checks
            // that the wider window feeds more passengers.
            vm.GioDen = new TimeSpan(23, 0, 0);
            Assert.Equal(Expected(DateTime.Today.AddHours(23)), vm.Data.Select(x => (x.ToaSo, x.SoLuong, x.ListChos)));
            Assert.True(vm.Data.Last().SoLuong > Expected(slot.NgayGioAnDen).Last().Item2);

            // Back on the edited slot after another one, the report is that of the window the pickers show.
            var edited = vm.DSMenuSuatAn[0];
            // Switching to another slot and back must keep the edited end time, not reset it to
            // the slot's own.
            Tap(vm.SelectMenuSuatAnCommand, vm.DSMenuSuatAn[1]);
            Tap(vm.SelectMenuSuatAnCommand, edited);
            Assert.Equal(new TimeSpan(23, 0, 0), vm.GioDen);
            Assert.Equal(Expected(DateTime.Today.AddHours(23)), vm.Data.Select(x => (x.ToaSo, x.SoLuong, x.ListChos)));

            // A malformed exclusion list is reported.
            slot.LoaiTruGaDiKM = "175;319";
            // A freshly opened view model reads the edited slot from the cache and raises an alert
            // that quotes the bad list.
            r.Open<BaoCaoSuatAnTrenTauPageViewModel>();
            Assert.Contains(r.Alerts, a => a.Contains("175;319"));
        }

        [Fact]
        public async Task Revenue_ByStationCountsTicketsOnBoard_CumulativeCountsAllBoardedSoFar()
        {
            using var r = await Reports.LoadSE1();
            var total = Sums("Tổng", r.Active);

            var vm = r.Open<BaoCaoDoanhThuDoanTauTheoGaPageViewModel>();

            // A ticket counts from its origin up to, but not at, its destination. HNO→VIN counts
            // at HNO, NBI and THO but not at VIN.
            Assert.Equal(r.App.Data.getListHanhTrinh().Select(ga => Sums(ga.TenGa, r.Active.Where(t => t.GaDiKm <= ga.Km && ga.Km < t.GaDenKm))).Append(total),
                vm.Data.Select(x => (x.Ga.TenGa, x.SoHanhKhach, x.HKKM, x.TienThu)));

            Tap(vm.SelectCongDonCommand);
            Assert.True(vm.BaoCaoCongDon.IsSelected && !vm.BaoCaoTheoGa.IsSelected);
            // The cumulative report counts every ticket that has boarded by each station,
            // including passengers who have already left.
            Assert.Equal(r.App.Data.getListHanhTrinh().Select(ga => Sums(ga.TenGa, r.Active.Where(t => t.GaDiKm <= ga.Km))).Append(total),
                vm.Data.Select(x => (x.Ga.TenGa, x.SoHanhKhach, x.HKKM, x.TienThu)));
        }

        [Fact]
        public async Task StationList_FromARevenueRow_ListsTicketsBoardingThenAlightingThere()
        {
            using var r = await Reports.LoadSE1();
            var revenue = r.Open<BaoCaoDoanhThuDoanTauTheoGaPageViewModel>();
            // Tapping the VIN row asks for "danhsachvetheoga". Follow then opens that page with
            // the parameters the tap passed.
            Tap(revenue.SelectBaoCaoItemCommand, revenue.Data.Single(x => x.Ga.MaGa == "VIN"));

            var vm = r.Follow<DanhSachVeTheoGaPageViewModel>("danhsachvetheoga");

            var di = r.Active.Where(t => t.MaGaDi == "VIN").OrderBy(t => t.ToaSo).ThenBy(t => t.ChoSo).ToList();
            var den = r.Active.Where(t => t.MaGaDen == "VIN").ToList();
            (string, string, string, string, string) Line(string ga, DMTicket t) => (ga, t.ToaSo, t.ChoSo.ToString(), (t.GaDenKm - t.GaDiKm).ToString(), t.TienThu.ToString());
            // Boarding tickets come first, ordered by coach then seat, each with its destination.
            // A total follows with the count in the coach column, then a blank row, a "HK xuống"
            // heading and a column header. Alighting tickets come next in cache order, with their
            // origin, and end with a total that has no count.
            var expected = di.Select(t => Line(t.MaGaDen, t))
                .Append(("Tổng", di.Count.ToString(), null, Sums("", di).Item3.ToString(), Sums("", di).Item4.ToString()))
                .Append(("", "", "", "", "")).Append(("HK xuống", "", "", "", "")).Append(("Ga đi", "Toa ", "Chỗ", "HKKM", "Tiền thu"))
                .Concat(den.Select(t => Line(t.MaGaDi, t)))
                .Append(("Tổng", null, null, Sums("", den).Item3.ToString(), Sums("", den).Item4.ToString()));
            Assert.Equal(expected, vm.Data.Select(x => (x.MaGa, x.ToaSo, x.ChoSo, x.HKKM, x.TienThu)));
            Assert.NotEmpty(di);
            // Both halves must be non-empty, and the alighting half must hold more than one row,
            // for the layout check to mean something.
            Assert.True(den.Count > 1);
        }

        [Fact]
        public async Task PassengerType_PerCoach_ForAllStationsAndForOneStation()
        {
            using var r = await Reports.LoadSE1();
            // Coaches are ordered by ToaSoSX here, whereas the seat-type test at 836 orders them
            // by ToaSo.
            var coaches = r.App.Data.getListToaXe().OrderBy(x => x.ToaSoSX).Select(x => x.ToaSo).ToList();

            var vm = r.Open<BaoCaoDoiTuongHanhKhachTrenTauPageViewModel>();

            Assert.Equal(r.App.Data.getListDoiTuong().Where(d => r.Active.Any(t => t.MaPt == d.MaPT)).Select(d => d.MaPT), vm.DSDoiTuong.Select(d => d.MaPT));
            Assert.Equal("1", vm.DoiTuongHienTai.MaPT);
            Assert.Equal("Tất cả", vm.DanhSachGa[0].TenGa);
            // Only passenger types present among active tickets are listed, and type "1" starts
            // selected. The station list starts with "Tất cả", so the first counts cover every
            // active ticket regardless of where it is on the line.
            Assert.Equal(PerCoach(coaches, r.Active.Where(t => t.MaPt == "1")), vm.Data.Select(x => (x.ToaSo, x.SoLuong)));

            vm.GaHienTai = r.Ga("VIN");
            // Setting a station recomputes the counts with the inclusive on-board rule of
            // OnBoardAt.
            Assert.Equal(PerCoach(coaches, r.OnBoardAt(r.Ga("VIN")).Where(t => t.MaPt == "1")), vm.Data.Select(x => (x.ToaSo, x.SoLuong)));

            Tap(vm.SelectDoiTuongCommand, vm.DSDoiTuong.Single(d => d.MaPT == "10"));
            Assert.Equal(PerCoach(coaches, r.OnBoardAt(r.Ga("VIN")).Where(t => t.MaPt == "10")), vm.Data.Select(x => (x.ToaSo, x.SoLuong)));
        }

        [Fact]
        public async Task CoachList_FromAPassengerTypeRow_ListsThePassengersOnBoardAtTheStation()
        {
            using var r = await Reports.LoadSE1();
            var types = r.Open<BaoCaoDoiTuongHanhKhachTrenTauPageViewModel>();
            types.GaHienTai = r.Ga("VIN");
            Tap(types.SelectBaoCaoItemCommand, types.Data.Single(x => x.ToaSo == "1"));

            var vm = r.Follow<DanhSachVeTheoToaPageViewModel>("danhsachvetheotoa");

            // The heading combines the coach, the passenger type's name and the station's name.
            Assert.Equal("Danh sách hành khách trên toa 1 (Người lớn) ga Vinh", vm.MoTa);
            // Passengers are listed by seat number, filtered by the same station, coach and type
            // the tapped row had.
            var expected = r.OnBoardAt(r.Ga("VIN")).Where(t => t.ToaSo == "1" && t.MaPt == "1").OrderBy(t => t.ChoSo)
                .Select(t => (t.ChoSo, t.MaGaDi, t.MaGaDen, t.TenKH, t.CMND));
            Assert.Equal(expected, vm.Data.Select(x => (x.ChoSo, x.GaDi, x.GaDen, x.HoTen, x.CMND)));
            Assert.True(vm.Data.Count > 1);
        }

        [Fact]
        public async Task SeatGroup_CountsEachSeatTypeOfTheGroup_ForAllStationsAndForOneStation()
        {
            using var r = await Reports.LoadSE1();
            var loaiCho = r.App.Data.getListLoaiCho();
            IEnumerable<(string, int)> Expected(string nhomCho, IEnumerable<DMTicket> tickets)
            {
                var rows = loaiCho.Where(x => x.NhomCho == nhomCho).Select(x => (x.LoaiCho, tickets.Count(t => t.LoaiCho == x.LoaiCho))).Where(x => x.Item2 > 0).ToList();
                return rows.Append(("Tổng", rows.Sum(x => x.Item2)));
            }

            var vm = r.Open<BaoCaoNhomChoHanhKhachTrenTauPageViewModel>();

            // Groups follow this fixed order, and a group is listed only if one of its seat types
            // has an active ticket.
            var groups = new[] { "AnL", "BnL", "NC", "NCL", "NM", "NML", "GP" }.Where(g => loaiCho.Any(x => x.NhomCho == g && r.Active.Any(t => t.LoaiCho == x.LoaiCho)));
            Assert.Equal(groups, vm.DSNhomCho.Select(x => x.NhomCho));
            // The first listed group starts selected. Seat types with no tickets are dropped, as
            // in PerCoach.
            Assert.Equal(Expected("AnL", r.Active), vm.Data.Select(x => (x.LoaiCho, x.SoLuong)));

            Tap(vm.SelectNhomChoCommand, vm.DSNhomCho.Single(x => x.NhomCho == "NML"));
            Assert.Equal(Expected("NML", r.Active), vm.Data.Select(x => (x.LoaiCho, x.SoLuong)));
            vm.GaHienTai = r.Ga("VIN");
            Assert.Equal(Expected("NML", r.OnBoardAt(r.Ga("VIN"))), vm.Data.Select(x => (x.LoaiCho, x.SoLuong)));
        }

        [Fact]
        public async Task SeatType_FromASeatGroupRow_WithAllStations_CountsTicketsBoardingAnywhere()
        {
            using var r = await Reports.LoadSE1();
            var coaches = r.App.Data.getListToaXe().OrderBy(x => x.ToaSo).Select(x => x.ToaSo).ToList();
            var groups = r.Open<BaoCaoNhomChoHanhKhachTrenTauPageViewModel>();
            Tap(groups.SelectNhomChoCommand, groups.DSNhomCho.Single(x => x.NhomCho == "NML"));
            // Data[0] is the first seat type row of the NML group.
            Tap(groups.SelectBaoCaoItemCommand, groups.Data[0]);

            var vm = r.Follow<BaoCaoLoaiChoHanhKhachTrenTauPageViewModel>("baocaoloaichohanhkhachtrentau");

            Assert.Equal("Nhóm chỗ : Ngồi mềm ĐH", vm.NhomChoText);
            Assert.Equal(new[] { "NML80", "NML56" }, vm.DSLoaiCho.Select(x => x.LoaiCho));
            var nml80 = r.Active.Where(t => t.LoaiCho == "NML80").ToList();
            // At least one NML80 ticket must board after the first station. The all-stations count
            // then differs from counting only passengers on board at the origin.
            Assert.Contains(nml80, t => t.GaDiKm > 0);
            Assert.Equal(PerCoach(coaches, nml80), vm.Data.Select(x => (x.ToaSo, x.SoLuong)));

            groups.GaHienTai = r.Ga("VIN");
            Tap(groups.SelectBaoCaoItemCommand, groups.Data[0]);
            // The group page now has VIN chosen, so this drill-down carries the station, and
            // choosing NML56 counts only its tickets on board at VIN.
            vm = r.Follow<BaoCaoLoaiChoHanhKhachTrenTauPageViewModel>("baocaoloaichohanhkhachtrentau");
            Tap(vm.SelectLoaiChoCommand, vm.DSLoaiCho[1]);
            Assert.Equal(PerCoach(coaches, r.OnBoardAt(r.Ga("VIN")).Where(t => t.LoaiCho == "NML56")), vm.Data.Select(x => (x.ToaSo, x.SoLuong)));
        }
    }
}
