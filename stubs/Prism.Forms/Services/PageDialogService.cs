// Stand-in for Prism (Prism.Services.PageDialogService), written for this app from its callers.
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    /// <summary>
    /// Prism's interface also has an action sheet overload taking IActionSheetButton items; only
    /// these string forms exist here.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);
        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows the dialogs over the top modal page, else the main page.</summary>
    public class PageDialogService : IPageDialogService
    {
        private static Page Page => Application.Current.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current.MainPage;

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => Page.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => Page.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => Page.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}
