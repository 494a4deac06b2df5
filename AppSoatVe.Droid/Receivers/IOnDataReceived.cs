using Android.Content;

namespace SoatVe.Droid.Receivers
{
    /// <summary>
    /// Gets the broadcasts an InternalReceiver receives.
    /// </summary>
    public interface IOnDataReceived
    {
        void OnReceive(Context context, Intent intent);
    }
}
