// Stand-in for Android (Android.Views.InputMethods.InputMethodManager), written for this app from its callers: the
// soft keyboard, up while a Forms input has the focus.
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        NotAlways = 1
    }

    public sealed class InputMethodManager : Java.Lang.Object
    {
        private static readonly InputMethodManager Instance = new InputMethodManager();

        private InputMethodManager()
        {
        }

        public static InputMethodManager FromContext(Context context) => Instance;

        /// <summary>True while a text input has the focus.</summary>
        public bool IsAcceptingText => HeadlessScreen.Focused is Xamarin.Forms.InputView || HeadlessScreen.Focused is Xamarin.Forms.SearchBar;

        /// <summary>Hides the keyboard (the input keeps its focus); true when it was up.</summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => HeadlessScreen.ShowKeyboard(false);
    }
}
