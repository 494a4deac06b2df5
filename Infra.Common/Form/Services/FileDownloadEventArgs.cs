using System;

namespace Infra.Common.Form.Services
{
    /// <summary>
    /// End of a download; FileSaved tells whether the file was written.
    /// </summary>
    public class FileDownloadEventArgs : EventArgs
    {
        public bool FileSaved { get; }

        public FileDownloadEventArgs(bool fileSaved, string filePath, string fileName)
        {
            FileSaved = fileSaved;
        }
    }

    public class FileDownloadProgressEventArgs : EventArgs
    {
        public FileDownloadProgressEventArgs(string fileName, int percent, long bytesReceived, long totalBytes)
        {
        }
    }
}
