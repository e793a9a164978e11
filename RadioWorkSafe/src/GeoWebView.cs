/*
 * Pause and Resume only raise events for a platform renderer to act on; the write-only Uri sets
 * Source, and IWrapperNativeMethods is what a platform implements to close the app.
 */
using System;
using Xamarin.Forms;

namespace Eltera.WebAppWrapper
{
    /// <summary>A web view whose site may use the device location.</summary>
    public class GeoWebView : WebView
    {
        public event EventHandler Paused;
        public event EventHandler Resumed;

        public string Uri
        {
            set { Source = value; }
        }

        public void Pause()
        {
            Paused?.Invoke(this, EventArgs.Empty);
        }

        public void Resume()
        {
            Resumed?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IWrapperNativeMethods
    {
        void CloseApp();
    }
}
