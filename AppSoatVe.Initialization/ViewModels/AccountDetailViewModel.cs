/*
 * View model for editing the signed-in user's profile and avatar. On navigation it takes
 * Settings.Current.UserProfile as its UserProfile. Save validates the phone number, asks for
 * confirmation and starts a background save. PickPhoto offers camera or gallery and starts an
 * avatar update. Results come back through the UpdateUserInfo and UpdateUserAvatar events, handled
 * on the UI thread, which show alerts or refresh Avatar. Destroy unsubscribes both handlers and
 * drops the held references.
 */
using Infra.Common.Form.Models;
using System.Collections.Generic;
using Infra.Common.Helpers;
using Infra.Common.ViewModels;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using Xamarin.Forms;
using AppSoatVe.Initialization.Services;
using System.Threading.Tasks;
using Infra.Common.Events;
using AppSoatVe.Common.Helpers;

namespace AppSoatVe.Initialization.ViewModels
{
    public class AccountDetailViewModel : BaseViewModel
    {
        private IStaffProfileService _staffProfileService;
        private IPageDialogService _pageDialogService;
        private IEventAggregator _eventAggregator;

        private NhanVienModel _userProfile;

        /// <summary>
        /// The last background tasks started. A new one starts only when none exists yet or the
        /// previous one has completed.
        /// </summary>
        private Task UpdateUserTask;
        private Task UpdateAvatarTask;

        public AccountDetailViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            IStaffProfileService staffProfileService,
            IEventAggregator eventAggregator) : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _staffProfileService = staffProfileService;
            _pageDialogService = pageDialogService;

            SaveCommand = new DelegateCommand(OnSaveCommandExecuted);
            CancelCommand = new DelegateCommand(OnCancelCommandExecuted);
            PickPhotoCommand = new DelegateCommand(OnPickPhotoCommandExecuted);

            // Handlers run on the UI thread because StaffProfileService publishes from pool
            // threads, and the handlers show dialogs or raise property changes.
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserInfo>().Subscribe(onFinishUpdateUserInfoEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserAvatar>().Subscribe(onUpdateAvatarEvent, ThreadOption.UIThread);
        }

        public override void Destroy()
        {
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserInfo>().Unsubscribe(onFinishUpdateUserInfoEvent);
            _eventAggregator.GetEvent<Modules.Initialize.Events.UpdateUserAvatar>().Unsubscribe(onUpdateAvatarEvent);
            _userProfile = null;
            UpdateAvatarTask = null;
            UpdateUserTask = null;
            _eventAggregator = null;
            _pageDialogService = null;
            _staffProfileService = null;
        }
        private async void onFinishUpdateUserInfoEvent(BackGrndMsg msg)
        {
            // Only Code "ERROR" counts as failure. The server message inside msg is not shown; a
            // fixed error text is displayed instead.
            if (msg.Code == "ERROR")
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", "Có lỗi khi cập nhật tài khoản. Vui lòng thử lại hoặc liên hệ hỗ trợ", "Đồng ý");
            }
            else
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Cập nhật thông tin tài khoản thành công.", "Đồng ý");
            }
        }

        private async void onUpdateAvatarEvent(BackGrndMsg msg)
        {
            // Success re-raises Avatar so the binding re-reads UserProfile.Avarta, which
            // StaffProfileService set on the profile object passed from here.
            if (msg.Code != "ERROR")
            {
                RaisePropertyChanged("Avatar");
            }
            else
            {
                // On error msg.Message is shown, which is the service's fixed upload error text.
                await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", msg.Message, "Đóng thông báo");
            }
        }

        /// <summary>
        /// Built from UserProfile.Avarta, with "ic_no_image" as the fallback. It has no backing
        /// field, so it only updates when "Avatar" is raised.
        /// </summary>
        public string Avatar
        {
            get
            {
                return Common.Helpers.MediaHelper.GetImagePreviewLink(UserProfile.Avarta, "ic_no_image");
            }
        }
        public NhanVienModel UserProfile
        {
            get
            {
                // Lazily creates an empty profile so bindings never get null, for example before
                // OnNavigatedTo runs or after Destroy clears the field.
                if (this._userProfile == null)
                {
                    this._userProfile = new NhanVienModel();
                }
                return this._userProfile;
            }
            set
            {
                // SetProperty already raises UserProfile when the value changes, and the callback
                // raises it a second time.
                this.SetProperty(ref this._userProfile, value, () =>
                {
                    this.RaisePropertyChanged(nameof(this.UserProfile));
                });
            }
        }

        public DelegateCommand LogoutCommand { get; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            UserProfile = Infra.Common.Helpers.Settings.Current.UserProfile;
            // Avatar depends on UserProfile but is not raised by its setter, so it is raised
            // here.
            RaisePropertyChanged("Avatar");
        }

        public DelegateCommand CancelCommand { get; }

        private void OnCancelCommandExecuted()
        {
            // The returned task is not awaited, and leaving the page does not cancel a save or
            // upload that is still running.
            GoBackAsync();
        }


        public DelegateCommand SaveCommand { get; }

        private async void OnSaveCommandExecuted()
        {
            // A blank phone skips validation. A null value makes the ?. chain null, and null > 0
            // is false; whitespace trims to length 0, which also fails the test. Only a non-blank
            // value has to pass StringHelper.IsPhoneNumber.
            if(UserProfile.DienThoai?.Trim().Length > 0 && !StringHelper.IsPhoneNumber(UserProfile.DienThoai))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn nhập số điện thoại chưa đúng định dạng! Nhập lại.", "Đồng ý");
                return;
            }    
            // DisplayAlertAsync with accept and cancel texts returns true only when the accept
            // button is chosen.
            bool result = await _pageDialogService.DisplayAlertAsync("Thông báo", "Bạn có chắc chắn muốn cập nhật thông tin không?", "Đồng ý", "Thoát");

            if (result)
            {
                // While a save is still running, a further confirmed save is dropped without any
                // message.
                if (UpdateUserTask == null)
                {
                    UpdateUserTask = _staffProfileService.CapNhatThongTinNhanVien(UserProfile);
                }
                else if (UpdateUserTask.IsCompleted)
                {
                    UpdateUserTask = _staffProfileService.CapNhatThongTinNhanVien(UserProfile);
                }
            }
        }

        public DelegateCommand PickPhotoCommand { get; }

        private async void OnPickPhotoCommandExecuted()
        {
            // Returns at once, before any sheet is shown, while an avatar update is still running.
            if (UpdateAvatarTask != null && !UpdateAvatarTask.IsCompleted)
            {
                return;
            }
            else
            {
                List<string> options = new List<string>
                {
                    "Camera","Thư viện","Thoát"
                };
                string results = await _pageDialogService.DisplayActionSheetAsync("Bạn chọn ảnh từ?","","",options.ToArray());
                // The action-sheet text is passed through unchanged. "Thoát", or a sheet closed
                // without a choice, changes nothing.
                if (results == "Camera" || results == "Thư viện")
                    UpdateAvatarTask = _staffProfileService.UpdateAvatar(UserProfile, results);
            }
        }
    }
}
