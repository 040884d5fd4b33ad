/*
 * Sets up the Android app process at startup and reports crashes to the server. OnCreate
 * initializes Xamarin.Essentials with the application instance, sets up the Android messaging
 * manager (registered as the Forms dependency for IMessagingManager), and attaches an
 * unhandled-exception handler. When an exception goes unhandled, the handler releases messaging,
 * then builds a report with the exception text, the logged-in user id and the device build fields.
 * It posts that report to the "account"/"exception" endpoint and blocks until the request
 * completes.
 */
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

            // Removing the handler before adding it keeps it from being attached twice if OnCreate
            // runs again on the same instance.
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

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("data", e.Exception.Message + "\n" + e.Exception.StackTrace);
            parameters.Add("platform", "A");
            parameters.Add("type", "1");
            // When nobody is logged in, user_id is sent as an empty string.
            parameters.Add("user_id", WeldeRexApp.LoginInfo == null ? string.Empty : WeldeRexApp.LoginInfo.Id);
            parameters.Add("device_base", Board);
            parameters.Add("device_id", Id);
            parameters.Add("device_brand", Brand);
            parameters.Add("device_model", Model);
            parameters.Add("device_cpu", CpuAbi);
            parameters.Add("device_display", Display);
            parameters.Add("version_code", VERSION.Sdk);
            parameters.Add("version_name", VERSION.Codename);
            // Wait blocks the thread that raised the exception, so the report request finishes
            // before the handler returns.
            RestService.SendRequest(parameters, "account", "exception").Wait();
        }
    }
}
