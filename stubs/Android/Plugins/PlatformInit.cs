// Stand-ins for the Android start-up calls of Xamarin.Essentials, Rg.Plugins.Popup, ZXing.Net.Mobile, FFImageLoading
// and Plugin.Permissions, written for this app from its callers. On the headless screen there are no renderers to
// register, and no permission request of these libraries waits on the activity's answer (their stand-ins answer at
// once), so these calls have nothing to do beyond keeping the activity.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        internal static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>Popups are modal pages of the headless screen; Back reaches them through the activity.</summary>
    public static class Popup
    {
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    /// <summary>The scanner views are fed by the host's camera (ZXing.Net.Mobile.Forms.DeviceCamera).</summary>
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace FFImageLoading.Forms.Platform
{
    /// <summary>CachedImage is a Forms Image on the headless screen.</summary>
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Plugin.Permissions
{
    public sealed class PermissionsImplementation
    {
        private PermissionsImplementation()
        {
        }

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }
    }
}
