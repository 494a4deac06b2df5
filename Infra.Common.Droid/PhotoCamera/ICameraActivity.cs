using Android.App;
using Android.Content;
using System;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// An activity that hands on the results of the activities it started, e.g. the gallery.
    /// </summary>
    public interface ICameraActivity
    {
        event EventHandler<ActivityResultEventArgument> OnActivityResultEvent;
    }

    public class ActivityResultEventArgument : EventArgs
    {
        public int RequestCode { get; set; }
        public Result ResultCode { get; set; }
        public Intent Data { get; set; }
    }
}
