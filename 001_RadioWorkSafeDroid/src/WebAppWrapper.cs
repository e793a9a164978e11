using Eltera.WebAppWrapper.Droid;
using Xamarin.Forms;

[assembly: Dependency(typeof(WrapperNativeMethods))]

namespace Eltera.WebAppWrapper.Droid
{
    public class WrapperNativeMethods : IWrapperNativeMethods
    {
        public void CloseApp()
        {
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
}
