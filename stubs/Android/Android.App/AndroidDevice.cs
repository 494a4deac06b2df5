// Stand-in for the Android system behind the app, written for this app: the installed package (the host reads it
// from the app's AndroidManifest.xml), runtime permissions, the activity's state, broadcast delivery and started
// services. Android.Host fills it; the Android types of this assembly ask it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Xamarin.Forms.Platform.Android;

namespace Android.App
{
    internal static class AndroidDevice
    {
        private static readonly List<(IReadOnlyCollection<string> Actions, Func<BroadcastReceiver> Receiver, Context Context)> Receivers = new();
        private static readonly Dictionary<string, Type> ServiceTypes = new();
        private static readonly Dictionary<Type, Service> RunningServices = new();
        private static readonly HashSet<string> GrantedPermissions = new();
        private static int _lastStartId;

        internal static string PackageName { get; set; }
        internal static string VersionName { get; set; }
        internal static int VersionCode { get; set; }
        /// <summary>The uses-permission entries of the manifest.</summary>
        internal static HashSet<string> DeclaredPermissions { get; } = new();
        /// <summary>FileProvider authorities of the manifest, each with its file-paths XML file.</summary>
        internal static Dictionary<string, string> Providers { get; } = new();
        /// <summary>The packaged resources of each assembly: folder android/ASSEMBLY/res next to it.</summary>
        internal static string ResourceFolder(System.Reflection.Assembly assembly)
            => Path.Combine(Path.GetDirectoryName(assembly.Location) ?? "", "android", assembly.GetName().Name, "res");

        internal static Activity Activity { get; set; }
        /// <summary>True while the activity is resumed (on screen).</summary>
        internal static bool Foreground { get; set; }

        /// <summary>Runtime permissions that the user grants at the prompt; the others are granted at install.</summary>
        private static readonly string[] Dangerous = { Manifest.Permission.Camera, Manifest.Permission.ReadExternalStorage, Manifest.Permission.WriteExternalStorage };

        /// <summary>The device's shared storage: APPSOATVE_DATA/sdcard (default: the user's local application data).</summary>
        internal static string ExternalStorage
        {
            get
            {
                string root = System.Environment.GetEnvironmentVariable("APPSOATVE_DATA");
                if (string.IsNullOrEmpty(root))
                    root = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create);
                string storage = Path.Combine(root, "sdcard");
                foreach (string folder in new[] { Android.OS.Environment.DirectoryDcim, Android.OS.Environment.DirectoryDownloads })
                    Directory.CreateDirectory(Path.Combine(storage, folder));
                return storage;
            }
        }

        /// <summary>Device output for the host's screen (sounds, vibration, started activities).</summary>
        internal static void Print(string line) => HeadlessScreen.Output.Enqueue(line);

        internal static Permission CheckPermission(string permission)
        {
            lock (GrantedPermissions)
                return DeclaredPermissions.Contains(permission) && (!Dangerous.Contains(permission) || GrantedPermissions.Contains(permission))
                    ? Permission.Granted : Permission.Denied;
        }

        /// <summary>An uninstall takes back the permissions granted at the prompt.</summary>
        internal static void RevokePermissions()
        {
            lock (GrantedPermissions) GrantedPermissions.Clear();
        }

        /// <summary>The app's process ends: its receivers, services, activity and the other app it started go.</summary>
        internal static void EndProcess()
        {
            lock (Receivers) Receivers.Clear();
            lock (ServiceTypes) ServiceTypes.Clear();
            lock (RunningServices) RunningServices.Clear();
            _forResult = null;
            Activity = null;
            Foreground = false;
        }

        /// <summary>The permission prompt: a declared permission is granted when the user grants (CrossPermissions.UserGrants).</summary>
        internal static Permission Request(string permission)
        {
            lock (GrantedPermissions)
                if (DeclaredPermissions.Contains(permission) && Plugin.Permissions.CrossPermissions.UserGrants)
                    GrantedPermissions.Add(permission);
            Permission result = CheckPermission(permission);
            Print($"permission {permission}: {(result == Permission.Granted ? "granted" : "denied")}");
            return result;
        }

