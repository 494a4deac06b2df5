using AppSoatVe.Common.Events;
using AppSoatVe.Common.Models;
using AppSoatVe.SoatVe;
using AppSoatVe.SoatVe.ViewModels;
using Infra.Common.Events;
using Plugin.Toast;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The ticket-check screens (007) over a signed-in AppSession: view models are resolved as
    /// SoatVeModule registers them and opened as a navigation does; the navigations they start are
    /// recorded, dialogs open on the headless screen and toasts are read as they are shown.
    /// </summary>
    public sealed class SoatVeScreen : IDisposable
    {
        public sealed class RecordingNavigation : INavigationService
        {
            private sealed class Result : INavigationResult
            {
                public bool Success => true;
                public Exception Exception => null;
            }

            public ConcurrentQueue<(string Name, INavigationParameters Parameters)> Done { get; } = new ConcurrentQueue<(string, INavigationParameters)>();

            public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

            public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
            {
                Done.Enqueue((name, parameters));
                return Task.FromResult<INavigationResult>(new Result());
            }

            public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);
            public Task<INavigationResult> GoBackAsync(INavigationParameters parameters) => NavigateAsync("..", parameters);
        }

        private readonly List<object> _opened = new List<object>();

        public AppSession App { get; }
        public RecordingNavigation Navigation { get; } = new RecordingNavigation();
        public ConfigData Config => App.Data.GetConfigData();

        static SoatVeScreen()
        {
            Xamarin.Forms.Forms.Init(null, null);
            // The application's page styles and fonts the pages name, and a page for dialogs.
            var app = new Application { MainPage = new ContentPage() };
            foreach (var key in new[] { "LargeBold", "LargeReg", "MedBold", "MedReg", "SmallReg" })
                app.Resources[key] = new Style(typeof(Label));
            app.Resources["SanReg"] = "sans-serif";
            app.MainPage.IsPlatformEnabled = true;
            Application.Current = app;
        }

        public SoatVeScreen(string userName = "soatve01", string password = "SoatVe@123")
        {
            App = new AppSession(userName, password);
            var registry = (IContainerRegistry)App.Container;
            new SoatVeModule().RegisterTypes(registry);
            registry.RegisterInstance<INavigationService>(Navigation);
            registry.RegisterInstance<IPageDialogService>(new PageDialogService());
            while (CrossToastPopUp.Toasts.TryDequeue(out _)) { }
        }

        /// <summary>
        /// The view model of a page, as a first navigation to the page creates it.
        /// </summary>
        public T Open<T>() where T : INavigationAware
        {
            var vm = App.Container.Resolve<T>();
            _opened.Add(vm);
            vm.OnNavigatedTo(new NavigationParameters { { KnownInternalParameters.NavigationMode, NavigationMode.New } });
            return vm;
        }

        public static void Tap(ICommand command, object parameter = null) => command.Execute(parameter);

        public static async Task Until(Func<bool> condition, string what)
        {
            for (var end = DateTime.Now.AddSeconds(15); !condition(); await Task.Delay(20))
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for " + what);
        }

        public async Task<string> Toast()
        {
            string toast = null;
            await Until(() => CrossToastPopUp.Toasts.TryDequeue(out toast), "a toast");
            return toast;
        }

        public async Task<(string Name, INavigationParameters Parameters)> Navigated()
        {
            (string, INavigationParameters) done = default;
            await Until(() => Navigation.Done.TryDequeue(out done), "a navigation");
            return done;
        }

        /// <summary>
        /// Taps a button of the dialog that opens.
        /// </summary>
        public static async Task Answer(string button)
        {
            await Until(() => HeadlessScreen.Dialogs.Any(), "a dialog");
            HeadlessScreen.Answer(button);
        }

        /// <summary>
        /// Loads the catalogues, then a train's run as train staff do on the data-load page.
        /// </summary>
        public async Task LoadTrain(string macTau, DateTime ngayXP)
        {
            await App.Common.GetListDoiTuongAsync();
            await App.Common.GetListLoaiChoAsync();
            Config.ChucDanh = ChucDanh.SoatVeTau;
            var vm = Open<NapDuLieuPageViewModel>();
            vm.MacTau = macTau;
            vm.NgayXP = ngayXP;
            var loaded = App.Next<FinishNapDuLieuEvent, BackGrndMsg>();
            Tap(vm.NapDuLieuCommand);
            await Answer("Tiếp tục");
            await loaded;
            await Until(() => App.Data.getListHanhTrinh().Any() && App.Data.getListToaXe().Any(), "the route and coaches");
        }

        public void Dispose()
        {
            // The ticket check listens to "qrcode" for as long as it lives.
            foreach (var vm in _opened)
                MessagingCenter.Unsubscribe<object, string>(vm, "qrcode");
            while (HeadlessScreen.Dialogs.Any())
                HeadlessScreen.Dialogs.Last().Answer(HeadlessScreen.Dialogs.Last().Buttons.Last());
            App.Dispose();
        }
    }
}
