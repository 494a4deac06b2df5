/*
 * Wraps the path of a picked or captured image and produces a resized stream from it. getStream
 * opens the file directly, or, for a .heic file, asks an IHEIC2JPEGConverter found through the
 * dependency service for the stream. ResizeForUpload passes that stream and the path to an
 * IImageService.
 */
using Infra.PhotoCamera.Services;
using Prism.Services;
using System.IO;

namespace Infra.PhotoCamera.Models
{
    public class MediaFile
    {
        public string Path { get; set; }

        public MediaFile(string path)
        {
            Path = path;
        }
        private Stream getStream()
        {
            // A null or empty Path yields null, and ResizeForUpload then returns null.
            if (!string.IsNullOrEmpty(Path))
            {
                string _extension = System.IO.Path.GetExtension(Path);
                // The extension is matched in any case, so ".heic" is converted too.
                if (string.Equals(_extension, ".HEIC", System.StringComparison.OrdinalIgnoreCase))
                {
                    IDependencyService _ds = new DependencyService();
                    var _IHEIC2JPEGConverter = _ds.Get<IHEIC2JPEGConverter>();
                    // If no converter is registered, the null-conditional operator yields a null
                    // stream.
                    return _IHEIC2JPEGConverter?.getStream(Path);
                }
                else
                {
                    return new FileStream(Path, FileMode.Open, FileAccess.Read);
                }
            }
            return null;
        }

        public Stream ResizeForUpload()
        {
            Stream _stream = getStream();
            Stream str;
            if (_stream != null)
            {
                IDependencyService _ds = new DependencyService();
                var _ImageService = _ds.Get<IImageService>();
                str = _ImageService?.ResizeImage(_stream, Path);
            }
            else
            {
                str = null;
            }
            // The source stream is disposed once ResizeImage returns, whether or not a resizer was
            // found; the caller owns the returned stream.
            _stream?.Dispose();
            return str;
        }
    }
}