        /// <summary>A receiver the manifest declares: a new one receives each broadcast, with the application as context.</summary>
        internal static void RegisterReceiver(Type type, IReadOnlyCollection<string> actions)
        {
            lock (Receivers) Receivers.Add((actions, () => (BroadcastReceiver)System.Activator.CreateInstance(type), null));
        }

        internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter, Context context)
        {
            lock (Receivers) Receivers.Add((filter.Actions, () => receiver, context));
        }

        /// <summary>Every registration of a receiver registered at run time (those have a context).</summary>
        internal static void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (Receivers) Receivers.RemoveAll(r => r.Context != null && r.Receiver() == receiver);
        }

        /// <summary>Delivers a copy of the intent (as sent) to each receiver of its action, one after the other on the main thread.</summary>
        internal static void SendBroadcast(Intent intent)
        {
            Intent sent = intent.Copy();
            List<(IReadOnlyCollection<string> Actions, Func<BroadcastReceiver> Receiver, Context Context)> targets;
            lock (Receivers) targets = Receivers.Where(r => r.Actions.Contains(sent.Action)).ToList();
            foreach (var target in targets)
                UiThread.Instance.Post(_ => target.Receiver().OnReceive(target.Context ?? Application.Context, sent), null);
        }

        internal static void RegisterService(Type type, IEnumerable<string> actions)
        {
            lock (ServiceTypes)
                foreach (string action in actions) ServiceTypes[action] = type;
        }

        /// <summary>Starts the service of the intent's action: created once while it runs, then OnStartCommand, on the main thread.</summary>
        internal static bool StartService(Intent intent)
        {
            Type type;
            lock (ServiceTypes)
                if (intent.Action == null || !ServiceTypes.TryGetValue(intent.Action, out type)) return false;
            int startId = System.Threading.Interlocked.Increment(ref _lastStartId);
            UiThread.Instance.Post(_ =>
            {
                Service service;
                bool created = false;
                lock (RunningServices)
                    if (!RunningServices.TryGetValue(type, out service))
                    {
                        RunningServices[type] = service = (Service)System.Activator.CreateInstance(type);
                        created = true;
                    }
                if (created) service.OnCreate();
                service.OnStartCommand(intent.Copy(), 0, startId);
            }, null);
            return true;
        }

        /// <summary>The service stops itself: OnDestroy on the main thread.</summary>
        internal static void StopService(Service service)
        {
            lock (RunningServices) RunningServices.Remove(service.GetType());
            UiThread.Instance.Post(_ => service.OnDestroy(), null);
        }

        /// <summary>The activity of another app started for a result (the camera, the gallery), now on top; null when none.</summary>
        internal static StartedForResult ForResult => _forResult;
        private static StartedForResult _forResult;

        internal sealed record StartedForResult(Activity Caller, Intent Intent, int RequestCode, bool Paused);

        /// <summary>The other app's activity comes on top of the caller, which pauses when it was on screen.</summary>
        internal static void StartActivityForResult(Activity caller, Intent intent, int requestCode)
        {
            bool paused = caller == Activity && Foreground;
            _forResult = new StartedForResult(caller, intent.Copy(), requestCode, paused);
            Print("start " + intent);
            if (paused) caller.PerformPause();
        }

        /// <summary>The activity on top finishes: its caller gets the result on the main thread. False when there is none.</summary>
        internal static bool FinishForResult(Result result, Intent data)
        {
            StartedForResult started = System.Threading.Interlocked.Exchange(ref _forResult, null);
            if (started == null) return false;
            UiThread.Instance.Post(_ => started.Caller.DeliverResult(started.RequestCode, result, data, started.Paused), null);
            return true;
        }

        /// <summary>An activity of another app: a VIEW of an address opens it (the host's OpenUri); others are listed.</summary>
        internal static void StartActivity(Intent intent)
        {
            if (intent.Action == Intent.ActionView && intent.Data != null && HeadlessScreen.OpenUri != null)
                HeadlessScreen.OpenUri(new System.Uri(intent.Data.ToString()));
            else if (HeadlessScreen.OpenUri != null)
                Print("start " + intent);
            else
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
        }
    }
}
