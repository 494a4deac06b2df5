using Android.App;
using Infra.PhotoCamera.Services;
using Infra.PhotoCamera.ViewModels;
using Infra.PhotoCamera.Views;
using Prism.Ioc;
using Xamarin.Forms;

namespace Infra.PhotoCamera.Droid
{
    /// <summary>
    /// Android start-up of the photo services: the camera page and the gallery work through the
    /// main activity (an ICameraActivity), the photos are shrunk for upload here.
    /// </summary>
    public static class Initializer
    {
        public static Activity CurrentActivity { get; private set; }

        public static void InitService(Activity activity)
        {
            CurrentActivity = activity;
            DependencyService.Register<ImageService>();
            DependencyService.Register<HEIC2JPEGConverter>();
        }

        public static void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IMediaPickerService, MediaPickerService>();
            containerRegistry.RegisterSingleton<IMediaService, MediaService>();
            containerRegistry.RegisterForNavigation<CameraPage, CameraPageViewModel>("CameraPage");
            containerRegistry.RegisterForNavigation<SelectMediaFile, SelectMediaFileViewModel>("SelectMediaFile");
        }
    }
}
