/*
 * Drives a data-load screen that behaves differently depending on the configured ChucDanh. Station
 * staff (GA) pick a station from a filterable list, while other staff enter a MacTau and a
 * departure date. The load command checks prerequisites and asks for confirmation. It then writes
 * the choices into the shared config object from _commonDataService, starts role-specific
 * preliminary loads, and finally starts NapDuLieusAsync, keeping that task in _task. Progress
 * comes back asynchronously: a MessagingCenter "napdulieustart" message sets the loading state,
 * and Prism events handled on the UI thread refill shared lists and clear loading. Destroy removes
 * every subscription the constructor makes.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Events;
using AppSoatVe.SoatVe.Services;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Plugin.Toast;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class NapDuLieuPageViewModel:ChildBaseViewModel
    {
        private ISoatVeService _soatVeService;
        private ICommonDataService _commonDataService;
        private ICommonService _commonService;
        /// <summary>
        /// Shared gate for both commands. Neither command acts while the last navigation or
        /// full-load task stored here is still running.
        /// </summary>
        private Task _task;
        private string _gaText;
        private string _macTau;
        private DateTime _ngayXP;
        private string _thoiGianNapGanNhatText;
        private bool _isLoading;
        /// <summary>
        /// Full station list for GA staff, loaded on navigation. _dsGa holds the filtered subset
        /// shown through DSGa.
        /// </summary>
        private ObservableCollection<HanhTrinh> _dsGaBak;
        private ObservableCollection<HanhTrinh> _dsGa;

        public NapDuLieuPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IEventAggregator eventAggregator, ISoatVeService soatVeService, ICommonDataService commonDataService
            , ICommonService commonService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            _commonService = commonService;
            _soatVeService = soatVeService;
            _ngayXP = DateTime.Now;
            _isLoading = false;
            _dsGa = new ObservableCollection<HanhTrinh>();
            _dsGaBak = new ObservableCollection<HanhTrinh>();
            // The null check covers a config that has no station yet, so GaText starts as null
            // instead of throwing.
            _gaText = _commonDataService.GetConfigData().Ga == null ? null : _commonDataService.GetConfigData().Ga.TenGa.Trim();
            // Starting from the configured station lets a GA user load again without reselecting,
            // until the filter text is edited.
            _ga = _commonDataService.GetConfigData().Ga;
            NapDuLieuCommand = new DelegateCommand(OnNapDuLieuCommandExecuted);
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            TextChangedGaCommand = new DelegateCommand<string>(OnTextChangedGaCommandExecuted);
            SelectItemGaCommand = new DelegateCommand<HanhTrinh>(OnSelectItemGaCommandExecuted);
            // UIThread delivery lets the handlers modify bound collections and raise property
            // changes directly.
            _eventAggregator.GetEvent<FinishLoadHanhTrinhEvent>().Subscribe(onFinishLoadHanhTrinhEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLoadToaXeByTrainEvent>().Subscribe(onFinishLoadToaXeByTrainEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Subscribe(onFinishNapDuLieuEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishGetDSTauByGaEvent>().Subscribe(onFinishLoadDSTauByGaEvent, ThreadOption.UIThread);

            // This handler sets the _isLoading field directly rather than going through the
            // IsLoading setter. That is why IsLoaded, IsLoading and NapDuLieuText are each raised
            // by hand here.
            MessagingCenter.Subscribe<CommonService, string>(this, "napdulieustart", (sender, str) =>
            {
                _isLoading = true;
                RaisePropertyChanged("IsLoaded");
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("NapDuLieuText");
                HideKeyboard();
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Setup runs only on a fresh push, so returning to this page keeps what the user has
            // typed.
            if (parameters.GetNavigationMode()== NavigationMode.New)
            {
                Title = "Nạp dữ liệu";

                //nếu là nhân viên ga thì load thêm danh sách ga. để chọn lấy dữ liệu
                if(_commonDataService.GetConfigData().ChucDanh == ChucDanh.GA)
                {
                    _dsGaBak = new ObservableCollection<HanhTrinh>(_commonDataService.getListGaHangHoa());
                }
                else
                {
                    _macTau = _commonDataService.GetConfigData().MacTau;
                    // A config date of year 1900 or earlier counts as unset. For example,
                    // default(DateTime) has Year 1, so the field falls back to DateTime.Now.
                    if (_commonDataService.GetConfigData().NgayXP.Year > 1900)
                    {
                        _ngayXP = _commonDataService.GetConfigData().NgayXP;
                    }
                    else
                    {
                        _ngayXP = DateTime.Now;
                    }
                }                                
                // The last load time is shown as dd/MM/yyyy HH:mm:ss, or as "Chưa xác định" when
                // LastFetched has no value.
                _thoiGianNapGanNhatText = _commonDataService.GetConfigData().LastFetched.HasValue ? _commonDataService.GetConfigData().LastFetched.Value.ToString("dd/MM/yyyy HH:mm:ss") : "Chưa xác định";

                // The backing fields above were assigned without SetProperty, so the bindings are
                // refreshed explicitly.
                RaisePropertyChanged("GaText");
                RaisePropertyChanged("MacTau");
                RaisePropertyChanged("NgayXP");
                RaisePropertyChanged("ThoiGianNapGanNhatText");
                RaisePropertyChanged("IsNhanVienGa");
                RaisePropertyChanged("IsNhanVienTau");
                
            }

        }

        public override void Destroy()
        {
            MessagingCenter.Unsubscribe<CommonService, string>(this, "napdulieustart");
            _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Unsubscribe(onFinishNapDuLieuEvent);
            _eventAggregator.GetEvent<FinishLoadHanhTrinhEvent>().Unsubscribe(onFinishLoadHanhTrinhEvent);
            _eventAggregator.GetEvent<FinishLoadToaXeByTrainEvent>().Unsubscribe(onFinishLoadToaXeByTrainEvent);
            _eventAggregator.GetEvent<FinishGetDSTauByGaEvent>().Unsubscribe(onFinishLoadDSTauByGaEvent);
        }

        #region Properties
        public string GaText
        {
            get { return _gaText; }
            set { SetProperty(ref _gaText, value); }
        }

        public string MacTau
        {
            get { return _macTau; }
            set { SetProperty(ref _macTau, value); }
        }

        public DateTime NgayXP
        {
            get { return _ngayXP; }
            set { SetProperty(ref _ngayXP, value); }
        }


        public string ThoiGianNapGanNhatText
        {
            get { return _thoiGianNapGanNhatText; }
            set { SetProperty(ref _thoiGianNapGanNhatText, value); }
        }

        /// <summary>
        /// This property is computed from _isLoading and has no notification of its own. Any code
        /// that changes _isLoading must raise NapDuLieuText itself.
        /// </summary>
        public string NapDuLieuText
        {
            get
            {
                if(_isLoading)
                {
                    return "Đang cập nhật dữ liệu";
                }
                else
                {
                    return "Nạp dữ liệu";
                }
            }
        }
        public bool IsLoaded
        {
            get { return !_isLoading; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// Read from the live config on every access, so it follows any later change to ChucDanh
        /// once it is raised.
        /// </summary>
        public bool IsNhanVienGa
        {
            get
            {
                if(_commonDataService.GetConfigData().ChucDanh != ChucDanh.GA)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        public bool IsNhanVienTau
        {
            get
            {
                return !IsNhanVienGa;
            }
        }
        /// <summary>
        /// The station picked from the list. It stays null until the user picks one, and it is
        /// cleared on every filter change.
        /// </summary>
        public HanhTrinh _ga { get; set; }
        public ObservableCollection<HanhTrinh> DSGa
        {
            get { return _dsGa; }
            set { SetProperty(ref _dsGa, value); }
        }
        #endregion

        #region Commands
        public DelegateCommand<HanhTrinh> SelectItemGaCommand { get; }
        /// <summary>
        /// A null item is ignored. If the item has an empty TenGa, _ga still changes but the
        /// previous GaText is kept.
        /// </summary>
        public void OnSelectItemGaCommandExecuted(HanhTrinh item)
        {
            if(item != null)
            {
                _ga = item;
                if(!string.IsNullOrEmpty(_ga.TenGa))
                {
                    _gaText = _ga.TenGa.Trim();
                }
                RaisePropertyChanged("GaText");
            }
        }
        public DelegateCommand<string> TextChangedGaCommand { get; }
        /// <summary>
        /// The key argument is not used. Filtering reads _gaText, which the GaText binding keeps
        /// current. It is a case-insensitive substring match on TenGa, MaGa or a non-empty Keyword;
        /// for example, the text "sg" matches a station whose MaGa is "SGO".
        /// </summary>
        public void OnTextChangedGaCommandExecuted(string key)
        {
            if (!string.IsNullOrEmpty(_gaText) && _dsGaBak != null)
            {
                // A new collection replaces the field rather than going through the DSGa setter,
                // so DSGa is raised explicitly below.
                _dsGa = new ObservableCollection<HanhTrinh>(_dsGaBak.Where(x => x.TenGa.ToUpper().Contains(_gaText.ToUpper())
                || x.MaGa.ToUpper().Contains(_gaText.ToUpper())
                || (!string.IsNullOrEmpty(x.Keyword) && x.Keyword.ToUpper().Contains(_gaText.ToUpper()))));
            }
            else
            {
                _dsGa.Clear();
            }
            // Any edit invalidates the earlier pick, which forces the user to reselect from the
            // list before the station check in the load command passes.
            _ga = null;
            RaisePropertyChanged("DSGa");
        }

        public DelegateCommand NapDuLieuCommand { get; }
        /// <summary>
        /// Checks run in this order: the previous task has finished, both catalogs are non-empty,
        /// no load is in progress, the role-specific input is present, and the user confirms. Any
        /// failing check returns early without touching the config.
        /// </summary>
        public async void OnNapDuLieuCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if(_commonDataService.getListLoaiCho().Count == 0)
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn cần nạp danh mục loại chỗ (Mục thiết lập)", "Đóng thông báo");
                    return;
                }
                if (_commonDataService.getListDoiTuong().Count == 0)
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn cần nạp danh mục đối tượng (Mục thiết lập)", "Đóng thông báo");
                    return;
                }
                // _isLoading can already be true from the "napdulieustart" message even when _task
                // has completed.
                if (_isLoading)
                {
                    return;
                }
                // An empty MacTau blocks only NHANVIENTAU and TRUONGTAU. GA users pass this check
                // because they load by station instead.
                if(string.IsNullOrEmpty(_macTau))
                {
                    if(_commonDataService.GetConfigData().ChucDanh == ChucDanh.NHANVIENTAU || _commonDataService.GetConfigData().ChucDanh == ChucDanh.TRUONGTAU)
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Vui lòng nhập thông tin trước khi nập dữ liệu!", "Đóng thông báo");
                        return;
                    }
                    
                }
                if(_commonDataService.GetConfigData().ChucDanh == ChucDanh.GA)
                {
                    // Typed text alone is not enough: _ga must come from the list and carry a
                    // MaGa.
                    if (_ga == null || (_ga != null && string.IsNullOrEmpty(_ga.MaGa)))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Vui lòng nhập mã ga hoặc tên ga và chọn ga dưới danh sách để nạp dữ liệu!", "Đóng thông báo");
                        return;
                    }
                }

                if(_commonDataService.GetConfigData().ChucDanh == ChucDanh.GA)
                {
                    if(!await _pageDialogService.DisplayAlertAsync("Thông báo", String.Format("Bạn có chắc bạn muốn nạp dữ liệu cho ga {0}?",_ga.TenGa.ToUpper()), "Tiếp tục", "Hủy"))
                    {
                        return;
                    }
                }
                else
                {
                    if (!await _pageDialogService.DisplayAlertAsync("Thông báo", String.Format("Bạn có muốn nạp dữ liệu với tàu {0} ngày xuất phát {1:dd/MM/yyyy}?", _macTau.ToUpper(), _ngayXP), "Tiếp tục", "Hủy"))
                    {
                        return;
                    }
                }
                

                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.GA)
                {                   
                    // The chosen station is written into the shared config before the train list
                    // for it is requested.
                    _commonDataService.GetConfigData().Ga = _ga;
                    _commonDataService.GetConfigData().MaGa = _ga.MaGa;
                    // Requests trains for the station with today's date.
                    // onFinishLoadDSTauByGaEvent fills getListMacTau when train data arrives.
                    await _commonService.GetLoadDMMacTauByGaAsync(new LoadDMMacTauByGaInput
                    {
                        MaGa = _ga.MaGa,
                        NgayDi = DateTime.Now
                    });
                }
                else
                {
                    // The config stores MacTau in upper case, while both requests below send
                    // _macTau as typed.
                    _commonDataService.GetConfigData().MacTau = _macTau.ToUpper();
                    _commonDataService.GetConfigData().NgayXP = _ngayXP;
                    await _soatVeService.LoadHanhTrinhAsync(new GetHanhTrinhInput
                    {
                        NgayXp = _ngayXP,
                        MacTau = _macTau
                    });     
                    // Runs only after the route request completes, because each request is awaited
                    // in turn.
                    await _soatVeService.LoadToaXeByTrainAsync(new LoadToaXeByTrainInput
                    {
                        NgayXp = _ngayXP,
                        MacTau = _macTau
                    });
                }
                
                // The request counter and the ticket-check list are reset before the full load
                // starts.
                _commonDataService.GetConfigData().Yeucaumoi = 0;
                _commonDataService.getListTicketCheck().Clear();
                // Not awaited. Storing the task keeps both commands blocked until it completes,
                // and completion is reported through FinishNapDuLieuEvent.
                _task = _commonService.NapDuLieusAsync();
                
                _eventAggregator.GetEvent<UpdateTitleMasterPageEvent>().Publish();
            }
        }

        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // Storing the navigation task stops repeated taps from pushing several pages at
                // once.
                _task = _navigationService.NavigateAsync("timve");
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// The last-load time is updated only when Code is not "ERROR"; on error the old text
        /// stays. After a 250 ms delay, loading is cleared and the four bound properties are
        /// raised, because _isLoading is set directly.
        /// </summary>
        private async void onFinishNapDuLieuEvent(BackGrndMsg msg)
        {
            //cập nhật dòng ngày nạp dữ liệu gần nhất trên giao diện
            if(msg.Code != "ERROR")
            {
                _thoiGianNapGanNhatText = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");
            }
            
            await Task.Delay(250);
            _isLoading = false;
            RaisePropertyChanged("IsLoaded");
            RaisePropertyChanged("IsLoading");
            RaisePropertyChanged("NapDuLieuText");
            RaisePropertyChanged("ThoiGianNapGanNhatText");
        }
        /// <summary>
        /// The shared list is cleared and refilled in place, so anything holding the same
        /// collection sees the new contents. Data that is not IEnumerable&lt;DMToaXe&gt; leaves the
        /// list untouched.
        /// </summary>
        private void onFinishLoadToaXeByTrainEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var data = msg.Data as IEnumerable<DMToaXe>;
                if (data != null)
                {
                    var ds = _commonDataService.getListToaXe();
                    ds.Clear();
                    foreach (var i in data)
                    {
                        ds.Add(i);
                    }
                }
            }
            else
            {
                // A toast appears only when the error carries a message, but the toast shows fixed
                // text rather than msg.Message.
                if (!String.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage("Load toa xe theo tàu không thành công");
                }
            }
        }
        private void onFinishLoadHanhTrinhEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var data = msg.Data as IEnumerable<HanhTrinh>;
                if (data != null)
                {
                    var ds = _commonDataService.getListHanhTrinh();
                    ds.Clear();
                    // Route stops are stored in ascending Km order.
                    foreach (var i in data.OrderBy(x => x.Km))
                    {
                        ds.Add(i);
                    }

                }
            }
            else
            {
                if (!String.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage("Load hành trình không thành công");
                }
            }
        }
        private void onFinishLoadDSTauByGaEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var data = msg.Data as IEnumerable<DMTau>;
                if (data != null)
                {
                    // Replaces the contents of the shared train list with the trains returned for
                    // the chosen station.
                    var ds = _commonDataService.getListMacTau();
                    ds.Clear();
                    foreach (var i in data)
                    {
                        ds.Add(i);
                    }

                }
            }
            else
            {
                if(!String.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage("Load danh sách tàu không thành công");
                }
            }
        }
        #endregion

    }
    

}
