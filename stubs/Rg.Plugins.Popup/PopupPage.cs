// Stand-in for Rg.Plugins.Popup's PopupPage: a page shown over the app by PopupNavigation.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool IsAnimationEnabled { get; set; }

        public MoveAnimation Animation { get; set; }
    }
}
