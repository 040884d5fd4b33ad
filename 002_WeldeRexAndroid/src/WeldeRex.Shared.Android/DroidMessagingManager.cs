/*
 * Implements messaging through the REST service's im module, and polls for notifications on a
 * timer. Login posts im/login, and on success starts a five-second timer tagged with a session
 * number. Stop, called by Logout and Release, bumps that number, so older timers end at their next
 * tick and late polls are dropped. Call reports results to IRequestCallback on the main thread.
 * Polled notifications go to MessageObserver. Init sets a static flag that Setup and Release
 * clear, and Login fails while the flag is clear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Xamarin.Forms;

namespace WeldeRex.Shared.Android
{
    public class DroidMessagingManager : IMessagingManager
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Static, so one Init or Release affects every instance.
        /// </summary>
        private static bool _initialized;
        /// <summary>
        /// Goes up on each login and each stop; a timer or poll carrying an older number does
        /// nothing.
        /// </summary>
        private int _session;
        private bool _loggedIn, _polling;

        public IMessageObserver MessageObserver { get; set; }

        public static void Setup()
        {
            _initialized = false;
        }

        public void Init()
        {
            _initialized = true;
        }

        public void Login(IRequestCallback callback)
        {
            if (!_initialized)
            {
                // Fails with Failed's code, 1, on the main thread, and no request is sent.
                Device.BeginInvokeOnMainThread(() => callback.OnFailed((int)RequestResultCode.Failed));
                return;
            }
            Call(RestService.SendRequest(null, "im", "login"), callback, () =>
            {
                _loggedIn = true;
                // Captured after the increment: a second login gets 2, and a later Stop makes
                // _session 3, so that timer's next tick returns false.
                var session = ++_session;
                // Device.StartTimer keeps calling Poll for as long as Poll returns true.
                Device.StartTimer(PollInterval, () => Poll(session));
            });
        }

        public void Logout()
        {
            Stop();
            // The logout reply, failure included, is ignored. Stop runs first, so polling ends
            // whatever the reply is.
            _ = RestService.SendRequest(null, "im", "logout");
        }

        public void Release()
        {
            _initialized = false;
            Stop();
        }

        public void BackApplication()
        {
            (Forms.Context as global::Android.App.Activity)?.MoveTaskToBack(true);
        }

        public void SetPushNotificationEnable(bool enable)
        {
            // The flag is sent as "1" or "0", and the reply is discarded.
            _ = RestService.SendRequest(new Dictionary<string, string> { { "enable", enable ? "1" : "0" } }, "im", "push");
        }

        public void UpdateAvatar(string path, IRequestCallback callback)
        {
            // Task.Run moves File.OpenRead off the caller's thread. A missing file faults the
            // task, and Call reports that through OnException.
            Call(Task.Run(() => RestService.PostForm(new List<HttpFormItem>
            {
                new HttpFormItem { Key = "file", FileContent = File.OpenRead(path), FileName = Path.GetFileName(path) }
            }, "im", "avatar")), callback);
        }

        public void UpdateUserName(string name, IRequestCallback callback)
        {
            Call(RestService.SendRequest(new Dictionary<string, string> { { "name", name } }, "im", "name"), callback);
        }

        private void Stop()
        {
            _loggedIn = false;
            // Invalidates the running timer and any poll still in flight.
            _session++;
        }

        private bool Poll(int session)
        {
            // Returning false stops the timer when the session is stale or the user has logged
            // out.
            if (!_loggedIn || session != _session)
                return false;
            // While a poll is still pending, the tick is skipped so polls do not pile up. With no
            // observer the timer keeps ticking but sends nothing.
            if (!_polling && MessageObserver != null)
                PollAsync(session);
            return true;
        }

        private async void PollAsync(int session)
        {
            _polling = true;
            var result = await RestService.SendRequest(null, "im", "poll");
            _polling = false;
            // Failed results, results from an older session and null data are all dropped.
            if (result.Code != RequestResultCode.Success || session != _session || result.Data == null)
                return;
            // The data's text is parsed as a list of MessageAttach, and each one is delivered in
            // its own main-thread call.
            foreach (var attach in JsonConvert.DeserializeObject<List<MessageAttach>>(result.Data.ToString()))
                Device.BeginInvokeOnMainThread(() => MessageObserver?.OnSysNotificationReceived(attach));
        }

        /// <summary>
        /// Awaits the request, then reports on the main thread. A thrown exception goes to
        /// OnException, a non-success result goes to OnFailed with its code, and success runs
        /// onSuccess and then OnSuccess with the data.
        /// </summary>
        private static async void Call(Task<RequestResult> request, IRequestCallback callback, Action onSuccess = null)
        {
            RequestResult result;
            try
            {
                result = await request.ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() => callback.OnException(e.Message));
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (result.Code != RequestResultCode.Success)
                {
                    callback.OnFailed((int)result.Code);
                    return;
                }
                // onSuccess runs before the callback, so polling has already started by the time
                // the caller learns the login succeeded.
                onSuccess?.Invoke();
                callback.OnSuccess(result.Data);
            });
        }
    }
}
