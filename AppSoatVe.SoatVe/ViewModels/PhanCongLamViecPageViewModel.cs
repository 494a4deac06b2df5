/*
 * Lets a train lead (TRUONGTAU) assign work to the staff checked in on the train. On a fresh push
 * it builds a job choice list from the shared DMCongViec catalog and requests the staff list for
 * the configured MacTau and NgayXP. The reply arrives as FinishGetDSNhanVienPhanCongEvent and
 * refills DSNhanVien. Each row's job is chosen from an action sheet and written into the row in
 * place. PhanCongCommand then sends all rows in one request, and FinishPhanCongLamViecEvent
 * reports the outcome as a toast. _task gates both the submit and the navigation command.
 */
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using AppSoatVe.SoatVe.Events;
using AppSoatVe.SoatVe.Services;
using Infra.Common.Events;
using Infra.Common.Helpers;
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

namespace AppSoatVe.SoatVe.ViewModels
{
    public class PhanCongLamViecPageViewModel : ChildBaseViewModel
    {
        private ICommonService _commonService;
        private ICommonDataService _commonDataService;
        private Task _task;
        private bool _isLoading;
        private ObservableCollection<PhanCongLamViecTrenTau> _dsNhanVien;
        public PhanCongLamViecPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService
            , IEventAggregator eventAggregator, ICommonService commonService, ICommonDataService commonDataService) : base(navigationService, eventAggregator, pageDialogService)
        {
            _eventAggregator = eventAggregator;
            _pageDialogService = pageDialogService;
            _commonService = commonService;
            _commonDataService = commonDataService;
            _isLoading = false;
            _dsNhanVien = new ObservableCollection<PhanCongLamViecTrenTau>();
            _dsCongViec = new ObservableCollection<DMCongViec>();
            TraTimVeCommand = new DelegateCommand(OnTraTimVeCommandExecuted);
            PhanCongCommand = new DelegateCommand(OnPhanCongCommandExecuted);
            ChonCongViecCommand = new DelegateCommand<PhanCongLamViecTrenTau>(OnChonCongViecCommandExecuted);
            _eventAggregator.GetEvent<FinishPhanCongLamViecEvent>().Subscribe(onFinishPhanCongLamViecEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FinishGetDSNhanVienPhanCongEvent>().Subscribe(onFinishGetDSNhanVienPhanCongLamViecEvent, ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if(parameters.GetNavigationMode() == NavigationMode.New)
            {
                // With an empty catalog, _dsCongViec stays the empty collection from the
                // constructor, so the action sheet offers no jobs.
                if (_commonDataService.getListCongViec().Count > 0)
                {
                    _dsCongViec = new ObservableCollection<DMCongViec>(_commonDataService.getListCongViec());
                    // ID -1 marks the "unassign" choice. OnChonCongViecCommandExecuted maps it to
                    // a null DMCongViecID.
                    _dsCongViec.Insert(0, new DMCongViec
                    {
                        ID = -1,
                        TenCongViec = "Không phân công"
                    });

                }
                if (_commonDataService.GetConfigData().ChucDanh == ChucDanh.TRUONGTAU)
                {
                    // Not awaited. The date is sent as an MM-dd-yyyy string, and the result is
                    // handled in onFinishGetDSNhanVienPhanCongLamViecEvent.
                    _commonService.GetDSNhanVienPhanViecByMacTauNgayXPAsync(new GetDSNhanVienPhanViecByMacTauNgayXPInput
                    {
                        MacTau = _commonDataService.GetConfigData().MacTau,
                        NgayXP = _commonDataService.GetConfigData().NgayXP.ToString("MM-dd-yyyy")
                    });
                }

            }
                
            // Raised on every navigation, including returns to this page.
            RaisePropertyChanged("ThongTinText");
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<FinishPhanCongLamViecEvent>().Unsubscribe(onFinishPhanCongLamViecEvent);
            _eventAggregator.GetEvent<FinishGetDSNhanVienPhanCongEvent>().Unsubscribe(onFinishGetDSNhanVienPhanCongLamViecEvent);
        }

        public bool IsLoaded
        {
            get { return !_isLoading; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        public string MacTau
        {
            get { return _commonDataService.GetConfigData().MacTau; }
        }

        /// <summary>
        /// Computed from the current list, so it must be raised after the list changes, as the
        /// fetch handler does.
        /// </summary>
        public string ThongTinText
        {
            get
            {
                if (_dsNhanVien == null || (_dsNhanVien != null && _dsNhanVien.Count == 0))
                {
                    return "KHÔNG CÓ NHÂN VIÊN NÀO CHECKIN TRÊN TÀU ";
                }
                else
                {
                    return "DANH SÁCH CÁC NHÂN VIÊN ĐANG TRÊN TÀU ";
                }
            }
        }

        public string NgayXP
        {
            get { return _commonDataService.GetConfigData().NgayXP.ToString("dd/MM/yyyy"); }
        }
        public ObservableCollection<PhanCongLamViecTrenTau> DSNhanVien
        {
            get { return _dsNhanVien; }
            set { SetProperty(ref _dsNhanVien, value); }
        }
        private ObservableCollection<DMCongViec> _dsCongViec { get; set; }
        public DelegateCommand TraTimVeCommand { get; }
        public void OnTraTimVeCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                _task = _navigationService.NavigateAsync("timve");
            }
        }

        public DelegateCommand PhanCongCommand { get; }
        /// <summary>
        /// Submits only when the list has rows and the user confirms. The request task is stored so
        /// a second tap is ignored until it finishes.
        /// </summary>
        public async void OnPhanCongCommandExecuted()
        {
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                if( _dsNhanVien != null && _dsNhanVien.Count > 0)
                {
                    if(await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn có chắc chắn muốn phân công công việc như danh sách phân công trên?", "Có", "Không"))
                    {
                        // ToList sends a snapshot of the rows at this moment, including any job
                        // edits made through the action sheet.
                        _task = _commonService.PhanCongViecTuTruongTauAsync(new PhanCongViecTuTruongTauInput
                        {
                            ListPhanCongLamViecTrenTau = _dsNhanVien.ToList()
                        });
                    }                    
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo", "Hiện không có nhân viên nào để phân công. Vui lòng báo nhân viên checkin trên tàu.", "Đóng thông báo");
                    return;
                }
            }
        }

        public DelegateCommand<PhanCongLamViecTrenTau> ChonCongViecCommand { get; }
        public async void OnChonCongViecCommandExecuted(PhanCongLamViecTrenTau item)
        {
            if (item != null && _dsCongViec != null)
            {
                var list = new List<string>(_dsCongViec.Select(x => x.TenCongViec));
                // The action sheet returns the tapped text, or the cancel text "Thoát", and the
                // choice is matched back to a job by name.
                var tenCongViecChon = await _pageDialogService.DisplayActionSheetAsync("Chọn công việc cần phân công cho " + item.TenNV, "Thoát", "", list.ToArray());
                //sau khi action sheet này đóng
                var congViecChon = _dsCongViec.Where(x => x.TenCongViec == tenCongViecChon).FirstOrDefault();

                if (congViecChon != null)
                {
                    // Real job IDs are stored as short, and the -1 entry clears the assignment.
                    // For example, ID 5 becomes 5, while -1 becomes null.
                    if (congViecChon.ID > 0)
                    {
                        item.DMCongViecID = (short)congViecChon.ID;
                    }
                    else
                    {
                        item.DMCongViecID = null;
                    }
                    
                    item.CongViecText = congViecChon.TenCongViec;
                    // The current user is recorded as the assigner, and RaiseObjChange refreshes
                    // the bound row.
                    item.NguoiPhanCong = Settings.Current.UserName;
                    item.RaiseObjChange();
                }
            }
        }
        #region Events
        /// <summary>
        /// Only reports the outcome; the list is not reloaded after submitting.
        /// </summary>
        private void onFinishPhanCongLamViecEvent(BackGrndMsg msg)
        {
            if (msg.Code != "ERROR")
            {
                CrossToastPopUp.Current.ShowToastMessage("Phân công công việc cho danh sách nhân viên thành công");
            }
            else
            {
                CrossToastPopUp.Current.ShowToastMessage("Phân công công việc cho danh sách nhân viên lỗi! Vui lòng kiểm tra lại.");
            }
        }

        private void onFinishGetDSNhanVienPhanCongLamViecEvent(BackGrndMsg msg)
        {
            // The list is refilled only for a non-error result with Status 0 and data, so a failed
            // reply keeps the current rows.
            if (msg.Code != "ERROR" && msg.Data != null)
            {
               var result = msg.Data as GetListPhanCongViecByMacTauNgayXPOutput;
                if(result != null && result.Status == 0 && result.data != null)
                {
                    _dsNhanVien.Clear();
                    foreach (var item in result.data)
                    {
                        // Rows with an empty MaNV are skipped, as is the current user. The check
                        // compares MaNV with the lower-cased UserName.
                        if (!String.IsNullOrEmpty(item.MaNV) && item.MaNV != Settings.Current.UserName.ToLower())
                        {
                            if (item.DMCongViecID != null)
                            {
                                // The job label is looked up in the catalog by ID. An ID that is
                                // not in the catalog leaves CongViecText null.
                                var congviec = _commonDataService.getListCongViec().Where(x => x.ID == item.DMCongViecID.Value).FirstOrDefault();
                                item.CongViecText = congviec?.TenCongViec;
                            }
                            else
                            {
                                item.CongViecText = "Chưa phân công";
                            }
                            _dsNhanVien.Add(item);
                        }
                    }
                    RaisePropertyChanged("DSNhanVien");
                    RaisePropertyChanged("ThongTinText");
                }
                
                
            }
        }
        #endregion
    }
}
