// Stand-in for Rg.Plugins.Popup's PopupNavigation: a popup is shown as a modal page over the
// navigation of Application.Current.MainPage.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        /// <summary>Completes once the popup is shown.</summary>
        public static Task PushAsync(PopupPage page, bool animate = true) =>
            Application.Current.MainPage.Navigation.PushModalAsync(page, animate && page.IsAnimationEnabled);

        /// <summary>Removes the popup on top.</summary>
        public static async Task PopAsync(bool animate = true)
        {
            var navigation = Application.Current.MainPage.Navigation;
            if (!(navigation.ModalStack.LastOrDefault() is PopupPage page))
                throw new InvalidOperationException("No popup is shown.");
            await navigation.PopModalAsync(animate && page.IsAnimationEnabled);
        }
    }
}
