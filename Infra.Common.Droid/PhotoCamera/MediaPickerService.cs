using Android.App;
using Android.Content;
using Infra.PhotoCamera.Helpers;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// The gallery pick: the device's gallery is started for a result, which the main activity hands on through
    /// ICameraActivity.OnActivityResultEvent. The photos picked are copied into the app's cache folder.
    /// </summary>
    public class MediaPickerService : IMediaPickerService
    {
        public const int PickImageRequestCode = 9001;

        private readonly List<string> _copies = new List<string>();
        private TaskCompletionSource<IList<MediaFile>> _pickTask;

        public event EventHandler<MediaFile> OnMediaPicked;
        public event EventHandler<IList<MediaFile>> OnMediaPickedCompleted;

        /// <summary>
        /// The photos picked (several when the gallery allows), or null when the user leaves the gallery without any.
        /// </summary>
        public Task<IList<MediaFile>> PickPhotosAsync()
        {
            Activity activity = Initializer.CurrentActivity;
            _pickTask = new TaskCompletionSource<IList<MediaFile>>(TaskCreationOptions.RunContinuationsAsynchronously);
            ((ICameraActivity)activity).OnActivityResultEvent += OnActivityResult;
            Intent intent = new Intent(Intent.ActionGetContent);
            intent.SetType("image/*");
            intent.PutExtra(Intent.ExtraAllowMultiple, true);
            activity.StartActivityForResult(intent, PickImageRequestCode);
            return _pickTask.Task;
        }

        private void OnActivityResult(object sender, ActivityResultEventArgument e)
        {
            if (e.RequestCode != PickImageRequestCode)
                return;
            ((ICameraActivity)sender).OnActivityResultEvent -= OnActivityResult;
            List<MediaFile> files = null;
            if (e.ResultCode == Result.Ok && e.Data != null)
            {
                files = new List<MediaFile>();
                if (e.Data.ClipData != null)
                {
                    for (int i = 0; i < e.Data.ClipData.ItemCount; i++)
                        files.Add(Copy((Activity)sender, e.Data.ClipData.GetItemAt(i).Uri));
                }
                else if (e.Data.Data != null)
                {
                    files.Add(Copy((Activity)sender, e.Data.Data));
                }
            }
            OnMediaPickedCompleted?.Invoke(this, files);
            _pickTask.TrySetResult(files);
        }

        /// <summary>
        /// The picked content copied into the cache folder (the app's temporary folder) under its own name.
        /// </summary>
        private MediaFile Copy(Activity activity, Android.Net.Uri uri)
        {
            string path = MediaFileHelper.GetUniquePath(Path.GetTempPath(), uri.LastPathSegment);
            using (Stream source = activity.ContentResolver.OpenInputStream(uri))
            using (FileStream target = File.Create(path))
            {
                source.CopyTo(target);
            }
            _copies.Add(path);
            var file = new MediaFile(path);
            OnMediaPicked?.Invoke(this, file);
            return file;
        }

        /// <summary>
        /// Deletes the copies of the photos picked so far.
        /// </summary>
        public void Clean()
        {
            foreach (string path in _copies)
                File.Delete(path);
            _copies.Clear();
        }
    }
}
