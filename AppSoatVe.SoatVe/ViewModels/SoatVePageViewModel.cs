/*
 * Checks scanned ticket QR codes against the inspector's current context and reports the outcome.
 * Each QR code arrives through MessagingCenter and goes to DoValidateTicket. That method calls
 * ISoatVeService.ValidateTicket, then compares the returned ticket with the configured train and
 * date, the selected coach and station, and the current time. It passes a TicketErrorCode to
 * OnTicketValidationAction, which either opens the ticket detail page or shows a toast with sound
 * and vibration feedback. The role (ChucDanh) in the config data decides which lists load on
 * navigation and which checks run.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe.Services;
using Infra.Common.DTO;
using Infra.Common.Events;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using Plugin.Toast;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class SoatVePageViewModel : ChildBaseViewModel
    {
        private ISoatVeService _soatVeService;
        private AppSoatVe.Common.Services.ICommonDataService _commonDataService;
        /// <summary>
        /// Last navigation to the "timve" page. TraTimVeCommand starts a new one only when this is
        /// null or completed.
        /// </summary>
        private Task _task;
        /// <summary>
        /// The current coach, train and station, set through the Selected*Index setters.
        /// DoValidateTicket compares each ticket against them.
        /// </summary>
        private DMToaXe _toaXeHienTai;
        private DMTau _tauHienTai;
        private HanhTrinh _gaHienTai;
        /// <summary>
        /// These lists back the pickers. The index setters read items from them by position.
        /// </summary>
        private ObservableCollection<DMToaXe> _dsToaXe;
        private ObservableCollection<DMTau> _dsMacTau;
        private ObservableCollection<HanhTrinh> _dsHanhTrinh;
        public SoatVePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ISoatVeService soatVeService, AppSoatVe.Common.Services.ICommonDataService commonDataService)
              : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _commonDataService = commonDataService;
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            _dsToaXe = new ObservableCollection<DMToaXe>();
            // Empty instances, so the text properties and the checks have an object before
            // anything is selected.
            _toaXeHienTai = new DMToaXe();
            _gaHienTai = new HanhTrinh();
            // The camera scan page and the hardware reader send each decoded QR code under
            // "qrcode", with the sender typed object. Empty strings are ignored.
            MessagingCenter.Subscribe<object, string>(this, "qrcode", (sender, qrcode) =>
            {
                if (!string.IsNullOrEmpty(qrcode))
                {
                    DoValidateTicket(qrcode);
                }
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // The route station list is loaded for every role.
                _dsHanhTrinh = new ObservableCollection<HanhTrinh>(_commonDataService.getListHanhTrinh());
                // Train staff (NVCT, NVSXCK) get the coach list and choose the coach and station
                // themselves.
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NVCT || _commonDataService.GetConfigData().ChucDanh == ChucDanh.NVSXCK)
                {
                    
                    _dsToaXe = new ObservableCollection<DMToaXe>(_commonDataService.getListToaXe());
                    RaisePropertyChanged("DSHanhTrinh");
                    RaisePropertyChanged("DSToaXe");
                    RaisePropertyChanged("ToaXeHienTaiText");
                    RaisePropertyChanged("GaHienTaiText");
                }
                else
                {
                    // Other roles get the station whose MaGa matches the config data. If none
                    // matches, _gaHienTai stays the empty instance from the constructor.
                    var gaXP = _dsHanhTrinh.Where(x => x.MaGa == _commonDataService.GetConfigData().MaGa).FirstOrDefault();
                    if(gaXP != null)
                    {
                        _gaHienTai = gaXP;
                    }
                    RaisePropertyChanged("DSHanhTrinh");
                    RaisePropertyChanged("GaHienTaiText");
                    RaisePropertyChanged("DSMacTau");
                }
                
            }
        }

        public override void Destroy()
        {
            // Stops this view model from receiving "qrcode" messages after it is destroyed.
            MessagingCenter.Unsubscribe<object, string>(this, "qrcode");
            base.Destroy();
        }

        /// <summary>
        /// Read from the config data on every access. No change notification is raised, so the view
        /// only sees the value at binding time.
        /// </summary>
        public bool IsNhanVienGa
        {
            get
            {
                if(_commonDataService.GetConfigData().ChucDanh == ChucDanh.NVSoatVeHanhLy)
                {
                    return true;
                }
                return false;
            }
        }

        public string MaGa{
            get
            {
                return _commonDataService.GetConfigData().MaGa;
            }
            
        }
        public string MacTau{
            get
            {
                return _commonDataService.GetConfigData().MacTau;
            }
        }
        public bool IsNhanVienTau
        {
            get
            {
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NVCT
                    || _commonDataService.GetConfigData().ChucDanh == ChucDanh.NVSXCK)
                {
                    return true;
                }
                return false;
            }
        }

        private int _selectedToaXeIndex { get; set; }
        public int SelectedToaXeIndex
        {
            get
            {
                return _selectedToaXeIndex;
            }

            set
            {
                _selectedToaXeIndex = value;
                // Precondition: value must be a valid position in _dsToaXe, otherwise the indexer
                // throws. The coach text is refreshed afterwards.
                _toaXeHienTai = _dsToaXe[_selectedToaXeIndex];
                RaisePropertyChanged("ToaXeHienTaiText");
            }
        }

        private int _selectedTauIndex { get; set; }
        public int SelectedTauIndex
        {
            get
            {
                return _selectedTauIndex;
            }

            set
            {
                _selectedTauIndex = value;
                // Same bounds rule against _dsMacTau. No notification is raised because no train
                // text is displayed.
                _tauHienTai = _dsMacTau[_selectedTauIndex];
            }
        }

        private int _selectedGaIndex { get; set; }
        public int SelectedGaIndex
        {
            get
            {
                return _selectedGaIndex;
            }

            set
            {
                _selectedGaIndex = value;
                // Same bounds rule against _dsHanhTrinh. The station label is refreshed
                // afterwards.
                _gaHienTai = _dsHanhTrinh[_selectedGaIndex];
                RaisePropertyChanged("GaHienTaiText");
            }
        }
        public DateTime NgayXP
        {
            get
            {
                return _commonDataService.GetConfigData().NgayXP;
            }
        }
        public string ToaXeHienTaiText
        {
            get
            {
                // Shows the selected coach label, or a prompt while no coach number is set.
                if(!(_toaXeHienTai == null) && _toaXeHienTai.ToaSo != null)
                {
                    return _toaXeHienTai.ToaSoText;
                }
                return "Chọn toa số ";
            }
        }
        public string GaHienTaiText
        {
            get
            {
                if(!(_gaHienTai == null) && _gaHienTai.MaGa != null)
                {
                    return _gaHienTai.TenGa;
                }
                return "Chọn ga dừng tàu ";
            }
        }
        public ObservableCollection<DMToaXe> DSToaXe
        {
            get { return _dsToaXe; }
            set => SetProperty(backingStore: ref _dsToaXe, value);
        }
        public ObservableCollection<DMTau> DSMacTau
        {
            get { return _dsMacTau; }
            set => SetProperty(backingStore: ref _dsMacTau, value);
        }
        public ObservableCollection<HanhTrinh> DSHanhTrinh
        {
            get { return _dsHanhTrinh; }
            set => SetProperty(backingStore: ref _dsHanhTrinh, value);
        }

        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }

        /// <summary>
        /// Runs one validation per scan. It is async void and is invoked from the MessagingCenter
        /// callback, so every exception is caught below and shown as an alert.
        /// </summary>
        private async void DoValidateTicket(string qrCode)
        {
            // A scan that arrives while another is still being validated is dropped, not queued.
            if (IsBusy) { return; }
            var isValid = true;
            IsBusy = true;
            try
            {
                var response = await _soatVeService.ValidateTicket(qrCode);
                // StatusCode 0 means the service answered. Any other code is reported as an
                // unknown QR code.
                if (response.StatusCode == 0)
                {
                    if (response.Data.Ticket == null)
                    {
                        OnTicketValidationAction(TicketErrorCode.InvalidQRCode, null, null);
                        return;
                    }
                    else
                    {
                        //chuyen response.Data.Ticket sang model VerifiedTicket
                        var ticket = new VerifiedTicket(response.Data.Ticket);
                        // When the result code is OTHER, the outcome is also written back to the
                        // validation log through UpdateValidationLog in each branch below.
                        var isSoatLai = response.Data.ResultCode == ResultCode.OTHER;
                        //Nếu là vé trả lại
                        if (ticket != null && ticket.Status != null && ticket.Status.StartsWith("T", StringComparison.OrdinalIgnoreCase))
                        {
                            OnTicketValidationAction(TicketErrorCode.TraVe, ticket);
                            // A returned ticket ends here, so the remaining checks and the history
                            // event at the end are skipped.
                            if (isSoatLai)
                            {
                                await _commonDataService.UpdateValidationLog(ticket.TicketId, (int)ResultCode.TicketReturned);
                            }
                            return;
                        }
                        //Kiểm tra thông tin tàu chạy, toa số, bến lên nếu là soát vé lên tàu
                        if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NVCT || _commonDataService.GetConfigData().ChucDanh == ChucDanh.NVSXCK)
                        {
                            // For train staff, the train matches only when the configured MacTau
                            // is non-blank and exactly equal to the ticket's.
                            ticket.TrainExpected = !string.IsNullOrWhiteSpace(_commonDataService.GetConfigData().MacTau) && string.Equals(_commonDataService.GetConfigData().MacTau, ticket.MacTau);
                            // Dates are compared as short date strings, which compares the
                            // calendar day only.
                            ticket.DepartureDateExpected = _commonDataService.GetConfigData().NgayXP.ToShortDateString() == ticket.NgayXP.ToShortDateString();
                            // This pattern is the same as isValid && X. Once a check fails,
                            // isValid stays false. For example, with a wrong date, isValid becomes
                            // false here and a matching coach cannot restore it.
                            isValid = !isValid ? isValid : ticket.DepartureDateExpected;
                            if (_toaXeHienTai != null && !String.IsNullOrEmpty(_toaXeHienTai.ToaSo))
                            {
                                ticket.CoachExpected = string.Equals(_toaXeHienTai.ToaSo, ticket.ToaSo);
                                isValid = !isValid ? isValid : ticket.CoachExpected;
                            }
                        }
                        //Kiểm tra thông tin tàu chạy, toa số, bến lên nếu là soát vé hành lý
                        if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.NVSoatVeHanhLy && _tauHienTai != null)
                        {
                            // Baggage checkers compare against the train picked through
                            // SelectedTauIndex. The check runs only when one has been picked.
                            ticket.TrainExpected = _tauHienTai.MacTau == ticket.MacTau;
                            ticket.DepartureDateExpected = _commonDataService.GetConfigData().NgayXP.ToShortDateString() == ticket.NgayXP.ToShortDateString();
                            isValid = !isValid ? isValid : ticket.DepartureDateExpected;
                        }
                        // The train check is applied for every role, using whatever TrainExpected
                        // holds at this point.
                        isValid = !isValid ? isValid : ticket.TrainExpected;
                        if (_gaHienTai != null && !String.IsNullOrEmpty(_gaHienTai.MaGa))
                        {
                            // The ticket's departure station MaGaDi must equal the selected
                            // station.
                            ticket.StationExpected = string.IsNullOrWhiteSpace(_gaHienTai.MaGa) || string.Equals(_gaHienTai.MaGa, ticket.MaGaDi);
                            isValid = !isValid ? isValid : ticket.StationExpected;
                        }
                        //Kiểm tra ga đến nếu là tự soát
                        ticket.IsDestinationExpected = true;
                        if (_gaHienTai != null )
                        {
                            // The destination is flagged when its Km lies before the current
                            // station's Km. For example, GaDenKm 100 with current Km 150 gives
                            // false. This is only recorded on the ticket; isValid is not changed.
                            if(ticket.GaDenKm < _gaHienTai.Km)
                            {
                                ticket.IsDestinationExpected = false;
                            }
                        }
                        //Kiểm tra vé đã sai kiệu hay chưa
                        var now = DateTime.Now;
                        string mes = null;
                        // The scan must fall within 2 hours either side of departure. For example,
                        // with departure at 10:00, a scan at 12:30 is 2.5 hours late and fails
                        // with a message. A scan at 11:30 passes the time check.
                        if(ticket.NgayGioDi < now)
                        {
                            var diffHour = now - ticket.NgayGioDi;
                            if(diffHour.TotalHours > 2)
                            {
                                ticket.TravelTimeExpected = false;
                                // A ticket outside the window is also flagged with the wrong
                                // travel date when departure was not today.
                                if(ticket.NgayGioDi.Date != DateTime.Today)
                                {
                                    ticket.TravelDateExpected = false;
                                }
                                isValid = false;
                                mes = " Thời gian soát vé đã quá 2 tiếng sau giờ tàu chạy!";
                            }
                            else
                            {
                                ticket.TravelTimeExpected = true;
                                //Kiểm tra ngày đi nếu chỉ soát trong 2 tiếng
                                if (ticket.NgayGioDi.Date != DateTime.Today)
                                {
                                    // Within 2 hours after departure, the departure date must
                                    // still be today. For example, departure at 23:00 yesterday
                                    // with a scan at 00:30 fails, with no extra message.
                                    ticket.TravelDateExpected = false;
                                    isValid = false;
                                }
                            }
                        } else
                        {
                            // Departure is still ahead. Only more than 2 hours early fails. Within
                            // 2 hours before departure, the time and date flags are left
                            // unchanged.
                            var diffHour = ticket.NgayGioDi - now;
                            if (diffHour.TotalHours > 2)
                            {
                                ticket.TravelTimeExpected = false;
                                if (ticket.NgayGioDi.Date != DateTime.Today)
                                {
                                    ticket.TravelDateExpected = false;
                                }
                                isValid = false;
                                mes = " Thời gian soát vé cần trong 2 tiếng trước giờ tàu chạy!";
                            }
                        }
                        // Passed is the service's verdict. The local checks can still reject a
                        // ticket the service passed.
                        if (response.Data.Passed)
                        {
                            if (isValid)
                            {
                                if(isSoatLai)
                                {
                                    await _commonDataService.UpdateValidationLog(ticket.TicketId, (int)ResultCode.OK);
                                }
                                OnTicketValidationAction(TicketErrorCode.Valid, ticket);
                            }
                            else
                            {
                                if (isSoatLai)
                                {
                                    await _commonDataService.UpdateValidationLog(ticket.TicketId, (int)ResultCode.TicketReturned);
                                }
                                OnTicketValidationAction(TicketErrorCode.InvalidInformation, ticket, mes);
                            }

                        }
                        else
                        {
                            // WRONG and ViDaIn are reported like an unknown QR code. Any other
                            // failing code is reported as wrong ticket information.
                            if(response.Data.ResultCode == ResultCode.WRONG || response.Data.ResultCode == ResultCode.ViDaIn)
                            {
                                OnTicketValidationAction(TicketErrorCode.InvalidQRCode, null, null);
                            }
                            else
                            {
                                if (isSoatLai)
                                {
                                    await _commonDataService.UpdateValidationLog(ticket.TicketId, (int)ResultCode.TicketReturned);
                                }
                                OnTicketValidationAction(TicketErrorCode.InvalidInformation, ticket, mes);
                                // This return, like the earlier ones, skips the history event
                                // below.
                                return;
                            }
                            
                        }
                    }

                }
                else
                {
                    OnTicketValidationAction(TicketErrorCode.InvalidQRCode, null, null);
                }
                // Published only on paths that reach this point: a non-zero status, a service
                // pass, or a WRONG/ViDaIn result.
                _eventAggregator.GetEvent<Common.Events.FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS"));
            }
            catch (Exception ex)
            {
                // Any failure from the service or the log update is shown to the user instead of
                // ending the scan silently.
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", ex.Message, "Đóng thông báo");
            }
            finally
            {
                // Cleared on every path, including the early returns and exceptions, so the next
                // scan is accepted.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Maps a validation outcome to feedback. For Valid, ticket must be non-null because its
        /// fields are read and written. The other codes ignore ticket.
        /// </summary>
        public void OnTicketValidationAction(TicketErrorCode code, DMTicket ticket, string message = null)
        {
            if (code == TicketErrorCode.Valid)
            {
                // Display names are looked up from the cached lists by passenger type and seat
                // type. They are set to null when there is no match.
                var doituong = _commonDataService.getListDoiTuong().Where(x => x.MaPT == ticket.MaPt).FirstOrDefault();
                ticket.TenDoiTuong = (doituong == null) ? null : doituong.TenPT;
                var lCho = _commonDataService.getListLoaiCho().Where(x => x.LoaiCho == ticket.LoaiCho).FirstOrDefault();
                ticket.TenLoaiCho = (lCho == null) ? null :  lCho.TenLoaiCho;
                // The success sound and vibration play only when enabled in the config data.
                // PlaySound and PlayVibrator get true here and false in the failure branches.
                if (_commonDataService.GetConfigData().IsSound) { DependencyService.Get<ISoundService>()?.PlaySound(true); }
                if (_commonDataService.GetConfigData().IsVibrate) { DependencyService.Get<ISoundService>()?.PlayVibrator(true); }

                var para = new NavigationParameters();
                para.Add("ve", ticket);
                // The enriched ticket is passed under "ve" to the detail page. The returned task
                // is not awaited.
                _navigationService.NavigateAsync("chitietve", para);
            }

            else if (code == TicketErrorCode.InvalidQRCode)
            {
                // Used for a missing ticket, a non-zero status, and the WRONG or ViDaIn result
                // codes.
                CrossToastPopUp.Current.ShowToastMessage("Không tìm thấy thông tin vé trong hệ thống, vui lòng kiểm tra lại!!!");
                if (_commonDataService.GetConfigData().IsSound) { DependencyService.Get<ISoundService>()?.PlaySound(false); }
                if (_commonDataService.GetConfigData().IsVibrate) { DependencyService.Get<ISoundService>()?.PlayVibrator(false); }
            }
            else if (code == TicketErrorCode.InvalidInformation)
            {
                // The optional message names the time-window failure when there is one.
                CrossToastPopUp.Current.ShowToastMessage("Vé sai thông tin. Vui lòng kiểm tra lại"+(string.IsNullOrEmpty(message) ? "" : message));
                if (_commonDataService.GetConfigData().IsSound) { DependencyService.Get<ISoundService>()?.PlaySound(false); }
                if (_commonDataService.GetConfigData().IsVibrate) { DependencyService.Get<ISoundService>()?.PlayVibrator(false); }
            }
            else if (code == TicketErrorCode.TraVe)
            {

                CrossToastPopUp.Current.ShowToastMessage("Vé đã được trả lại, không còn giá trị sử dụng");
                if (_commonDataService.GetConfigData().IsSound) { DependencyService.Get<ISoundService>()?.PlaySound(false); }
                if (_commonDataService.GetConfigData().IsVibrate) { DependencyService.Get<ISoundService>()?.PlayVibrator(false); }
            }
        }
    }
}
