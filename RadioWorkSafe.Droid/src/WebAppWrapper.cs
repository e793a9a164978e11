/*
 * Connects GeoWebView to the native Android WebView: once the element is set, the renderer routes
 * its Paused and Resumed events to the control's OnPause and OnResume, turns on geolocation and
 * grants location to any site that asks; CloseApp ends the app by killing its own process.
 */
using Android.Content;
using Android.Webkit;
using Eltera.WebAppWrapper;
using Eltera.WebAppWrapper.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GeoWebView), typeof(GeoWebViewRenderer))]
[assembly: Dependency(typeof(WrapperNativeMethods))]

namespace Eltera.WebAppWrapper.Droid
{
    public class GeoWebViewRenderer : WebViewRenderer
    {
        public GeoWebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            var geoWebView = (GeoWebView)e.NewElement;
            geoWebView.Paused += (sender, args) => Control.OnPause();
            geoWebView.Resumed += (sender, args) => Control.OnResume();
            Control.Settings.SetGeolocationEnabled(true);
            Control.SetWebChromeClient(new GeoWebChromeClient());
        }

        class GeoWebChromeClient : WebChromeClient
        {
            public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
            {
                // Allows the asking origin; false for retain means the grant is not kept, so later
                // prompts come back here again.
                callback.Invoke(origin, true, false);
            }
        }
    }

    public class WrapperNativeMethods : IWrapperNativeMethods
    {
        public void CloseApp()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
