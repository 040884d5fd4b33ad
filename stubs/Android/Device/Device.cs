// The device: the phone the app runs on. One UI thread with a SynchronizationContext (Device.BeginInvokeOnMainThread
// and timers post to it), a virtual clock that only `wait` advances, idle detection, and the typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Activity = Android.App.Activity;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Internals;

namespace Android
{
    public sealed partial class Device : IDisposable
    {
        static readonly ActivityListener HttpListener = new ActivityListener
        {
            ShouldListenTo = s => s.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.AllData,
            ActivityStarted = a => Interlocked.Increment(ref _httpInFlight),
            ActivityStopped = a => Interlocked.Decrement(ref _httpInFlight),
        };
        static int _httpInFlight;

        static Device() => ActivitySource.AddActivityListener(HttpListener);

        readonly object _lock = new object();
        readonly Queue<Action> _queue = new Queue<Action>();
        readonly Thread _thread;
        readonly List<string> _out = new List<string>();
        readonly List<AlertRequest> _opened = new List<AlertRequest>();
        readonly List<(TimeSpan Due, TimeSpan Interval, Func<bool> Callback)> _timers = new List<(TimeSpan, TimeSpan, Func<bool>)>();
        int _busy;
        bool _stopped;

        public static Device Current { get; private set; }
        public Activity Activity { get; private set; }
        public TimeSpan Now { get; private set; }
        bool IsUiThread => Thread.CurrentThread == _thread;

        Device()
        {
            _thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        // A fresh device: the previous one stops, and what the stand-ins hold process-wide is reset.
        public static Device Start()
        {
            Current?.Dispose();
            var device = Current = new Device();
            AndroidEnvironment.Reset();
            Xamarin.Forms.Forms.Reset();
            Alerts.Open.Clear();
            Alerts.Opened += device.OnAlertOpened;
            UiThread.Post = device.Post;
            UiThread.StartTimer = device.StartTimer;
            device.RunRaw(ResetForms);
            return device;
        }

        public void StartActivity(Activity activity, Intent intent)
        {
            Activity = activity;
            activity.PerformCreate(intent, null);
        }

        public void Print(string line)
        {
            lock (_out) _out.Add(line);
        }

        public void Post(Action action)
        {
            lock (_lock)
            {
                _queue.Enqueue(action);
                _busy++;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Timers fire only when AdvanceClock moves the virtual clock past their due time, unlike
        /// Device.StartTimer in Xamarin.Forms, which fires as the interval passes in real time.
        /// </summary>
        void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_timers) _timers.Add((Now + Max(interval), Max(interval), callback));
        }

        static TimeSpan Max(TimeSpan t) => t > TimeSpan.Zero ? t : TimeSpan.FromMilliseconds(1);

        // Runs the action on the UI thread, then until the app is idle; then lays the pages out and notes opened alerts.
        public void Run(Action action)
        {
            RunRaw(action);
            Settle();
        }

        void RunRaw(Action action)
        {
            var timers = Timer.ActiveCount;
            Post(action);
            WaitIdle(timers);
        }

        T Invoke<T>(Func<T> func)
        {
            T result = default;
            RunRaw(() => result = func());
            return result;
        }

        void Settle()
        {
            RunRaw(LayoutPages);
            List<AlertRequest> opened;
            lock (_opened)
            {
                opened = _opened.ToList();
                _opened.Clear();
            }
            foreach (var a in opened) Print(Describe(a));
        }

        string TakeOutput()
        {
            lock (_out)
            {
                var text = string.Join("\n", _out);
                _out.Clear();
                return text;
            }
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            while (true)
            {
                Action action;
                lock (_lock)
                {
                    while (_queue.Count == 0 && !_stopped) Monitor.Wait(_lock);
                    if (_stopped) return;
                    action = _queue.Dequeue();
                }
                try { action(); }
                catch (Exception e) { Crash(e); }
                finally
                {
                    lock (_lock)
                    {
                        _busy--;
                        Monitor.PulseAll(_lock);
                    }
                }
            }
        }

        // An unhandled exception on the UI thread reaches AndroidEnvironment.UnhandledExceptionRaiser (run beside the
        // blocked UI thread so a handler that waits for a request can finish), is printed, and the device goes on.
        void Crash(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Print("error: " + e.Message);
            var raiser = new Thread(() => { try { AndroidEnvironment.Raise(e); } catch (Exception x) { Print("error: " + x.Message); } }) { IsBackground = true };
            raiser.Start();
            raiser.Join(TimeSpan.FromSeconds(10));
        }

        // Idle: no UI work queued or running, no HTTP request in flight, no timer (Task.Delay) started meanwhile still
        // pending (for at most 2 s after the last work), and all of it quiet for a short settle.
        void WaitIdle(long timerBaseline)
        {
            var total = Stopwatch.StartNew();
            var lastWork = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (total.Elapsed < TimeSpan.FromSeconds(60))
            {
                bool work;
                lock (_lock) work = _busy > 0 && !_stopped;
                work |= Volatile.Read(ref _httpInFlight) > 0;
                if (work) lastWork.Restart();
                if (work || (Timer.ActiveCount > timerBaseline && lastWork.Elapsed < TimeSpan.FromSeconds(2))) quiet.Restart();
                else if (quiet.ElapsedMilliseconds >= 40) return;
                lock (_lock) Monitor.Wait(_lock, 5);
            }
            Print("error: the app did not become idle");
        }

        void AdvanceClock(TimeSpan span)
        {
            var end = Now + span;
            while (true)
            {
                (TimeSpan Due, TimeSpan Interval, Func<bool> Callback) next;
                lock (_timers)
                {
                    var due = _timers.Where(t => t.Due <= end).OrderBy(t => t.Due).ToList();
                    if (due.Count == 0) break;
                    next = due[0];
                    _timers.Remove(next);
                }
                Now = next.Due;
                RunRaw(() =>
                {
                    if (next.Callback()) lock (_timers) _timers.Add((Now + next.Interval, next.Interval, next.Callback));
                });
            }
            Now = end;
        }

        void OnAlertOpened(AlertRequest alert)
        {
            lock (_opened) _opened.Add(alert);
        }

        public void Dispose()
        {
            if (Current == this)
            {
                Current = null;
                UiThread.Post = null;
                UiThread.StartTimer = null;
            }
            Alerts.Opened -= OnAlertOpened;
            lock (_lock)
            {
                _stopped = true;
                Monitor.PulseAll(_lock);
            }
        }

        sealed class UiContext : SynchronizationContext
        {
            readonly Device _device;
            public UiContext(Device device) { _device = device; }
            public override void Post(SendOrPostCallback d, object state) => _device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (_device.IsUiThread) d(state);
                else _device.Invoke(() => { d(state); return 0; });
            }
            /// <summary>
            /// Returns this same context, whereas the base SynchronizationContext.CreateCopy
            /// returns a new instance.
            /// </summary>
            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
