/*
 * Contract for platform downloaders: saving files by URL, reporting completion and progress
 * through events, saving images to the album, checking for a file, and installing an update file.
 */
using System;
using System.Threading.Tasks;
namespace Infra.Common.Form.Services
{
    public interface IDownloader
    {
        void DownloadFile(string url, string folder, string fileName);
        event EventHandler<FileDownloadEventArgs> OnFileDownloaded;

        event EventHandler<FileDownloadProgressEventArgs> OnFileDownloadedProgress;
        void DownloadImageToAlbum(string url);
        void DownLoadFile(string appURI, string filename);
        Task InstallUpdateFile(string filename);
        bool CheckExistsFile(string fileName);
    }
}
