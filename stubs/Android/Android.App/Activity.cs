// Stand-in for Android (Android.App.Activity and its attribute), written for this app from its callers. The host
// creates the launcher activity and drives its life cycle; touches go through DispatchTouchEvent.
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Activity : ContextWrapper
    {
        public Activity()
        {
            Window = new Window();
        }

        public Window Window { get; }

        public Intent Intent { get; private set; }

        /// <summary>The view of the focused Forms element, if any.</summary>
        public virtual View CurrentFocus => HeadlessScreen.Focused is Xamarin.Forms.VisualElement element ? new View(Window, element) : null;

        /// <summary>Shows the permission prompt; the answers come back through OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
            => UiThread.Instance.Post(_ => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(AndroidDevice.Request).ToArray()), null);

        /// <summary>Starts an activity of another app (the camera, the gallery); its result comes back through OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => AndroidDevice.StartActivityForResult(this, intent, requestCode);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>Unhandled Back finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            PerformPause();
            AndroidDevice.Print("activity finished");
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
        }

        /// <summary>
        /// A touch on the screen. As the Forms platform does, a touch that lands off the focused input takes its
        /// focus (and the keyboard) away; then the touched view gets it.
        /// </summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (CurrentFocus is View focused && focused.Element != ev.Target)
                HeadlessScreen.SetFocus(focused.Element, false);
            ev.Deliver();
            return true;
        }

        /// <summary>The launcher starts the activity: created, started and resumed.</summary>
        internal void Launch(Intent intent)
        {
            AndroidDevice.Activity = this;
            Intent = intent;
            OnCreate(null);
            PerformResume();
        }

        /// <summary>The activity started for a result finished: the result, then (when this activity was paused) resumed.</summary>
        internal void DeliverResult(int requestCode, Result resultCode, Intent data, bool resume)
        {
            OnActivityResult(requestCode, resultCode, data);
            if (resume) PerformResume();
        }

        internal virtual void PerformResume() => AndroidDevice.Foreground = true;

        internal virtual void PerformPause() => AndroidDevice.Foreground = false;
    }
}
