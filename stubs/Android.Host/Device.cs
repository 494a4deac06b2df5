// Part of the Android stand-in (the host), written for this app: what Android does for the app and no more. It
// installs the app from its AndroidManifest.xml (package, version, permissions, FileProviders), registers the
// [BroadcastReceiver]s and [Service]s by their [IntentFilter] actions, launches the [Activity(MainLauncher = true)],
// and is the device's screen: Run(command) does what the user does and returns the screen once the app is idle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Application = Android.App.Application;

namespace AndroidHost
{
    public sealed class Device
    {
        public const string Help = "commands (N: a number on the screen, or the text it shows): type N TEXT | tap N[.M[.K]] | pick N [ITEM] | toggle N | answer BUTTON | back | menu | scan CODE"
            + " | camera FILE | gallery FILE… | broadcast ACTION | startservice ACTION | firebase-token TOKEN | sleep | resume | wait [MS] | quit";

        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        private static Device _device;
        private static bool _booted;
        private static int _httpInFlight;
        private readonly Screen _screen = new Screen();

        private Device(Activity activity)
        {
            Activity = activity;
        }

        /// <summary>The launcher activity on screen.</summary>
        public Activity Activity { get; }

        /// <summary>The page on screen.</summary>
        public Page CurrentPage => HeadlessScreen.CurrentPage;

        /// <summary>
        /// Installs the app (its manifest: by default android/APP/AndroidManifest.xml next to the assembly) and launches
        /// its main activity. One app at a time: Stop ends it. A fresh install starts without the data an earlier
        /// install of the app left (its file store, its files on the shared storage, the permissions granted).
        /// </summary>
        public static Device Start(Assembly app, string manifest = null, bool freshInstall = false)
        {
            if (_device != null) throw new InvalidOperationException("The device already runs " + AndroidDevice.PackageName);
            if (freshInstall) Uninstall();
            Install(manifest ?? Path.Combine(Path.GetDirectoryName(app.Location), "android", app.GetName().Name, "AndroidManifest.xml"));
            if (!_booted)
            {
                _booted = true;
                CountHttpRequests();
                HeadlessScreen.UnhandledException += e => HeadlessScreen.Output.Enqueue($"crash {e.GetType().Name}: {e.Message}");
            }
            HeadlessScreen.OpenUri = uri => HeadlessScreen.Output.Enqueue("open " + uri.OriginalString);
            Application.Context = new Application();

            Type launcher = null;
            foreach (Type type in Components(app))
            {
                string[] actions = type.GetCustomAttributes<IntentFilterAttribute>().SelectMany(f => f.Actions).ToArray();
                if (type.GetCustomAttribute<BroadcastReceiverAttribute>() is { Enabled: true }) AndroidDevice.RegisterReceiver(type, actions);
                if (type.GetCustomAttribute<ServiceAttribute>() != null) AndroidDevice.RegisterService(type, actions);
                if (type.GetCustomAttribute<ActivityAttribute>() is { MainLauncher: true }) launcher ??= type;
            }
            if (launcher == null) throw new InvalidOperationException(app.GetName().Name + " has no [Activity(MainLauncher = true)]");
            var activity = (Activity)Activator.CreateInstance(launcher);
            HeadlessScreen.RunOnUiAsync(() => activity.Launch(new Intent("android.intent.action.MAIN"))).GetAwaiter().GetResult();
            return _device = new Device(activity);
        }

