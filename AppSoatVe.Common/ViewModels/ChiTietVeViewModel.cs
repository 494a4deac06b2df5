/*
 * Backs a ticket detail screen. A new navigation takes a DMTicket from the "ve" parameter,
 * disables confirmation once the time is 30 minutes or more past its NgayGioDen, and loads that
 * ticket's validation logs and stored picture URLs. The photo command uploads picked or captured
 * images one at a time. Each returned URL goes into the shown image list and into a ';'-joined
 * string that the confirm command passes to ICommonService.MarkValidated. Completion arrives later
 * through FinishLogListLichSuSoatVeEvent on the UI thread, which marks the ticket validated,
 * reloads logs and pictures, and clears the pending string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Views;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Infra.PhotoCamera.Services;
using Xamarin.Forms;
using Infra.PhotoCamera.Models;
using AppSoatVe.Common.Services;
using Infra.Common.Events;
using Plugin.Toast;
using System.Collections.ObjectModel;
using AppSoatVe.Common.Events;
using Infra.Common.Config;
using AppSoatVe.Common.Helpers;

namespace AppSoatVe.Common.ViewModels
{
    /// <summary>
    /// Many getters below are computed from private fields, so each change to those fields is
    /// followed by explicit RaisePropertyChanged calls naming the dependent properties.
    /// </summary>
    public class ChiTietVeViewModel : BaseViewModel
    {
        private ICommonService _commonService;
        private ICommonDataService _commonDataService;
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;
        private IMediaService _mediaService;
        /// <summary>
        /// Holds the last started async operation (navigation, alert or MarkValidated); scan and
        /// confirm start new work only when it is null or completed, so repeated taps while it runs
        /// do nothing.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Media returned by the last pick or capture; it is reset to null before each choice, so
        /// the upload block runs only when a pick or capture returned files.
        /// </summary>
        private IList<MediaFile> files;

        /// <summary>
        /// URLs uploaded since the last successful confirmation, sent with MarkValidated; null
        /// means nothing is pending.
        /// </summary>
        private String _pictureUrl;
        /// <summary>
        /// Every picture URL shown for the ticket, both the stored ones from the logs and the ones
        /// uploaded on this screen; the last element is used as the preview.
        /// </summary>
        private ObservableCollection<String> _dsAnh;



        public ChiTietVeViewModel(INavigationService navigationService
            , IPageDialogService pageDialogService
            , IEventAggregator eventAggregator
            , ICommonService commonService
            , ICommonDataService commonDataService
            , IMediaService mediaService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            _commonDataService = commonDataService;
            _mediaService = mediaService;
            XacNhanSoatVeCommand = new DelegateCommand(OnXacNhanSoatVeCommandExecuted);
            ChupAnhCommand = new DelegateCommand(OnChupAnhCommandExecuted);
            GoBackCommand = new DelegateCommand(OnGoBackCommandExecuted);
            ScanQRCodeCommand = new DelegateCommand(OnScanQRCodeCommandExecuted);
            // A default ticket gives bindings a non-null Ve before navigation supplies the real
            // one.
            _ve = new DMTicket();
            _dsLichSuSoatVe = new ObservableCollection<ValidationLog>();
            _isEnabledXacNhanSoatVe = true;
            // Initial state is confirmation enabled on a green background; OnNavigatedTo may
            // switch all three fields to the expired state.
            _xacNhanSoatVeText = "Xác nhận soát vé";
            _backgroundSoatVe = "Green";
            _pictureUrl = null;
            _isLoading = false;
            _isUploadingImg = false;
            _dsAnh = new ObservableCollection<string>();
            // ThreadOption.UIThread lets the handler update bound properties directly, whatever
            // thread publishes the event.
            _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Subscribe(onFinishXacNhanSoatVeEvent, ThreadOption.UIThread);
        }

        public override void Destroy()
        {
            // Removes the handler added in the constructor, so finish events no longer reach this
            // view model after the page is destroyed.
            _eventAggregator.GetEvent<FinishLogListLichSuSoatVeEvent>().Unsubscribe(onFinishXacNhanSoatVeEvent);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Only a fresh navigation loads the ticket; coming back from SoatVePage or DetailImage
            // keeps the current state and uploaded pictures.
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                // When no ticket is returned, _ve stays null and none of the state below is set.
                _ve = parameters.GetValue<DMTicket>("ve");
                if (_ve != null)
                {
                    // Kiểm tra đã qua giờ soát vé chưa
                    if (DateTime.Now >= _ve.NgayGioDen.AddMinutes(30))
                    {
                        // The fields are set directly rather than through their properties, so the
                        // RaisePropertyChanged calls below are what refresh the view.
                        _isEnabledXacNhanSoatVe = false;
                        _backgroundSoatVe = "gray";
                        _xacNhanSoatVeText = "Đã quá giờ soát vé";
                    }
                    _thongTinVe = "Vé " + _ve.TicketId;
                    // The history joins the uploaded logs with the logs still waiting for upload,
                    // filtered to this ticket id, so pending validations appear too.
                    _dsLichSuSoatVe = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVe().Concat(_commonDataService.getListLichSuSoatVeChuaUpload()).Where(x => x.TicketId == _ve.TicketId));                    
                    // GetPictureUrls reads only the uploaded log list, so pictures attached to
                    // logs still waiting for upload are not added here.
                    GetPictureUrls();
                    RaisePropertyChanged("XacNhanSoatVeText");
                    RaisePropertyChanged("BackgroundXacNhan");
                    RaisePropertyChanged("IsEnabledXacNhanSoatVe");
                    RaisePropertyChanged("IsShowLichSuSoatVe");
                    RaisePropertyChanged("ThongTinVe");
                    RaisePropertyChanged("Ve");
                    RaisePropertyChanged("DSLichSuSoatVe");
                    RaisePropertyChanged("ChupAnhText");
                    RaisePropertyChanged("Img");
                    RaisePropertyChanged("SoAnhChup");
                    RaisePropertyChanged("IsShowSoAnhChup");
                    RaisePropertyChanged("ImgXacNhanSoatVe");
                    
                }
            }
        }

        #region Property
        private bool _isLoading;
        /// <summary>
        /// Has no setter and mirrors _isLoading, so each place that changes _isLoading raises both
        /// IsLoading and IsLoaded.
        /// </summary>
        public bool IsLoaded
        {
            get { return !_isLoading; }
        }

        public bool IsLoading{
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        private DMTicket _ve;
        public DMTicket Ve
        {
            get { return _ve; }
            set { SetProperty(ref _ve, value); }
        }

        private String _thongTinVe;
        public String ThongTinVe
        {
            get { return _thongTinVe; }
            set { SetProperty(ref _thongTinVe, value); }
        }

        private bool _isUploadingImg;
        public bool IsUploadingImg
        {
            get { return _isUploadingImg; }
            set { SetProperty(ref _isUploadingImg, value); }
        }

        public bool IsShowLichSuSoatVe
        {
            get {
                // True when the history is null or empty, false once it holds any log.
                if (_dsLichSuSoatVe == null || (_dsLichSuSoatVe != null && _dsLichSuSoatVe.Count == 0)) {
                    return true;
                }
                return false;
            }
        }

        public String Img
        {
            get {
                // Priority: the upload icon during an upload, then a preview of the newest URL
                // with "ic_no_image" as fallback, otherwise the gallery icon.
                if (_isUploadingImg) {
                    return "ic_uploading_img";
                } else {
                    if (_dsAnh != null && _dsAnh.Count > 0) {
                        return MediaHelper.GetImagePreviewLink(_dsAnh.ElementAt(_dsAnh.Count - 1), "ic_no_image");
                    }
                    return "ic_gallery";
                }
            }
        }
        public String ImgXacNhanSoatVe
        {
            get {
                // The checked icon appears only while confirmation is enabled and no upload runs.
                if (_isEnabledXacNhanSoatVe && !_isUploadingImg) {
                    return "ic_checked";
                }
                return "ic_checked_gray";
            }
        }
        public String SoAnhChup
        {
            get
            {
                // Examples: 0 pictures gives "", 3 gives "3", 5 gives "5", and 6 or more give
                // "5+".
                if (_dsAnh == null)
                {
                    return "";
                }
                else if (_dsAnh.Count < 1)
                {
                    return "";
                }
                else if (_dsAnh.Count < 6)
                {
                    return (_dsAnh.Count).ToString();
                }
                else
                {
                    return "5+";
                }
            }
        }

        public bool IsShowSoAnhChup {
            get {
                // The count badge appears only from two pictures upward and is hidden during an
                // upload; with one picture only the preview is shown.
                if (_dsAnh != null && _dsAnh.Count >= 2 && !_isUploadingImg)
                {
                    return true;
                }
                return false;
            }
        }
        private bool _isEnabledXacNhanSoatVe;
        public bool IsEnabledXacNhanSoatVe {
            get { return _isEnabledXacNhanSoatVe; }
            set { SetProperty(ref _isEnabledXacNhanSoatVe, value); }
        }

        private String _backgroundSoatVe;
        public String BackgroundXacNhan
        {
            get { return _backgroundSoatVe; }
            set { SetProperty(ref _backgroundSoatVe, value); }
        }

        private String _xacNhanSoatVeText;
        public String XacNhanSoatVeText
        {
            get { return _xacNhanSoatVeText; }
            set { SetProperty(ref _xacNhanSoatVeText, value); }
        }

        private ObservableCollection<ValidationLog> _dsLichSuSoatVe;
        public ObservableCollection<ValidationLog> DSLichSuSoatVe
        {
            get { return _dsLichSuSoatVe; }
            set { SetProperty(ref _dsLichSuSoatVe, value); }
        }

        public String ChupAnhText {
            get {
                // An expired ticket with pictures offers viewing, an enabled ticket offers
                // capturing, and an expired ticket without pictures shows the no-image text.
                if (!_isEnabledXacNhanSoatVe && _dsAnh != null && _dsAnh.Count > 0)
                {
                    return "Xem ảnh đã chụp";
                }
                else if (_isEnabledXacNhanSoatVe)
                {
                    return "Chụp ảnh giấy tờ";
                }
                return "Không có hình ảnh";
            }
        }
        #endregion

        #region Command
        public DelegateCommand ScanQRCodeCommand { get; }
        public void OnScanQRCodeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                // The navigation task is stored so further taps before it completes are ignored.
                _task = _navigationService.NavigateAsync("SoatVePage");
            }
        }

        public DelegateCommand XacNhanSoatVeCommand { get; }
        public void OnXacNhanSoatVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if (_isUploadingImg)
                {
                    // While pictures upload, confirming only shows this alert, and the alert task
                    // blocks further confirmations until it completes.
                    _task = _pageDialogService.DisplayAlertAsync("Thông báo", " Ảnh giấy tờ đang được upload lên server vui lòng chờ trong giây lát, xin cảm ơn!", "Đóng thông báo");
                }
                else
                {
                    // MarkValidated receives the pending URLs, or null if none. Its task is not
                    // inspected here, and _isLoading is cleared only in
                    // onFinishXacNhanSoatVeEvent, so loading stays on until that event arrives.
                    _task = _commonService.MarkValidated(_ve, _pictureUrl);
                    _isLoading = true;
                    RaisePropertyChanged("IsLoading");
                    RaisePropertyChanged("IsLoaded");
                    RaisePropertyChanged("ImgXacNhanSoatVe");
                }
                
            }
        }

        public DelegateCommand ChupAnhCommand { get; }
        public async void OnChupAnhCommandExecuted()
        {
            // Enabled tickets get an action sheet with capture, pick and, when pictures exist,
            // view; expired tickets can only open the existing pictures.
            if (_isEnabledXacNhanSoatVe)
            {
                List<String> actions = new List<String>();
                actions.Add("Chụp ảnh mới");
                actions.Add("Chọn ảnh đã chụp");
                if (_dsAnh != null && _dsAnh.Count > 0)
                {
                    // The option text carries the count, and the result is matched against a
                    // string rebuilt the same way, so both must stay in step; with 2 pictures both
                    // read "Xem ảnh đã chụp (2 ảnh)".
                    actions.Add("Xem ảnh đã chụp (" + _dsAnh.Count.ToString() + " ảnh)");
                }
                String result = await _pageDialogService.DisplayActionSheetAsync("Chụp ảnh giấy tờ", "Thoát", "", actions.ToArray());

                files = null;

                if (result == "Chọn ảnh đã chụp")
                {
                    // The media call is started through Device.InvokeOnMainThreadAsync, and
                    // awaiting it yields the list of MediaFile, or null.
                    files = await Device.InvokeOnMainThreadAsync(() => { return this._mediaService.PickPhotoGalleryAsync(); });
                }
                else if (result == "Chụp ảnh mới")
                {
                    files = await Device.InvokeOnMainThreadAsync(() => { return this._mediaService.TakePhotoCameraAsync(); });
                }
                else if (result == "Xem ảnh đã chụp (" + _dsAnh?.Count + " ảnh)")
                {
                    // The viewer gets download links built from each stored URL, not the raw
                    // stored values.
                    List<string> dsHinhAnh = new List<string>();
                    foreach (String item in _dsAnh)
                    {
                        dsHinhAnh.Add(MediaHelper.GetImageDownloadLink(item));
                    }                    
                    if (dsHinhAnh.Count > 0)
                    {
                        NavigationParameters parameters = new NavigationParameters();
                        // "index" points at the last image, so the viewer opens on the newest
                        // picture.
                        parameters.Add("index", dsHinhAnh.Count - 1);
                        parameters.Add("dsHinhAnh", dsHinhAnh);
                        await _navigationService.NavigateAsync("DetailImage", parameters);
                    }
                    dsHinhAnh = null;
                }

                // files stays null when the sheet is cancelled or the view option is chosen, so no
                // upload happens.
                if (files != null) {
                    if (files != null && files.Count > 0) {
                        // Setting the flag first switches Img to the upload icon, hides the badge,
                        // greys the confirm icon and makes confirmation show the wait alert.
                        _isUploadingImg = true;
                        RaisePropertyChanged("Img");
                        RaisePropertyChanged("IsShowSoAnhChup");
                        RaisePropertyChanged("ImgXacNhanSoatVe");
                        List<String> _dsPictureUrl = new List<string>();
                        foreach (MediaFile file in files)
                        {
                            // Uploads run one after another; an empty result shows an alert that
                            // is awaited before the next file, and each successful URL is appended
                            // to _dsAnh at once.
                            String pictureUrl = await MediaHelper.UploadImageAsyncNewV2(Configuration.MaCT_UploadFile, Configuration.ApiKeyUploadFile, file);
                            if (!String.IsNullOrEmpty(pictureUrl))
                            {
                                _dsPictureUrl.Add(pictureUrl);
                                if (_dsAnh != null)
                                {
                                    _dsAnh.Add(pictureUrl);
                                }
                            }
                            else
                            {
                                await _pageDialogService.DisplayAlertAsync("Thông báo", "Có lỗi trong quá trình upload ảnh chụp lên máy chủ, vui lòng kiểm tra lại kết nối. Xin cảm ơn!", "Đóng thông báo");
                            }
                        }
                        // _pictureUrl holds the URLs uploaded since the last confirmation joined by
                        // ';', for example "a;b" for two files. If every upload fails, the previous
                        // value is kept.
                        if (_dsPictureUrl.Count > 0)
                        {
                            _pictureUrl = String.IsNullOrEmpty(_pictureUrl) ? String.Join(";", _dsPictureUrl) : _pictureUrl + ";" + String.Join(";", _dsPictureUrl);
                        }
                        
                        await Task.Delay(250);
                        // After the flag is cleared, the count, preview, badge and confirm icon
                        // are refreshed from the updated list.
                        _isUploadingImg = false;
                        _dsPictureUrl = null;
                        RaisePropertyChanged("SoAnhChup");
                        RaisePropertyChanged("Img");
                        RaisePropertyChanged("IsShowSoAnhChup");
                        RaisePropertyChanged("ImgXacNhanSoatVe");
                        _dsPictureUrl = null;
                    }
                }                
            } else {
                if (_dsAnh != null && _dsAnh.Count > 0)
                {
                    List<string> dsHinhAnh = new List<string>();
                    foreach (String item in _dsAnh)
                    {
                        dsHinhAnh.Add(MediaHelper.GetImageDownloadLink(item));
                    }
                    if (dsHinhAnh.Count > 0)
                    {
                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("index", dsHinhAnh.Count - 1);
                        parameters.Add("dsHinhAnh", dsHinhAnh);
                        await _navigationService.NavigateAsync("DetailImage", parameters);
                    }
                    dsHinhAnh = null;
                }
            }
        }

        public DelegateCommand GoBackCommand { get; }
        public async void OnGoBackCommandExecuted()
        {
            await _navigationService.GoBackAsync();
        }



        #endregion

        private void onFinishXacNhanSoatVeEvent(BackGrndMsg msg)
        {
            // Any code other than "ERROR" is treated as success.
            if (msg.Code != "ERROR")
            {
                // The ticket is marked only once; its icon background is recomputed from
                // CheckToaXeGiuongNam on ToaXe, and RaiseObjChange notifies bindings on the ticket
                // object.
                if (_ve != null && !_ve.IsTicketValidated)
                {
                    _ve.IsTicketValidated = true;
                    Boolean isGiuongNam = _commonService.CheckToaXeGiuongNam(_ve.ToaXe);
                    _commonService.GetIconBackGround(_ve, isGiuongNam);
                    _ve.RaiseObjChange();
                }
                // GetPictureUrls rebuilds _dsAnh only when an uploaded log with pictures exists
                // for this ticket; otherwise the pictures uploaded on this screen stay listed.
                GetPictureUrls();
                _isLoading = false;
                // Clearing the pending URLs means the next confirmation sends only pictures
                // uploaded after this one.
                _pictureUrl = null;
                // The history is reloaded the same way as in OnNavigatedTo, so the new log shows
                // whether or not it has been uploaded yet.
                _dsLichSuSoatVe = new ObservableCollection<ValidationLog>(_commonDataService.getListLichSuSoatVe().Concat(_commonDataService.getListLichSuSoatVeChuaUpload()).Where(x => x.TicketId == _ve.TicketId));
                RaisePropertyChanged("DSLichSuSoatVe");
                RaisePropertyChanged("IsShowLichSuSoatVe");
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("IsLoaded");
                // A toast appears only when the message is non-empty.
                if (!String.IsNullOrEmpty(msg.Message))
                {
					CrossToastPopUp.Current.ShowToastMessage(msg.Message, Plugin.Toast.Abstractions.ToastLength.Short);
                }
            }
            else
            {
                // On error _pictureUrl is kept, so a retry sends the same pictures again together
                // with any new ones.
                _isLoading = false;
                RaisePropertyChanged("IsLoading");
                RaisePropertyChanged("IsLoaded");
                if (!String.IsNullOrEmpty(msg.Message))
                {
                    CrossToastPopUp.Current.ShowToastMessage(msg.Message, Plugin.Toast.Abstractions.ToastLength.Short);
                }
            }
        }

        public void GetPictureUrls()
        {
            // Only uploaded logs for this ticket that carry a non-empty PictureUrl count.
            IEnumerable<ValidationLog> validationLogs = _commonDataService.getListLichSuSoatVe().Where(x => x.TicketId == _ve.TicketId && !String.IsNullOrEmpty(x.PictureUrl));
            // With no matching log the list is left untouched rather than cleared.
            if (validationLogs != null && validationLogs.Count() > 0 && _dsAnh != null)
            {
                _dsAnh.Clear();
                foreach (ValidationLog validationLog in validationLogs)
                {
                    // Each log keeps its URLs joined by ';', the format built by the photo
                    // command; "a;b" adds two entries. Split returns at least one element, so the
                    // count check passes for any non-null string.
                    String[] urls = validationLog.PictureUrl.Split(';');
                    if (urls.Count() > 0)
                    {
                        foreach (string url in urls)
                        {
                            _dsAnh.Add(url);
                        }
                    }
                }
            }
        }
    }
}
