// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Forms), written for this app from its callers.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);

        /// <summary>Installs the headless platform (once; later calls only keep the new context).</summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            HeadlessPlatform.Install();
        }
    }
}
