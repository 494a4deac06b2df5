// Stand-in for Android (Android.OS.Handler, Looper, IBinder, Binder, Vibrator), written for this app from its callers.
using System;
using Android.App;
using Xamarin.Forms.Platform.Android;

namespace Android.OS
{
    /// <summary>A thread's message loop; the main looper is the UI thread's.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        private Looper()
        {
        }

        public static Looper MainLooper { get; } = new Looper();
    }

    public class Handler : Java.Lang.Object
    {
        public Handler(Looper looper)
        {
        }

        /// <summary>Runs the action on the looper's (the UI) thread.</summary>
        public bool Post(Action action)
        {
            UiThread.Instance.Post(_ => action(), null);
            return true;
        }
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        public Binder()
        {
        }
    }

    /// <summary>The vibration motor: a vibration shows on the host's screen.</summary>
    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        [Obsolete("deprecated")]
        public void Vibrate(long milliseconds) => AndroidDevice.Print($"vibrate {milliseconds} ms");
    }
}
