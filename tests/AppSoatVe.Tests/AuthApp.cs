using AppSoatVe.Authentication;
using AppSoatVe.Common;
using AppSoatVe.Common.Services;
using AppSoatVe.Initialization;
using AppSoatVe.Notification;
using AppSoatVe.Server;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.Helpers;
using Infra.Common.Services;
using Infra.PhotoCamera.Models;
using Infra.PhotoCamera.Services;
using Plugin.DeviceInfo;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Navigation;
using Prism.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The app started with no session against a fresh server replacement: Prism registers the
    /// modules as App's catalog lists them, and Login is on screen as App puts it there.
    /// MenuMasterPage and NapDuLieuPage stand for the pages other folders bring.
    /// </summary>
    public sealed class AuthApp : IDisposable
    {
        private sealed class MenuMasterPage : FlyoutPage
        {
            public MenuMasterPage() => Flyout = new ContentPage { Title = "Menu" };
        }

        public sealed class NapDuLieuPage : ContentPage { }

        private sealed class App : PrismApplication
        {
            public App() : base(null) { }

            protected override void RegisterTypes(IContainerRegistry containerRegistry)
            {
                containerRegistry.RegisterInstance<IMediaService>(new Platform());
                containerRegistry.RegisterForNavigation<NavigationPage>();
                containerRegistry.RegisterForNavigation<MenuMasterPage>();
                containerRegistry.RegisterForNavigation<NapDuLieuPage>();
            }

            protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
            {
                moduleCatalog.AddModule<InitAppModule>();
                moduleCatalog.AddModule<CommonModule>();
                moduleCatalog.AddModule<NotificationModule>();
                moduleCatalog.AddModule<AuthenticationModule>();
            }

            protected override void OnInitialized()
            {
                // The fonts and styles of App.xaml that the pages name.
                foreach (var font in new[] { "SanReg", "SanSemiBold", "SanMedBold" })
                    Resources.Add(font, "sans-serif");
                foreach (var style in new[] { "LargeReg", "LargeBold" })
                    Resources.Add(style, new Style(typeof(Label)));
                DBApiAdapterBase.eventAggregator = Container.Resolve<IEventAggregator>();
            }
        }

        /// <summary>
        /// What the Android project gives the app (010's services): the device id of
        /// Plugin.DeviceInfo, a version, the status bar; no camera.
        /// </summary>
        private sealed class Platform : IAssemblyInfoService, ISoundService, IMediaService
        {
            public string GetDeviceID() => CrossDeviceInfo.Current.Id;
            public string GetAssemblyVersion() => "1.0";
            public string GetAppName() => "vn.soatve.tests";
            public void ChangeStatusBar() { }
            public Task<IList<MediaFile>> TakePhotoCameraAsync(CancellationToken token = default) => Task.FromResult<IList<MediaFile>>(null);
            public Task<IList<MediaFile>> PickPhotoGaleryAsync(CancellationToken token = default) => Task.FromResult<IList<MediaFile>>(null);
            public bool isApplicationInTheBackground() => false;
            public string GetAssemblyBuild() => "1";
            public void OpenAppStore(string url) => throw new NotSupportedException();
            public bool IsLatestVersion() => throw new NotSupportedException();
            public void OpenAppSettings() => throw new NotSupportedException();
            public string GetOsVersion() => CrossDeviceInfo.Current.Version;
            public Task<bool> CheckAndRequestStoragePermission() => Task.FromResult(true);
            public Task<bool> CheckAndRequestCameraPermission() => Task.FromResult(true);
            public string GetOutputPath(string path, string ext, long index = 0) => throw new NotSupportedException();
            public string GetUniquePath(string path, string name) => throw new NotSupportedException();
            public void PlaySound(bool isSuccess) { }
            public void PlayVibrator(bool isSuccess) { }
        }

        static AuthApp()
        {
            // The test data folder and the headless Forms platform.
            RuntimeHelpers.RunClassConstructor(typeof(AppSession).TypeHandle);
            DependencyService.RegisterSingleton<IAssemblyInfoService>(new Platform());
            DependencyService.RegisterSingleton<ISoundService>(new Platform());
        }

        private App _app;
        public RunningServer Server { get; private set; }
        public IEventAggregator Events { get; private set; }

        private AuthApp() { }

        /// <summary>
        /// A new process, as far as the app's state goes: empty settings and cache, no renewal.
        /// </summary>
        public static async Task<AuthApp> Start()
        {
            var auth = new AuthApp { Server = ServerReplacement.Start() };
            Configuration.Server = auth.Server.Url;
            DBApiAdapterBase.RenewTokenTask = null;
            Settings.Current = new SettingInfo();
            Settings.NavigationService = null;
            Settings.FinishInitAppTask = new TaskCompletionSource<bool>();
            Settings.FinishClearResourceForLogoutTask = new TaskCompletionSource<bool>();
            auth._app = await HeadlessScreen.RunOnUiAsync(() => new App());
            auth.Events = auth.Resolve<IEventAggregator>();
            var data = auth.Resolve<ICommonDataService>();
            data.ClearCache();
            // Loaded now, before a save timer of an earlier app can write to the emptied cache.
            data.GetConfigData();
            data.getListDoiTuong();
            data.getListLoaiCho();
            data.getListGaHangHoa();
            await auth.Navigate("/Login", new NavigationParameters { { "IsRenewSession", false } });
            return auth;
        }

        public T Resolve<T>() => _app.Container.Resolve<T>();

        /// <summary>
        /// Navigates from the page on screen.
        /// </summary>
        public async Task Navigate(string name, INavigationParameters parameters = null)
        {
            var result = await HeadlessScreen.RunOnUiAsync(() => Resolve<INavigationService>().NavigateAsync(name, parameters));
            if (!result.Success)
                throw result.Exception;
        }

        /// <summary>
        /// The view model of the page on screen.
        /// </summary>
        public T Screen<T>() => (T)HeadlessScreen.CurrentPage.BindingContext;

        public static Task Ui(Action action) => HeadlessScreen.RunOnUiAsync(action);

        /// <summary>
        /// Waits (15 s at most) until the condition holds on the UI thread.
        /// </summary>
        public static async Task Until(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(15);
            while (!await HeadlessScreen.RunOnUiAsync(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("The condition did not hold in time");
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// The newest open alert or action sheet, once there is one.
        /// </summary>
        public static async Task<HeadlessDialog> Dialog()
        {
            await Until(() => HeadlessScreen.Dialogs.Count > 0);
            return HeadlessScreen.Dialogs.Last();
        }

        public Task<T> Next<TEvent, T>() where TEvent : PubSubEvent<T>, new()
        {
            var done = new TaskCompletionSource<T>();
            Events.GetEvent<TEvent>().Subscribe(x => done.TrySetResult(x), ThreadOption.PublisherThread, true);
            return done.Task.WaitAsync(TimeSpan.FromSeconds(15));
        }

        /// <summary>
        /// Signs in on the Login page on screen and waits for the data load page.
        /// </summary>
        public async Task SignIn(string userName = "soatve01", string password = "SoatVe@123")
        {
            var login = Screen<Authentication.ViewModels.LoginViewModel>();
            await Ui(() =>
            {
                login.UserName = userName;
                login.Password = password;
                login.LoginCommand.Tap();
            });
            await Until(() => HeadlessScreen.CurrentPage is NapDuLieuPage);
        }

        public void Dispose()
        {
            // Dialogs a test leaves open would be the next test's.
            foreach (var dialog in HeadlessScreen.Dialogs)
                dialog.Answer(dialog.Cancel ?? dialog.Buttons.Last());
            Server.Dispose();
        }
    }
}

namespace AppSoatVe.Tests
{
    public static class CommandExtensions
    {
        /// <summary>
        /// What a tap on the control bound to the command does.
        /// </summary>
        public static void Tap(this System.Windows.Input.ICommand command) => command.Execute(null);
    }
}
