/*
 * A view model for a page that shows how many validation log records are still waiting to be sent
 * to the server, and lets the user upload them or move to the "timve" page. The upload command
 * marks the pending records, starts the service call and sets a shared stop flag in Configuration.
 * It then shows a busy state until a FinishLogListLichSuSoatVeEvent arrives. That handler clears
 * the flag, reloads the pending list and republishes FinishLogLichSuSoatVeEvent, which this class
 * also handles. Both commands share one task field, so neither starts while the other's task is
 * still running.
 */
using System;
using Infra.Common.ViewModels;
using Prism.Navigation;
using Prism.Commands;
using System.Linq;
using Prism.Events;
using Prism.Services;
using Plugin.Toast;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Services;
using AppSoatVe.Common.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Infra.Common.Events;
using AppSoatVe.Common.Events;
using Infra.Common.Config;
using Prism;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class LichSuSoatVePageViewModel : ChildBaseViewModel
    {
        ICommonService _commonService;
        ICommonDataService _commonDataService;

        public LichSuSoatVePageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IEventAggregator eventAggregator
            , ICommonService commonService
            , ICommonDataService commonDataService
            ) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            _commonDataService = commonDataService;

            _isLoading = false;

            _dsLichSuSoatVe = new ObservableCollection<ValidationLog>();

            LogLichSuSoatVeCommand = new DelegateCommand(OnLogLichSuSoatVeCommandExecuted);
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);

            // Both handlers run on the UI thread because they raise property changes; Destroy
            // removes these same subscriptions.
            _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Subscribe(onFinishLogListLichSuSoatVeEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Subscribe(onFinishLogLichSuSoatVeEvent, ThreadOption.UIThread);

        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The list is loaded only on first arrival, so coming back to this page keeps the
            // current list.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                _dsLichSuSoatVe = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVeChuaUpload());
                RaisePropertyChanged(nameof(SoLuongLichSuSoatVe));
            }

        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Unsubscribe(onFinishLogListLichSuSoatVeEvent);
            _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Unsubscribe(onFinishLogLichSuSoatVeEvent);
        }

        #region Properties
        /// <summary>
        /// Holds either the upload task or the navigation task, whichever command ran last.
        /// </summary>
        Task _task;
        bool _isLoading;
        public bool IsLoaded
        {
            get
            {
                return !_isLoading;
            }
        }
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        /// <summary>
        /// The collection is replaced rather than changed in place, so each replacement must be
        /// followed by a manual change notice for SoLuongLichSuSoatVe.
        /// </summary>
        ObservableCollection<ValidationLog> _dsLichSuSoatVe { get; set; }

        /// <summary>
        /// Returns zero while no list has been assigned.
        /// </summary>
        public int SoLuongLichSuSoatVe
        {
            get
            {
                if (_dsLichSuSoatVe == null)
                {
                    return 0;
                }
                else
                {
                    return _dsLichSuSoatVe.Count;
                }
            }
        }

        public string MoTaText
        {
            get
            {
                return IsLoading ? "DỮ LIỆU ĐANG GỬI VẾ MÁY CHỦ" : "GỬI VỀ MÁY CHỦ";
            }
        }

        public string BackGround
        {
            get
            {
                return IsLoading ? "#ff4444" : "#3B73AF";
            }
        }
        #endregion

        #region Command
        public DelegateCommand LogLichSuSoatVeCommand { get; }
        public async void OnLogLichSuSoatVeCommandExecuted()
        {
            // By operator precedence, this runs when no task exists yet, or when the last task has
            // completed and no upload is marked as running.
            if (_task == null || (_task != null && _task.IsCompleted) && !this._isLoading)
            {

                // Keeps only records whose Uploaded value is false.
                ObservableCollection<ValidationLog> dsUpload = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVeChuaUpload().Where(x => !x.Uploaded == true));

                if (dsUpload != null && dsUpload.Count > 0)
                {
                    // Set before the upload starts and cleared in onFinishLogListLichSuSoatVeEvent
                    // when the finish event arrives.
                    Configuration.isStopServiceGuiDuLieu = true;
                    // Each record is flagged as uploaded as it is copied into the request list.
                    // The trailing true is passed through to the service as given.
                    _task = _commonService.LogLichSuSoatVeAsync(new UploadValidationLogsInput() { Data = dsUpload.Select(c => { c.Uploaded = true; return c; }).ToList() }, true);
                    _isLoading = true;
                    RaisePropertyChanged(nameof(IsLoaded));
                    RaisePropertyChanged(nameof(IsLoading));
                    RaisePropertyChanged(nameof(BackGround));
                    RaisePropertyChanged(nameof(MoTaText));
                }
                else
                {
                    // Shown when the filter above leaves no records, for example when every record
                    // is already flagged as uploaded.
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Không có bản ghi nào để gửi lên máy chủ. Kiểm tra lại!", "Đóng thông báo");
                }
            }

        }

        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {

            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The navigation task fills _task, so the upload command stays blocked until the
                // navigation completes.
                _task = this._navigationService.NavigateAsync("timve");
            }
        }
        #endregion

        #region Event
        /// <summary>
        /// Runs for every finish message, including errors, so the stop flag and busy state are
        /// always reset. The list is reloaded only when the payload is an UploadValidationLog with
        /// a Success result.
        /// </summary>
        void onFinishLogListLichSuSoatVeEvent(BackGrndMsg msg)
        {
            Configuration.isStopServiceGuiDuLieu = false;

            if (msg.Code != "ERROR")
            {
                if (msg.Data != null)
                {
                    UploadValidationLog result = msg.Data as UploadValidationLog;
                    if (result != null && result.Result == ResultCode.Success)
                    {
                        _dsLichSuSoatVe = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVeChuaUpload().Where(x => !x.Uploaded == true));
                        RaisePropertyChanged(nameof(SoLuongLichSuSoatVe));
                    }
                }
            }
            // This publishes the event handled by onFinishLogLichSuSoatVeEvent below. Because its
            // code is "SUCCESS", that handler reloads the list once more.
            _eventAggregator.GetEvent<FinishLogLichSuSoatVeEvent>().Publish(new BackGrndMsg("SUCCESS", null, null));
            _isLoading = false;
            RaisePropertyChanged(nameof(IsLoading));
            RaisePropertyChanged(nameof(IsLoaded));
            RaisePropertyChanged(nameof(BackGround));
            RaisePropertyChanged(nameof(MoTaText));
        }

        /// <summary>
        /// Reloads the pending list for any code other than "ERROR".
        /// </summary>
        void onFinishLogLichSuSoatVeEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                _dsLichSuSoatVe = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVeChuaUpload().Where(x => !x.Uploaded == true));
                RaisePropertyChanged(nameof(SoLuongLichSuSoatVe));
            }
        }
        #endregion
    }
}
