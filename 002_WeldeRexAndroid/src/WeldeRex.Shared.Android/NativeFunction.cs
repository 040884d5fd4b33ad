/*
 * Registers NativeFunction and FileHelper with the Xamarin.Forms DependencyService;
 * InitThirdPartyLibs fetches the registered IMessagingManager and calls its Init.
 */
using WeldeRex.Shared.Android;
using WeldeRex.Shared.Interface;
using Xamarin.Forms;

[assembly: Dependency(typeof(NativeFunction))]
[assembly: Dependency(typeof(WeldeRex.Teacher.Android.FileHelper))]

namespace WeldeRex.Shared.Android
{
    public class NativeFunction : INativeFunction
    {
        public void InitThirdPartyLibs()
        {
            DependencyService.Get<IMessagingManager>().Init();
        }
    }
}
