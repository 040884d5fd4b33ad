using System;
using Android.App;
using Android.Runtime;
using WeldeRex.Shared;
using WeldeRex.Shared.Android;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Service;
using Xamarin.Forms;
using Xamarin.Essentials;
using static Android.OS.Build;
using System.Collections.Generic;

[assembly: Dependency(typeof(DroidMessagingManager))]

namespace WeldeRex.Teacher.Droid
{
    [Application]
    public class MainApplication : global::Android.App.Application
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            Platform.Init(this);
            DroidMessagingManager.Setup();

            AndroidEnvironment.UnhandledExceptionRaiser -= StoreLogger;
            AndroidEnvironment.UnhandledExceptionRaiser += StoreLogger;
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            DependencyService.Get<IMessagingManager>().Release();
        }

        void StoreLogger(object sender, RaiseThrowableEventArgs e)
        {
            DependencyService.Get<IMessagingManager>().Release();

            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("data", e.Exception.Message + "\n" + e.Exception.StackTrace);
            dictionary.Add("platform", "A");
            dictionary.Add("type", "1");
            dictionary.Add("user_id", WeldeRexApp.LoginInfo == null ? string.Empty : WeldeRexApp.LoginInfo.Id);
            dictionary.Add("device_base", Board);
            dictionary.Add("device_id", Id);
            dictionary.Add("device_brand", Brand);
            dictionary.Add("device_model", Model);
            dictionary.Add("device_cpu", CpuAbi);
            dictionary.Add("device_display", Display);
            dictionary.Add("version_code", VERSION.Sdk);
            dictionary.Add("version_name", VERSION.Codename);
            RestService.SendRequest(dictionary, "account", "exception").Wait();
        }
    }
}