        /// <summary>
        /// The app's process ends, as Android ends it once the user has left it: the activity is paused (the app goes
        /// to sleep), then everything the process held goes: its timers, dialogs, registered receivers, running
        /// services, messaging subscriptions and its Forms application. What the app stored stays for the next Start.
        /// </summary>
        public void Stop()
        {
            Settle();
            if (AndroidDevice.Foreground) Ui(Activity.PerformPause);
            Settle();
            Ui(() =>
            {
                HeadlessScreen.EndProcess();
                Xamarin.Forms.Application.Current = null;
            });
            AndroidDevice.EndProcess();
            while (Plugin.Toast.CrossToastPopUp.Toasts.TryDequeue(out _)) { }
            while (HeadlessScreen.Output.TryDequeue(out _)) { }
            _device = null;
            // Nothing of the old process may still answer: its objects go.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>Removes what an install of the app left on the device: its file store, its shared storage and the
        /// permissions it was granted.</summary>
        private static void Uninstall()
        {
            if (!string.IsNullOrEmpty(MonkeyCache.FileStore.Barrel.ApplicationId)) MonkeyCache.FileStore.Barrel.Current.EmptyAll();
            string storage = AndroidDevice.ExternalStorage;
            foreach (string file in Directory.GetFiles(storage, "*", SearchOption.AllDirectories)) File.Delete(file);
            AndroidDevice.RevokePermissions();
            Plugin.Permissions.CrossPermissions.Revoke(Enum.GetValues<Plugin.Permissions.Abstractions.Permission>());
        }

        /// <summary>Does the command, waits until the app is idle and returns the screen, then what else the device showed.</summary>
        public string Run(string command)
        {
            string error = null;
            try
            {
                Do(command.Trim());
            }
            catch (Exception e)
            {
                error = "? " + (e is AggregateException a ? a.InnerException : e).Message;
            }
            var text = new StringBuilder(Settle());
            while (Plugin.Toast.CrossToastPopUp.Toasts.TryDequeue(out string toast)) text.AppendLine("toast: " + toast);
            while (HeadlessScreen.Output.TryDequeue(out string line)) text.AppendLine("device: " + line);
            if (error != null) text.AppendLine(error);
            return text.ToString();
        }

        private void Do(string command)
        {
            string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0] : "", rest = words.Length > 1 ? words[1].Trim() : "";
            string[] args = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string arg2 = args.Length > 1 ? args[1] : null;
            switch (verb)
            {
                case "":
                    break;
                case "type":
                    Ui(() => _screen.Type(Activity, args[0], arg2 ?? ""));
                    break;
                case "tap":
                    Ui(() => _screen.Tap(Activity, rest));
                    break;
                case "pick":
                    Ui(() => _screen.Pick(Activity, args[0], arg2));
                    break;
                case "toggle":
                    Ui(() => _screen.Toggle(Activity, rest));
                    break;
                case "answer":
                    HeadlessScreen.Answer(rest);
                    break;
                case "back":
                    // The camera or gallery on top finishes (Canceled), else an open dialog closes, else the activity handles Back.
                    if (!HeadlessScreen.BackInOtherApp() && !HeadlessScreen.DismissDialog()) Ui(Activity.OnBackPressed);
                    break;
                case "menu":
                    Ui(() =>
                    {
                        if (!(Xamarin.Forms.Application.Current?.MainPage is FlyoutPage flyout)) throw new InvalidOperationException("this screen has no menu");
                        flyout.IsPresented = !flyout.IsPresented;
                    });
                    break;
                case "scan":
                    // The Bluebird reader's decoding broadcast.
                    AndroidDevice.SendBroadcast(new Intent("kr.co.bluebird.android.bbapi.action.BARCODE_CALLBACK_DECODING_DATA")
                        .PutExtra("EXTRA_BARCODE_DECODING_DATA", Encoding.UTF8.GetBytes(rest)));
                    break;
                case "camera":
                    string file = Path.GetFullPath(rest);
                    if (!File.Exists(file)) throw new FileNotFoundException("no such file: " + rest);
                    // A frame for the scanner on screen, else a photo for the camera app the app started.
                    if (!Ui(() => ZXing.Net.Mobile.Forms.DeviceCamera.HandInFrame(file) || HeadlessScreen.TakePhoto(file)))
                        throw new InvalidOperationException("no camera is open");
                    break;
                case "gallery":
                    // The gallery the app started returns the files picked.
                    string[] files = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Path.GetFullPath).ToArray();
                    string missing = files.FirstOrDefault(f => !File.Exists(f));
                    if (missing != null) throw new FileNotFoundException("no such file: " + missing);
                    if (!HeadlessScreen.PickFromGallery(files)) throw new InvalidOperationException("no gallery is open");
                    break;
                case "broadcast":
                    AndroidDevice.SendBroadcast(new Intent(rest));
                    break;
                case "startservice":
                    if (!AndroidDevice.StartService(new Intent(rest))) throw new InvalidOperationException("no service for " + rest);
                    break;
                case "firebase-token":
                    // The push service's new token, sent from its worker thread.
                    Task.Run(() => MessagingCenter.Send<object, string>(Application.Context, "RegisterFirebaseTocken", rest)).Wait();
                    break;
                case "sleep":
                    Ui(Activity.PerformPause);
                    break;
                case "resume":
                    Ui(Activity.PerformResume);
                    break;
                case "wait":
                    Thread.Sleep(rest.Length > 0 ? int.Parse(rest) : 1000);
                    break;
                case "help":
                    HeadlessScreen.Output.Enqueue(Help);
                    break;
                default:
                    throw new InvalidOperationException("unknown command; " + Help);
            }
        }

