/*
 * Bootstraps the Prism application: registers navigation pages and feature modules, wires
 * event-aggregator handlers and, after a successful login, starts background work. A System.Timers
 * timer periodically starts a data download through ICommonService. Finish events drive chained
 * uploads of validation logs and barcode checks, one record at a time. Each background job keeps
 * its last Task in a field and starts a new one only when that Task is null or completed. The
 * timer is paused in OnSleep and restarted in OnResume.
 */
using Prism;
using Prism.Ioc;
using Prism.Unity;
using AppSoatVe.ViewModels;
using AppSoatVe.Views;
using Xamarin.Forms;

using AppSoatVe.Common;
using AppSoatVe.Initialization;
using AppSoatVe.Authentication;
using AppSoatVe.SoatVe;
using AppSoatVe.Notification;
using AppSoatVe.BaoCao;
using AppSoatVe.Common.Services;
using Infra.Common.Services;
using Infra.Common.Adapter;
using AppSoatVe.SoatVe.Services;
using Prism.Events;
using AppSoatVe.Common.Events;
using Infra.Common.Config;
using Prism.Navigation;
using Infra.Common.Form;
using AppSoatVe.Common.Models;
using System.Linq;
using Infra.Common.Helpers;
using Plugin.Toast;
using System.Threading.Tasks;
using Infra.Common.Events;
using AppSoatVe.Common.Dto;
using AppSoatVe.Initialization.Services;
using AppSoatVe.Authentication.Services;
using System.Reflection;
using System;
using System.Collections.Generic;

