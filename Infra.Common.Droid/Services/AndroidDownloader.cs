/*
 * Downloads files from URLs onto external storage with a WebClient and reports through two events:
 * progress as bytes arrive, and one completion event carrying a success flag. DownloadFile and
 * DownloadImageToAlbum create the target folder, start an asynchronous download and raise
 * OnFileDownloaded when it ends, or at once if setting up throws. DownLoadFile installs a package
 * file that already exists in the Downloads folder. Otherwise it downloads the file and hooks a
 * one-shot handler on OnFileDownloaded, which passes the result to FinishDownLoadFile, which then
 * calls InstallUpdateFile. OnFileDownloaded is shared by all these methods, so any subscriber
 * receives the completions of each of them.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Infra.Common.Form.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Environment = Android.OS.Environment;

namespace Infra.Common.Droid.Services
{
    public class AndroidDownloader : IDownloader
    {
        public event EventHandler<FileDownloadEventArgs> OnFileDownloaded;

        public event EventHandler<FileDownloadProgressEventArgs> OnFileDownloadedProgress;

        public void DownloadFile(string url, string folder, string filename)
        {
            // The folder sits under the external storage root. CreateDirectory leaves an existing
            // folder alone, and it runs outside the try, so a failure here reaches the caller
            // instead of raising OnFileDownloaded.
            var directoryPath = Path.Combine(Environment.ExternalStorageDirectory.AbsolutePath, folder);
            Directory.CreateDirectory(directoryPath);

            try
            {
                var webClient = new WebClient();
                var pathToNewFile = Path.Combine(directoryPath, filename);

                webClient.DownloadProgressChanged += (s, e) =>
                {
                    OnFileDownloadedProgress?.Invoke(this,
                        new FileDownloadProgressEventArgs(filename, e.ProgressPercentage, e.BytesReceived,
                            e.TotalBytesToReceive));
                };

                webClient.DownloadFileCompleted += (s, e) =>
                {
                    // DownloadFileAsync returns before the transfer ends, so the client can only
                    // be disposed here, once the download has finished or failed.
                    webClient.Dispose();
                    if (e.Error != null)
                    {
                        OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
                    }
                    else
                    {
                        OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(true, pathToNewFile, filename));
                    }
                };

                // A malformed or null url makes the Uri constructor throw before any transfer
                // starts; the catch below then reports failure synchronously, before this method
                // returns.
                webClient.DownloadFileAsync(new Uri(url), pathToNewFile);
            }
            catch (Exception)
            {
                OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
            }
        }
        /// <summary>
        /// Saves under a fixed subfolder of the public DCIM directory. The name is built from the
        /// current local time to the second, so two calls within the same second target the same
        /// path.
        /// </summary>
        public void DownloadImageToAlbum(string url)
        {
            var folder = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDcim)
                             .AbsolutePath + "/kiemsoat";
            var filename = "img_" + DateTime.Now.ToString("ddMMyyyHHmmss") + ".jpg";
            try
            {
                Directory.CreateDirectory(folder);
                var webClient = new WebClient();
                var pathToNewFile = Path.Combine(folder, filename);

                webClient.DownloadProgressChanged += (s, e) =>
                {
                    OnFileDownloadedProgress?.Invoke(this,
                        new FileDownloadProgressEventArgs(filename, e.ProgressPercentage, e.BytesReceived,
                            e.TotalBytesToReceive));
                };

                webClient.DownloadFileCompleted += (s, e) =>
                {
                    webClient.Dispose();
                    if (e.Error != null)
                    {
                        OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
                    }
                    else
                    {
                        OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(true, pathToNewFile, filename));
                    }
                };

                webClient.DownloadFileAsync(new Uri(url), pathToNewFile);
            }
            catch (Exception)
            {
                OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
            }
        }
        /// <summary>
        /// Returns true only when the named file exists in the Downloads folder under the external
        /// storage root and has a non-zero length. Any exception is logged to the console and
        /// yields false.
        /// </summary>
        [Obsolete]
        public bool CheckExistsFile(string fileName)
        {
            try
            {
                var path = Path.Combine(Environment.ExternalStorageDirectory.AbsolutePath,
                    Android.OS.Environment.DirectoryDownloads);
                var myFile = new Java.IO.File(path);
                myFile.Mkdir();
                var file = new Java.IO.File(myFile, fileName);
                var filePath = Path.Combine(path, fileName);
                if (!File.Exists(filePath)) return false;
                var fileInfo = new FileInfo(filePath);

                if (fileInfo != null)
                {
                    if (fileInfo.Length == 0)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Console.WriteLine("ERROR: " + ex.Message + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Asks for storage permissions without waiting for the answer. It then installs an
        /// existing non-empty file straight away, or downloads it first and installs it when the
        /// download succeeds. Because the method is async void, callers cannot await it or observe
        /// its exceptions.
        /// </summary>
        [Obsolete]
        public async void DownLoadFile(string appURI, string filename)
        {
            {
                var destinationPath = string.Empty;
                destinationPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    Android.OS.Environment.DirectoryDownloads);
                var path = Path.Combine(destinationPath, filename);
                var myFile = new Java.IO.File(destinationPath);
                myFile.Mkdir();
                var file = new Java.IO.File(myFile, filename);
                // The request is made only when both write and read permission are missing.
                // Execution continues immediately whatever the user decides.
                if (ContextCompat.CheckSelfPermission(Forms.Context, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted
                        && ContextCompat.CheckSelfPermission(Forms.Context, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                {
                    ActivityCompat.RequestPermissions(Forms.Context.GetActivity(), new string[]
                   {
                        Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.ReadExternalStorage
                   }, 1);
                }
                if (CheckExistsFile(filename))
                {
                    await InstallUpdateFile(filename);
                }
                else
                {
                    try
                    {
                        // Each download installs its own file once: the handler leaves the event when it runs.
                        EventHandler<FileDownloadEventArgs> finished = null;
                        // The variable is declared as null first so that the lambda can refer to
                        // itself when it unsubscribes.
                        finished = (s, e) => { OnFileDownloaded -= finished; FinishDownLoadFile(s, e, filename); };
                        OnFileDownloaded += finished;
                        var client = new WebClient();
                        // Sends a fixed browser-style User-Agent header with the download request.
                        client.Headers["User-Agent"] =
                            "Mozilla/5.0 (Windows; U; MSIE 9.0; Windows NT 9.0; en-US)";
                        client.DownloadFileCompleted += async (s, e) =>
                        {
                            client.Dispose();
                            if (e.Error != null)
                            {
                                OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
                            }
                            else
                            {
                                // The file name is passed in the path position here;
                                // FinishDownLoadFile reads only FileSaved and installs using the
                                // name it captured itself.
                                OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(true, filename, filename));
                            }
                        };
                        client.DownloadFileAsync(new Uri(appURI), path);
                    }
                    catch (Exception)
                    {
                        if(OnFileDownloaded!=null)
                        OnFileDownloaded?.Invoke(this, new FileDownloadEventArgs(false, null, null));
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool and opens the system installer for the named file in the
        /// Downloads folder. The empty catch swallows every exception, so the returned task
        /// completes normally even when nothing was launched.
        /// </summary>
        [Obsolete]
        public Task InstallUpdateFile(string filename)
        {
            return Task.Run(async () =>
            {
                var destinationPath = string.Empty;
                try
                {
                    if (ContextCompat.CheckSelfPermission(Forms.Context, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted
                        && ContextCompat.CheckSelfPermission(Forms.Context, Android.Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                    {
                        ActivityCompat.RequestPermissions(Forms.Context.GetActivity(), new string[]
                       {
                        Android.Manifest.Permission.WriteExternalStorage,
                        Android.Manifest.Permission.ReadExternalStorage
                       }, 1);
                    }

                    destinationPath = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                        Android.OS.Environment.DirectoryDownloads);
                    var myFile = new Java.IO.File(destinationPath);
                    myFile.Mkdir();
                    var file = new Java.IO.File(myFile, filename);
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                    {
                        Intent intent = new Intent(Intent.ActionView);
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                        intent.AddFlags(ActivityFlags.NewTask);
                        intent.SetDataAndType(FileProvider.GetUriForFile(Forms.Context,
                            Application.Context.PackageName + ".fileprovider", file), "application/vnd.android.package-archive");
                        Forms.Context.StartActivity(intent);
                    }
                    else
                    {
                        // Below Android 7, a plain file URI passed with the install-package action
                        // is accepted.
                        Intent intentInstall = new Intent(Intent.ActionInstallPackage);
                        intentInstall.AddFlags(ActivityFlags.GrantReadUriPermission);
                        intentInstall.AddFlags(ActivityFlags.NewTask);
                        intentInstall.SetDataAndType(Android.Net.Uri.FromFile(file), "application/vnd.android.package-archive");
                        Forms.Context.StartActivity(intentInstall);
                    }
                    // Once the installer has been started, the current process is asked to close
                    // its main window.
                    System.Diagnostics.Process.GetCurrentProcess().CloseMainWindow();
                }
                catch (Exception)
                {
                }

            });
        }
        /// <summary>
        /// Installs only when the download reported FileSaved; a failed download ends silently.
        /// </summary>
        [Obsolete]
        async void FinishDownLoadFile(object sender, FileDownloadEventArgs e, string fileName)
        {
            if (e.FileSaved)
            {
                await InstallUpdateFile(fileName);
            }
        }
    }
}
