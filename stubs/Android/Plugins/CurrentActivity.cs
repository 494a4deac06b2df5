// Stand-in for Plugin.CurrentActivity (Android), written for this app from its callers: the activity on screen.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public sealed class CurrentActivityImplementation
    {
        internal CurrentActivityImplementation()
        {
        }

        public Activity Activity { get; private set; }

        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}
