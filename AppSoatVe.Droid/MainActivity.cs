/*
 * Hosts the Xamarin.Forms app as a single-task launcher activity. OnCreate records the screen size
 * in device-independent units, styles the status bar and initializes the plugins and Forms. It
 * then loads App with an AndroidInitializer, whose RegisterTypes supplies Android services to the
 * Prism container. New intents and activity results are re-raised as events so shared code can
 * react to them, and permission results are passed on to three plugin handlers. At the root of the
 * menu page, a second back press within five seconds is needed to exit. Touch dispatch can hide
 * the focused view from CurrentFocus when the focused custom entry or editor asks to keep the
 * keyboard shown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using AppSoatVe.Common;
using AppSoatVe.Views;
using Infra.Common.Form.Controls;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Infra.FirebaseNotification.Droid;
using Infra.PhotoCamera.Droid;
using Plugin.XF.AppInstallHelper;
using Prism;
using Prism.Ioc;
using Rg.Plugins.Popup;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms.Android;
using FFImageLoading.Forms.Platform;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace AppSoatVe.Droid
{
    [Activity(Label = "Kiểm soát", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true,
        LaunchMode = LaunchMode.SingleTask, 
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity, INotifyActivity, ICameraActivity
    {
        internal static MainActivity Instance { get; private set; }

        public event EventHandler<Intent> OnNewIntentEvent;

        public event EventHandler<ActivityResultEventArgument> OnActivityResultEvent;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Pixels divided by density give device-independent units, and the int cast truncates
            // them; for example, 1080 px at density 2.625 gives 411.
            App.ScreenHeight = ((int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density));
            App.ScreenWidth = ((int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density));
            // This is assigned on every OnCreate, so the static always points at the most recently
            // created activity.
            Instance = this;

            // SetStatusBarColor needs API 21 or later, so on older devices both the reflection
            // step and the colour are skipped.
            if ((int)global::Android.OS.Build.VERSION.SdkInt >= 21)
            {
                // Looks up a private field of the Forms base activity under two possible names; if
                // neither exists, sf stays null and nothing is written.
                FieldInfo sf = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (sf == null)
                {
                    sf = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity).GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                }
                sf?.SetValue(this, 0);

                this.Window.SetStatusBarColor(Android.Graphics.Color.Rgb(6, 151, 219));
            }

            Window.AddFlags(WindowManagerFlags.TurnScreenOn);
            // The window flag and status bar colour above are applied before base.OnCreate runs.
            base.OnCreate(savedInstanceState);

            Popup.Init(this, savedInstanceState);

            // Forms flags only take effect when set before Forms.Init.
            Forms.SetFlags("UseLegacyRenderers");
            // Its constructor already runs the platform service setup, before Forms.Init; Prism
            // calls its RegisterTypes later, while App initializes.
            AndroidInitializer initializer = new AndroidInitializer(this, savedInstanceState);

            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();

            CrossInstallHelper.Current.Init("plugin.xf.appinstallhelper.sample.fileprovider");

            LoadApplication(new App(initializer));

            // Resize makes the window shrink when the soft keyboard opens, so focused fields stay
            // above it.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Raising the launch intent after LoadApplication lets handlers subscribed during App
            // start-up see it through the same event as later intents.
            OnNewIntentEvent?.Invoke(this, this.Intent);
        }

        /// <summary>
        /// With SingleTask launch mode, a launch while this activity already exists arrives here
        /// instead of creating a new activity.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            OnNewIntentEvent?.Invoke(this, intent);
            base.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
        [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Each plugin that asked for permissions needs the result to complete its own pending
            // request.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            global::ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Time, in milliseconds, of the last back press that showed the exit toast; the start
        /// value of 0 makes the first press always show it.
        /// </summary>
        private long lastPress = 0;

        public override void OnBackPressed()
        {
            if (Xamarin.Forms.Application.Current.MainPage is MenuMasterPage page)
            {
                // The double-press rule applies only when the detail is a NavigationPage whose
                // current stack holds at most one page; otherwise back behaves normally.
                if (page.Detail is NavigationPage detailNavigation && detailNavigation.CurrentPage.Navigation.NavigationStack.Count <= 1)
                {
                    // Ticks are 100 ns each, so dividing by 10,000 gives milliseconds.
                    var currentMillis = DateTime.UtcNow.Ticks / 10000;

                    // Example: the toast shows at 1,000,000 ms; a press at 1,003,000 differs by
                    // 3,000 and exits, while one at 1,006,000 differs by 6,000 and shows the toast
                    // again.
                    if (currentMillis - lastPress > 5000)
                    {
                        Android.Widget.Toast.MakeText(this, "Ấn lần nữa để thoát", ToastLength.Short).Show();
                        lastPress = currentMillis;
                    }
                    else
                    {
                        base.OnBackPressed();
                    }
                }
                else
                {
                    base.OnBackPressed();
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Subscribers get the request code, result and data together, so each can pick out the
            // results of its own requests.
            OnActivityResultEvent?.Invoke(this, new ActivityResultEventArgument()
            {
                RequestCode = requestCode,
                ResultCode = resultCode,
                Data = data
            });
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);
        }

        /// <summary>
        /// While true, CurrentFocus reports null; it is set only for the length of one touch
        /// dispatch.
        /// </summary>
        private bool _lieAboutCurrentFocus;

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            bool result;

            // When the focused control is a RoundBorderEntry or RoundBorderEditor with
            // KeepKeyboardShow true, the touch is dispatched with the flag set, so anything
            // reading CurrentFocus during that dispatch gets null instead of the focused view;
            // every other case dispatches normally.
            if (FocusControl.FocusedObject is RoundBorderEntry)
            {
                if ((FocusControl.FocusedObject as RoundBorderEntry).KeepKeyboardShow)
                {
                    _lieAboutCurrentFocus = true;
                    result = base.DispatchTouchEvent(ev);
                    _lieAboutCurrentFocus = false;
                }
                else
                {
                    result = base.DispatchTouchEvent(ev);
                }
            }
            else if (FocusControl.FocusedObject is RoundBorderEditor)
            {
                if ((FocusControl.FocusedObject as RoundBorderEditor).KeepKeyboardShow)
                {
                    _lieAboutCurrentFocus = true;
                    result = base.DispatchTouchEvent(ev);
                    _lieAboutCurrentFocus = false;

                }
                else
                {
                    result = base.DispatchTouchEvent(ev);
                }
            }
            else
            {
                result = base.DispatchTouchEvent(ev);
            }
            return result;
        }


        public override Android.Views.View CurrentFocus
        {
            get
            {
                if (_lieAboutCurrentFocus)
                {
                    return null;
                }
                return base.CurrentFocus;
            }
        }

    }
    /// <summary>
    /// A Prism platform initializer: its constructor initializes the platform libraries for the
    /// activity, and RegisterTypes adds Android implementations to the container.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public AndroidInitializer(MainActivity activity, Bundle savedInstanceState)
        {
            Infra.Common.Droid.Initializer.InitService(activity, savedInstanceState);
            Infra.PhotoCamera.Droid.Initializer.InitService(activity);
            CachedImageRenderer.Init(true);
        }


        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register any platform specific implementations
            Infra.PhotoCamera.Droid.Initializer.RegisterTypes(containerRegistry);
            Infra.Common.Droid.Initializer.RegisterTypes(containerRegistry);
            // A singleton registration gives one AndroidMemoryService for the container's
            // lifetime.
            containerRegistry.RegisterSingleton<AppSoatVe.Common.Services.IMemoryService, Services.AndroidMemoryService>();
        }
    }
}
