/*
 * Drives the train seat-map page used for ticket checking. On first navigation it loads stations
 * (HanhTrinh) and coaches (DMToaXe) from the common data service and restores the saved current
 * station and coach from the config data. For the chosen coach it builds one DMTicket per seat.
 * Changing the coach index or the station saves the choice back to config, publishes a title
 * update and calls RefreshData. RefreshData keeps the tickets whose journey covers the current
 * station's km, marks each as validated or not from the check history, and fills empty seats with
 * placeholder tickets that have GiaVe -1. A finished data-load event also triggers RefreshData
 * unless its code is "ERROR".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Events;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using static AppSoatVe.Common.Helpers.ToaXeExtensions;


namespace AppSoatVe.SoatVe.ViewModels
{
    public class SoDoToaPageViewModel:ChildBaseViewModel
    {
        private readonly ICommonService _commonService;
        private readonly ICommonDataService _commonDataService;
        /// <summary>
        /// Holds the navigation task started by TraTimVeCommand. The station and seat commands do
        /// nothing until this task has completed.
        /// </summary>
        private Task _task;
        
        /// <summary>
        /// Chooses between the list view and the seat-map view. IsShowSoDoToa and IconHienThiToa
        /// are both derived from this flag.
        /// </summary>
        private bool _isShowList;
        private ObservableCollection<DMTicket> _dsVe;
        private ObservableCollection<HanhTrinh> _dsHanhTrinh;
        private ObservableCollection<DMToaXe> _dsToaXe;
        private HanhTrinh _gaHienTai;

        /// <summary>
        /// Hàm khởi tạo SoDoToaPageViewModel
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="pageDialogService"></param>
        /// <param name="eventAggregator"></param>
        /// <param name="commonService"></param>
        public SoDoToaPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonService commonService, ICommonDataService commonDataService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            _commonService = commonService;
            _isShowList = false;
            _datasource= new ObservableCollection<object>();
            // Empty placeholders for the station and coach, so getters such as HeightListViewToa
            // have objects to read before OnNavigatedTo runs.
            _gaHienTai = new HanhTrinh();
            _toaXeHienTai = new DMToaXe();
            // -1 means no coach is selected. The backing field is set directly, so the setter's
            // lookup in DSToaXe, which is still null here, never runs.
            _selectedToaXeIndex = -1;

            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            ChonChoCommand = new DelegateCommand<object>(OnChonChoCommandExecuted);
            ShowListToaXeCommand = new DelegateCommand(OnShowListToaXeCommandExecuted);
            ThayDoiHienThiToaCommand = new DelegateCommand(OnThayDoiHienThiToaCommandExecuted);
            SelectHanhTrinhCommand = new DelegateCommand<HanhTrinh>(OnSelectHanhTrinhCommandExecuted);
            // Handled on the UI thread because the handler rebuilds collections that the view
            // binds to.
            _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Subscribe(onFinishNapDuLieuEvent, ThreadOption.UIThread);   
            
            // Starts empty so MoTaText and DSVe have a collection to read before the first
            // refresh.
            _dsVe= new ObservableCollection<DMTicket>();
        }   

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs only on a new navigation. Returning to the page by back navigation keeps the
            // current lists and selection.
            if(parameters.GetNavigationMode()== NavigationMode.New)
            {
                _dsHanhTrinh = new ObservableCollection<HanhTrinh>(_commonDataService.getListHanhTrinh());
                _dsToaXe = new ObservableCollection<DMToaXe>(_commonDataService.getListToaXe());

                if (_dsHanhTrinh.Count() > 0)
                {
                    // The ToList call forces the deferred Select to run, which clears IsSelected
                    // on every station. Without it the lambda would never execute.
                    _dsHanhTrinh.Where(x => x.IsSelected).Select(c =>
                    {
                        c.IsSelected = false;
                        return c;
                    }).ToList();
                    // Picks the station whose MaGa matches the saved config value. If the config
                    // value is empty or matches nothing, the first station is used. If the station
                    // list is empty, _gaHienTai stays the empty placeholder from the constructor.
                    var maga = _commonDataService.GetConfigData().MaGa;   
                    if(!string.IsNullOrEmpty(maga))
                    {
                        var itemGaHienTai=_dsHanhTrinh.Where(x=>x.MaGa==maga).FirstOrDefault();
                        if(itemGaHienTai!=null)
                        {
                            _gaHienTai = itemGaHienTai;
                        }    
                        else
                        {
                            _gaHienTai = _dsHanhTrinh[0];
                        }    
                    }    
                    else
                    {
                        _gaHienTai = _dsHanhTrinh[0];
                    }    
                        
                    // Writes the choice back, so the config always holds a MaGa that exists in the
                    // loaded list.
                    _commonDataService.GetConfigData().MaGa= _gaHienTai.MaGa;
                    _gaHienTai.IsSelected = true;
                    _gaHienTai.RaiseObjChange();
                }
                
                if (_dsToaXe.Count() > 0)
                {
                    // Finds the saved coach number in the list, falling back to index 0. Only the
                    // backing field is assigned here, so the property setter's work (setting
                    // _toaXeHienTai, saving config, RefreshData) does not run from this method.
                    var toaso = _commonDataService.GetConfigData().ToaXeHienTai;
                    if(!string.IsNullOrEmpty(toaso))
                    {
                        var itemToaXeHienTai = _dsToaXe.Where(x => x.ToaSo == toaso).FirstOrDefault();
                        if (itemToaXeHienTai != null)
                        {
                            _selectedToaXeIndex = _dsToaXe.IndexOf(itemToaXeHienTai);                            
                        }
                        else
                        {
                            _selectedToaXeIndex = 0;
                        }
                    }    
                    else
                    {
                        _selectedToaXeIndex = 0;
                    }    
                    RaisePropertyChanged("DSToaXe");
                    RaisePropertyChanged("SelectedToaXeIndex"); 
                }    
                RaisePropertyChanged("DSHanhTrinh");
                // The scroll event carries the chosen station and is published 250 ms after the
                // DSHanhTrinh change notification.
                await Task.Delay(250);
                _eventAggregator.GetEvent<ScrollToHanhTrinhEvent>().Publish(_gaHienTai);
            }    
        }
        public override void Destroy()
        {
        }
        /// <summary>
        /// Là True nếu IsShowList là False, dùng cho hiển thị Soat Vé Tàu
        /// </summary>
        public bool IsShowSoDoToa
        {
            get
            {
                return !_isShowList;
            }
        }
        /// <summary>
        /// Toggled through OnThayDoiHienThiToaCommandExecuted, which writes the field directly and
        /// raises the notifications by hand.
        /// </summary>
        public bool IsShowList
        { 
            get
            {
                return _isShowList;
            }
            set
            {
                SetProperty(ref _isShowList, value);
            }
        }

        /// <summary>
        /// Mô tả
        /// </summary>
        public string MoTaText
        {
            // Builds the header text. It shows the train code, the total ticket count over the
            // total seats of all coaches, and the count of GP/GPL tickets whose Status does not
            // start with "T". It then shows the current coach number and its boarded count (DSVe)
            // over its seats. Returns null if the coach, station, coach list or DSVe is null.
            get
            {
                if (_toaXeHienTai != null)
                {
                    if (_gaHienTai != null)
                    {
                        if (_dsToaXe != null)
                        {
                            if (_dsVe != null)
                            {
                                // Looks for a companion coach numbered ToaSo + "P", for example
                                // coach "3" pairs with "3P".
                                var toaGP = _commonDataService.getListToaXe().Where(x => x.ToaSo == _toaXeHienTai.ToaSo+"P").FirstOrDefault();
                                var toaGPValid = _commonDataService.getListTicket().Where(x => (x.ToaXe == "GP" || x.ToaXe == "GPL") && (!(x.Status.StartsWith("T"))));
                                // The extra "- P n" part for the current coach is added only when
                                // its number has no "P" and a companion coach exists. An example
                                // result is "X (SL HK 120/300 - P5) - Toa 3 (SL HK 40/64 - P2)".
                                // The train-wide count uses every ticket from getListTicket
                                // without the status filter.
                                if (!_toaXeHienTai.ToaSo.Contains("P"))
                                {
                                    if (toaGP!=null)
                                    {
                                        // Counts tickets in the companion coach that are on board
                                        // at the current station, using the same km and status
                                        // filter as RefreshData.
                                        var toaGPValidByCurrent = _commonDataService.getListTicket().Where(x => x.GaDiKm <= _gaHienTai.Km && x.GaDenKm > _gaHienTai.Km && x.ToaSo==toaGP.ToaSo && (!(x.Status.StartsWith("T"))));
                                        return _commonDataService.GetConfigData().MacTau + " (SL HK "+ _commonDataService.getListTicket().Count().ToString() + "/"+_dsToaXe.Sum(x=>x.SoCho).ToString()+ " - P" + toaGPValid.Count().ToString() + ") - Toa " + _toaXeHienTai.ToaSo + " (SL HK "+_dsVe.Count().ToString() + "/" + _toaXeHienTai.SoCho.ToString() + " - P" + toaGPValidByCurrent.Count().ToString() + ")";
                                    }
                                    return _commonDataService.GetConfigData().MacTau + " (SL HK " + _commonDataService.getListTicket().Count().ToString() + "/" + _dsToaXe.Sum(x => x.SoCho).ToString() + " - P" + toaGPValid.Count().ToString() + ") - Toa " + _toaXeHienTai.ToaSo + " (SL HK " + _dsVe.Count().ToString() + "/" + _toaXeHienTai.SoCho.ToString()+")";
                                }
                                else
                                    return _commonDataService.GetConfigData().MacTau + " (SL HK " + _commonDataService.getListTicket().Count().ToString() + "/" + _dsToaXe.Sum(x => x.SoCho).ToString() + " - P" + toaGPValid.Count().ToString() + ") - Toa " + _toaXeHienTai.ToaSo + " (SL HK " + _dsVe.Count().ToString() + "/" + _toaXeHienTai.SoCho.ToString() + ")";
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Icon Hiển Thị Toa, True hiển thị IconSoDoToa, False hiển thị IconList
        /// </summary>
        public string IconHienThiToa
        {
            get
            {
                // Returns the list icon while the seat map is shown and the coach icon while the
                // list is shown.
                if (_isShowList == false)
                {
                    return "icon_view_list";
                }
                else
                {
                    return "icon_view_toa";
                }
            }            
        }
        public ObservableCollection<DMTicket> DSVe
        {
            get
            {
                return _dsVe;
            }
            set
            {
                SetProperty(ref _dsVe, value);
            }
        }
        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            get
            {
                return _dsHanhTrinh;
            }
            set
            {
                SetProperty(ref _dsHanhTrinh, value);
            }
        }
        public ObservableCollection<DMToaXe> DSToaXe
        {   
            get
            {
                return _dsToaXe;
            }
            set
            {
                SetProperty(ref _dsToaXe, value);
            }
        }            
        private int _selectedToaXeIndex { set; get; }
        /// <summary>
        /// Selecting a coach, or any value above -1, makes it current and rebuilds its seats. The
        /// value indexes DSToaXe directly, so it must be below DSToaXe.Count. Values of -1 or less
        /// are only stored.
        /// </summary>
        public int SelectedToaXeIndex
        {
            get
            {
                return _selectedToaXeIndex;
            }
            set
            {
                _selectedToaXeIndex = value;
                if (value > -1)
                {
                    _toaXeHienTai = DSToaXe[_selectedToaXeIndex];                   
                    // Saves the coach number so OnNavigatedTo can restore it on the next new
                    // navigation.
                    _commonDataService.GetConfigData().ToaXeHienTai= _toaXeHienTai.ToaSo;
                    _eventAggregator.GetEvent<UpdateTitleMasterPageEvent>().Publish();
                    // Must be computed before RefreshData, because RefreshData passes
                    // isToaXeGiuongNam when choosing seat backgrounds.
                    isToaXeGiuongNam = _commonService.CheckToaXeGiuongNam(_toaXeHienTai.ToaXe);
                    // DataSource always holds exactly one item, the current coach, for the
                    // seat-map binding.
                    _datasource.Clear();
                    _datasource.Add(_toaXeHienTai);
                    RaisePropertyChanged("DataSource");
                    RefreshData();
                }
            }
        }

        private ObservableCollection<object> _datasource { get; set; }
        public ObservableCollection<object> DataSource
        {
            get
            {
                return _datasource;
            }
            set
            {
                _datasource = value;
                RaisePropertyChanged("DataSource");
            }
        }
        /// <summary>
        /// Hành trình ga hiện tại
        /// </summary>
        public HanhTrinh GaHienTai
        {
            get
            {
                return _gaHienTai;
            }
            set
            {
                SetProperty(ref _gaHienTai, value);
            }
        }
        /// <summary>
        /// Toa xe hiện tại
        /// </summary>
        private DMToaXe _toaXeHienTai { get; set; }
        
        private bool isToaXeGiuongNam { get; set; }
        
        /// <summary>
        /// Returns 100 until the current coach has a seat list. After that it returns a fixed
        /// height per coach category.
        /// </summary>
        public int HeightListViewToa
        {
            get
            {
                if (_toaXeHienTai.Chos != null)
                {
                    return CalHeightListViewByLoaiToaXe(_toaXeHienTai.ToaXe);
                }
                else
                    return 100;
            }
        }
        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            // Ignores repeated taps while an earlier search navigation is still in progress.
            if(_task==null||(_task!=null && _task.IsCompleted))
            {
                _task = _navigationService.NavigateAsync("timve");        
            }    
        }

        public DelegateCommand ThayDoiHienThiToaCommand { get; }
        public void OnThayDoiHienThiToaCommandExecuted()
        {
            // The field is flipped directly, so all three dependent properties are notified by
            // hand.
            _isShowList = !_isShowList;
            RaisePropertyChanged("IconHienThiToa");
            RaisePropertyChanged("IsShowSoDoToa");
            RaisePropertyChanged("IsShowList");
        }

        public DelegateCommand ShowListToaXeCommand { get; }
        public void OnShowListToaXeCommandExecuted()
        {
            // Sends the "HienThiPickerSoDoToa" message with a null argument. It is handled by
            // whoever subscribes to that key for this sender type.
            MessagingCenter.Send<SoDoToaPageViewModel, string>(this, "HienThiPickerSoDoToa", null);
        }

        public DelegateCommand<HanhTrinh> SelectHanhTrinhCommand { get; }
        public void OnSelectHanhTrinhCommandExecuted(HanhTrinh hanhTrinh)
        {
            // Does nothing while a search navigation is pending, or when the tapped station is
            // already the current one.
            if (_task==null||(_task!=null && _task.IsCompleted))
            {
                if(hanhTrinh.MaGa!=_gaHienTai.MaGa)
                {
#pragma warning disable CS4014
                    // Runs on the main thread because it changes bound IsSelected and BorderColor
                    // values. It is not awaited, so the command returns before the switch
                    // finishes. The old station is deselected before the new one is selected, and
                    // the config is saved before RefreshData reads the station.
                    Device.InvokeOnMainThreadAsync(() =>
                    {
                        _gaHienTai.IsSelected = false;
                        _gaHienTai.RaisePropertyChange("BorderColor");
                        _gaHienTai = hanhTrinh;
                        _gaHienTai.IsSelected = true;
                        _gaHienTai.RaisePropertyChange("BorderColor");
                        _commonDataService.GetConfigData().MaGa = _gaHienTai.MaGa;
                        _eventAggregator.GetEvent<ScrollToHanhTrinhEvent>().Publish(_gaHienTai);
                        _eventAggregator.GetEvent<UpdateTitleMasterPageEvent>().Publish();
                        RefreshData();
                    });
#pragma warning restore CS4014
                }    
            }            
        }

        public DelegateCommand<object> ChonChoCommand { get; }
        public void OnChonChoCommandExecuted(object item)
        {            
            if (_task==null||(_task!=null && _task.IsCompleted))
            {
                // GiaVe -1 marks the placeholder tickets that RefreshData creates for empty seats,
                // so tapping an empty seat does nothing. A real ticket is passed under the "ve"
                // key to the "chitietve" page.
                var ticket = item as DMTicket;
                if (ticket.GiaVe != -1)
                {
                    NavigationParameters param = new NavigationParameters
                    {
                        {"ve",ticket},
                    };
                    _navigationService.NavigateAsync("chitietve", param);
                }
            }    
        }

        /// <summary>
        /// Xử lý sự kiện FinishNapDuLieuEvent để tải lại dữ liệu nếu nạp dữ liệu không lỗi
        /// </summary>
        /// <param name="msg"></param>
        private void onFinishNapDuLieuEvent(BackGrndMsg msg)
        {
            // Only a message whose Code is "ERROR" skips the refresh. Any other code reloads the
            // seats.
            if (msg.Code != "ERROR")
            {
                RefreshData();
            }
        }
        public void RefreshData()
        {
            // Needs both a current coach number and a current station code; otherwise nothing
            // changes.
            if (_toaXeHienTai != null && _toaXeHienTai.ToaSo != null)
            {
                if (_gaHienTai != null && _gaHienTai.MaGa != null)
                {
                    _dsVe = null;
                    // A ticket is kept when GaDiKm <= station km < GaDenKm, in the current coach,
                    // and its Status does not start with "T". For a ticket from km 100 to km 300,
                    // a station at km 200 includes it and a station at km 300 does not.
                    _dsVe = new ObservableCollection<DMTicket>
                                (
                                    _commonDataService.getListTicket().Where(x =>
                                    (x.GaDiKm <= _gaHienTai.Km && x.GaDenKm > _gaHienTai.Km && x.ToaSo == _toaXeHienTai.ToaSo && (!x.Status.StartsWith("T"))))
                                );
                    bool isadded = false;
                    // Builds a new seat list by appending when the list is missing or empty.
                    // Otherwise it overwrites by index, which relies on Chos already holding at
                    // least SoCho entries from an earlier build.
                    if (_toaXeHienTai.Chos == null || (_toaXeHienTai.Chos != null && _toaXeHienTai.Chos.Count == 0))
                    {
                        isadded = true;
                        _toaXeHienTai.Chos = new List<DMTicket>();
                    }
                    for (int i = 0; i < _toaXeHienTai.SoCho; i++)
                    {
                        // Seat numbers are 1-based, so loop index i stands for ChoSo i + 1.
                        var ticket = _dsVe.Where(x => x.ChoSo == i + 1 && x.ToaSo == _toaXeHienTai.ToaSo).FirstOrDefault();

                        if (ticket != null)
                        {
                            // A ticket counts as validated when its TicketId appears in either the
                            // uploaded or the not-yet-uploaded check history.
                            var check = _commonDataService.getListLichSuSoatVe().Concat(_commonDataService.getListLichSuSoatVeChuaUpload()).Where(x => x.TicketId == ticket.TicketId).FirstOrDefault();
                            if (check != null)
                            {
                                ticket.IsTicketValidated = true;
                            }
                            else ticket.IsTicketValidated = false;
                            _commonService.GetIconDoiTuong(ticket);
                            _commonService.GetIconBackGround(ticket, isToaXeGiuongNam);
                            GetIconLenXuong(ticket);
                            ticket.RaiseObjChange();
                            if (isadded)
                            {
                                _toaXeHienTai.Chos.Add(ticket);
                            }
                            else
                                _toaXeHienTai.Chos[i] = ticket;
                        }
                        else
                        {
                            // Fills an empty seat with a placeholder that has only ChoSo, GiaVe -1
                            // and a background icon.
                            ticket = new DMTicket();
                            ticket.ChoSo = (i + 1);
                            ticket.GiaVe = -1;
                            _commonService.GetIconBackGround(ticket, isToaXeGiuongNam);
                            if (isadded)
                            {
                                _toaXeHienTai.Chos.Add(ticket);
                            }
                            else
                                _toaXeHienTai.Chos[i] = ticket;
                        }
                    }
                    // A freshly built list is re-added to DataSource so the view gets the
                    // populated coach. Reused lists rely on RaiseObjChange below.
                    if (isadded)
                    {
                        _datasource.Clear();
                        _datasource.Add(_toaXeHienTai);
                    }
                    _toaXeHienTai.RaiseObjChange();

                    // _dsVe was replaced through the field, so the dependent properties are
                    // notified by hand.
                    RaisePropertyChanged("MoTaText");
                    RaisePropertyChanged("DSVe");
                }    
            }          
        }
        /// <summary>
        /// Maps the coach category from GetCoachCategory to a fixed list height, for example HE4
        /// gives 2300 and DVHK gives 150. Unlisted categories, or an exception while classifying,
        /// give 200.
        /// </summary>
        public int CalHeightListViewByLoaiToaXe(string strLoaiToa)
        {
            try
            {
                switch (ToaXeExtensions.GetCoachCategory(strLoaiToa))
                {
                    case CoachCategory.G2:
                       return 1250;
                    case CoachCategory.HE:
                        return 1700;
                    case CoachCategory.G3:
                       return 1350;
                    case CoachCategory.HE4:
                       return 2300;
                    case CoachCategory.HE6:
                        return 2100;
                    case CoachCategory.G2B:
                        return 1150;
                    case CoachCategory.G2M:
                        return 1100;
                    case CoachCategory.He:
                        return 2450;
                    case CoachCategory.Hep:
                        return 2450;
                    case CoachCategory.TV:
                        return 2200;
                    case CoachCategory.HP4:
                        return 2450;
                    case CoachCategory.HP6:
                        return 2450;
                    case CoachCategory.HPB6:
                        return 2450;
                    case CoachCategory.HPD:
                        return 1200;
                    case CoachCategory.G2D:
                        return 1150;
                    case CoachCategory.V1K2:
                        return 1100;
                    case CoachCategory.V1:
                        return 1000;
                    case CoachCategory.V3K1:
                        return 1100;
                    case CoachCategory.V3:
                        return 1000;
                    case CoachCategory.V3K:
                        return 1100;
                    case CoachCategory.VC:
                        return 1680;
                    case CoachCategory.DVHK:
                        return 150;
                    default:
                        return 200;

                }
               
            }
            catch(Exception)
            {
            }
            return 200;
        }
        public void GetIconLenXuong(DMTicket ticket)
        {
            // Takes the current station and the next one, based on the order of DSHanhTrinh. With
            // stations at km 0, 50 and 120 and the current one at 50, this yields [50, 120]. At
            // the last station only one item remains, so gaKeDen is the current station itself.
            var listHanhTrinh = _dsHanhTrinh.SkipWhile(x => x.Km < _gaHienTai.Km).Take(2);
            var gaKeTruocVaSau = listHanhTrinh.First();

            var gaKeDen = listHanhTrinh.Last();

            // A ticket boarding here and leaving at the next station gets icon_down_up. With the
            // stations above, 50→120 gets icon_down_up, 50→200 gets icon_up, and 0→120 gets
            // icon_down.
            if (ticket.GaDiKm == _gaHienTai.Km && ticket.GaDenKm == gaKeDen.Km)
            {
                ticket.IconLenXuong = "icon_down_up";
                return;
            }
            if (ticket.GaDiKm == _gaHienTai.Km)
            {
                ticket.IconLenXuong = "icon_up";
                return;
            }
            if (ticket.GaDenKm == gaKeDen.Km)
            {
                ticket.IconLenXuong = "icon_down";
                return;
            }
            // Tickets that neither board here nor leave at the next station get no icon.
            ticket.IconLenXuong = null;
        }
    }
}
