/*
 * Plays a success or failure sound from raw resources, using a new MediaPlayer for each call, and
 * vibrates the device. ChangeStatusBar does nothing.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Infra.Common.Services;
using System;
using Xamarin.Forms;
using Resource = Infra.Common.Droid.Resource;
using Vibrator = Android.OS.Vibrator;

[assembly: Xamarin.Forms.Dependency(typeof(Infra.Common.Droid.Services.SoundService))]
namespace Infra.Common.Droid.Services
{
    public class SoundService : ISoundService
    {
        public void ChangeStatusBar()
        {
        }
        public void PlaySound(bool isSuccess)
        {
            MediaPlayer soundPlayer = null;
            try
            {
                if (isSuccess)
                {
                    soundPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.sound_success);
                }
                else
                {
                    soundPlayer = MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.sound_wrong);
                }
                // Any exception in this block is swallowed, including the one raised when
                // MediaPlayer.Create returns null, so a failed sound produces neither output nor
                // an error.
                soundPlayer.SetVolume(100f, 100f);
                // The player is released once the sound has played.
                soundPlayer.Completion += (s, e) => ((MediaPlayer)s).Release();
                soundPlayer.Start();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Vibrates for 1000 milliseconds whatever isSuccess is, using the single-duration Vibrate
        /// overload.
        /// </summary>
        [Obsolete]
        public void PlayVibrator(bool isSuccess)
        {
            var vibrator = (Vibrator)Android.App.Application.Context.GetSystemService(Context.VibratorService);
            vibrator.Vibrate(1000);
        }
    }
}
