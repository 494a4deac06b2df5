using ImageMagick;
using Infra.PhotoCamera.Services;
using System.IO;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// Shrinks a photo for upload: one larger than MaxSize pixels on a side is scaled down to fit, in its own format;
    /// a smaller one is sent as it is.
    /// </summary>
    public class ImageService : IImageService
    {
        public const int MaxSize = 1280;

        public Stream ResizeImage(Stream imageData, string path)
        {
            var original = new MemoryStream();
            using (imageData)
            {
                imageData.CopyTo(original);
            }
            original.Position = 0;
            var info = new MagickImageInfo(original);
            original.Position = 0;
            if (info.Width <= MaxSize && info.Height <= MaxSize)
                return original;
            using (var image = new MagickImage(original))
            {
                image.Resize(new MagickGeometry(MaxSize, MaxSize));
                var resized = new MemoryStream();
                image.Write(resized);
                resized.Position = 0;
                return resized;
            }
        }
    }
}
