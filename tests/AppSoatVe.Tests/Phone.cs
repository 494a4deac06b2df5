using AppSoatVe.Server;
using Infra.Common.Adapter;
using Infra.Common.Config;
using Infra.Common.Helpers;
using Prism.Ioc;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace AppSoatVe.Tests
{
    /// <summary>
    /// The phone: the app (AppSoatVe.Droid's MainActivity) on the Android host against a fresh server replacement, used by the
    /// commands a user types. Run returns the screen as text (with its toasts and device lines); the screens seen are
    /// kept for a failure's message. One phone at a time.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private static Phone _current;
        private readonly StringBuilder _seen = new StringBuilder();
        private AndroidHost.Device _device;
        private bool _disposed;

        public RunningServer Server { get; }
        /// <summary>The last screen and what came with it.</summary>
        public string Screen { get; private set; } = "";

        static Phone()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("APPSOATVE_DATA")))
                Environment.SetEnvironmentVariable("APPSOATVE_DATA", Path.Combine(Path.GetTempPath(), "appsoatve-tests-" + Guid.NewGuid().ToString("N")));
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, e) => Unobserved.Enqueue(e.Exception.InnerException?.ToString() ?? e.Exception.ToString());
        }

        /// <summary>
        /// The app freshly installed on a phone whose device id is deviceId (default SV-DEVICE-0001), against a new
        /// server (set up first by serverSetup, if given), and launched.
        /// </summary>
        public Phone(string deviceId = null, Action<ServerState> serverSetup = null)
        {
            // A phone a failed test left running goes first.
            _current?.Dispose();
            _current = this;
            Unobserved.Clear();
            Environment.SetEnvironmentVariable("APPSOATVE_DEVICE_ID", deviceId);
            Server = ServerReplacement.Start();
            serverSetup?.Invoke(Server.State);
            Configuration.Server = Server.Url;
            Launch(true);
        }

        private void Launch(bool freshInstall)
        {
            // What a new process holds: the app's statics as they start.
            Settings.Current = new SettingInfo();
            Settings.NavigationService = null;
            Settings.FinishInitAppTask = new System.Threading.Tasks.TaskCompletionSource<bool>();
            Settings.FinishClearResourceForLogoutTask = new System.Threading.Tasks.TaskCompletionSource<bool>();
            DBApiAdapterBase.RenewTokenTask = null;
            Configuration.isStopServiceGuiDuLieu = false;
            _device = AndroidHost.Device.Start(typeof(AppSoatVe.Droid.MainActivity).Assembly, freshInstall: freshInstall);
            Run("");
            Until(s => !s.StartsWith("(nothing on screen)"), "the app's first page");
        }

        /// <summary>The app's process ends and the user starts the app again.</summary>
        public string Relaunch()
        {
            _device.Stop();
            Launch(false);
            return Screen;
        }

        /// <summary>Reads the server's data under its lock (the server changes it while the app calls).</summary>
        public T OnServer<T>(Func<ServerState, T> read)
        {
            lock (Server.State.Lock) return read(Server.State);
        }

        /// <summary>Does what the user types and returns the screen once the app is idle.</summary>
        public string Run(string command)
        {
            Screen = _device.Run(command);
            _seen.Append("> ").AppendLine(command).Append(Screen);
            Assert.DoesNotContain("crash ", Screen);
            Assert.False(Screen.Contains("\n? ") || Screen.StartsWith("? "), $"'{command}' was refused:\n{Screen}");
            return Screen;
        }

        /// <summary>Answers the alert or action sheet with that button, once it is open.</summary>
        public string Answer(string button)
        {
            Until(s => s.Split('\n').Any(x => (x.StartsWith("alert: ") || x.StartsWith("sheet: ")) && x.Contains("[" + button + "]")), "a dialog with " + button);
            return Run("answer " + button);
        }

        /// <summary>Taps the first thing on screen whose line holds the text.</summary>
        public string Tap(string text) => Run("tap " + Number(text));

        /// <summary>Types into the input whose line holds the text (its placeholder or value).</summary>
        public string Type(string field, string text) => Run($"type {Number(field)} {text}");

        /// <summary>The number the screen shows for the first line holding the text (a list item: N.M).</summary>
        public string Number(string text)
        {
            foreach (string line in Screen.Split('\n'))
            {
                Match m = Regex.Match(line, @"^\s*(\d+(\.\d+)*)[.\s]");
                if (m.Success && line.Contains(text)) return m.Groups[1].Value;
            }
            throw new Xunit.Sdk.XunitException($"No '{text}' on the screen:\n{Screen}");
        }

        /// <summary>Waits (60 s at most) until the screen holds the text; returns the screen.</summary>
        public string Until(string text) => Until(s => s.Contains(text), text);

        public string Until(Func<string, bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!condition(Screen) && !condition(Run("")))
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(60))
                    throw new Xunit.Sdk.XunitException($"Waited in vain for {what}. Screens seen:\n{_seen}\n{Pages()}");
                Thread.Sleep(100);
            }
            return Screen;
        }

        /// <summary>What the app holds, for a failed wait's message: its pages (each navigation stack, the modal
        /// pages) and the failures of its tasks that nothing awaited.</summary>
        private static string Pages()
        {
            string Describe(Xamarin.Forms.Page page) => page switch
            {
                null => "-",
                Xamarin.Forms.NavigationPage n => "Navigation[" + string.Join(", ", n.Navigation.NavigationStack.Select(Describe)) + "]",
                Xamarin.Forms.FlyoutPage f => $"Flyout({Describe(f.Detail)})",
                _ => page.GetType().Name
            };
            GC.Collect();
            GC.WaitForPendingFinalizers();
            var app = Xamarin.Forms.Application.Current;
            return $"App {app?.GetType().Name}: {Describe(app?.MainPage)}, modal [{string.Join(", ", app?.NavigationProxy.ModalStack.Select(Describe) ?? new string[0])}]"
                + string.Concat(Unobserved.Select(e => "\nUnobserved: " + e));
        }

        private static readonly System.Collections.Concurrent.ConcurrentQueue<string> Unobserved = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>Waits (60 s at most) until the server's data (or anything else) satisfies the condition.</summary>
        public void UntilTrue(Func<bool> condition, string what)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(60))
                    throw new Xunit.Sdk.XunitException($"Waited in vain for {what}. Screens seen:\n{_seen}\n{Pages()}");
                Thread.Sleep(100);
            }
        }

        /// <summary>Logs in on the login page, with the role choice of its radio buttons ("NV Tàu" or "NV Ga"), and
        /// waits for the data-load page.</summary>
        public string LoginAs(string user = "soatve01", string password = "SoatVe@123", string role = "NV Tàu")
        {
            Until("ĐĂNG NHẬP");
            Type("Tài khoản", user);
            Type("Mật khẩu", password);
            Tap(role);
            Tap("ĐĂNG NHẬP");
            return Until("Cập nhật lần cuối");
        }

        /// <summary>Train staff load a train's run (of today, or of day) on the data-load page.</summary>
        public string LoadTrain(string macTau, DateTime? day = null)
        {
            Type("Nhập mác tàu", macTau);
            if (day != null) Run($"pick {Number("[date]")} {day:yyyy-MM-dd}");
            Tap("[tap] Nạp dữ liệu");
            Answer("Tiếp tục");
            return Until("Cập nhật dữ liệu thành công.");
        }

        /// <summary>Opens the page of the side menu.</summary>
        public string Menu(string item)
        {
            if (!Run("").Contains("[menu open]")) Run("menu");
            Match line = Regex.Match(Screen, @"^\s*(\d+\.\d+) " + Regex.Escape(item) + "\r?$", RegexOptions.Multiline);
            Assert.True(line.Success, "No menu item " + item + " on\n" + Screen);
            return Run("tap " + line.Groups[1].Value);
        }

        /// <summary>A service of the running app, from its container (for what no user can do: see each use).</summary>
        public T Resolve<T>() => ((AppSoatVe.App)Xamarin.Forms.Application.Current).Container.Resolve<T>();

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_current == this) _current = null;
            try
            {
                _device?.Stop();
                _device = null;
            }
            finally
            {
                Environment.SetEnvironmentVariable("APPSOATVE_DEVICE_ID", null);
                Server.Dispose();
            }
        }
    }
}
