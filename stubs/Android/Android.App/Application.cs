// Stand-in for Android (Android.App.Application), written for this app from its callers.
using Android.Content;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        internal Application()
        {
        }

        /// <summary>The application's context; the host makes it when it installs the app.</summary>
        public static Context Context { get; internal set; }
    }
}
