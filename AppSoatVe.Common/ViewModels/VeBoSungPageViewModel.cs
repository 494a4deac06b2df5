/*
 * Runs a page that looks up one supplementary record by a numeric ID. The search command parses
 * VeBoSungID, turns on the loading state and starts a service request. Its result comes back
 * through FinishGetVeBoSungByIDEvent on the UI thread. The handler clears IsLoading and then shows
 * one of three things: the returned record with its amount converted by Utils.So2Chu, a not-found
 * description, or, on an ERROR code, the previous view plus an alert. The private task property
 * stops a second request from starting while one is still running.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AppSoatVe.Common.ViewModels
{
    public class VeBoSungPageViewModel : ChildBaseViewModel
    {
        private ICommonService _commonService;
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private VeBoSungItem _data;
        private string _moTa;
        private string _veBoSungID;
        private bool _isShowMoTa;
        private bool _isShowData;
        private bool _isLoading;

        [System.Obsolete]
        public VeBoSungPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator, ICommonService commonService) :
            base(navigationService,eventAggregator,pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            TraTimVeBoSungCommand = new DelegateCommand(OnTraTimVeBoSungCommandExecuted);
            GoBackCommand = new DelegateCommand(OnGoBackCommandExecuted);
            OpenUrlCommand = new DelegateCommand<string>(OnOpenUrlCommandExecuted);
            _data = new VeBoSungItem();
            _isShowMoTa = true;
            _isShowData = false;
            _isLoading = false;
            _moTa = "Tìm thông tin vé bổ sung qua mã vé bổ sung";

            _eventAggregator.GetEvent<FinishGetVeBoSungByIDEvent>().Subscribe(this.onFinishGetVeBoSungByIDEvent, ThreadOption.UIThread);
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishGetVeBoSungByIDEvent>().Unsubscribe(this.onFinishGetVeBoSungByIDEvent);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
        #region Property
        /// <summary>
        /// Holds the last request started, and the search command checks it so only one lookup runs
        /// at a time. It stays null until the first valid ID is submitted.
        /// </summary>
        private Task task { get; set; }
        /// <summary>
        /// SetProperty runs the callback only when the value actually changes, so the extra raise
        /// fires only on a real change.
        /// </summary>
        public VeBoSungItem Data { get { return _data; } set { SetProperty(ref _data, value, () => { this.RaisePropertyChanged(nameof(Data)); }); } }

        public string MoTa
        {
            get { return _moTa; }
            set { SetProperty(ref _moTa, value, () => { this.RaisePropertyChanged(nameof(MoTa)); }); }
        }
        public string VeBoSungID
        {
            get { return _veBoSungID; }
            // This setter has no callback; the typed text is read only when the search command
            // runs.
            set { SetProperty(ref _veBoSungID, value); }
        }
        public bool IsShowMoTa
        {
            get { return _isShowMoTa; }
            set { SetProperty(ref _isShowMoTa, value, () => { this.RaisePropertyChanged(nameof(IsShowMoTa)); }); }
        }
        public bool IsShowData
        {
            get { return _isShowData; }
            set { SetProperty(ref _isShowData, value, () => { this.RaisePropertyChanged(nameof(IsShowData)); }); }
        }
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value, () => { this.RaisePropertyChanged(nameof(IsLoading)); }); }
        }


        #endregion
        #region Command
        public DelegateCommand TraTimVeBoSungCommand { get; }
        public async void OnTraTimVeBoSungCommandExecuted()
        {
            // A tap while the previous request task is still running is ignored without feedback.
            if (task == null || (task != null && task.IsCompleted))
            {
                // For example, "12345" becomes 12345 and goes ahead. "12a", an empty box or a null
                // ID fail and show the format alert instead.
                if (long.TryParse(_veBoSungID, out long id))
                {
                    // Both panels are hidden and loading is turned on before the request starts.
                    // onFinishGetVeBoSungByIDEvent clears IsLoading and decides which panel comes
                    // back.
                    this.IsLoading = true;
                    this.IsShowData = false;
                    this.IsShowMoTa = false;
                    // Only the task is kept here, not its result; the record arrives through the
                    // event.
                    task = _commonService.GetVeBSByIDAsync(new GetVeBSByIDInput { ID = id });                 
                    // The guard above checks the stored request task, not this delay.
                    await Task.Delay(1000);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo","Mã biên bản không đúng định dạng. Vui lòng nhập lại thông tin.", "Đóng thông báo");
                }
            }
        }
        public DelegateCommand GoBackCommand { get; }
        public void OnGoBackCommandExecuted()
        {
            _navigationService.GoBackAsync();
        }
        public DelegateCommand<string> OpenUrlCommand { get; }
        [System.Obsolete]
        public void OnOpenUrlCommandExecuted(string url)
        {
            // Null or empty strings are ignored. Any other value must be an absolute URI, because
            // the System.Uri constructor throws for relative or malformed text.
            if (!string.IsNullOrEmpty(url))
            {
                Device.OpenUri(new System.Uri(url));
            }
        }
        #endregion

        #region Event
        private async void onFinishGetVeBoSungByIDEvent(BackGrndMsg msg)
        {
            // This is cleared first so that the loading state ends on every outcome, including
            // errors.
            this.IsLoading = false;
            if (msg.Code != "ERROR")
            {
                // With this direct cast, a null Data goes on to the not-found branch, but an
                // object of any other type throws InvalidCastException.
                var rs = (GetVeBSByIDOutput)msg.Data;
                if (rs != null && rs.VeBoSung != null)
                {
                    if (rs.VeBoSung.TienThu.HasValue)
                    {                                                                   
                        // The stored amount is multiplied by 1000 before conversion. A TienThu of
                        // 50 is passed as 50000, and the resulting string is kept in
                        // TienThuDienGiai for display.
                        rs.VeBoSung.TienThuDienGiai = Utils.So2Chu(rs.VeBoSung.TienThu.Value*1000);
                    }
                    Data = rs.VeBoSung;
                    // A null MoTa marks that a record is on screen. The error branch later relies
                    // on that null to bring the data panel back.
                    MoTa = null;
                    IsShowMoTa = false;
                    IsShowData = true;
                }
                else
                {
                    // A non-null MoTa here means a later error shows this description again rather
                    // than the data panel.
                    MoTa = "Không tìm thấy biên bản thu tiền nào phù hợp. Vui lòng kiểm tra lại.";
                    IsShowMoTa = true;
                    IsShowData = false;
                }
            }
            else
            {
                // On error the previous result and description remain as they were, and the one
                // shown before the loading step hid it shows again.
                IsShowMoTa = MoTa != null;
                IsShowData = MoTa == null;
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    // The alert shows only when the message has text.
                    await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
                }
            }
        }
        #endregion
    }    
}
