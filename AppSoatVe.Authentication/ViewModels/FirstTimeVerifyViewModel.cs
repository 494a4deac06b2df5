/*
 * Shows the device-registration screen when a login reveals that the device is locked or not yet
 * registered. OnNavigatedTo reads the numeric "status" parameter, turns it into description and
 * help texts through Init, and sends this device's details with InformNewDeviceAsync without
 * waiting for the result. The FinishInformNewDeviceEvent handler then replaces the displayed
 * device name with the one in the reply, or shows the error message. Hotline numbers come straight
 * from Configuration.
 */
using System;
using AppSoatVe.Common.Events;
using AppSoatVe.Authentication.Services;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;


namespace AppSoatVe.Authentication.ViewModels
{
    public class FirstTimeVerifyViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as the stored DeviceID in the constructor. It is overwritten only when the
        /// FinishInformNewDeviceEvent handler receives a DeviceInfoNew.
        /// </summary>
        string _DeviceName;
        int _Status;
        string _moTa;
        string _Help;

        private IAuthenticationService _authenticationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IEventAggregator _eventAggregator { get; }

        public FirstTimeVerifyViewModel(INavigationService navigationService, IAuthenticationService authenticationService
            , IEventAggregator eventAggregator, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _authenticationService = authenticationService;
            _pageDialogService = pageDialogService;

            BackCommand = new DelegateCommand(OnBackCommandExecuted);
            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            _DeviceName = Infra.Common.Helpers.Settings.Current.DeviceID;
            _eventAggregator.GetEvent<FinishInformNewDeviceEvent>().Subscribe(onFinishGetThongTinThietBiEvent, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            int status;
            // If "status" is absent, status keeps 0. Init then matches no case and leaves MoTa and
            // Help as they were.
            parameters.TryGetValue<int>("status", out status);
            Init(status);

            // The discarded task means this method neither waits for the request nor sees its
            // exceptions. Its only visible effect here comes through the event handler. The stored
            // DeviceID is sent as both DeviceKey and IMEI, while SerialNumber uses the plugin's
            // device Id.
            _ = _authenticationService.InformNewDeviceAsync(new Common.Dto.DeviceInfoInput
            {
                DeviceKey = Infra.Common.Helpers.Settings.Current.DeviceID,
                SerialNumber = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                IMEI = Infra.Common.Helpers.Settings.Current.DeviceID,
                Manufacturer = Plugin.DeviceInfo.CrossDeviceInfo.Current.Manufacturer,
                Model = Plugin.DeviceInfo.CrossDeviceInfo.Current.Model,
                Platform = Plugin.DeviceInfo.CrossDeviceInfo.Current.Platform.ToString(),
                PlatformVersion = Plugin.DeviceInfo.CrossDeviceInfo.Current.Version
            });
        }

        /// <summary>
        /// Hủy viewmodel
        /// </summary>
        public override void Destroy()
        {
            // Removes the constructor's subscription so a destroyed page stops updating DeviceName
            // or showing alerts.
            _eventAggregator.GetEvent<FinishInformNewDeviceEvent>().Unsubscribe(onFinishGetThongTinThietBiEvent);
        }

        public string DeviceName
        {
            get { return _DeviceName; }
            set { SetProperty(ref _DeviceName, value); }
        }

        public int Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }
        public string MoTa
        {
            get { return _moTa; }
            set { SetProperty(ref _moTa, value); }
        }

        public string Help
        {
            get { return _Help; }
            set { SetProperty(ref _Help, value); }
        }

        public string Hotline
        {
            get
            {
                return Configuration.Hotline;
            }
        }
        public string HotlineHN
        {
            get
            {
                return Configuration.HotlineHanoi;
            }
        }
        public string HotlineSG
        {
            get
            {
                return Configuration.HotlineSaigon;
            }

        }

        public DelegateCommand OkCommand { get; }
        private void OnOkCommandExecuted()
        {
           
        }

        public DelegateCommand BackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }

        /// <summary>
        /// Maps status 1 to the locked-device text with an empty help line, and statuses 2 and 3 to
        /// the same registration instructions and reopen-the-app hint. Any other value only updates
        /// Status.
        /// </summary>
        public void Init(int status)
        {
            Status = status;

            switch (Status)
            {
                case 1:
                    // These cases write _moTa, and case 3 also writes _Help, directly to the
                    // fields without notification. The two RaisePropertyChanged calls after the
                    // switch are what make the view show the new texts.
                    _moTa = "Thiết bị của bạn đang tạm thời bị khoá. Xin vui lòng liên hệ tổng đài để có thông tin chi tiết.";
                    Help = "";
                    break;
                case 2:
                    _moTa = "Trước khi bắt đầu sử dụng,bạn vui lòng gọi lên số điện thoại công ty DRARIREN Hà Nội hoặc Sài Gòn bên dưới và cung cấp mã đăng ký thiết bị để đăng ký.";
                    Help = "Sau khi đăng ký thành công, Xin vui lòng mở lại ứng dụng.";
                    break;
                case 3:
                    _moTa = "Trước khi bắt đầu sử dụng,bạn vui lòng gọi lên số điện thoại công ty DRARIREN Hà Nội hoặc Sài Gòn bên dưới và cung cấp mã đăng ký thiết bị để đăng ký.";
                    _Help = "Sau khi đăng ký thành công, Xin vui lòng mở lại ứng dụng.";
                    break;
            }

           

            RaisePropertyChanged("Help");
            RaisePropertyChanged("MoTa");
        }

        private async void onFinishGetThongTinThietBiEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                var data = msg.Data as Common.Models.DeviceInfoNew;
                // The as-cast yields null for other data types, so this check skips nulls and
                // mismatched payloads. DeviceName then keeps its previous value.
                if (data is Common.Models.DeviceInfoNew)
                {
                    _DeviceName = data.DeviceName;
                    RaisePropertyChanged("DeviceName");
                }
            }
            else
            {
                // On error, the server's own message is shown only when it is non-empty.
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
                }
            }
        }
    }
}
