// Stand-in for Android (Android.Widget.Toast), written for this app from its callers: a shown toast joins the
// device's toasts (Plugin.Toast's CrossToastPopUp.Toasts), which the host's screen prints.
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text)
        {
            _text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast(Android.Content.Res.Resources.GetString(resId));

        public void Show() => Plugin.Toast.CrossToastPopUp.Toasts.Enqueue(_text);
    }
}
