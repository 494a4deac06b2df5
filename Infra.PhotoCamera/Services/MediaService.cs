/*
 * Gets photos for callers after checking permissions. The camera path asks for camera and storage
 * permission, navigates to CameraPage and waits on a TaskCompletionSource that the page completes
 * with the captured files. When there is more than one file, it opens the SelectMediaFile modal,
 * and an empty choice there sends the user back to capture again. The gallery path asks for
 * storage permission and hands off to the injected IMediaPickerService. Both paths return null
 * when permission is denied or the user backs out.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Infra.PhotoCamera.Views;

using Infra.Common.Helpers;
using Xamarin.Forms;
using Infra.Common.ViewModels;
using Prism.Navigation;

namespace Infra.PhotoCamera.Services
{
    public class MediaService : IMediaService
    {
        /// <summary>
        /// Picker that PickPhotoGalleryAsync hands off to once storage permission is granted.
        /// </summary>
        IMediaPickerService _galleryService;

        public MediaService(IMediaPickerService galleryService)
        {
            _galleryService = galleryService;
        }

        public async Task<IList<MediaFile>> TakePhotoCameraAsync(CancellationToken token = default(CancellationToken))
        {
            // Both statuses are read before any request is made. Each one is requested on its own
            // only if it is not already granted, and the request result replaces the checked
            // status.
            var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

            if (cameraStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });
                cameraStatus = results[Permission.Camera];
            }

            if (storageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                storageStatus = results[Permission.Storage];
            }

            // Any status other than Granted for either permission skips navigation and returns
            // null.
            if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
            {
                await Settings.NavigationService.NavigateAsync("CameraPage");
                List<MediaFile> ret;
                while (true)
                {

                    // A TaskCompletionSource completes only once, so a fresh one is published
                    // before each wait. CameraPage completes it, and a retake after an empty
                    // selection needs a new one.
                    CameraPage.CaptureImageTask = new TaskCompletionSource<List<MediaFile>>();
                    ret = await CameraPage.CaptureImageTask.Task;

                    // A null or empty capture list ends the call with null. The camera page is
                    // popped here only when CameraPage.IsBack is false.
                    if (ret == null)
                    {
                        if (!CameraPage.IsBack)
                        {
                            await Settings.NavigationService.GoBackAsync();
                        }
                        return null ;
                    }
                    else if (ret.Count == 0)
                    {
                        if (!CameraPage.IsBack)
                        {
                            await Settings.NavigationService.GoBackAsync();
                        }
                        return null;
                    }
                    else
                    {
                        // A single photo is returned directly, with no selection step.
                        if (ret.Count == 1)
                        {
                            await Settings.NavigationService.GoBackAsync();
                            return ret;
                        }
                        else
                        {
                            NavigationParameters navigationParameters = new NavigationParameters();
                            navigationParameters.Add("ListMediaFile", ret);
                            // The modal gets all captured files under the ListMediaFile key and
                            // returns the chosen list, or null when cancelled.
                            ret = (List<MediaFile>)await BaseViewModel.NavigationModalAsync("SelectMediaFile", navigationParameters, true);
                            await Task.Delay(250);
                            // A null result from the modal pops the camera page and returns null,
                            // and a non-empty list is returned. An empty list matches neither
                            // branch, so the loop waits for a new capture on the camera page,
                            // which is still open.
                            if (ret == null)
                            {
                                await Settings.NavigationService.GoBackAsync();
                                return null;
                            }
                            else if (ret.Count > 0)
                            {
                                await Settings.NavigationService.GoBackAsync();
                                return ret;
                            }

                        }
                    }

                }
                
            }
            else
            {
                return null;
            }
        }

        public async Task<IList<MediaFile>> PickPhotoGalleryAsync(CancellationToken token = default(CancellationToken))
        {
            // Only storage permission is needed here; a denied request returns null without
            // opening the picker.
            var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (storageStatus != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                storageStatus = results[Permission.Storage];
            }
            if (storageStatus == PermissionStatus.Granted)
            {
                return await _galleryService.PickPhotosAsync();

            }
            else
            {
                return null;
            }
        }
    }
}