        /// <summary>Waits (at most 15 s) until the UI thread is idle, no HTTP request is out and the screen stays the same.</summary>
        private string Settle()
        {
            var clock = Stopwatch.StartNew();
            string last = null;
            while (true)
            {
                string now = Ui(_screen.Render);
                bool late = clock.Elapsed > TimeSpan.FromSeconds(15);
                if (Volatile.Read(ref _httpInFlight) > 0 && !late)
                {
                    last = null;
                    Thread.Sleep(20);
                }
                else if (now == last || late) return now;
                else
                {
                    last = now;
                    Thread.Sleep(150);
                }
            }
        }

        private static void Ui(Action action) => HeadlessScreen.RunOnUiAsync(action).GetAwaiter().GetResult();

        private static T Ui<T>(Func<T> func) => HeadlessScreen.RunOnUiAsync(func).GetAwaiter().GetResult();

        /// <summary>The package from the manifest; FileProvider paths are xml resources of the package (res/ next to the
        /// packaged manifest, or Resources/ beside a project's Properties folder).</summary>
        private static void Install(string manifest)
        {
            XElement root = XDocument.Load(manifest).Root;
            AndroidDevice.PackageName = (string)root.Attribute("package");
            AndroidDevice.VersionName = (string)root.Attribute(AndroidNs + "versionName");
            AndroidDevice.VersionCode = (int?)root.Attribute(AndroidNs + "versionCode") ?? 0;
            foreach (XElement permission in root.Elements("uses-permission"))
                AndroidDevice.DeclaredPermissions.Add((string)permission.Attribute(AndroidNs + "name"));
            string folder = Path.GetDirectoryName(Path.GetFullPath(manifest));
            string res = Directory.Exists(Path.Combine(folder, "res")) ? Path.Combine(folder, "res") : Path.Combine(folder, "..", "Resources");
            foreach (XElement provider in root.Element("application")?.Elements("provider") ?? Enumerable.Empty<XElement>())
            {
                string paths = provider.Elements("meta-data").Select(m => (string)m.Attribute(AndroidNs + "resource")).FirstOrDefault(r => r?.StartsWith("@xml/") == true);
                if (paths == null) continue;
                foreach (string authority in ((string)provider.Attribute(AndroidNs + "authorities") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                    AndroidDevice.Providers[authority] = Path.Combine(res, "xml", paths.Substring(5) + ".xml");
            }
        }

        /// <summary>The app's Android components: the types of the app and of the Android libraries it references.</summary>
        private static IEnumerable<Type> Components(Assembly app)
        {
            var assemblies = new List<Assembly> { app };
            foreach (AssemblyName reference in app.GetReferencedAssemblies())
            {
                try
                {
                    Assembly library = Assembly.Load(reference);
                    if (library.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")) assemblies.Add(library);
                }
                catch (IOException)
                {
                }
            }
            return assemblies.SelectMany(a => a.GetTypes()).Where(t => t.IsClass && !t.IsAbstract);
        }

        /// <summary>HTTP requests in flight, from the HttpClient's diagnostic events.</summary>
        private static void CountHttpRequests()
            => DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.Request") Interlocked.Increment(ref _httpInFlight);
                        else if (e.Key == "System.Net.Http.Response") Interlocked.Decrement(ref _httpInFlight);
                    }), (name, _, _) => name is "System.Net.Http.Request" or "System.Net.Http.Response");
            }));

        private sealed class Observer<T> : IObserver<T>
        {
            private readonly Action<T> _next;

            public Observer(Action<T> next)
            {
                _next = next;
            }

            public void OnNext(T value) => _next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }
    }
}
