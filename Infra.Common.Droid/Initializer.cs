/*
 * Sets up Android support from one activity: InitService stores it, hands it to Xamarin.Essentials
 * and the current-activity plugin, then registers Android service implementations with the
 * Xamarin.Forms DependencyService so shared code can resolve them.
 */
using Android.App;
using Android.OS;

using Plugin.CurrentActivity;

using Xamarin.Essentials;
using Xamarin.Forms;
using Infra.Common.Droid.Services;
using Infra.Common.Services;
using Prism.Ioc;

namespace Infra.Common.Droid
{
    public static class Initializer
    {
        /// <summary>
        /// The main activity InitService was given.
        /// </summary>
        public static Activity CurrentContext { get; private set; }

        /// <summary>
        /// Run this before shared code asks DependencyService for these services, since this is
        /// where they are registered.
        /// </summary>
        public static void InitService(Activity activity, Bundle bundle)
        {
            CurrentContext = activity;
            // Xamarin.Essentials needs the activity and bundle before its platform APIs work.
            Platform.Init(activity,bundle);
            CrossCurrentActivity.Current.Init(activity, bundle);

            //register specific services
            DependencyService.Register<Infra.Common.Droid.Services.AssemblyInfoService>();
            DependencyService.Register<Infra.Common.Droid.Services.AndroidDownloader>();
            DependencyService.Register<AndroidForceKeyboardDismissalService>();
            DependencyService.Register<KeyboardService>();
            DependencyService.Register<SoundService>();
            DependencyService.Register<BarCodeService>();
            DependencyService.Register<Infra.Common.Droid.Services.ChecksumVerifier>();
            
        }

        /// <summary>
        /// Adds nothing to the Prism container; the services above are reachable only through
        /// DependencyService.
        /// </summary>
        public static void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }


    }
}
