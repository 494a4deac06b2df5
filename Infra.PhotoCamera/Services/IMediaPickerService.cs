/*
 * Gallery picker used by MediaService.PickPhotoGalleryAsync, which returns whatever
 * PickPhotosAsync yields.
 */
using System.Threading.Tasks;
using Infra.PhotoCamera.Models;
using System.Collections.Generic;
using System;

namespace Infra.PhotoCamera.Services
{
    public interface IMediaPickerService
    {
        event EventHandler<MediaFile> OnMediaPicked;
        event EventHandler<IList<MediaFile>> OnMediaPickedCompleted;
        Task<IList<MediaFile>> PickPhotosAsync();

        void Clean();
    }
}
