using AppSoatVe.Common;
using AppSoatVe.Common.Services;
using AppSoatVe.Server;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.Helpers;
using Plugin.DeviceInfo;
using Prism.Events;
using Prism.Ioc;
using System;
using System.IO;
using System.Threading.Tasks;
using Unity;
using Xunit;

// The app's state is process-wide (Settings, Configuration roots, the cache barrel, the token
// renewal), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppSoatVe.Tests
{
    /// <summary>
    /// A signed-in app against a fresh server replacement: the user logs in through the server's
    /// login, the common services are built as CommonModule registers them, and the cache starts
    /// empty.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public class LoginData
        {
            public string userName { get; set; }
            public string userClientId { get; set; }
            public string access_token { get; set; }
        }

        private sealed class Registry : IContainerRegistry, IContainerProvider
        {
            public readonly IUnityContainer Unity = new UnityContainer();
            public object Resolve(Type type) => Unity.Resolve(type);
            public IContainerRegistry Register<TFrom, TTo>() where TTo : TFrom { Unity.RegisterType<TFrom, TTo>(); return this; }
            public IContainerRegistry Register<T>() { Unity.RegisterType<T>(); return this; }
            public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom { Unity.RegisterSingleton<TFrom, TTo>(); return this; }
            public IContainerRegistry RegisterSingleton<T>() { Unity.RegisterSingleton<T>(); return this; }
            public IContainerRegistry RegisterInstance<T>(T instance) { Unity.RegisterInstance(instance); return this; }
        }

        static AppSession()
        {
            Environment.SetEnvironmentVariable("APPSOATVE_DATA", Path.Combine(Path.GetTempPath(), "appsoatve-tests-" + Guid.NewGuid().ToString("N")));
            // The app's process: its Android context exists before Forms starts, so Forms' DependencyService (which looks
            // for implementations once) finds the Android libraries' ones, as it does when a test launches the app.
            Android.App.Application.Context = new Android.App.Application();
            Xamarin.Forms.Forms.Init(null, null);
        }

        public RunningServer Server { get; }
        public IEventAggregator Events { get; } = new EventAggregator();
        public ICommonService Common { get; }
        public ICommonDataService Data { get; }
        /// <summary>
        /// The container the services were registered in (also an IContainerRegistry).
        /// </summary>
        public IContainerProvider Container { get; }

        public AppSession(string userName = "soatve01", string password = "SoatVe@123")
        {
            Server = ServerReplacement.Start();
            Configuration.Server = Server.Url;
            DBApiAdapterBase.eventAggregator = Events;
            DBApiAdapterBase.RenewTokenTask = null;

            var login = DBApiAdapterBase.MakeRequest2<LoginData>(RestfulApiMethod.POST, Configuration.SoatVe_api, "api/Account/Login",
                new { UserName = userName, Password = password, DeviceKey = CrossDeviceInfo.Current.Id, DeviceSecret = (string)null }, "", userName, "t").Result;
            Settings.Current.UserName = login.Data.userName;
            Settings.Current.AccessToken = "Bearer " + login.Data.userClientId + login.Data.access_token;
            Settings.Current.DeviceID = CrossDeviceInfo.Current.Id;

            var registry = new Registry();
            Container = registry;
            registry.RegisterInstance(Events);
            new CommonModule().RegisterTypes(registry);
            Data = registry.Resolve<ICommonDataService>();
            Data.ClearCache();
            // Loaded now, before a save timer of an earlier session can write to the emptied cache.
            Data.GetConfigData();
            Data.getListTicket();
            Data.getListTicketCheck();
            Data.getListLichSuSoatVe();
            Data.getListLichSuSoatVeChuaUpload();
            Data.getListDoiTuong();
            Data.getListLoaiCho();
            Common = registry.Resolve<ICommonService>();
        }

        /// <summary>
        /// The next payload of the event, or a failure after 15 s.
        /// </summary>
        public Task<T> Next<TEvent, T>() where TEvent : PubSubEvent<T>, new()
        {
            var done = new TaskCompletionSource<T>();
            Events.GetEvent<TEvent>().Subscribe(x => done.TrySetResult(x), ThreadOption.PublisherThread, true);
            return done.Task.WaitAsync(TimeSpan.FromSeconds(15));
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }
}
