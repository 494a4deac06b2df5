// Stand-in for Xamarin.Forms' Android platform, written for this app: the platform services without a screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Install runs once per process: it puts these services and the fixed phone device info into
    /// Xamarin.Forms' Device, registers the resource provider whose first call attaches the
    /// headless screen, and starts listening for alerts and action sheets. Invokes, timers and
    /// ticker frames are posted to the UI thread.
    /// </summary>
    internal sealed class HeadlessPlatform : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        private static bool _installed;

        internal static void Install()
        {
            if (_installed) return;
            _installed = true;
            Device.PlatformServices = new HeadlessPlatform();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, HeadlessResources>();
            HeadlessScreen.Listen();
        }

        public bool IsInvokeRequired => !UiThread.Instance.IsCurrent;
        /// <summary>
        /// Always Light in this stub, unlike Android, where Forms follows the device's night mode
        /// setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Instance.Post(_ => action(), null);

        public Ticker CreateTicker() => new HeadlessTicker();

        /// <summary>The loaded assemblies and the app's assemblies they reference (Android loads them all at start). The
        /// Android libraries (those referencing Mono.Android) come with an installed app: with none (tests) they are left out.</summary>
        public Assembly[] GetAssemblies()
        {
            var found = new Dictionary<string, Assembly>();
            var todo = new Stack<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (todo.Count > 0)
            {
                Assembly assembly = todo.Pop();
                if (!found.TryAdd(assembly.GetName().Name, assembly)) continue;
                foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
                {
                    if (found.ContainsKey(reference.Name) || reference.Name.StartsWith("System") || reference.Name.StartsWith("Microsoft")) continue;
                    try { todo.Push(Assembly.Load(reference)); }
                    catch (IOException) { }
                }
            }
            bool installed = global::Android.App.Application.Context != null;
            return found.Values.Where(a => installed || !a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")).ToArray();
        }

        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>Android's sizes, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 14,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Body => 16,
            NamedSize.Caption => 12,
            NamedSize.Header => 96,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 16,
            _ => 14
        };

        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Http.GetStreamAsync(uri, cancellationToken);
        public IIsolatedStorageFile GetUserStoreForApplication() => new HeadlessStore();
        public void OpenUriAction(Uri uri) => HeadlessScreen.OpenUri?.Invoke(uri);

        /// <summary>Calls back on the UI thread every interval while the callback returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                lock (Timers) if (!Timers.Contains(timer)) return;
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else lock (Timers) { Timers.Remove(timer); timer.Dispose(); }
            }));
            lock (Timers) Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>The process ends: its timers stop.</summary>
        internal static void StopTimers()
        {
            lock (Timers)
            {
                foreach (Timer timer in Timers) timer.Dispose();
                Timers.Clear();
            }
        }

        public void QuitApplication()
        {
        }

        /// <summary>Nothing is drawn, so native views take no room.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        /// <summary>Animation frames every 16 ms on the UI thread.</summary>
        private sealed class HeadlessTicker : Ticker
        {
            private Timer _timer;
            private int _pending;

            protected override void EnableTimer()
                => _timer ??= new Timer(_ =>
                {
                    if (Interlocked.Exchange(ref _pending, 1) == 0)
                        UiThread.Instance.Post(__ => { _pending = 0; SendSignals(); }, null);
                }, null, 0, 16);

            protected override void DisableTimer()
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        private sealed class HeadlessDeviceInfo : DeviceInfo
        {
            public HeadlessDeviceInfo() => CurrentOrientation = DeviceOrientation.Portrait;
            /// <summary>
            /// The screen is fixed in this stub at 1080 by 1920 pixels with a scaling factor of 3,
            /// unlike Android, where Forms reads the display's metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        /// <summary>Files of the app's isolated store, in a folder of the user's local data.</summary>
        private sealed class HeadlessStore : IIsolatedStorageFile
        {
            private static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "XamarinFormsStore");
            private static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
                => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }

    /// <summary>Application's constructor asks for the system resources: the headless screen attaches to it there.</summary>
    internal sealed class HeadlessResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            HeadlessScreen.Attach(Application.Current);
            return new ResourceDictionary();
        }
    }
}
