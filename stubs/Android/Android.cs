// Stand-in for an Android device, Mono.Android and the Xamarin.Forms Android platform, which don't
// run here: what the user would see is a line on standard output, what the user does a line of input.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.Content
{
    public class Context { }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted }

    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Build
    {
        public static class VERSION { public static int SdkInt; }
    }

    public static class Process
    {
        public static int MyPid() => Environment.ProcessId;

        /// <summary>
        /// In this stub the pid is ignored: it prints a line and ends the current process with exit
        /// code 0, whereas Android kills the process with the given pid.
        /// </summary>
        public static void KillProcess(int pid)
        {
            Console.WriteLine("process killed");
            Environment.Exit(0);
        }
    }
}

namespace Android.App
{
    public sealed class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPause() { }
        protected virtual void OnResume() { }
        public virtual void OnBackPressed() { }

        /// <summary>
        /// Only prints the permissions in this stub; Android shows a prompt and reports the outcome
        /// through OnRequestPermissionsResult.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Console.WriteLine("permissions asked: " + string.Join(", ", permissions));

        // The device: args are the API level, then the permissions granted before the start.
        static void Main(string[] args)
        {
            Build.VERSION.SdkInt = int.Parse(args[0]);
            ContextCompat.Granted = args.Skip(1).ToArray();
            var launcher = typeof(Activity).Assembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (Activity)Activator.CreateInstance(launcher);
            activity.OnCreate(null);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line == "home") activity.OnPause();
                else if (line == "resume") activity.OnResume();
                else if (line == "back") activity.OnBackPressed();
                else if (line.StartsWith("tap ")) Android.Webkit.WebView.Shown.LoadUrl(line.Substring(4));
                else if (line == "rotate" && !launcher.GetCustomAttribute<ActivityAttribute>().ConfigurationChanges.HasFlag(ConfigChanges.Orientation | ConfigChanges.ScreenSize))
                    (activity = (Activity)Activator.CreateInstance(launcher)).OnCreate(null);
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        internal static string[] Granted;

        public static Permission CheckSelfPermission(Context context, string permission) =>
            Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        /// <summary>
        /// Does nothing in this stub, unlike Android, where it turns geolocation on for pages in
        /// the view.
        /// </summary>
        public void SetGeolocationEnabled(bool flag) { }
    }

    public static class GeolocationPermissions
    {
        public interface ICallback { void Invoke(string origin, bool allow, bool retain); }
    }

    public class WebChromeClient
    {
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
    }

    public class WebView
    {
        internal static WebView Shown;
        readonly List<string> history = new List<string>();

        public WebView() => Shown = this;

        public event Action PageFinished;
        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>
        /// The client is ignored in this stub, so no WebChromeClient callback such as the
        /// geolocation prompt ever runs; Android calls them.
        /// </summary>
        public void SetWebChromeClient(WebChromeClient client) { }

        public void LoadUrl(string url)
        {
            history.Add(url);
            Show();
        }

        public bool CanGoBack() => history.Count > 1;

        public void GoBack()
        {
            history.RemoveAt(history.Count - 1);
            Show();
        }

        void Show()
        {
            Console.WriteLine("webview shows " + history.Last());
            PageFinished?.Invoke();
        }

        /// <summary>
        /// Only prints in this stub, while Android's WebView pauses extra page processing.
        /// </summary>
        public void OnPause() => Console.WriteLine("webview paused");
        public void OnResume() => Console.WriteLine("webview resumed");
    }
}

namespace Xamarin.Forms
{
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = DispatchProxy.Create<IPlatformServices, AndroidPlatformServices>();
            DependencyService.RegisterSingleton(DispatchProxy.Create<ISystemResourcesProvider, AndroidPlatformServices>());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    using AWebView = global::Android.Webkit.WebView;

    public class AndroidPlatformServices : DispatchProxy
    {
        protected override object Invoke(MethodInfo method, object[] args)
        {
            switch (method.Name)
            {
                case "get_RuntimePlatform": return Device.Android;
                case "get_RequestedTheme": return OSAppTheme.Unspecified;
                case "get_IsInvokeRequired": return false;
                // Runs the action at once on the calling thread, unlike Xamarin.Forms on Android,
                // which posts it to the main thread.
                case "BeginInvokeOnMainThread": ((Action)args[0])(); return null;
                case "GetAssemblies": return AppDomain.CurrentDomain.GetAssemblies();
                case "GetSystemResources": return new ResourceDictionary();
                default: throw new NotSupportedException(method.Name);
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement newElement) => NewElement = newElement;

        public TElement NewElement { get; }
    }

    public class WebViewRenderer : IRegisterable
    {
        public WebViewRenderer(Context context) { }

        public AWebView Control { get; } = new AWebView();

        public void SetElement(VisualElement element) => OnElementChanged(new ElementChangedEventArgs<WebView>((WebView)element));

        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            var controller = (IWebViewController)e.NewElement;
            controller.GoBackRequested += (sender, args) => Control.GoBack();
            Control.PageFinished += () => controller.CanGoBack = Control.CanGoBack();
            Control.LoadUrl(((UrlWebViewSource)e.NewElement.Source).Url);
        }
    }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.MainPage.IsPlatformEnabled = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"alert: {alert.Message} [{alert.Accept}/{alert.Cancel}]");
                alert.SetResult(Console.ReadLine() == alert.Accept);
            });
            foreach (var element in application.MainPage.Descendants())
                Registrar.Registered.GetHandlerForObject<WebViewRenderer>(element, this)?.SetElement((VisualElement)element);
            application.SendStart();
        }

        public override void OnBackPressed() => application.MainPage.SendBackButtonPressed();

        protected override void OnPause()
        {
            base.OnPause();
            application.SendSleep();
        }

        protected override void OnResume()
        {
            base.OnResume();
            application.SendResume();
        }
    }
}
