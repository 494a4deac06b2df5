/*
 * Builds the settings screen as a list of ThietLapItem rows, each tagged with a ThietLapItemType,
 * and handles row taps by switching on that type. Depending on the row, a tap navigates, picks a
 * data fetching interval from an action sheet, starts a list reload through ICommonService, flips
 * the sound or vibrate flag in the shared config data, or starts an update check. The _task field
 * acts as a busy gate shared by both commands, so a tap is ignored while a stored navigation or
 * reload is still running. Reload results come back as Prism events, subscribed on the UI thread
 * in the constructor and removed in Destroy, and are shown as toasts.
 */
using AppSoatVe.Common;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Models;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Form;
using Infra.Common.Form.Services;
using Infra.Common.Helpers;
using Infra.Common.Services;
using Infra.Common.ViewModels;
using Plugin.Toast;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class ThietLapPageViewModel : ChildBaseViewModel
    {
        private ICommonDataService _commonDataService;
        private ICommonService _commonService;
        /// <summary>
        /// Last navigation or reload started by this view model; null or completed means idle. Only
        /// fire-and-forget calls are stored here, so an awaited navigation such as ChangePassword
        /// never blocks later taps.
        /// </summary>
        private Task _task;
        private ObservableCollection<ThietLapItem> _dsDanhMuc;

        public ThietLapPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonDataService commonDataService, ICommonService commonService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonDataService = commonDataService;
            _commonService = commonService;
            SelectItemCommand = new DelegateCommand<ThietLapItem>(OnSelectItemCommandExecuted);
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            _dsDanhMuc = new ObservableCollection<ThietLapItem>();
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Đổi mật khẩu", GhiChu = null, Type = ThietLapItemType.doimatkhau });
            // The note shows the current interval with a minutes suffix, e.g. FetchingInterval 15
            // becomes "15 phút".
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Chu kỳ cập nhật dữ liệu", GhiChu = _commonDataService.GetConfigData().FetchingInterval.ToString() + " phút", Type = ThietLapItemType.chukynapdulieu });
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Nạp danh mục đối tượng", GhiChu = null, Type = ThietLapItemType.napdanhmucdoituong });
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Nạp danh mục loại chỗ", GhiChu = null, Type = ThietLapItemType.napdanhmucloaicho });
            // The title names the action a tap would take, so it is derived from the current flag
            // and must be rebuilt whenever the flag changes.
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = _commonDataService.GetConfigData().IsSound ? "Tắt tiếng soát vé" : "Bật tiếng soát vé", GhiChu = null, Type = ThietLapItemType.tattiengsoatve });
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = _commonDataService.GetConfigData().IsVibrate ? "Tắt rung soát vé" : "Bật rung soát vé", GhiChu = null, Type = ThietLapItemType.tatrungsoatve });
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Kiểm tra phiên bản", GhiChu = null, Type = ThietLapItemType.kiemtraphienban });
            // Display-only row: the selection switch has no case for mathietbi, so tapping it
            // changes nothing.
            _dsDanhMuc.Add(new ThietLapItem() { TieuDe = "Mã thiết bị", GhiChu = Settings.Current.DeviceID, Type = ThietLapItemType.mathietbi });

            // ThreadOption.UIThread lets the handlers show toasts even when the reload publishes
            // from a background thread.
            _eventAggregator.GetEvent<FinishNapDanhMucDoiTuongEvent>().Subscribe(onFinishGetDMDoiTuongEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishNapDanhMucLoaiChoEvent>().Subscribe(onFinishGetDMLoaiChoEvent, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            var navigationMode = parameters.GetNavigationMode();
        }

        public override void Destroy()
        {
            // Unsubscribing here keeps the aggregator from calling handlers on a view model whose
            // page is gone.
            _eventAggregator.GetEvent<FinishNapDanhMucDoiTuongEvent>().Unsubscribe(onFinishGetDMDoiTuongEvent);
            _eventAggregator.GetEvent<FinishNapDanhMucLoaiChoEvent>().Unsubscribe(onFinishGetDMLoaiChoEvent);
        }

        #region Binding Properties

        public ObservableCollection<ThietLapItem> DSDanhMuc
        {
            get { return _dsDanhMuc; }
            set { SetProperty(ref _dsDanhMuc, value); }
        }

        #endregion Binding Properties

        #region Commands
        public DelegateCommand TraTimVeCommand { get; }

        public void OnTraTimVeCommandExecuted()
        {
            // Double-tap guard: a second tap while the first navigation is still pending does not
            // push the page again.
            if (_task == null || (_task != null && _task.IsCompleted))
                _task = _navigationService.NavigateAsync("timve");
        }
        public DelegateCommand<ThietLapItem> SelectItemCommand { get; }

        /// <summary>
        /// async void, so exceptions from the awaited dialog or navigation are not returned to the
        /// command. The outer check makes every row ignore taps while a stored task is running.
        /// </summary>
        public async void OnSelectItemCommandExecuted(ThietLapItem item)
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (item != null)
                {
                    switch (item.Type)
                    {
                        case ThietLapItemType.doimatkhau:
                            await _navigationService.NavigateAsync("ChangePassword");
                            break;

                        case ThietLapItemType.chukynapdulieu:
                            // The empty cancel and destruction strings leave only the five
                            // interval choices; dismissing the sheet yields a result that matches
                            // no case, so the interval stays as it was.
                            string res = await _pageDialogService.DisplayActionSheetAsync("Thời gian cập nhật dữ liệu", "", "", "5 phút", "10 phút", "15 phút", "30 phút", "60 phút");
                            switch (res)
                            {
                                case "5 phút":
                                    _commonDataService.GetConfigData().FetchingInterval = 5;
                                    // Example: choosing "30 phút" stores 30 in the config and
                                    // shows the same text as the note; RaiseObjChange pushes the
                                    // change to the bound row.
                                    item.GhiChu = res;
                                    item.RaiseObjChange();
                                    break;

                                case "10 phút":
                                    _commonDataService.GetConfigData().FetchingInterval = 10;
                                    item.GhiChu = res;
                                    item.RaiseObjChange();
                                    break;

                                case "15 phút":
                                    _commonDataService.GetConfigData().FetchingInterval = 15;
                                    item.GhiChu = res;
                                    item.RaiseObjChange();
                                    break;

                                case "30 phút":
                                    _commonDataService.GetConfigData().FetchingInterval = 30;
                                    item.GhiChu = res;
                                    item.RaiseObjChange();
                                    break;

                                case "60 phút":
                                    _commonDataService.GetConfigData().FetchingInterval = 60;
                                    item.GhiChu = res;
                                    item.RaiseObjChange();
                                    break;
                            }
                            // Rebuilds the note from the stored interval whether or not an option
                            // matched, so the text always mirrors the config, without a further
                            // RaiseObjChange call.
                            item.GhiChu = _commonDataService.GetConfigData().FetchingInterval.ToString() + " phút";
                            break;

                        case ThietLapItemType.napdanhmucdoituong:
                            // Storing the reload task makes every row, and the search navigation,
                            // ignore taps until loading finishes; the outcome arrives later
                            // through FinishNapDanhMucDoiTuongEvent.
                            if (_task == null || (_task != null && _task.IsCompleted))
                                _task = _commonService.GetListDoiTuongAsync();
                            break;

                        case ThietLapItemType.napdanhmucloaicho:
                            if (_task == null || (_task != null && _task.IsCompleted))
                                _task = _commonService.GetListLoaiChoAsync();
                            break;

                        case ThietLapItemType.tattiengsoatve:
                            // Flips the stored flag first, then derives the title from the new
                            // value. Example: IsSound true becomes false and the title switches to
                            // "Bật tiếng soát vé".
                            _commonDataService.GetConfigData().IsSound = !_commonDataService.GetConfigData().IsSound;
                            item.TieuDe = _commonDataService.GetConfigData().IsSound ? "Tắt tiếng soát vé" : "Bật tiếng soát vé";
                            item.RaiseObjChange();
                            break;

                        case ThietLapItemType.tatrungsoatve:
                            _commonDataService.GetConfigData().IsVibrate = !_commonDataService.GetConfigData().IsVibrate;
                            item.TieuDe = _commonDataService.GetConfigData().IsVibrate ? "Tắt rung soát vé" : "Bật rung soát vé";
                            item.RaiseObjChange();
                            break;

                        case ThietLapItemType.kiemtraphienban:
                            // Not stored in _task, so repeated taps can start several checks.
                            CheckAppUpdate();
                            break;
                    }
                }
            }
        }
        #endregion Commands

        #region Private Functions

        /// <summary>
        /// A code other than "ERROR" shows the service's own message. An "ERROR" code shows a fixed
        /// error text only when a message is present, so an error with an empty message shows
        /// nothing.
        /// </summary>
        private void onFinishGetDMDoiTuongEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                CrossToastPopUp.Current.ShowToastMessage(msg.Message);
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                    CrossToastPopUp.Current.ShowToastMessage("Nạp danh mục đối tượng có lỗi");
            }
        }

        /// <summary>
        /// Same rules as the object-list handler, with the fixed error text for the seat-type
        /// reload.
        /// </summary>
        private void onFinishGetDMLoaiChoEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                CrossToastPopUp.Current.ShowToastMessage(msg.Message);
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.Message))
                    CrossToastPopUp.Current.ShowToastMessage("Nạp danh mục loại chỗ có lỗi");
            }
        }

        /// <summary>
        /// Runs only when Configuration.product_env is set. IsLatestVersion runs on a thread-pool
        /// thread, and the result is published as UpdateAppVersionEvent only when an update URL is
        /// configured. The catch covers only scheduling the work, not exceptions raised inside the
        /// Task.Run body.
        /// </summary>
        public void CheckAppUpdate()
        {
            try
            {
                if (Configuration.product_env)
                {
                    Task.Run(() =>
                    {
                        bool appUpdateStatus = DependencyService.Get<IAssemblyInfoService>().IsLatestVersion();
                        if (Settings.Current.UpdateVersionURL != null)
                        {
                            _eventAggregator.GetEvent<UpdateAppVersionEvent>().Publish(appUpdateStatus);
                        }
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns false when no IDownloader implementation is registered, as well as when the file
        /// is absent.
        /// </summary>
        public bool CheckExistsAPKFile(string fileName)
        {
            var downloader = DependencyService.Get<IDownloader>();
            if (downloader != null && downloader.CheckExistsFile(fileName))
                return true;

            return false;
        }

        /// <summary>
        /// Installs only when the download reports the file as saved and it can be found on disk.
        /// If either check fails, or no downloader is registered, nothing happens.
        /// </summary>
        private void FinishDownLoadApkFile(object sender, FileDownloadEventArgs e, string fileName)
        {
            if (e.FileSaved && CheckExistsAPKFile(fileName))
            {
                var downloader = DependencyService.Get<IDownloader>();
                if (downloader != null)
                {
                    downloader.InstallUpdateFile(fileName);
                }
            }
        }
        #endregion Private Functions
    }
}
