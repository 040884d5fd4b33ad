/*
 * Registered with the DependencyService; LaunchApp returns a completed task, false when Android
 * finds no launch intent for the package.
 */
using System.Threading.Tasks;
using Android.Content;
using WeldeRex.Shared.Android;
using WeldeRex.Teacher.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(OpenApp))]

namespace WeldeRex.Shared.Android
{
    // Starts another installed app, handing it the launch parameter as the ext_param extra.
    public class OpenApp : IOpenApp
    {
        public Task<bool> LaunchApp(string package, string param)
        {
            var context = global::Android.App.Application.Context;
            var intent = context.PackageManager.GetLaunchIntentForPackage(package);
            if (intent == null)
                return Task.FromResult(false);
            // NewTask is required because the application context is not an activity, and Android
            // refuses such a start without it.
            intent.PutExtra("ext_param", param).AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }
    }
}
