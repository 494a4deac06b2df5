// Stand-in for Android (Android.Media.MediaPlayer), written for this app from its callers: playing a raw resource
// shows its name on the host's screen.
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Content.Res;

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object
    {
        private string _file;

        public MediaPlayer()
        {
        }

        /// <summary>A player for the raw resource of that id; null when the app has no such resource, as on Android.</summary>
        public static MediaPlayer Create(Context context, int resid)
            => Resources.RawFile(resid) is string file ? new MediaPlayer { _file = file } : null;

        public void SetVolume(float leftVolume, float rightVolume)
        {
        }

        /// <summary>Raised on the main thread once the sound has played.</summary>
        public event EventHandler Completion;

        public void Start()
        {
            if (_file == null) throw new InvalidOperationException("MediaPlayer: start called with no data source");
            AndroidDevice.Print("sound " + Path.GetFileNameWithoutExtension(_file));
            Xamarin.Forms.Platform.Android.UiThread.Instance.Post(_ => Completion?.Invoke(this, EventArgs.Empty), null);
        }

        public void Release() => _file = null;
    }
}
