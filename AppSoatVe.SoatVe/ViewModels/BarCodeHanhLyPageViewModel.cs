/*
 * Drives the baggage check menu. Depending on the ChucDanh in the common config, it either asks
 * ISoatVeService to load the train list for MacTau, or checks that station data is present. It
 * then sends the user to BarCodeScanPage with a loaitn code and either a train id or a station
 * code. The train list comes back through FinishLoadDSTauHanhLyEvent, which is subscribed on the
 * UI thread in the constructor and unsubscribed in Destroy; the handler fills DSTau and selects
 * the first train. IndexTau, set from the view, keeps _tau on the chosen train, which both
 * commands read, and _task holds the last navigation so repeated taps are ignored until it
 * finishes.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Events;
using AppSoatVe.SoatVe.Services;
using Infra.Common.Config;
using Infra.Common.Events;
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

namespace AppSoatVe.SoatVe.ViewModels
{
    /// <summary>
    /// Only users whose ChucDanh is TieuTruong, PhoTruong or NhanVienVanChuyenGa get any behaviour;
    /// for any other value, OnNavigatedTo and both commands do nothing and IsShowDSTau is false.
    /// </summary>
    public class BarCodeHanhLyPageViewModel : ChildBaseViewModel
    {
        ISoatVeService _soatVeService;
        ICommonDataService _commonDataService;
        /// <summary>
        /// Holds the last navigation a command started; a command acts only when this is null or
        /// completed, so a quick double tap cannot open BarCodeScanPage twice.
        /// </summary>
        Task _task;

        /// <summary>
        /// Holds the chosen train; it is set by IndexTau and by the list event and read by both
        /// commands.
        /// </summary>
        ThongTinTauItem _tau;
        /// <summary>
        /// Starts at -1, meaning nothing is selected until the first list arrives.
        /// </summary>
        int _indexTau;
        ObservableCollection<ThongTinTauItem> _dsTau;
        public BarCodeHanhLyPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,      
            ISoatVeService soatVeService,ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _commonDataService = commonDataService;
            CheckInCommand = new DelegateCommand(OnCheckInCommandExecuted);
            CheckOutCommand = new DelegateCommand(OnCheckOutCommandExecuted);
            _dsTau = new ObservableCollection<ThongTinTauItem>();
            _indexTau = -1;
            // The handler runs on the UI thread because it replaces bound collections.
            _eventAggregator.GetEvent<FinishLoadDSTauHanhLyEvent>().Subscribe(onFinishLoadDSTauHanhLyEvent, ThreadOption.UIThread);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Runs only on a forward navigation to this page, so coming back from BarCodeScanPage
            // does not reload the train list.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TieuTruong || _commonDataService.GetConfigData().ChucDanh == ChucDanh.PhoTruong)
                {
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MacTau))
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa nạp dữ liệu tàu, vui lòng kiểm tra lại.", "Đóng thông báo");
                    }
                    else
                    {
                        // The condition repeats the enclosing check, so mactau is always MacTau
                        // here.
                        var mactau = _commonDataService.GetConfigData().ChucDanh == ChucDanh.TieuTruong || _commonDataService.GetConfigData().ChucDanh == ChucDanh.PhoTruong ? _commonDataService.GetConfigData().MacTau : null;
                        // Sends GaID 0 with the train code, and the MD5 of
                        // Configuration.ApiKeySoatHanhLy is computed afresh on each load.
                        KienHangInput model = new KienHangInput()
                        {
                            MacTau = mactau,
                            GaID = 0,
                            ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy)
                        };
                        // No result is read here; the list is applied in
                        // onFinishLoadDSTauHanhLyEvent when the event is published.
                        await _soatVeService.LoadDSTauHanhLyAsync(model);
                    }
                }
                else if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienVanChuyenGa)
                {
                    // Station staff get no load; the alert shows when either the station code or
                    // the Ga object is missing, and nothing else changes.
                    if (string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa) || _commonDataService.GetConfigData().Ga == null) 
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa nạp dữ liệu ga, vui lòng kiểm tra lại.", "Đóng thông báo");
                    }
                }
            }
        }   

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishLoadDSTauHanhLyEvent>().Unsubscribe(onFinishLoadDSTauHanhLyEvent);
        }

        public int IndexTau
        {
            set
            {
                SetProperty(ref _indexTau, value, ()=> RaisePropertyChanged("IndexTau"), nameof(IndexTau));
                // Out-of-range values keep the previous _tau, so the commands still act on the
                // last valid train. With three trains, index 2 selects the third, while 3 or -1
                // leaves _tau as it was.
                if(_dsTau != null && _indexTau >= 0 && _indexTau < _dsTau.Count)
                {
                    _tau = _dsTau[_indexTau];
                }
            }
            get
            {
                return _indexTau;
            }
        }

        public ObservableCollection<ThongTinTauItem> DSTau
        {
            set
            {
                SetProperty(ref _dsTau, value, () => RaisePropertyChanged("DSTau"), nameof(DSTau));
            }
            get
            {
                return _dsTau;
            }
        }

        public bool IsShowDSTau
        {
            get
            {
                // Only PhoTruong and TieuTruong load a train list, so only they see it; the value
                // is computed on each read and never raised as changed.
                if(_commonDataService.GetConfigData().ChucDanh != ChucDanh.PhoTruong && _commonDataService.GetConfigData().ChucDanh != ChucDanh.TieuTruong)
                {
                    return false;
                }
                return true;
            }
        }

        public DelegateCommand CheckInCommand { get; }
        public async void OnCheckInCommandExecuted()
        {
            if (_task == null || _task.IsCompleted)
            {
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TieuTruong || _commonDataService.GetConfigData().ChucDanh == ChucDanh.PhoTruong)
                {
                    // A train with an empty MacTau counts as no train. TauID must have a value
                    // here, because .Value on a null long? throws InvalidOperationException.
                    if (_tau != null && !string.IsNullOrEmpty(_tau.MacTau))
                    {
                        NavigationParameters para = new NavigationParameters();
                        // loaitn 2 is the train check-in; BarCodeScanPage stamps it on each
                        // scanned record and filters its history by it. maga is null because the
                        // train id names the place.
                        para.Add("loaitn", 2);
                        para.Add("title", "Checkin hàng lên tàu");
                        para.Add("maga", null);
                        para.Add("tauid", _tau.TauID.Value);
                        _task = NavigateAsync("BarCodeScanPage", para, true);
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa có thông tin tàu cần checkin! Vui lòng chọn tàu.", "Đóng thông báo");
                    }
                }
                else if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienVanChuyenGa)
                {
                    // With no station code, this path returns without any message, whereas
                    // check-out shows a toast.
                    if (!string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa))
                    {
                        NavigationParameters para = new NavigationParameters();
                        // loaitn 0 is the warehouse check-in; the Ga id goes with it when Ga is
                        // set, otherwise null.
                        para.Add("loaitn", 0);
                        para.Add("title", "Checkin hàng vào kho");
                        para.Add("maga", _commonDataService.GetConfigData().MaGa);
                        para.Add("gaid", _commonDataService.GetConfigData().Ga?.Id);
                        para.Add("tauid", null);
                        _task = NavigateAsync("BarCodeScanPage", para, true);
                    }
                }
            }
        }

        public DelegateCommand CheckOutCommand { get; }
        public async void OnCheckOutCommandExecuted()
        {
            if (_task == null || _task.IsCompleted)
            {
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TieuTruong || _commonDataService.GetConfigData().ChucDanh == ChucDanh.PhoTruong)
                {
                    if (_tau != null && !string.IsNullOrEmpty(_tau.MacTau))
                    {
                        NavigationParameters para = new NavigationParameters();
                        // loaitn 3 is the train check-out, guarded and messaged the same way as
                        // check-in.
                        para.Add("loaitn", 3);
                        para.Add("title", "CheckOut hàng ra khỏi tàu");
                        para.Add("maga", null);
                        para.Add("tauid", _tau.TauID.Value);
                        _task = NavigateAsync("BarCodeScanPage", para, true);
                    }
                    else
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn chưa có thông tin tàu cần checkin! Vui lòng chọn tàu.", "Đóng thông báo");
                    }
                }
                else if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NhanVienVanChuyenGa)
                {
                    if (!string.IsNullOrEmpty(_commonDataService.GetConfigData().MaGa))
                    {
                        NavigationParameters para = new NavigationParameters();
                        // loaitn 1 is the warehouse check-out; unlike loaitn 0, no gaid key is
                        // added here.
                        para.Add("loaitn", 1);
                        para.Add("title", "CheckOut hàng ra khỏi kho");
                        para.Add("maga", _commonDataService.GetConfigData().MaGa);
                        para.Add("tauid", null); 
                        _task = NavigateAsync("BarCodeScanPage", para, true);
                    }
                    else
                    {
                        CrossToastPopUp.Current.ShowToastMessage("Bạn chưa có thông tin ga cần checkout! Vui lòng nạp dữ liệu ga trên màn hình nạp dữ liệu.");
                    }
                }
            }
        }

        void onFinishLoadDSTauHanhLyEvent(BackGrndMsg msg)
        {
            // Any Code other than "ERROR" counts as success; if Data is not a sequence of
            // ThongTinTauItem, the cast yields null and the message changes nothing.
            if(msg.Code != "ERROR")
            {
                var listdata = msg.Data as IEnumerable<ThongTinTauItem>;
                // A null or empty list leaves the current DSTau and selection as they were.
                if(listdata != null && listdata.Count() > 0)
                {
                    // Writes the backing fields directly and raises DSTau before IndexTau, so the
                    // picker has its items before index 0 is selected. The first train is the
                    // selected one, as the picker shows.
                    _dsTau = new ObservableCollection<ThongTinTauItem>(listdata.ToList());
                    _indexTau = 0;
                    _tau = _dsTau[0];
                    RaisePropertyChanged("DSTau");
                    RaisePropertyChanged("IndexTau");
                }
            }
            else if(!string.IsNullOrEmpty(msg.Message))
            {
                CrossToastPopUp.Current.ShowToastMessage("Load danh sách tàu hành lý có lỗi.");
            }
        }
    }
}
