/*
 * Shows a popup that collects a note, returns it through the shared static GhiChuTask, and then
 * closes itself. Cancel completes the task with null. OK first rejects a blank note with an alert,
 * then completes the task with the text. A caller sets GhiChuTask before opening the popup and
 * awaits its Task; if it is null, the result is dropped.
 */
using System;
using System.Threading.Tasks;

using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AppSoatVe.SoatVe.Controls.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GhiChuTuChoiKienHangPage : PopupPage
    {
        public static System.Threading.Tasks.TaskCompletionSource<string> GhiChuTask;
        public GhiChuTuChoiKienHangPage(IPageDialogService pageDialogService)
        {
            InitializeComponent();
            _pageDialogService = pageDialogService;
        }

        [Obsolete]
        private async void btnThoat_Clicked(object sender, EventArgs e)
        {
            // TrySetResult lets only the first completion count, so later presses change nothing.
            GhiChuTask?.TrySetResult(null);
            await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync();
        }

        Task _task { get; set; }
        IPageDialogService _pageDialogService { get; set; }

        [Obsolete]
        private async void btnOk_Clicked(object sender, EventArgs e)
        {
            // Text made only of whitespace counts as empty, so a note of spaces is rejected.
            if (string.IsNullOrEmpty(txtGhiChu.Text) || (!string.IsNullOrEmpty(txtGhiChu.Text) && txtGhiChu.Text.Trim() == string.Empty))
            {
                await _pageDialogService.DisplayAlertAsync("Thông báo", "Quý khách cần nhập thông tin ghi chú khi từ chối kiện hàng lên tàu. Kiểm tra lại!", "Đóng");
                return;
            }
            // The note is returned only while _task is null or finished.
            if (_task == null || (_task != null && _task.IsCompleted))
            {
                GhiChuTask?.TrySetResult(txtGhiChu.Text);
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync();
            }


        }
    }
}
