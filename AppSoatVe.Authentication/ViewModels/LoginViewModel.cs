/*
 * Runs the login screen and everything that follows a successful login. LoginCommandExecuted
 * validates the fields and calls LoginOld. On success it takes one of two paths, chosen by the
 * IsRenewSession navigation flag. A fresh login loads the user profile and cached reference data,
 * sets the role, and resets navigation to the data-loading page. A session renewal hands the new
 * token to the waiting DBApiAdapterBase.RenewTokenTask and goes back. Failures arrive through
 * LoginErrorEvent, which may redirect to device verification. UpdateAppVersionEvent shows update
 * prompts and can end the process.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Form.Models;
using Infra.Common.Helpers;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using AppSoatVe.Authentication.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using AppSoatVe.Common.Services;
using AppSoatVe.Common.Dto;
using System.Windows.Input;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;

namespace AppSoatVe.Authentication.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        IDataService _dataService;

        #region Fields

        bool _isPassword;

        string _Message;
        string _UserName;
        Boolean _IsCheckedNVTau;
        string _Password;
        bool _IsLoading;
        /// <summary>
        /// Guards against overlapping logins. A new LoginOld call starts only when no task exists
        /// or the previous one has completed.
        /// </summary>
        Task<bool> LoginTask;
        string _TaiKhoanMsg;
        string _MatKhauMsg;

        /// <summary>
        /// Filled from the "IsRenewSession" navigation parameter. It selects the renewal branch in
        /// LoginCommandExecuted and blocks switching accounts during renewal.
        /// </summary>
        bool IsRenewSession;

        private IAuthenticationService _authenticationService { get; }
        private ICommonService _commonService { get; }
        private ICommonDataService _commonDataService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IEventAggregator _eventAggregator { get; }
        #endregion

        #region Constructor
        public LoginViewModel(INavigationService navigationService, IAuthenticationService authenticationService
            , IDataService dataService, ICommonService commonService, IEventAggregator eventAggregator, IPageDialogService pageDialogService
            ,ICommonDataService commonDataService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _authenticationService = authenticationService;
            _commonDataService = commonDataService;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            _dataService = dataService;
            _IsCheckedNVTau = true;
            _isPassword = true;
            LoginCommand = new DelegateCommand(LoginCommandExecuted);
            LuuTKCommand = new DelegateCommand(OnLuuTKCommandExecuted);
            _eventAggregator.GetEvent<LoginErrorEvent>().Subscribe(onLoginErrorEvent,ThreadOption.UIThread);
            _eventAggregator.GetEvent<UpdateAppVersionEvent>().Subscribe(OnUpdateVersion,ThreadOption.UIThread);

            if (Settings.Current != null)
            {
                UserName = Settings.Current.UserName;
            }
            // The toggle writes _isPassword directly, bypassing the IsPassword setter. It
            // therefore raises all three properties that read that field itself.
            ShowHideTapCommand = new Xamarin.Forms.Command(() =>
            {
                _isPassword = ! _isPassword;
                RaisePropertyChanged("IsPassword");
                RaisePropertyChanged("IsNotPassword");
                RaisePropertyChanged("ShowHideIcon");
            });

           
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // A missing parameter leaves IsRenewSession false, which means a normal login.
            parameters.TryGetValue("IsRenewSession", out IsRenewSession);

            if (IsRenewSession)
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Phiên đăng nhập đã hết hạn. Vui lòng đăng nhập lại", "Đóng thông báo");
            }

            // Refreshes the device ID on every arrival at this page, so LoginOld and the device
            // check use the platform's current value.
            Settings.Current.DeviceID = DependencyService.Get<IAssemblyInfoService>().GetDeviceID();
        }
        /// <summary>
        /// Hủy viewmodel
        /// </summary>
        public override void Destroy()
        {
            _eventAggregator.GetEvent<LoginErrorEvent>().Unsubscribe(onLoginErrorEvent);
            _eventAggregator.GetEvent<UpdateAppVersionEvent>().Unsubscribe(OnUpdateVersion);
        }
        #endregion
        #region Properties
        public bool IsPassword
        {
            get { return _isPassword; }
            set
            {
                SetProperty(ref _isPassword, value);
            }
        }
        public bool IsNotPassword
        {
            get { return !_isPassword; }
        }
        public string ShowHideIcon
        {
            get { return _isPassword ? "ic_show_eye.png" : "ic_hide_eye.png"; }
        }
        public bool IsShowHideIcon
        {
            get
            {
                // The eye icon appears only once a password has been typed. The Password setter
                // raises this property so the view updates as the user types.
                if (String.IsNullOrEmpty(_Password))
                    return false;
                return true;
            }
        }

        public ICommand ShowHideTapCommand { get; }

        public string Message
        {
            get { return _Message; }
            // SetProperty already notifies Message. IsShowMessage is raised here because it is
            // derived from _Message.
            set { SetProperty(ref _Message, value);
                RaisePropertyChanged("Message");
                RaisePropertyChanged("IsShowMessage");
            }
        }
        public bool IsShowMessage
        {
            get
            {
                // While a login is loading the message stays hidden even if set. Once IsLoading
                // turns false, its setter re-raises IsShowMessage.
                if (_IsLoading)
                    return false;
                if (!String.IsNullOrEmpty(_Message))
                    return true;
                return false;
            }
        }
        public string UserName
        {
            get { return _UserName; }
            set { SetProperty(ref _UserName, value); }
        }
        public Boolean IsCheckedNVTau
        {
            get { return _IsCheckedNVTau; }
            set { SetProperty(ref _IsCheckedNVTau, value); }
        }
        public string Password
        {
            get { return _Password; }
            set
            {
                SetProperty(ref _Password, value);
                this.OnPropertyChanged("IsShowHideIcon");
            }
        }
        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                // LoginColor, IsShowMessage and IsShowLogin are all derived from _IsLoading, so
                // each change re-raises them.
                SetProperty(ref _IsLoading, value);
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("LoginColor");
                RaisePropertyChanged("IsShowMessage");
                RaisePropertyChanged("IsShowLogin");
            }
        }
        public string Hotline
        {
            get
            {
                return Configuration.Hotline;
            }
        }
        #endregion

        #region Commands
        public DelegateCommand LoginCommand { get; }
        private async void LoginCommandExecuted()
        {
            HideKeyboard();
            bool isValid = true;
            // Both fields are checked before returning, so an empty user name and an empty
            // password show their messages together. A filled field has its old message cleared.
            if (string.IsNullOrEmpty(_UserName))
            {
                _TaiKhoanMsg = "Chưa nhập tài khoản đăng nhập";
                RaisePropertyChanged("TaiKhoanMsg");
                isValid = false;
            }
            else
            {
                _TaiKhoanMsg = "";
                RaisePropertyChanged("TaiKhoanMsg");
            }
            if (string.IsNullOrEmpty(_Password))
            {
                _MatKhauMsg = "Chưa nhập mật khẩu đăng nhập";
                RaisePropertyChanged("MatKhauMsg");
                isValid = false;
            }
            else
            {
                _MatKhauMsg = "";
                RaisePropertyChanged("MatKhauMsg");
            }
            // Clears the previous server message before every attempt, including ones that fail
            // validation.
            _Message = "";
            RaisePropertyChanged("IsShowMessage");
            RaisePropertyChanged("Message");
            if (isValid == false)
            {
                return;
            }
            HideKeyboard();
            // During renewal, a user name different from the saved one cannot simply log in.
            // Agreeing publishes DoLogout; declining restores the saved name. Either way no login
            // request is sent.
            if (IsRenewSession && _UserName != Settings.Current.UserName)
            {
                bool isAgree = await _pageDialogService.DisplayAlertAsync("Thông báo", "Để tiếp tục sử dụng với một tài khoản khác cần phải đăng xuất khỏi ứng dụng. Bạn có muốn đăng xuất khỏi ứng dụng không?", "Đăng xuất", "Không");
                if (isAgree)
                {
                    _eventAggregator.GetEvent<DoLogout>().Publish(true);
                }
                else
                {
                    _UserName = Settings.Current.UserName;
                    RaisePropertyChanged("UserName");
                }
                return;
            }
            if ((_UserName.ToLower() == "demo" && _Password.ToLower() == "demo_password_placeholder") || (_UserName.ToLower() == "hno0505" && _Password.ToLower() == "station_password_placeholder"))
            {
                if (Configuration.product_env == true)
                {
                    Configuration.product_env = false;
                }
                Settings.Current.DeviceID = "DEMO_DEVICE_ID_PLACEHOLDER";
            }
            // Loading is shown before the in-flight check. A second tap during a running login
            // returns here with IsLoading already true.
            IsLoading = true;

            if (LoginTask == null || (LoginTask != null && LoginTask.IsCompleted))
            {
                LoginTask = _authenticationService.LoginOld(_UserName, _Password, Settings.Current.DeviceID);
            }
            else
            {
                return;
            }

            bool loginSuccess =await LoginTask;
            // A failed login only clears loading here. Any message shown comes through
            // onLoginErrorEvent.
            if (!loginSuccess)
            {
                IsLoading = false;
            }
            else if (!IsRenewSession)
            {

                Infra.Common.Helpers.SettingInfo settings = _dataService.GetSettings();
                // A profile is fetched only when the logged-in name differs from the stored
                // profile's name, or when there is no stored profile. If the server gives a
                // non-zero status or no data, a minimal NhanVienModel is built from the user name
                // and full name.
                if(Settings.Current.UserName != settings?.UserProfile?.UserName)
                {
                    // Clears the previous account's common data before loading the new account's
                    // profile.
                    _commonDataService.ClearData();
                    // The staff profile on the server (with its MaCT and file store key) when it answers.
                    var profile = await Modules.Authentication.Adapter.DatabaseApiAdapter.GetNhanVienByUserNameAsync(Settings.Current.UserName, Settings.Current.AccessToken);
                    Settings.Current.UserProfile = profile.StatusCode == 0 && profile.Data != null ? profile.Data : new NhanVienModel() { UserName = Settings.Current.UserName, TenNV = Settings.Current.UserFullName } ;
                }

                // Persists settings after the profile is assigned, so the saved state includes it.
                _dataService.SaveSettings();


                #region logLichSu devinfo
                // This default is kept when no IAssemblyInfoService is registered.
                string currentVersion = "không xác định";
                Infra.Common.Services.IAssemblyInfoService ss = DependencyService.Get<IAssemblyInfoService>();
                if (ss != null)
                {
                    currentVersion = ss.GetAssemblyVersion();
                }
                Settings.Current.CurrentVersion = currentVersion;
                #endregion
                // Completing FinishInitAppTask releases anything awaiting it. Awaiting it right
                // after SetResult(true) returns true immediately.
                Settings.FinishInitAppTask.SetResult(true);
                bool isSuccess = await Settings.FinishInitAppTask.Task;
                

                if (isSuccess)
                {
                    _commonDataService.InitCacheData(false);

                    // Missing fetch and upload intervals both default to 5.
                    if(_commonDataService.GetConfigData().FetchingInterval == null)
                    {
                        _commonDataService.GetConfigData().FetchingInterval = 5;

                    }
                    if (_commonDataService.GetConfigData().UploadingInterval == null)
                    {
                        _commonDataService.GetConfigData().UploadingInterval = 5;

                    }

                    // The object and seat-type lists are requested from the server only when the
                    // local cache holds none.
                    var dt = _commonDataService.getListDoiTuong();
                    if (dt.Count == 0)
                    {
                        await _commonService.GetListDoiTuongAsync();
                    }
                    var listLoaiCho = _commonDataService.getListLoaiCho();
                    if (listLoaiCho.Count == 0)
                    {
                        await _commonService.GetListLoaiChoAsync();
                    }
                    // The checkbox, true by default from the constructor, picks the role: checked
                    // gives SoatVeTau, unchecked gives TieuThuong.
                    if (IsCheckedNVTau)
                    {
                        _commonDataService.GetConfigData().ChucDanh = Common.Models.ChucDanh.SoatVeTau;

                    }
                    else
                    {
                        _commonDataService.GetConfigData().ChucDanh = Common.Models.ChucDanh.TieuThuong;
                    }
                    #region kiem tra hanh ly
                    // Since the role was just set to SoatVeTau or TieuThuong, only TieuThuong
                    // reaches this luggage station load. TauID 0 is sent with an MD5 of the
                    // configured luggage API key.
                    if (!(_commonDataService.GetConfigData().ChucDanh == Common.Models.ChucDanh.SoatVeTau ||
                        _commonDataService.GetConfigData().ChucDanh == Common.Models.ChucDanh.QuanDoc))
                    {
                        await _commonService.LoadHanhLy_ListGaAllAsync(new KienHangTheoTauInput
                        {
                            TauID = 0,
                            ApiAuthKey = InitMD5Converter.CreateMD5(Configuration.ApiKeySoatHanhLy)
                        });
                    }
                    #endregion
                    _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", null, null));

                    #region nap du lieu phan boi
                    // Tells listeners to start the data-loading service before navigation moves to
                    // NapDuLieuPage.
                    _eventAggregator.GetEvent<StartNapDuLieuServiceEvent>().Publish();
                    #endregion
                    // The leading slash makes Prism navigate by absolute URI, replacing the
                    // navigation stack, so Back does not return to login.
                    if (Settings.NavigationService != null)
                        await Settings.NavigationService.NavigateAsync("/MenuMasterPage/NavigationPage/NapDuLieuPage");
                }
                else
                {
                    IsLoading = false;
                    Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
                }
            }
            else
            {
                // Renewal path: the new access token completes the task that
                // DBApiAdapterBase.RenewTokenTask callers await. Clearing the field afterwards
                // lets a later expiry create a fresh one. The app then saves settings and returns
                // to the page that required the new login.
                DBApiAdapterBase.RenewTokenTask.SetResult(Settings.Current.AccessToken);
                DBApiAdapterBase.RenewTokenTask = null;
                _dataService.SaveSettings();
                if (Settings.NavigationService != null)
                    await Settings.NavigationService.GoBackAsync();
            }
        }
        public string LoginColor
        {
            get { return IsLoading ? "#5c5c5d" : "white"; }
        }
        private async void onLoginErrorEvent(string msg)
        {
            // Only an error containing the device-info phrase triggers a device check. A check
            // that succeeds with a non-zero Status opens FirstTimeVerify with that status; for
            // example, 2 shows the registration instructions.
            if (!string.IsNullOrEmpty(msg) && msg.Contains("Thông tin thiết bị không chính xác"))
            {
                var res = await _authenticationService.CheckDeviceAsync(new CheckDeviceInput
                {
                    DeviceKey = Settings.Current.DeviceID
                });
                if (res.StatusCode == 0 && res.Data != null)
                {
                    if (res.Data.Status != 0)
                    {
                        NavigationParameters dem = new NavigationParameters();
                        dem.Add("status", res.Data.Status);
                        await _navigationService.NavigateAsync("FirstTimeVerify", dem);
                    }
                }
            }
            // Runs for every error, including after navigating to FirstTimeVerify, so the message
            // is set and loading ends in all cases.
            Message = msg;
            IsLoading = false;
        }
        #endregion

        /// <summary>
        /// Read-only to the view. LoginCommandExecuted sets the field and raises the change itself,
        /// as it does for MatKhauMsg.
        /// </summary>
        public string TaiKhoanMsg
        {
            get
            {
                return _TaiKhoanMsg;
            }
        }
        public string MatKhauMsg
        {
            get
            {
                return _MatKhauMsg;
            }
        }
        public bool IsShowLogin
        {
            get
            {
                return !_IsLoading;
            }
        }

        /// <summary>
        /// A plain auto-property, so the command raises LuuTK's change by hand after each flip.
        /// </summary>
        public bool LuuTK { set; get; }
        public DelegateCommand LuuTKCommand { get; }
        private void OnLuuTKCommandExecuted()
        {
            LuuTK = !LuuTK;
            RaisePropertyChanged("LuuTK");
        }

        public string version
        {
            get
            {
                bool isdev = !Infra.Common.Config.Configuration.product_env;
                Infra.Common.Services.IAssemblyInfoService ss = DependencyService.Get<IAssemblyInfoService>();
                string ver = ss.GetAssemblyVersion();
                // " (dev)" is appended whenever Configuration.product_env is false.
                return "Phiên bản " + ver + (isdev ? " (dev)" : "");
            }

        }
        private async void OnUpdateVersion(bool RequireUpdate)
        {
            // A required update leaves a single button. After it, the store opens when a URL is
            // set, and the process is then killed either way.
            if (RequireUpdate)
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo cập nhật ứng dụng", "Phiên bản ứng dụng hiện tại " + Settings.Current.CurrentVersion + " đã hết hạn sử dụng.\nVui lòng tải phiên bản mới " + Settings.Current.AppStoreVersion + " từ chợ ứng dụng.\nXin cảm ơn!", "Tải phiên bản mới");
                if (!string.IsNullOrEmpty(Settings.Current.UpdateVersionURL))
                {
                    DependencyService.Get<Infra.Common.Services.IAssemblyInfoService>().OpenAppStore(Settings.Current.UpdateVersionURL);
                }

                Process.GetCurrentProcess().Kill();
            }
            else
            {
                // An optional update offers "Để sau"; choosing it closes the alert and keeps the
                // app running. Agreeing opens the store when a URL is set and then kills the
                // process.
                bool bol = await _pageDialogService.DisplayAlertAsync("Thông báo cập nhật ứng dụng",
                    "Đã có phiên bản " + Settings.Current.AppStoreVersion + " trên chợ ứng dụng (phiên bản hiện tại đang sử dụng: " + Settings.Current.CurrentVersion + ") Vui lòng tải phiên bản mới để tránh gặp lỗi trong quá trình sử dụng.", "Tải phiên bản mới", "Để sau");
                if (bol)
                {
                    if (!string.IsNullOrEmpty(Settings.Current.UpdateVersionURL))
                    {
                        DependencyService.Get<Infra.Common.Services.IAssemblyInfoService>().OpenAppStore(Settings.Current.UpdateVersionURL);
                    }
                    Process.GetCurrentProcess().Kill();
                }
            }
        }
    }
}
