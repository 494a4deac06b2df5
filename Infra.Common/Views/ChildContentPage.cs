using Xamarin.Forms;

namespace Infra.Common.Views
{
    /// <summary>
    /// Base page of the screens whose view model is a ChildBaseViewModel.
    /// </summary>
    public class ChildContentPage : ContentPage
    {
    }
}
