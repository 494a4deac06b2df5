using Android.App;
using Application = Xamarin.Forms.Application;
using Android.Content;
using AppSoatVe.Common.Events;
using AppSoatVe.Common.Helpers;
using AppSoatVe.Common.ViewModels;
using AppSoatVe.Server;
using ImageMagick;
using Infra.Common.Config;
using Infra.Common.Events;
using Infra.Common.Helpers;
using Infra.PhotoCamera.Droid;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Services;
using Infra.PhotoCamera.Views;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Ioc;
using Prism.Navigation;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// Photos of a passenger's papers on the ticket detail (ChiTietVe, "Chụp ảnh"): taken by the device's camera app or
    /// picked in its gallery (the host's entry points), uploaded to the server's file store and kept in the check.
    /// </summary>
    public class PhotoTests
    {
        private const long TicketId = 71000140;

        /// <summary>
        /// What the photo services need of the main activity: it hands on its results, as MainActivity does.
        /// </summary>
        private sealed class CameraActivity : Activity, ICameraActivity
        {
            public event EventHandler<ActivityResultEventArgument> OnActivityResultEvent;

            protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
                => OnActivityResultEvent?.Invoke(this, new ActivityResultEventArgument { RequestCode = requestCode, ResultCode = resultCode, Data = data });
        }

        /// <summary>
        /// The detail page's navigation: the camera page is shown over the screen and Back closes it; the other
        /// navigations are recorded.
        /// </summary>
        private sealed class CameraNavigation : INavigationService, INavigationResult
        {
            private readonly INavigationService _others;

            public CameraNavigation(INavigationService others)
            {
                _others = others;
            }

            public bool Success => true;
            public Exception Exception => null;

            public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

            public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
            {
                if (name != "CameraPage")
                    return await _others.NavigateAsync(name, parameters);
                await Application.Current.NavigationProxy.PushModalAsync(new CameraPage());
                return this;
            }

            public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

            public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
            {
                if (!(Application.Current.NavigationProxy.ModalStack.LastOrDefault() is CameraPage))
                    return await _others.GoBackAsync(parameters);
                await Application.Current.NavigationProxy.PopModalAsync();
                return this;
            }
        }

        /// <summary>
        /// NA1's ticket on its detail page (which becomes Settings.NavigationService, as a page shown does) over a
        /// signed-in session, with the photo services as MainActivity sets them up and the app's package and
        /// FileProvider installed; Dispose gives back what it replaced.
        /// </summary>
        private sealed class PhotoScreen : IDisposable
        {
            private readonly Activity _activity = Initializer.CurrentActivity;
            private readonly INavigationService _navigation = Settings.NavigationService;
            private readonly string _packageName = AndroidDevice.PackageName;

            public SoatVeScreen Screen { get; } = new SoatVeScreen();
            public ChiTietVeViewModel Detail { get; }
            public IMediaService Media { get; }

            public PhotoScreen()
            {
                Initializer.InitService(new CameraActivity());
                Initializer.RegisterTypes((IContainerRegistry)Screen.App.Container);
                ((IContainerRegistry)Screen.App.Container).RegisterInstance<INavigationService>(new CameraNavigation(Screen.Navigation));
                AndroidDevice.PackageName = "vn.appsoatve";
                var paths = Path.Combine(Path.GetTempPath(), "file_paths-" + Guid.NewGuid().ToString("N") + ".xml");
                File.WriteAllText(paths, "<paths><external-path name=\"external_files\" path=\".\" /></paths>");
                AndroidDevice.Providers["vn.appsoatve.fileprovider"] = paths;
                Media = Screen.App.Container.Resolve<IMediaService>();
                Detail = Screen.App.Container.Resolve<ChiTietVeViewModel>();
                Detail.OnNavigatedTo(new NavigationParameters { { KnownInternalParameters.NavigationMode, NavigationMode.New },
                    { "ve", ServerState.Load().Tickets.Single(x => x.TicketId == TicketId) } });
            }

            /// <summary>
            /// Taps "Chụp ảnh" and answers its sheet; the camera or gallery then opens.
            /// </summary>
            public async Task ChupAnh(string choice)
            {
                await HeadlessScreen.RunOnUiAsync(() => SoatVeScreen.Tap(Detail.ChupAnhCommand));
                await SoatVeScreen.Answer(choice);
            }

            public Task<string> Uploaded() => Until(() => Detail.Img.StartsWith(Screen.App.Server.Url) ? Detail.Img : null, "the upload");

            public void Dispose()
            {
                HeadlessScreen.BackInOtherApp();
                Detail.Destroy();
                Initializer.InitService(_activity);
                Settings.NavigationService = _navigation;
                AndroidDevice.Providers.Remove("vn.appsoatve.fileprovider");
                AndroidDevice.PackageName = _packageName;
                Screen.Dispose();
            }
        }

        private static async Task<T> Until<T>(Func<T> value, string what) where T : class
        {
            T found = null;
            await SoatVeScreen.Until(() => (found = value()) != null, what);
            return found;
        }

        private static Task OtherApp() => Until(() => HeadlessScreen.OtherApp, "the other app");

        /// <summary>
        /// A PNG photo of width x height pixels.
        /// </summary>
        private static string Png(uint width = 40, uint height = 30)
        {
            var file = Path.Combine(Path.GetTempPath(), "photo-" + Guid.NewGuid().ToString("N") + ".png");
            using (var image = new MagickImage(MagickColors.SteelBlue, width, height))
                image.Write(file, MagickFormat.Png);
            return file;
        }

        [Fact]
        public async Task PhotoPickedInTheGallery_IsUploaded_AndItsLinkKeptInTheConfirmedCheck()
        {
            using var photos = new PhotoScreen();
            var png = Png();
            await photos.ChupAnh("Chọn ảnh đã chụp");
            await OtherApp();
            Assert.True(HeadlessScreen.PickFromGallery(png));
            var link = await photos.Uploaded();
            Assert.Equal(File.ReadAllBytes(png), await new HttpClient().GetByteArrayAsync(link));

            var confirmed = photos.Screen.App.Next<FinishLogListLichSuSoatVeEvent, BackGrndMsg>();
            await HeadlessScreen.RunOnUiAsync(() => SoatVeScreen.Tap(photos.Detail.XacNhanSoatVeCommand));
            await confirmed;
            Assert.Equal(link, photos.Screen.App.Data.getListLichSuSoatVeChuaUpload().Single(x => x.TicketId == TicketId).PictureUrl);
        }

        [Fact]
        public async Task PhotoTakenWithTheCamera_IsUploaded_AndShownInDetailImage()
        {
            using var photos = new PhotoScreen();
            await photos.ChupAnh("Chụp ảnh mới");
            await OtherApp();
            Assert.IsType<CameraPage>(HeadlessScreen.CurrentPage);
            Assert.True(HeadlessScreen.TakePhoto(Png()));
            var link = await photos.Uploaded();
            Assert.IsNotType<CameraPage>(HeadlessScreen.CurrentPage);

            await photos.ChupAnh("Xem ảnh đã chụp (1 ảnh)");
            var (name, parameters) = await photos.Screen.Navigated();
            Assert.Equal("DetailImage", name);
            var viewer = photos.Screen.App.Container.Resolve<DetailImageViewModel>();
            ((NavigationParameters)parameters).Add(KnownInternalParameters.NavigationMode, NavigationMode.New);
            viewer.OnNavigatedTo(parameters);
            Assert.Equal(new[] { link }, viewer.DSHinhAnh);
            Assert.Equal("1/1", viewer.ViTriText);
        }

        [Fact]
        public async Task LargePhoto_IsShrunkToFitForUpload()
        {
            using var photos = new PhotoScreen();
            var link = await MediaHelper.UploadImageAsyncNewV2(Configuration.MaCT_UploadFile, Configuration.ApiKeyUploadFile, new MediaFile(Png(2000, 1000)));
            var uploaded = new MagickImageInfo(await new HttpClient().GetByteArrayAsync(link));
            Assert.Equal((ImageService.MaxSize, ImageService.MaxSize / 2), ((int)uploaded.Width, (int)uploaded.Height));
        }

        [Fact]
        public async Task RefusedStoragePermission_OpensNoGallery()
        {
            using var photos = new PhotoScreen();
            CrossPermissions.Revoke(Permission.Storage);
            CrossPermissions.UserGrants = false;
            try
            {
                Assert.Null(await HeadlessScreen.RunOnUiAsync(() => photos.Media.PickPhotoGaleryAsync()));
                Assert.Null(HeadlessScreen.OtherApp);
            }
            finally
            {
                CrossPermissions.UserGrants = true;
            }
        }

        [Fact]
        public async Task LeavingTheGalleryWithoutAPick_GivesNoPhoto()
        {
            using var photos = new PhotoScreen();
            var picked = HeadlessScreen.RunOnUiAsync(() => photos.Media.PickPhotoGaleryAsync());
            await OtherApp();
            Assert.True(HeadlessScreen.BackInOtherApp());
            Assert.Null(await picked);
        }

        [Fact]
        public async Task LeavingTheCameraWithoutAPhoto_ClosesTheCameraPage()
        {
            using var photos = new PhotoScreen();
            var taken = HeadlessScreen.RunOnUiAsync(() => photos.Media.TakePhotoCameraAsync());
            await OtherApp();
            Assert.True(HeadlessScreen.BackInOtherApp());
            Assert.Null(await taken);
            await SoatVeScreen.Until(() => !(HeadlessScreen.CurrentPage is CameraPage), "the camera page to close");
        }
    }
}
