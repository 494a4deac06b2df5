// Stand-in for Xamarin.Forms' Android renderers, written for this app: a screen with nothing drawn. It tells
// pages when they appear and disappear, keeps the open alerts and action sheets, gives focus to the inputs asked
// for it (the soft keyboard comes with a text input's focus), makes the renderers the app exports for its pages, and
// runs work on the UI thread. The device's camera and gallery, which the app starts for a result, answer from here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An open alert or action sheet; Answer taps one of its Buttons.</summary>
    public sealed class HeadlessDialog
    {
        private readonly Action<string> _answer;

        internal HeadlessDialog(string title, string message, string accept, string cancel, IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Accept = accept;
            Cancel = cancel;
            Buttons = buttons.Where(b => !string.IsNullOrEmpty(b)).ToList();
            _answer = answer;
        }

        public string Title { get; }
        public string Message { get; }
        /// <summary>The alert's accept button (null on an action sheet or a one-button alert).</summary>
        public string Accept { get; }
        public string Cancel { get; }
        /// <summary>Every button, in the order shown.</summary>
        public IReadOnlyList<string> Buttons { get; }

        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"No button '{button}' on '{Title}'", nameof(button));
            HeadlessScreen.Close(this);
            UiThread.Instance.Post(_ => _answer(button), null);
        }

        /// <summary>The Back key closes it with no button: an alert answers false, an action sheet null.</summary>
        public void Dismiss()
        {
            HeadlessScreen.Close(this);
            UiThread.Instance.Post(_ => _answer(null), null);
        }
    }

    public static class HeadlessScreen
    {
        private static readonly object Subscriber = new object();
        private static readonly List<HeadlessDialog> OpenDialogs = new List<HeadlessDialog>();
        private static readonly ConditionalWeakTable<Page, object> Watched = new ConditionalWeakTable<Page, object>();
        private static readonly ConditionalWeakTable<VisualElement, object> Hooked = new ConditionalWeakTable<VisualElement, object>();
        private static readonly ConditionalWeakTable<Page, PageRenderer> Renderers = new ConditionalWeakTable<Page, PageRenderer>();
        private static int _assembliesScanned;
        private static List<Page> _shown = new List<Page>();
        private static int _refreshPending;

        /// <summary>Receives the addresses the app opens (Device.OpenUri); the host sets it.</summary>
        public static Action<Uri> OpenUri { get; set; }

        /// <summary>What the device shows besides the page (sounds, vibration, permission prompts, started activities), oldest first.</summary>
        public static ConcurrentQueue<string> Output { get; } = new ConcurrentQueue<string>();

        /// <summary>The activity of another app that the app started for a result (the camera, the gallery) while it is on
        /// top, else null.</summary>
        public static string OtherApp => AndroidDevice.ForResult?.Intent.ToString();

        /// <summary>The camera app on top takes the photo: the file is saved where its intent's MediaStore.ExtraOutput
        /// says, and it finishes with Ok. False when the camera app is not on top.</summary>
        public static bool TakePhoto(string file)
        {
            Intent intent = AndroidDevice.ForResult?.Intent;
            if (intent?.Action != MediaStore.ActionImageCapture) return false;
            if (!(intent.GetExtra(MediaStore.ExtraOutput) is global::Android.Net.Uri output)) throw new InvalidOperationException("the camera app was given no output");
            File.Copy(file, ContentResolver.PathOf(output), true);
            return AndroidDevice.FinishForResult(Result.Ok, null);
        }

        /// <summary>The gallery on top returns the files picked: one as the result's data, several (when its intent allows
        /// them) as its ClipData. False when the gallery is not on top.</summary>
        public static bool PickFromGallery(params string[] files)
        {
            Intent intent = AndroidDevice.ForResult?.Intent;
            if (intent?.Action != Intent.ActionGetContent) return false;
            if (files.Length == 0 || files.Length > 1 && !(intent.GetExtra(Intent.ExtraAllowMultiple) is true))
                throw new ArgumentException(files.Length == 0 ? "no file picked" : "the gallery was asked for one file");
            var uris = files.Select(f => global::Android.Net.Uri.FromFile(new Java.IO.File(f))).ToList();
            var data = new Intent();
            if (uris.Count == 1) data.Data = uris[0];
            else data.ClipData = new ClipData(uris);
            return AndroidDevice.FinishForResult(Result.Ok, data);
        }

        /// <summary>Back in the other app's activity on top: it finishes with Canceled. False when there is none.</summary>
        public static bool BackInOtherApp() => AndroidDevice.FinishForResult(Result.Canceled, null);

        /// <summary>The element with the focus (on the UI thread), or null.</summary>
        internal static VisualElement Focused { get; private set; }

        /// <summary>True while the soft keyboard is up.</summary>
        internal static bool KeyboardShown { get; private set; }

        /// <summary>Exceptions nothing caught on the UI thread (they are also written to standard error).</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>The open alerts and action sheets, oldest first.</summary>
        public static IReadOnlyList<HeadlessDialog> Dialogs
        {
            get { lock (OpenDialogs) return OpenDialogs.ToList(); }
        }

        /// <summary>The page on screen: the top modal page or the main page, followed into its containers.</summary>
        public static Page CurrentPage
        {
            get
            {
                Page page = Application.Current?.NavigationProxy.ModalStack.LastOrDefault() ?? Application.Current?.MainPage;
                for (Page inner = page; inner != null; )
                {
                    page = inner;
                    inner = page is NavigationPage n ? n.CurrentPage
                        : page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail)
                        : page is TabbedPage t ? t.CurrentPage : null;
                }
                return page;
            }
        }

        /// <summary>Back on an open dialog: the newest one closes with no button. False when none is open.</summary>
        public static bool DismissDialog()
        {
            HeadlessDialog dialog = Dialogs.LastOrDefault();
            dialog?.Dismiss();
            return dialog != null;
        }

        /// <summary>Answers the newest open dialog with the button of that text.</summary>
        public static void Answer(string button)
            => (Dialogs.LastOrDefault() ?? throw new InvalidOperationException("No dialog is open")).Answer(button);

        public static Task RunOnUiAsync(Action action) => RunOnUiAsync(() => { action(); return true; });

        public static Task<T> RunOnUiAsync<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Instance.Post(_ =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            }, null);
            return done.Task;
        }

        /// <summary>Runs func on the UI thread (its awaits come back there) and completes when its task does.</summary>
        public static Task RunOnUiAsync(Func<Task> func) => RunOnUiAsync<Task>(func).Unwrap();
        public static Task<T> RunOnUiAsync<T>(Func<Task<T>> func) => RunOnUiAsync<Task<T>>(func).Unwrap();

        /// <summary>Gives the element the focus (taking it from the one that had it) or takes it away; a text input's
        /// focus brings the keyboard up, losing it puts the keyboard away.</summary>
        internal static void SetFocus(VisualElement element, bool focus)
        {
            if (focus && Focused != element)
            {
                if (Focused != null) SetFocus(Focused, false);
                Focused = element;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                if (element is InputView || element is SearchBar) ShowKeyboard(true);
            }
            else if (!focus && Focused == element)
            {
                Focused = null;
                element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                ShowKeyboard(false);
            }
        }

        /// <summary>Brings the keyboard up or puts it away (the window's layout then changes); true when it was up.</summary>
        internal static bool ShowKeyboard(bool show)
        {
            bool was = KeyboardShown;
            KeyboardShown = show;
            if (was != show) UiThread.Instance.Post(_ => global::Android.App.AndroidDevice.Activity?.Window.Observer.DispatchOnGlobalLayout(), null);
            return was;
        }

        private static void Hook(Element element)
        {
            if (element is VisualElement visual && Hooked.TryAdd(visual, null))
                ((IVisualElementController)visual).FocusChangeRequested += (s, e) =>
                {
                    e.Result = true;
                    SetFocus(visual, e.Focus);
                };
        }

        internal static void Report(Exception e)
        {
            Console.Error.WriteLine("Unhandled exception: " + e);
            UnhandledException?.Invoke(e);
        }

        internal static void Close(HeadlessDialog dialog)
        {
            lock (OpenDialogs) OpenDialogs.Remove(dialog);
        }

        private static void Open(HeadlessDialog dialog)
        {
            lock (OpenDialogs) OpenDialogs.Add(dialog);
        }

        /// <summary>The app's process ends (on the UI thread): its timers stop, its dialogs, pages and focus leave the
        /// screen and every messaging subscription it made goes.</summary>
        internal static void EndProcess()
        {
            HeadlessPlatform.StopTimers();
            lock (OpenDialogs) OpenDialogs.Clear();
            _shown = new List<Page>();
            Focused = null;
            KeyboardShown = false;
            // MessagingCenter's own reset of its subscriptions (internal to Xamarin.Forms).
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Listen();
        }

        internal static void Listen()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, a) => Open(new HeadlessDialog(
                a.Title, a.Message, a.Accept, a.Cancel, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept))));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, a) => Open(new HeadlessDialog(
                a.Title, null, null, a.Cancel, new[] { a.Destruction }.Concat(a.Buttons).Append(a.Cancel), a.SetResult)));
        }

        /// <summary>Follows the application's main page and modal stack, as the renderers would.</summary>
        internal static void Attach(Application app)
        {
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Refresh(); };
            app.ModalPushed += (s, e) => Refresh();
            app.ModalPopped += (s, e) => Refresh();
        }

        /// <summary>The renderer a loaded assembly exports for the page's type, made when the page first comes on screen
        /// with the launched activity as its context; null for the other pages.</summary>
        private static PageRenderer RendererOf(Page page)
        {
            Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
            if (loaded.Length != _assembliesScanned)
            {
                _assembliesScanned = loaded.Length;
                Registrar.RegisterRenderers(loaded.Where(a => !a.IsDynamic).SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToArray());
            }
            if (Renderers.TryGetValue(page, out PageRenderer renderer)) return renderer;
            Type type = Registrar.Registered.GetHandlerType(page.GetType());
            renderer = type != null && typeof(PageRenderer).IsAssignableFrom(type) ? (PageRenderer)Activator.CreateInstance(type, global::Android.App.AndroidDevice.Activity) : null;
            Renderers.AddOrUpdate(page, renderer);
            return renderer;
        }

        /// <summary>After the current work on the UI thread: pages that left the screen disappear, new ones appear.</summary>
        private static void Refresh()
        {
            if (Interlocked.Exchange(ref _refreshPending, 1) == 1) return;
            UiThread.Instance.Post(_ =>
            {
                _refreshPending = 0;
                var shown = new List<Page>();
                void Walk(Page page)
                {
                    if (page == null || shown.Contains(page)) return;
                    shown.Add(page);
                    if (!Watched.TryGetValue(page, out _))
                    {
                        Watched.Add(page, null);
                        page.PropertyChanged += (s, e) => { if (e.PropertyName is "CurrentPage" or "Detail" or "Flyout") Refresh(); };
                        Hook(page);
                        foreach (Element descendant in ((IElementController)page).Descendants()) Hook(descendant);
                        page.DescendantAdded += (s, e) => Hook(e.Element);
                    }
                    if (page is NavigationPage n) Walk(n.CurrentPage);
                    else if (page is FlyoutPage f) { Walk(f.Flyout); Walk(f.Detail); }
                    else if (page is TabbedPage t) Walk(t.CurrentPage);
                }
                Application app = Application.Current;
                Walk(app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage);
                Element owner = Focused;
                while (owner != null && !(owner is Page)) owner = owner.Parent;
                if (Focused != null && !shown.Contains(owner)) SetFocus(Focused, false);
                foreach (Page gone in Enumerable.Reverse(_shown).Where(p => !shown.Contains(p)))
                {
                    gone.SendDisappearing();
                    RendererOf(gone)?.Detach();
                }
                foreach (Page page in shown.Where(p => !_shown.Contains(p)))
                {
                    page.IsPlatformEnabled = true;
                    page.SendAppearing();
                    RendererOf(page)?.Attach();
                }
                _shown = shown;
            }, null);
        }
    }
}
