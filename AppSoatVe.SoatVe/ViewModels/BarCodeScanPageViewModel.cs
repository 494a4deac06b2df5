/*
 * Runs the barcode screen that records baggage parcels. OnNavigatedTo copies loaitn, tauid, maga,
 * gaid and the title passed in by the caller into fields, then shows the records in the shared
 * check list from ICommonDataService whose Loai equals loaitn. ScanCommand reads Result.Text and
 * ignores the same code repeated within five seconds. A numeric code becomes a BarCode record
 * inserted at the front of the shared list; the command then plays sound and vibration, publishes
 * FinishCheckHanhLyEvent and rebuilds DSBarCode. XoaLogSoatHanhLyCommand removes the shown records
 * from the shared list after a confirmation.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Services;
using Infra.Common.Events;
using Infra.Common.Services;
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
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;
using ZXing;

namespace AppSoatVe.SoatVe.ViewModels
{
    public class BarCodeScanPageViewModel : ChildBaseViewModel
    {
        ISoatVeService _soatVeService;
        ICommonDataService _commonDataService;
        Task _task;
        ObservableCollection<BarCode> _dsBarCode;
        /// <summary>
        /// IsAnalyzing and IsScanning are switched off while a scan is handled and back on
        /// afterwards. Their setters only store the value, so ScanCommand raises the change
        /// notifications itself.
        /// </summary>
        bool _isAnalyzing = true;
        bool _isScanning = true;
        /// <summary>
        /// pre_barcode and ret_time hold the last accepted code and the time it was accepted, for
        /// the five-second repeat check.
        /// </summary>
        string pre_barcode = "";
        DateTime ret_time = DateTime.Now;


        /// <summary>
        /// These are static, so every instance shares them. Each new navigation to this page
        /// overwrites them, and every later scan record takes its values from them.
        /// </summary>
        public static long? tauid;
        public static string maga;
        public static int? gaid;
        public static int LoaiTN;
        public BarCodeScanPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IEventAggregator eventAggregator,      
            ISoatVeService soatVeService,ICommonDataService commonDataService)
            : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _soatVeService = soatVeService;
            _commonDataService = commonDataService;
            _dsBarCode = new ObservableCollection<BarCode>();
            XoaLogSoatHanhLyCommand = new DelegateCommand(OnXoaLogSoatHanhLyCommandExecuted);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.GetNavigationMode() == NavigationMode.New)
            {
                LoaiTN = parameters.GetValue<int>("loaitn");
                tauid = parameters.GetValue<Nullable<long>>("tauid");
                maga = parameters.GetValue<string>("maga");
                gaid = parameters.GetValue<Nullable<int>>("gaid");
                Title = parameters.GetValue<string>("title");
                RaisePropertyChanged("Title");
                // The shared list holds records of every loaitn; this view shows only the current
                // one, with scans first in the order they were inserted at index 0.
                _dsBarCode = new ObservableCollection<BarCode>(_commonDataService.getListCheckHanhLy().Where(x => x.Loai == LoaiTN).ToList());
                RaisePropertyChanged("DSBarCode");
                // Announces to FinishCheckHanhLyEvent subscribers on entry, as each accepted scan
                // also does.
                _eventAggregator.GetEvent<FinishCheckHanhLyEvent>().Publish(new BackGrndMsg("SUCCESS")); 
            }
        }

        public override void Destroy()
        {
        }

        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set
            {
                if (!object.Equals(_isAnalyzing, value))
                {
                    _isAnalyzing = value;
                }
            }
        }
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (!object.Equals(_isScanning, value))
                {
                    _isScanning = value;
                }
            }
        }

        public ObservableCollection<BarCode> DSBarCode
        {
            set
            {
                SetProperty(ref _dsBarCode, value, nameof(DSBarCode));
            }
            get
            {
                return _dsBarCode;
            }
        }

        public Result Result { set; get; }
        public DelegateCommand XoaLogSoatHanhLyCommand { get; }
        public async void OnXoaLogSoatHanhLyCommandExecuted()
        {
            if(_dsBarCode != null && _dsBarCode.Count > 0)
            {
                string message = "";
                // Picks the warning text by whether any shown record is still New or ErrorSending.
                var listRemain = _dsBarCode.Where(x => x.StatusUpload == BarCodeStatus.New || x.StatusUpload == BarCodeStatus.ErrorSending);
                if(listRemain != null && listRemain.Count() > 0)
                {
                    message = "Một số kiện hàng chưa được gửi lên server . Bạn có chắc chắn muốn xóa không?";
                }
                else
                {
                    message = "Bạn có chắc chắn muốn xóa danh sách lịch sử soát hành lý không?";
                }
                if (await _pageDialogService.DisplayAlertAsync("Thông báo", message, "Có", "Không"))
                {
                    // Removes only records of the current loaitn from the shared list; records of
                    // other types stay.
                    foreach (var item in _dsBarCode)
                    {
                        _commonDataService.getListCheckHanhLy().Remove(item);
                    }
                    _dsBarCode.Clear();
                    RaisePropertyChanged("DSBarCode");
                    CrossToastPopUp.Current.ShowToastMessage("Bạn xóa danh sách lịch sử soát hành lý thành công.");
                }
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Danh sách lịch sử soát hành lý không có dữ liệu cần xóa.", "Đóng thông báo");
            }
        }

        /// <summary>
        /// Each read of ScanCommand builds a new Command, but the repeat-check state lives in
        /// fields, so it carries over.
        /// </summary>
        public Command ScanCommand
        {
            get
            {
                return new Command(() =>
                {
                    IsAnalyzing = false;
                    IsScanning = false;
                    // The same text within five seconds of the last accepted scan is ignored. A
                    // code accepted at 0 s and read again at 3 s is dropped, while at 6 s it is
                    // kept; a different code is always accepted and restarts the timer.
                    if ((DateTime.Now - ret_time).TotalSeconds < 5 && Result.Text == pre_barcode) // check if same barcode in 5 seconds
                        return;
                    pre_barcode = Result.Text;
                    ret_time = DateTime.Now;
                    // Each queued action keeps its own code, so a second scan before it runs does
                    // not replace it.
                    var barcode = pre_barcode;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!string.IsNullOrEmpty(barcode))
                        {
                            int id = 0;
                            // Only codes that parse as int become records. For example, "10452"
                            // gives KienHangID 10452, while text with letters is dropped with no
                            // sound or message.
                            if (int.TryParse(barcode, out id))
                            {
                                // Each record takes the current loaitn, tauid, maga and gaid (0
                                // when gaid has no value) and starts as New.
                                _commonDataService.getListCheckHanhLy().Insert(0, new BarCode() { KienHangID = id, ThoiGianSoat = DateTime.Now, StatusUpload = BarCodeStatus.New, Loai = LoaiTN, GaID = gaid.HasValue ? gaid.Value : 0, TauID = tauid, MaGa = maga });
                                DependencyService.Get<ISoundService>()?.PlaySound(true);
                                DependencyService.Get<ISoundService>()?.PlayVibrator(true);
                                _eventAggregator.GetEvent<FinishCheckHanhLyEvent>().Publish(new BackGrndMsg("SUCCESS"));
                                // DSBarCode is rebuilt from the shared list rather than updated in
                                // place, so its order follows the shared list.
                                _dsBarCode = new ObservableCollection<BarCode>(_commonDataService.getListCheckHanhLy().Where(x => x.Loai == LoaiTN).ToList());
                                RaisePropertyChanged("DSBarCode");
                            }
                        }
                    });
                    IsAnalyzing = true;
                    IsScanning = true;
                    RaisePropertyChanged("IsAnalyzing");
                    RaisePropertyChanged("IsScanning");
                });
            }
        }

    }
}
