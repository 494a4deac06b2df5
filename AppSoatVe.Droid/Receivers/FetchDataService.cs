/*
 * Runs a data load as an IntentService and reports its progress to the rest of the app. Each
 * intent registers a receiver for a cancel action and marks the shared config data as fetching. It
 * then blocks until NapDuLieusAsync finishes, marks fetching as ended and unregisters the
 * receiver. Progress travels through the config object held by ICommonDataService: each broadcast
 * intent carries no extras, so listeners must read the config after receiving it. InternalReceiver
 * forwards the cancel broadcast to this service through IOnDataReceived.
 */
using System;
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
    [IntentFilter(new[] { "vn.pelrovio.staffterminal.FetchDataService" })]
    public class FetchDataService : IntentService, IOnDataReceived
    {
        // Android creates services itself, so they take the app's services from its container.
        private ICommonDataService _commonDataService = AppSoatVe.App.Current.Container.Resolve<ICommonDataService>();
        // These initializers run when Android constructs the service, so App.Current and its
        // container must already exist.
        private ICommonService _commonService = AppSoatVe.App.Current.Container.Resolve<ICommonService>();

        private BroadcastReceiver receiver;

        private static bool isCanceled;
        private Handler handler;

        protected override void OnHandleIntent(Intent intent)
        {

            var filter = new IntentFilter("vn.pelrovio.action.DATA_CANCEL_DATA_UPDATE");
            receiver = new InternalReceiver(this);
            RegisterReceiver(receiver, filter);
            // The stored LastFetched and FetchingStatus are passed back in, so only IsFetching
            // changes, plus LastFetched when it was null.
            Broadcast(_commonDataService.GetConfigData().LastFetched, _commonDataService.GetConfigData().FetchingStatus, true);

            // The service stops when this returns, so the load is waited for here.
            FetchData().Wait();
            Broadcast(_commonDataService.GetConfigData().LastFetched, _commonDataService.GetConfigData().FetchingStatus, false);
            UnregisterReceiver(receiver);
        }

        private async System.Threading.Tasks.Task FetchData()
        {
            await _commonService.NapDuLieusAsync();
        }

        public void OnReceive(Context context, Intent intent)
        {
            // The flag is static, so a cancel received by any instance sets it for all of them.
            isCanceled = true;
        }

        // Writes the values into the shared config before sending, so a receiver that reads the
        // config sees the new state; a null fetchDate becomes the current local time.
        private void Broadcast(DateTime? fetchDate, DataFetchingStatus status, bool isFetchingData)
        {
            var intent = new Intent("vn.pelrovio.action.DATA_UPDATED");
            _commonDataService.GetConfigData().FetchingStatus = status;
            _commonDataService.GetConfigData().LastFetched = fetchDate ?? DateTime.Now;
            _commonDataService.GetConfigData().IsFetching = isFetchingData;
            SendBroadcast(intent);
        }

        // Stores the count in the config, then sends a separate action that tells listeners to
        // read it.
        private void BroadcastYeuCau(int num)
        {
            var intent = new Intent("vn.pelrovio.action.YEU_CAU_MOI");
            _commonDataService.GetConfigData().Yeucaumoi = num;
            SendBroadcast(intent);
        }
        private void ShowToast(int resourceId)
        {
            // OnHandleIntent runs on a worker thread, so the toast is posted to the main looper.
            handler = new Handler(Looper.MainLooper);
            handler.Post(() =>
            {
                Android.Widget.Toast.MakeText(this, resourceId, ToastLength.Short).Show();
            });
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            handler = null;
        }
    }

    /// <summary>
    /// A small BroadcastReceiver adapter, so the service can take broadcasts without deriving from
    /// BroadcastReceiver itself.
    /// </summary>
    public class InternalReceiver : BroadcastReceiver
    {
        private readonly IOnDataReceived _dataReceived;

        public InternalReceiver(IOnDataReceived dataReceived)
        {
            this._dataReceived = dataReceived;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            _dataReceived.OnReceive(context, intent);
        }
    }
}
