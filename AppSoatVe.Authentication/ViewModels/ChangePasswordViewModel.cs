/*
 * Drives the change-password screen. OkCommand checks the typed passwords locally, asks the user
 * to confirm, and then starts a change-password request through IAuthenticationService. The
 * request's task is stored but never awaited. The user hears about the outcome only in
 * onChangePassSuccessEvent, which is subscribed to FinishChangePassWordEvent in the constructor
 * and unsubscribed in Destroy. That handler shows a success or failure alert and, on success,
 * navigates back.
 */
using System;
using System.Threading.Tasks;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using AppSoatVe.Authentication.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using AppSoatVe.Common.Events;
using AppSoatVe.Authentication.Models;

namespace AppSoatVe.Authentication.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region Fields
        private string _userName;
        private string _password;
        private string _newPassword;
        private string _confirmPassword;
        /// <summary>
        /// Holds the last change-password request. A new request starts only when this is null or
        /// already completed, so repeated taps while a request runs do nothing.
        /// </summary>
        private Task ChangePassTask;

        private IAuthenticationService _authenticationService { get; }
        private IPageDialogService _pageDialogService { get; }
        private IEventAggregator _eventAggregator { get; }
        #endregion

        #region Constructor
        public ChangePasswordViewModel(INavigationService navigationService, IAuthenticationService authenticationService
            , IEventAggregator eventAggregator, IPageDialogService pageDialogService)
            : base(navigationService)
        {
            _eventAggregator = eventAggregator;
            _authenticationService = authenticationService;
            _pageDialogService = pageDialogService;
            BackCommand = new DelegateCommand(OnBackCommandExecuted);

            OkCommand = new DelegateCommand(OnOkCommandExecuted);
            // ThreadOption.UIThread makes the handler run on the UI thread whatever thread
            // publishes the event, so its alerts and navigation happen there.
            _eventAggregator.GetEvent<FinishChangePassWordEvent>().Subscribe(onChangePassSuccessEvent,ThreadOption.UIThread);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region Properties
        public string UserName
        {
            get { return _userName; }
            set { SetProperty(ref _userName, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
        public string NewPassword
        {
            get { return _newPassword; }
            set { SetProperty(ref _newPassword, value); }
        }
        public string ConfirmPassword
        {
            get { return _confirmPassword; }
            set { SetProperty(ref _confirmPassword, value); }
        }
        #endregion

        #region Commands
        public DelegateCommand OkCommand { get; }
        /// <summary>
        /// The checks run in a fixed order: confirmation must match, then length, then the
        /// in-flight guard, then the confirmation sheet. Each failed check shows its alert and
        /// stops.
        /// </summary>
        private async void OnOkCommandExecuted()
        {
            if (ConfirmPassword != NewPassword)
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Xác nhận mật khẩu chưa chính xác. Kiểm tra lại", "Đồng ý");
                return;
            }
            // Rejects a null new password and any password shorter than 6 characters. If both
            // fields are left empty, both are null, so the match check above passes and this
            // length alert is the one shown. "abc12" (5 characters) is rejected; "abc123" passes.
            if (NewPassword == null || (NewPassword!=null && NewPassword.Length < 6))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Mật khẩu phải có 6 ký tự trở lên. Kiểm tra lại", "Đồng ý");
                return;
            }
            if (ChangePassTask == null || (ChangePassTask != null && ChangePassTask.IsCompleted))
            {
                string choice = await _pageDialogService.DisplayActionSheetAsync("Thông báo", "Không", "Tiếp tục", "Bạn có chắc chắn muốn thay đổi mật khẩu không?");

                // Only "Tiếp tục" sends the request; "Không", the question's text or a sheet closed
                // without a choice aborts before any request is sent.
                if (choice != "Tiếp tục")
                {
                    return;
                }

                // The old password comes from Password. UserName is not part of the request.
                ChangePassTask = _authenticationService.ChangePasswordOld(new ChangePasswordInput
                {
                    NewPassword = NewPassword,
                    OldPassword = Password,
                    ConfirmPassword = ConfirmPassword
                });
            }
        }

        public DelegateCommand BackCommand { get; }
        private async void OnBackCommandExecuted()
        {
            await GoBackAsync();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Hủy viewmodel
        /// </summary>
        public override void Destroy()
        {
            // The unsubscribe pairs with the constructor's Subscribe, so a destroyed view model no
            // longer reacts to change-password results.
            _confirmPassword = null;
            _newPassword = null;
            _userName = null;
            _eventAggregator.GetEvent<FinishChangePassWordEvent>().Unsubscribe(onChangePassSuccessEvent);
        }

        private bool LoginCommandCanExecute()
        {
            return !string.IsNullOrWhiteSpace(UserName) && !string.IsNullOrWhiteSpace(Password) && (NewPassword ==ConfirmPassword);
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        /// <summary>
        /// Khi hoàn tất việc thay đổi mật khẩu 
        /// </summary>
        /// <param name="msg"></param>
        private async void onChangePassSuccessEvent(BackGrndMsg msg)
        {
            // Any code other than "ERROR" counts as a reply. Only ChangePasswordData with Status 0
            // shows the success alert and goes back; any other status, or data of another type, is
            // ignored without a message.
            if (msg.Code != "ERROR")
            {
                var data = msg.Data as ChangePasswordData;
                if (data != null)
                {
                    if (data.Status == 0)
                    {
                        await _pageDialogService.DisplayAlertAsync("Thông báo", "Thay đổi mât khẩu thành công", "Đóng thông báo");
                        await _navigationService.GoBackAsync();
                    }
                }
            }
            else
            {
                // An error with an empty Message is silent. A non-empty one is not displayed
                // itself; a fixed failure text is shown instead.
                if (!string.IsNullOrEmpty(msg.Message))
                {
                    await _pageDialogService.DisplayAlertAsync("Thông báo lỗi", "Đổi mật khẩu thất bại, vui lòng thử lại", "Đóng thông báo");
                }
            }
        }
        #endregion
    }
}
