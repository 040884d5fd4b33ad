using System;
using System.IO;
using System.Linq;
using WeldeRex.Server;
using Xunit;

namespace WeldeRex.Tests
{
    // Tests that start the app share process-wide statics (the device, Application.Current, the popup stack...): one collection.
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection { }

    // A fresh data folder and server stand-in, and the app started through the device as examples/AndroidHost does it.
    public sealed class AppSession : IDisposable
    {
        public string Home { get; }
        public StubServer Server { get; }
        public Android.Device Device { get; }

        public AppSession(string extParam = null)
        {
            // A fresh folder per session, so saved preferences never carry over from one session
            // to another.
            Home = Path.Combine(Path.GetTempPath(), "welderex-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            // Set before Program.Launch so the app starts on this folder. These variables are
            // process-wide, which is one reason app tests never run in parallel.
            Environment.SetEnvironmentVariable("WELDEREX_HOME", Home);
            Server = StubServer.Start();
            Environment.SetEnvironmentVariable("WELDEREX_SERVER", Server.Url);
            Device = Program.Launch(extParam);
        }

        public static string[] LogInCommands(string phone) =>
            new[] { "tap 同 意", @"type 输入您的账号\手机号 " + phone, "type 输入您的密码 123456", "tap dl1.png" };

        // A fresh app with `phone` logged in; `before` changes the server's first state.
        public static AppSession LogIn(string phone, Action<ServerState> before = null)
        {
            var app = new AppSession();
            before?.Invoke(app.Server.State);
            Assert.DoesNotContain("error:", app.Run(LogInCommands(phone)));
            return app;
        }

        /// <summary>
        /// Commands that print nothing are dropped, so the joined output has no empty lines.
        /// </summary>
        public string Run(params string[] commands) =>
            string.Join("\n", commands.Select(Device.Execute).Where(o => o.Length > 0));

        public void Dispose()
        {
            // The app quits before the device is disposed; the folder is deleted last, after the
            // server has stopped.
            Device.Execute("quit");
            Device.Dispose();
            Server.Dispose();
            Directory.Delete(Home, true);
        }
    }
}
