/*
 * Returns a stream for an image path; MediaFile calls it for .heic files.
 */
using System.IO;

namespace Infra.PhotoCamera.Services
{
   
    public interface IHEIC2JPEGConverter
    { 
        Stream getStream(string Path);
    }
}
