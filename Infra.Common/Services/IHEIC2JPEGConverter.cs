/*
 * Contract that opens a stream for the image at a given path.
 */
using System.IO;

namespace Infra.Common.Services
{
    public interface IHEIC2JPEGConverter
    {
        Stream getStream(string Path);
    }
}
