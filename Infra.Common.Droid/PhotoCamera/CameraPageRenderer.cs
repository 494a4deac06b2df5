using Android.App;
using Android.Content;
using Android.Provider;
using Android.Support.V4.Content;
using Infra.PhotoCamera.Droid;
using Infra.PhotoCamera.Helpers;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CameraPage), typeof(CameraPageRenderer))]

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// The camera page's Android side: while the page is on screen, the device's camera app takes the photo and saves it
    /// in the shared DCIM folder (through the app's FileProvider). The photo goes to CameraPage.OnPhotoCaptured; leaving
    /// the camera app without one closes the page (CameraPage.OnCloseButtonPressed).
    /// </summary>
    public class CameraPageRenderer : PageRenderer
    {
        public const int CaptureImageRequestCode = 9002;

        private Activity _activity;
        private string _photoPath;

        public CameraPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            _activity = Initializer.CurrentActivity;
            string folder = Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDcim).AbsolutePath;
            _photoPath = MediaFileHelper.GetUniquePath(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg");
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            intent.PutExtra(MediaStore.ExtraOutput, FileProvider.GetUriForFile(_activity, _activity.PackageName + ".fileprovider", new Java.IO.File(_photoPath)));
            intent.AddFlags(ActivityFlags.GrantWriteUriPermission);
            ((ICameraActivity)_activity).OnActivityResultEvent += OnActivityResult;
            _activity.StartActivityForResult(intent, CaptureImageRequestCode);
        }

        protected override void OnDetachedFromWindow()
        {
            ((ICameraActivity)_activity).OnActivityResultEvent -= OnActivityResult;
            base.OnDetachedFromWindow();
        }

        private void OnActivityResult(object sender, ActivityResultEventArgument e)
        {
            if (e.RequestCode != CaptureImageRequestCode)
                return;
            if (e.ResultCode == Result.Ok)
                CameraPage.OnPhotoCaptured(this, new List<MediaFile> { new MediaFile(_photoPath) });
            else
                CameraPage.OnCloseButtonPressed();
        }
    }
}