namespace AppSoatVe
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Fetch timer, created by onStartNapDuLieuServiceEvent, which stores a new timer here on
        /// every call.
        /// </summary>
        private System.Timers.Timer _timerNapDuLieu { get; set; }
        private ICommonService _commonService { get; set; }
        private ISoatVeService _soatVeService { get; set; }

        private ICommonDataService _commonDataService { get; set; }
        private IEventAggregator _eventAggregator { get; set; }

        /// <summary>
        /// Last task started by each background job; these are only checked for completion and
        /// never awaited here, so their results and exceptions are not observed in this class.
        /// </summary>
        private Task _taskNapDuLieu;
        private Task _taskGuiDuLieu;
        private Task _taskCheckHanhLy;


        public App() : this(null) { }
        public App(IPlatformInitializer initializer) : base(initializer) { }
        /// <summary>
        /// Null when Application.Current is not an App, because of the as cast.
        /// </summary>
        public static App Current => Application.Current as App;


        public static int ScreenHeight { get; set; }
        public static int ScreenWidth { get; set; }

        /// <summary>
        /// async void, so exceptions thrown after an await reach no caller. All subscriptions are
        /// made before the login check, so they exist even when the user is sent to the login page.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();

            //Liên kết aggregator 
            IEventAggregator eventAggregator = this.Container.Resolve<IEventAggregator>();
            // Stores the aggregator under the key "eventAggregator" so it can be looked up from
            // application resources.
            this.Resources.Add("eventAggregator", eventAggregator);
            // Gives DBApiAdapterBase static access to the same aggregator instance.
            DBApiAdapterBase.eventAggregator = eventAggregator;

            //Kiểm tra phiên bản mới
            if (Configuration.product_env)
            {
                // The version check runs off the UI thread, and only in the product environment.
                // The result is published only when an update URL is configured, from the UI thread,
                // so the first page, which this method opens, already listens.
                Task.Run(() =>
                {
                    bool isLatestVersion = DependencyService.Get<IAssemblyInfoService>().IsLatestVersion();
                    if (Settings.Current.UpdateVersionURL != null)
                    {
                        Device.BeginInvokeOnMainThread(() => eventAggregator.GetEvent<UpdateAppVersionEvent>().Publish(isLatestVersion));
                    }
                });
            }

            // "Login" has no leading slash, so Prism pushes it onto the current stack instead of
            // resetting the stack as "/Login" below does. It passes IsRenewSession true, unlike
            // the false passed at startup. Nothing happens if Settings.NavigationService is still
            // null.
            eventAggregator.GetEvent<RenewTokenEvent>().Subscribe(async (mes) =>
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("IsRenewSession", true);
                if (Settings.NavigationService != null)
                {
                    await Settings.NavigationService.NavigateAsync("Login", param);
                }
            },
           ThreadOption.UIThread);

            _commonDataService = this.Container.Resolve<ICommonDataService>();
            _commonService = this.Container.Resolve<ICommonService>();
            _soatVeService = this.Container.Resolve<ISoatVeService>();

            _eventAggregator = this.Container.Resolve<IEventAggregator>();
            // All five handlers run on the UI thread. The log and barcode handlers start their
            // next upload each time their finish event arrives.
            _eventAggregator.GetEvent<StartNapDuLieuServiceEvent>().Subscribe(onStartNapDuLieuServiceEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishNapDuLieuEvent>().Subscribe(onFinishNapDuLieuEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Subscribe(onFinishLogLichSuSoatVeEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishCheckHanhLyEvent>().Subscribe(onFinishCheckHanhLyEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishGetPhanCongCongViecEvent>().Subscribe(onFinishGetPhanCongCongViecEvent, ThreadOption.UIThread);

            _commonService = this.Container.Resolve<ICommonService>();
            // When doLogin returns false, the absolute "/Login" URI resets the navigation stack
            // and no background work is started.
            if (!this.Container.Resolve<IAuthenticationService>().doLogin())
            {
                NavigationParameters param = new NavigationParameters();
                param.Add("IsRenewSession", false);
                await NavigationService.NavigateAsync("/Login", param);
                return;
            }
            else
            {
                //Khởi tạo access Data đầu phiên 
                _commonDataService.InitCacheData();
                //Kiểm tra các config về chu kỳ tải dữ liệu nếu là null thì tạo mới 
                if (!_commonDataService.GetConfigData().FetchingInterval.HasValue)
                    _commonDataService.GetConfigData().FetchingInterval = 5;
                // Intervals are in minutes: the timer multiplies them by 60 * 1000, so the default
                // 5 gives 300000 ms. FetchingInterval must have a value before
                // onStartNapDuLieuServiceEvent reads .Value, or that read throws
                // InvalidOperationException.
                if (!_commonDataService.GetConfigData().UploadingInterval.HasValue)
                    _commonDataService.GetConfigData().UploadingInterval = 5;

                // Overwrites the role with LAI_TAU on every successful start, whatever the config
                // held.
                _commonDataService.GetConfigData().ChucDanh = ChucDanh.LAI_TAU;
                // The first download runs only after one full interval, because
                // System.Timers.Timer raises Elapsed only once the interval has passed.
                onStartNapDuLieuServiceEvent();
                // A synthetic SUCCESS message primes the upload chain, sending the oldest pending
                // log without waiting for a real finish event.
                onFinishLogLichSuSoatVeEvent(new Infra.Common.Events.BackGrndMsg("SUCCESS"));
                //Chuyển sang page nạp dữ liệu 
                await NavigationService.NavigateAsync("/MenuMasterPage/NavigationPage/NapDuLieuPage");
                //Reload load lại tiến trình khởi tạo dữ liệu đầu phiên 
                Container.Resolve<IInitAppService>().ReInitApp();
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            // Registered under the name used as the first segment of the URI navigated to after
            // login.
            containerRegistry.RegisterForNavigation<MenuMasterPage, MenuMasterPageViewModel>("MenuMasterPage");
        }

        protected override void ConfigureModuleCatalog(Prism.Modularity.IModuleCatalog moduleCatalog)
        {
            base.ConfigureModuleCatalog(moduleCatalog);
            // Two modules are named CommonModule, in Infra.Common.Form and AppSoatVe.Common, hence
            // the fully qualified names.
            moduleCatalog.AddModule<Infra.Common.Form.CommonModule>();
            moduleCatalog.AddModule<InitAppModule>();
            moduleCatalog.AddModule<SoatVeModule>();
            moduleCatalog.AddModule<BaoCaoModule>();
            moduleCatalog.AddModule<AppSoatVe.Common.CommonModule>();
            moduleCatalog.AddModule<NotificationModule>();
            moduleCatalog.AddModule<AuthenticationModule>();

        }


        /// <summary>
        /// Runs on a thread-pool thread, not the UI thread, because System.Timers.Timer raises
        /// Elapsed there. A tick that finds the previous download still running does nothing, and
        /// the interval is re-read only when a new download starts. Example: FetchingInterval
        /// changed from 5 to 10 gives 600000 ms instead of 300000, so the timer is stopped, reset
        /// and restarted, beginning a fresh full interval.
        /// </summary>
        private void timerNapDuLieu_Tick(object sender, EventArgs e)
        {
            if (_timerNapDuLieu != null)
            {
                //Gọi tác vụ lấy dữ liệu down dữ liệu về nếu session đang thực hiện 
                if (_taskNapDuLieu == null || (_taskNapDuLieu != null && _taskNapDuLieu.IsCompleted))
                {
                    _taskNapDuLieu = _commonService.NapDuLieusAsync();

                    //Nếu chu kỳ lặp của interval bị thay đổi (config thay đổi) thì cập lại thời gian chu kỳ cho interval 
                    int timer_interval = (_commonDataService.GetConfigData().FetchingInterval.Value * 60 * 1000);
                    if (_timerNapDuLieu.Interval != timer_interval)
                    {
                        _timerNapDuLieu.Stop();
                        _timerNapDuLieu.Interval = timer_interval;
                        _timerNapDuLieu.Start();
                    }
                }
            }
        }

        private void onStartNapDuLieuServiceEvent()
        {
            // Each call creates a new timer and stores it in the field, and the tick handler
            // checks only that field.
            _timerNapDuLieu = new System.Timers.Timer();
            _timerNapDuLieu.Elapsed += new System.Timers.ElapsedEventHandler(timerNapDuLieu_Tick);
            _timerNapDuLieu.Interval = (_commonDataService.GetConfigData().FetchingInterval.Value * 60 * 1000);
            _timerNapDuLieu.Enabled = true;
            _timerNapDuLieu.Start();
        }

        private void onFinishNapDuLieuEvent(BackGrndMsg msg)
        {
            // Any code other than "ERROR" counts as success and stamps LastFetched with local
            // time. On ERROR a toast appears only when Message is non-empty; otherwise the failure
            // passes silently.
            if (msg.Code != "ERROR")
            {
                _commonDataService.GetConfigData().LastFetched = DateTime.Now;
                CrossToastPopUp.Current.ShowToastMessage("Cập nhật dữ liệu thành công.");
            }
            else if (!string.IsNullOrEmpty(msg.Message))
                CrossToastPopUp.Current.ShowToastMessage("Cập nhật dữ liệu không thành công.");
        }

        private void onFinishLogLichSuSoatVeEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                // Configuration.isStopServiceGuiDuLieu is read only once an upload task exists;
                // with none yet, an upload starts regardless of the flag. An ERROR message starts
                // nothing, so pending logs wait for the next non-error event.
                if (_taskGuiDuLieu == null || (_taskGuiDuLieu != null && _taskGuiDuLieu.IsCompleted && !Configuration.isStopServiceGuiDuLieu))
                {
                    // Records with Result InValidated are never uploaded. Only the lowest-Id record is sent
                    // per event, so the queue drains one record each time a
                    // FinishLogLichSuSoatVeEvent arrives.
                    var lichSus = _commonDataService.getListLichSuSoatVeChuaUpload().Where(x => x.Result != ResultCode.InValidated);
                    if (lichSus != null && lichSus.Any())
                    {
                        //Object con cần gửi 
                        var logObjectTemp = lichSus.OrderBy(x => x.Id).FirstOrDefault();
                        if (logObjectTemp != null)
                        {
                            // The record is flagged Uploaded before the send completes, and each
                            // UploadValidationLogsInput carries exactly one record.
                            logObjectTemp.Uploaded = true;

                            List<ValidationLog> logObjectList = new List<ValidationLog>() { logObjectTemp };
                            _taskGuiDuLieu = _commonService.LogLichSuSoatVeAsync(new UploadValidationLogsInput { Data = logObjectList });
                        }

                    }
                }
            }
        }
        private async void onFinishCheckHanhLyEvent(BackGrndMsg msg)
        {
            // Waits 200 ms before checking the in-flight task. Unlike the other handlers, msg.Code
            // is not inspected, so an ERROR message still triggers the next send.
            await Task.Delay(200);
            if (_taskCheckHanhLy == null || (_taskCheckHanhLy != null && _taskCheckHanhLy.IsCompleted))
            {
                // Records in Sending are picked along with UnSent ones, so a barcode left in
                // Sending is sent again. The oldest by ThoiGianSoat goes first, since Where keeps
                // the OrderBy order.
                var lichSus = _commonDataService.getListCheckHanhLy()
                    .OrderBy(x => x.ThoiGianSoat)
                    .Where(x => x.StatusUpload == BarCodeStatus.UnSent
                                || x.StatusUpload == BarCodeStatus.Sending
                            );
                if (lichSus != null && lichSus.Count() > 0)
                {
                    var logObject = lichSus.FirstOrDefault();
                    // Marked Sending before SendBarCode is called, so later events find it in that
                    // state.
                    logObject.StatusUpload = BarCodeStatus.Sending;
                    _taskCheckHanhLy = _soatVeService.SendBarCode(logObject);
                }
            }
        }

        private void onFinishGetPhanCongCongViecEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                // The as cast stores null when Data is not a PhanCongLamViecTrenTau, replacing any
                // earlier value.
                _commonDataService.GetConfigData().CongViec = msg.Data as PhanCongLamViecTrenTau;
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            //Ngưng service chạy ngầm khi app sleep 
            if (_timerNapDuLieu != null && _timerNapDuLieu.Enabled)
            {
                // Only new downloads stop; a download task already running keeps going.
                _timerNapDuLieu.Enabled = false;
                _timerNapDuLieu.Stop();
            }
        }
        protected override void OnResume()
        {
            //Resume service chạy ngầm khi app resume
            base.OnResume();
            try
            {
                // Re-enabling starts a fresh full interval, so the next download is at least one
                // interval away. Any exception raised while restarting is caught and ignored.
                if (_timerNapDuLieu != null)
                {
                    _timerNapDuLieu.Enabled = true;
                    _timerNapDuLieu.Start();
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
