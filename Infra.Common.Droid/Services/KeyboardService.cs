/*
 * Tracks soft keyboard visibility by listening to every global layout pass of the activity's decor
 * view. It raises KeyboardIsShown or KeyboardIsHidden only when the input manager's
 * IsAcceptingText differs from the last recorded state. The class derives from Java.Lang.Object so
 * that it can be registered as a Java layout listener. The manager and the state flag are static
 * and therefore shared by every instance.
 */
using Infra.Common.Services;
using Plugin.CurrentActivity;
using System;
using Android.App;
using Android.Views.InputMethods;
using Java.Lang;
using static Android.Views.ViewTreeObserver;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Infra.Common.Droid.Services.KeyboardService))]
namespace Infra.Common.Droid.Services
{
    public class KeyboardService : Java.Lang.Object, IKeyboardService, IOnGlobalLayoutListener
    {
        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;
        private static InputMethodManager _inputManager;
        private static bool keyboard_status = false;

        public KeyboardService() : base()
        {
            ((Activity)Forms.Context).Window.DecorView.ViewTreeObserver.AddOnGlobalLayoutListener(this);

            _inputManager = InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity.ApplicationContext);

        }

        public void OnGlobalLayout()
        {
            // A zero handle means the underlying Java object has been released, so the manager is
            // fetched again before use.
            if (_inputManager.Handle == System.IntPtr.Zero)
            {
                _inputManager = InputMethodManager.FromContext(CrossCurrentActivity.Current.Activity.ApplicationContext);
            }

            if (_inputManager.IsAcceptingText == true)
            {
                if (keyboard_status == false)
                {
                    keyboard_status = true;
                    if (KeyboardIsShown != null)
                        KeyboardIsShown.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                if (keyboard_status)
                {
                    keyboard_status = false;
                    if (KeyboardIsHidden != null)
                        KeyboardIsHidden.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
