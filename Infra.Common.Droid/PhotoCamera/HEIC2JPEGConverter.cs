using ImageMagick;
using Infra.PhotoCamera.Services;
using System.IO;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// Opens a HEIC photo (as some phones save them) as a JPEG stream.
    /// </summary>
    public class HEIC2JPEGConverter : IHEIC2JPEGConverter
    {
        public Stream getStream(string Path)
        {
            using (var image = new MagickImage(Path))
            {
                image.Format = MagickFormat.Jpeg;
                var jpeg = new MemoryStream();
                image.Write(jpeg);
                jpeg.Position = 0;
                return jpeg;
            }
        }
    }
}
