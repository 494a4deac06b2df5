/*
 * Uploads the validation history entries that have not yet been uploaded, as an IntentService, and
 * reports the upload state through the shared config data. Each request first checks the stored
 * UploadingStatus and stops if it already reads Fetching. Otherwise it sets Fetching and
 * broadcasts, blocks on LogLichSuSoatVeAsync when there is data, and finally sets None and
 * broadcasts again. The broadcast carries no extras, so listeners read UploadingStatus from the
 * config.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AppSoatVe.Common.Dto;
using AppSoatVe.Common.Models;
using AppSoatVe.Common.Services;
using Xamarin.Forms;
using Prism.Ioc;

namespace SoatVe.Droid.Receivers
{
    [Service]
    [IntentFilter(new[] { "vn.pelrovio.staffterminal.UploadValidationLogService" })]
    public class UploadValidationLogService : IntentService
    {
        // Android creates services itself, so they take the app's services from its container.
        private ICommonDataService _commonDataService = AppSoatVe.App.Current.Container.Resolve<ICommonDataService>();
        private ICommonService _commonService = AppSoatVe.App.Current.Container.Resolve<ICommonService>();

        protected override void OnHandleIntent(Intent intent)
        {
            // IntentService handles intents one at a time on a worker thread, and this guard ends
            // a request early while the shared status still reads Fetching.
            if (_commonDataService.GetConfigData().UploadingStatus  == UploadValidationLogsStatus.Fetching)
                return;
            Broadcast(UploadValidationLogsStatus.Fetching);
            UploadData();
        }

        private void UploadData()
        {
            try
            {
                // ToList runs the query once, so Any and the upload work on the same snapshot.
                var data = _commonDataService.getListLichSuSoatVeChuaUpload().ToList();
                if (data.Any())
                {
                    _commonService.LogLichSuSoatVeAsync(new UploadValidationLogsInput()
                    {
                        Data = data.ToList()
                    }, true).Wait();
                }
               Broadcast(UploadValidationLogsStatus.None);
            }
            catch (Exception)
            {
                // Any failure, including one thrown through Wait, still resets the status to None,
                // so later requests are not stopped by the guard.
                Broadcast(UploadValidationLogsStatus.None);
            }
        }

        private void Broadcast(UploadValidationLogsStatus status)
        {
            _commonDataService.GetConfigData().UploadingStatus = status;
            var intent = new Intent("vn.pelrovio.action.UPLOAD_VALIDATION_LOGS_STATE_CHANGED");
            // The status is stored before the broadcast, so receivers read the new value; the null
            // permission means any receiver may get it.
            SendOrderedBroadcast(intent, null);
        }

        private void ShowToast(int resourceId)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                Toast.MakeText(this, resourceId, ToastLength.Short).Show();
            });
        }
    }

}
