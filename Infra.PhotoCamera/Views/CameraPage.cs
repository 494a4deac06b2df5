/*
 * Full-screen black camera page whose static handlers complete one shared awaited task, either
 * with the captured photos or with null when the user leaves.
 */
using Infra.PhotoCamera.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Infra.PhotoCamera.Views
{
    public class CameraPage : ContentPage
    {
        /// <summary>
        /// Shared static state, so one capture is awaited at a time; TrySetResult ignores any
        /// completion after the first.
        /// </summary>
        public static TaskCompletionSource<List<MediaFile>> CaptureImageTask;
        public static bool IsBack;

        public CameraPage()
        {
            SetValue(Xamarin.Forms.NavigationPage.HasNavigationBarProperty, false);
            BackgroundColor = Color.Black;
            On<iOS>().SetUseSafeArea(true);
        }

        public static void OnPhotoCaptured(object sender, List<MediaFile> e)
        {
            CaptureImageTask?.TrySetResult(e);
        }

        public static void OnBackButtonPressed()
        {
            // Both exits yield null, so only this flag tells back apart from close.
            IsBack = true;
            CaptureImageTask?.TrySetResult(null);
        }

        public static void OnCloseButtonPressed()
        {
            CaptureImageTask?.TrySetResult(null);
        }
    }
}
