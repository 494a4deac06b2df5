/*
 * Gets photos from the camera or the gallery; MediaService implements both and returns null when
 * permission is denied.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Infra.PhotoCamera.Models;
namespace Infra.PhotoCamera.Services
{
    public interface IMediaService
    {
        Task<IList<MediaFile>> TakePhotoCameraAsync(CancellationToken token = default(CancellationToken)) ;
        Task<IList<MediaFile>> PickPhotoGalleryAsync(CancellationToken token = default(CancellationToken));
    }
}
