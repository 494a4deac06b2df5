/*
 * Resizes an image stream; MediaFile passes the source stream and its path.
 */
using System.IO;

namespace Infra.PhotoCamera.Services
{
   
    public interface IImageService
    { 
        System.IO.Stream ResizeImage(Stream imageData, string path);
    }
}
