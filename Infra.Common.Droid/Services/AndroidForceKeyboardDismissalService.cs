/*
 * Hides the soft keyboard by passing the current activity's decor-view window token to the input
 * method manager. NotAlways leaves a keyboard that was explicitly forced open showing. Registered
 * as the Xamarin.Forms dependency for IForceKeyboardDismissalService.
 */
using Xamarin.Forms;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Infra.Common.Helpers;
using Java.Lang;
using Plugin.CurrentActivity;
using Infra.Common.Services;

[assembly: Dependency(typeof(Infra.Common.Droid.Services.AndroidForceKeyboardDismissalService))]
namespace Infra.Common.Droid.Services
{
    public class AndroidForceKeyboardDismissalService : IForceKeyboardDismissalService
    {
        public void DismissKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;

            InputMethodManager inputMethodManager = InputMethodManager.FromContext(activity.ApplicationContext);
            inputMethodManager.HideSoftInputFromWindow(CrossCurrentActivity.Current.Activity.Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
        }
    }
}
