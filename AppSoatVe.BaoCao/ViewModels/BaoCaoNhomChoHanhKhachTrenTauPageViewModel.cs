/*
 * Builds an on-train passenger count by seat category. On first navigation it keeps only those
 * hard-coded seat groups that have at least one ticket whose status does not start with "T". It
 * selects the first of them and fills a station picker that starts with an all-stations entry.
 * Loadticket turns the selected group and station into one count row per seat type plus a total
 * row, and it reruns whenever the group or station changes. Group selection, item taps and going
 * back share one _task guard, so input is ignored while a navigation started here is still
 * running.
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
    public class BaoCaoNhomChoHanhKhachTrenTauPageViewModel : BaseViewModel
    {
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private ICommonDataService _commonDataService;

        /// <summary>
        /// Holds the last navigation started from this page; the commands below do nothing while it
        /// is unfinished, so repeated taps cannot stack pages.
        /// </summary>
        private Task _task;

        public BaoCaoNhomChoHanhKhachTrenTauPageViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IEventAggregator eventAggregator
            , ICommonDataService commonDataService) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;

            this.GoBackCommand = new DelegateCommand(OnBackCommandExecuted);

            // The handler shows a dialog, so it is delivered on the UI thread; Destroy removes
            // this same subscription with the same delegate.
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Subscribe(onFinishGetBaoCaoTongHopEvent, ThreadOption.UIThread);

            this.SelectBaoCaoItemCommand = new DelegateCommand<BaoCaoLoaiChoHanhKhachTrenTauItem>(OnSelectBaoCaoItemCommandExecuted);
            this.SelectNhomChoCommand = new DelegateCommand<DMNhomCho>(OnSelectNhomChoCommandExecuted);

            _data = new ObservableCollection<BaoCaoLoaiChoHanhKhachTrenTauItem>();
            _dsNhomCho = new ObservableCollection<DMNhomCho>();

            _danhSachGa = new ObservableCollection<HanhTrinh>();
            // Placeholder until OnNavigatedTo picks the first available group, so the deselect
            // step in OnSelectNhomChoCommandExecuted always has an object to work on.
            _nhomChoHienTai = new DMNhomCho();

            // Sentinel for all stations: Loadticket skips the kilometre filter while TenGa is "Tất
            // cả". It is set on the field, not the property, so no load runs yet.
            _gaHienTai = new HanhTrinh { MaGa = "tatca", TenGa = "Tất cả" };
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs only on first arrival. Coming back from the detail page keeps the lists and
            // selection as they were instead of appending duplicates.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                foreach (var nhomcho in this.CreateListNhomChos())
                {
                    // A group is listed if any of its seat types has at least one ticket not in a
                    // "T" status; the break stops at the first hit, so each group is added once.
                    var dsloaicho = _commonDataService.getListLoaiCho().Where(x => x.NhomCho == nhomcho.NhomCho);

                    if (dsloaicho!=null && dsloaicho.Count()>0)
                    {
                        foreach (var loaicho in dsloaicho)
                        {
                            if (_commonDataService.getListTicket().Where(x => x.LoaiCho == loaicho.LoaiCho && !x.Status.StartsWith("T")).Any())
                            {
                                // Every listed group starts unselected so that only the one picked
                                // below is highlighted.
                                if (nhomcho.IsSelected)
                                {
                                    nhomcho.IsSelected = false;
                                }

                                _dsNhomCho.Add(nhomcho);
                                break;
                            }
                        }
                    }
                }

                if (_dsNhomCho.Count() > 0)
                {
                    // The first listed group in CreateListNhomChos order becomes the default; for
                    // example, if AnL has no tickets but BnL does, BnL is chosen.
                    _nhomChoHienTai = _dsNhomCho[0];
                    _nhomChoHienTai.IsSelected = true;

                    _nhomChoHienTai.RaiseObjChange();

                    // Loadticket runs before the station list is filled, which works because
                    // _gaHienTai is still the all-stations sentinel at this point.
                    Loadticket();

                    RaisePropertyChanged("DSNhomCho");
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Không có dữ liệu báo cáo", "Đóng thông báo");
                }

                var listhanhtrinhs = _commonDataService.getListHanhTrinh();

                if (listhanhtrinhs != null && listhanhtrinhs.Count > 0)
                {
                    // The sentinel goes first so the picker offers all stations ahead of the
                    // individual ones; it is added only when at least one station exists.
                    _danhSachGa.Add(_gaHienTai);

                    foreach (var ht in listhanhtrinhs)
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
            _eventAggregator.GetEvent<FinishGetBaoCaoDoanTauTongHopEvent>().Unsubscribe(onFinishGetBaoCaoTongHopEvent);
        }

        #region Properties

        private HanhTrinh _gaHienTai;
        public HanhTrinh GaHienTai
        {
            get => _gaHienTai;
            set
            {
                SetProperty(ref _gaHienTai, value);

                // Reloads on every assignment, even when SetProperty finds the same station, so
                // the rows always match the picked station.
                Loadticket();
            }
        }

        private ObservableCollection<HanhTrinh> _danhSachGa;
        public ObservableCollection<HanhTrinh> DanhSachGa
        {
            get => _danhSachGa;
            set => SetProperty(ref _danhSachGa, value);
        }

        private DMNhomCho _nhomChoHienTai;
        /// <summary>
        /// Group changes go through OnSelectNhomChoCommandExecuted, which writes the field directly
        /// and raises no change for this property; setting this property does not reload the rows.
        /// </summary>
        public DMNhomCho NhomChoHienTai
        {
            get => _nhomChoHienTai;
            set => SetProperty(ref _nhomChoHienTai, value);
        }
        private ObservableCollection<BaoCaoLoaiChoHanhKhachTrenTauItem> _data;
        public ObservableCollection<BaoCaoLoaiChoHanhKhachTrenTauItem> Data
        {
            get => _data;

            set => SetProperty(ref _data, value);
        }

        private ObservableCollection<DMNhomCho> _dsNhomCho;
        public ObservableCollection<DMNhomCho> DSNhomCho
        {
            get => _dsNhomCho;
            set => SetProperty(ref _dsNhomCho, value);
        }

        #endregion

        #region commands

        public DelegateCommand GoBackCommand { get; }
        private void OnBackCommandExecuted()
        {
            // Ignored while a previous navigation from this page is still running.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.GoBackAsync();
            }
        }

        public DelegateCommand<BaoCaoLoaiChoHanhKhachTrenTauItem> SelectBaoCaoItemCommand { get; }
        public async void OnSelectBaoCaoItemCommandExecuted(BaoCaoLoaiChoHanhKhachTrenTauItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The "Tổng" total row has no detail report, so it and rows with no seat type are
                // ignored. The navigation is kept in the same _task guard, so a second tap waits
                // for it.
                if (item != null && !string.IsNullOrEmpty(item.LoaiCho) && item.LoaiCho != "Tổng") // Báo cáo
                {
                    NavigationParameters parameters = new NavigationParameters
                    {
                        {"gahientai",_gaHienTai }
                        ,{"nhomchohientai",_nhomChoHienTai }
                    };

                    await (_task = _navigationService.NavigateAsync("baocaoloaichohanhkhachtrentau", parameters));
                }
            }
        }

        public DelegateCommand<DMNhomCho> SelectNhomChoCommand { get; }
        public void OnSelectNhomChoCommandExecuted(DMNhomCho nhomCho)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // Moves the highlight by unselecting and notifying the old group before selecting
                // the new one, so only one group shows as selected when the rows are rebuilt for
                // it.
                _nhomChoHienTai.IsSelected = false;
                _nhomChoHienTai.RaiseObjChange();

                _nhomChoHienTai = nhomCho;
                _nhomChoHienTai.IsSelected = true;
                _nhomChoHienTai.RaiseObjChange();

                Loadticket();
            }
        }
        #endregion

        private async void onFinishGetBaoCaoTongHopEvent(BackGrndMsg msg)
        {
            // Only error messages that carry text are shown; any other message is ignored.
            if (msg.Code == "ERROR" && !string.IsNullOrEmpty(msg.Message))
            {
                await _pageDialogService
                        .DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }


        #region function
        public void Loadticket()
        {
            // The currently bound collection is emptied in place, so if the new selection yields
            // no rows the view shows an empty list rather than stale counts.
            _data.Clear();

            // Tickets whose status starts with "T" are left out of every count.
            var listtickets = _commonDataService.getListTicket().Where(x => !x.Status.StartsWith("T"));

            // For a specific station, a ticket is kept when its journey covers that station, both
            // ends included. With GaDiKm 100 and GaDenKm 250, a station at km 100, 180 or 250
            // counts the ticket, but one at km 260 does not.
            if (_gaHienTai != null && _gaHienTai.TenGa != "Tất cả")
            {
                listtickets = _commonDataService.getListTicket().
                                    Where(x => !x.Status.StartsWith("T") &&
                                            (x.GaDiKm <= _gaHienTai.Km && _gaHienTai.Km <= x.GaDenKm));
            }

            var data = new List<BaoCaoLoaiChoHanhKhachTrenTauItem>();

            if (_nhomChoHienTai != null)
            {
                var dsloaicho = _commonDataService.getListLoaiCho().Where(x => x.NhomCho == _nhomChoHienTai.NhomCho);

                if (dsloaicho != null && dsloaicho.Count() > 0)
                {
                    foreach (var loaicho in dsloaicho)
                    {
                        // Counted against the station-filtered list; seat types with no tickets
                        // get no row.
                        var resultByLoaicho = listtickets.Where(x => x.LoaiCho == loaicho.LoaiCho && !x.Status.StartsWith("T"));

                        if (resultByLoaicho.Any())
                        {
                            var itemLoaiCho = new BaoCaoLoaiChoHanhKhachTrenTauItem
                            {
                                TenLoaiCho = loaicho.TenLoaiCho,
                                LoaiCho = loaicho.LoaiCho,
                                SoLuong = resultByLoaicho.Count()
                            };

                            data.Add(itemLoaiCho);
                        }
                    }
                }
            }

            // Example: seat types with 3 and 2 tickets give rows of 3 and 2 plus a "Tổng" row of
            // 5. OnSelectBaoCaoItemCommandExecuted recognises that row by its LoaiCho and ignores
            // it.
            if (data.Count>0)
            {
                var item = new BaoCaoLoaiChoHanhKhachTrenTauItem
                {
                    TenLoaiCho = "",
                    LoaiCho = "Tổng",
                    SoLuong = data.Sum(x => x.SoLuong)
                };

                data.Add(item);

                // The field is replaced with a new collection, so the change is raised by name for
                // the view to bind to it.
                _data = new ObservableCollection<BaoCaoLoaiChoHanhKhachTrenTauItem>(data);

                RaisePropertyChanged("Data");
            }
        }

        public List<DMNhomCho> CreateListNhomChos()
        {
            // Builds new objects on each call. The order here is the display order and decides
            // which group is selected first.
            return new List<DMNhomCho>
            {
                    new DMNhomCho
                    {
                        NhomCho = "AnL",
                        TenNhomCho = "Nằm khoang 4 ĐH"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "BnL",
                        TenNhomCho = "Nằm khoang 6 ĐH"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "NC",
                        TenNhomCho = "Ngồi cứng"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "NCL",
                        TenNhomCho = "Ngồi cứng ĐH"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "NM",
                        TenNhomCho = "Ngồi mềm"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "NML",
                        TenNhomCho = "Ngồi mềm ĐH"
                    },
                    new DMNhomCho
                    {
                        NhomCho = "GP",
                        TenNhomCho = "Ghế phụ"
                    }
            };
        }
        #endregion
    }
}
