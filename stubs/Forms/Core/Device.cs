// Stand-in for Xamarin.Forms Device, DependencyService, Command, OnIdiom/OnPlatform, Easing/animation, Brush, and the UI-thread hook.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public static partial class UiThread
    {
        public static Action<Action> Post;
        public static Action<TimeSpan, Func<bool>> StartTimer;
    }
}

namespace Xamarin.Forms
{
    public static partial class Device
    {
        public const string iOS = "iOS", Android = "Android";
        /// <summary>
        /// Fixed to Android in this stub, unlike Forms, which reports the platform the app is
        /// actually running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// With no Post hook installed, the action runs at once on the calling thread, unlike
        /// Forms, which always queues it to the UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var post = UiThread.Post;
            if (post != null) post(action); else action();
        }

        /// <summary>
        /// With no StartTimer hook, a System.Threading.Timer calls the callback on thread-pool
        /// threads, unlike Forms, which runs it on the UI thread; the timer is disposed the first
        /// time the callback returns false.
        /// </summary>
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var start = UiThread.StartTimer;
            if (start != null) { start(interval, callback); return; }
            Timer timer = null;
            timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
        }

        // Android sizes in dp for the named font sizes.
        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public partial class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    public static partial class DependencyService
    {
        static readonly object _lock = new object();
        static readonly List<Type> _types = new List<Type>();
        static readonly Dictionary<Type, Type> _map = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> _globals = new Dictionary<Type, object>();
        static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

        public static void Register<T>() where T : class { lock (_lock) _types.Add(typeof(T)); }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (_lock) { _map[typeof(T)] = typeof(TImpl); _globals.Remove(typeof(T)); }
        }

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (_lock)
            {
                var impl = Find(typeof(T));
                if (impl == null) { Scan(); impl = Find(typeof(T)); }
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
                if (!_globals.TryGetValue(typeof(T), out var o)) _globals[typeof(T)] = o = Activator.CreateInstance(impl, true);
                return (T)o;
            }
        }

        static Type Find(Type t)
        {
            if (_map.TryGetValue(t, out var impl)) return impl;
            return _types.LastOrDefault(t.IsAssignableFrom);
        }

        static void Scan()
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!_scanned.Add(a) || a.IsDynamic) continue;
                foreach (var d in a.GetCustomAttributes<DependencyAttribute>())
                    if (!_types.Contains(d.Implementor)) _types.Add(d.Implementor);
            }
        }
    }

    public partial class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(o => execute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute()) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed partial class Command<T> : Command
    {
        /// <summary>
        /// A parameter that ValueConverter can convert to T is accepted and converted, where Forms
        /// only accepts an instance of T or null.
        /// </summary>
        public Command(Action<T> execute) : base(o => { if (Valid(o)) execute((T)Cast(o)); }) { }
        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => { if (Valid(o)) execute((T)Cast(o)); }, o => Valid(o) && canExecute((T)Cast(o))) { }
        static object Cast(object o) => o == null ? default(T) : ValueConverter.Convert(o, typeof(T));
        static bool Valid(object o)
        {
            if (o == null) return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
            return ValueConverter.TryConvert(ref o, typeof(T));
        }
    }

    public partial class OnIdiom<T>
    {
        T _phone, _tablet, _desktop, _tv, _watch;
        bool _hasPhone, _hasTablet, _hasDesktop, _hasTv, _hasWatch;
        public T Phone { get => _phone; set { _phone = value; _hasPhone = true; } }
        public T Tablet { get => _tablet; set { _tablet = value; _hasTablet = true; } }
        public T Desktop { get => _desktop; set { _desktop = value; _hasDesktop = true; } }
        public T TV { get => _tv; set { _tv = value; _hasTv = true; } }
        public T Watch { get => _watch; set { _watch = value; _hasWatch = true; } }
        public T Default { get; set; }

        public static implicit operator T(OnIdiom<T> onIdiom)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone: return onIdiom._hasPhone ? onIdiom.Phone : onIdiom.Default;
                case TargetIdiom.Tablet: return onIdiom._hasTablet ? onIdiom.Tablet : onIdiom.Default;
                case TargetIdiom.Desktop: return onIdiom._hasDesktop ? onIdiom.Desktop : onIdiom.Default;
                case TargetIdiom.TV: return onIdiom._hasTv ? onIdiom.TV : onIdiom.Default;
                case TargetIdiom.Watch: return onIdiom._hasWatch ? onIdiom.Watch : onIdiom.Default;
                default: return onIdiom.Default;
            }
        }
    }

    [ContentProperty("Value")]
    public sealed partial class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public partial class ListStringTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => value.Split(',').Select(s => s.Trim()).ToList();
    }

    [ContentProperty("Platforms")]
    public partial class OnPlatform<T>
    {
        T _android, _ios;
        bool _hasAndroid;
        public IList<On> Platforms { get; } = new List<On>();
        public T Default { get; set; }
        public T Android { get => _android; set { _android = value; _hasAndroid = true; } }
        public T iOS { get => _ios; set => _ios = value; }
        public T WinPhone { get; set; }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform)) return (T)ValueConverter.Convert(on.Value, typeof(T));
            return onPlatform._hasAndroid ? onPlatform.Android : onPlatform.Default;
        }
    }

    public partial class Easing
    {
        readonly Func<double, double> _f;
        public Easing(Func<double, double> easingFunc) { _f = easingFunc; }
        public double Ease(double v) => _f(v);
        public static readonly Easing Linear = new Easing(x => x);
        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
    }

    public partial interface IAnimatable
    {
        void BatchBegin();
        void BatchCommit();
    }

    public partial class VisualElement : IAnimatable
    {
        /// <summary>
        /// These are empty in this stub, unlike Forms, which defers property and layout updates
        /// between BatchBegin and BatchCommit.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }
    }

    public static partial class AnimationExtensions
    {
        static readonly Dictionary<(IAnimatable, string), object> _running = new Dictionary<(IAnimatable, string), object>();

        public static void Animate(this IAnimatable self, string name, Action<double> callback, uint rate = 16, uint length = 250, Easing easing = null,
            Action<double, bool> finished = null, Func<bool> repeat = null)
        {
            var token = new object();
            lock (_running) _running[(self, name)] = token;
            easing ??= Easing.Linear;
            var started = DateTime.UtcNow;
            Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(1, rate)), () =>
            {
                lock (_running) if (!_running.TryGetValue((self, name), out var t) || t != token) return false;
                var x = Math.Min(1, (DateTime.UtcNow - started).TotalMilliseconds / Math.Max(1, length));
                callback(easing.Ease(x));
                if (x < 1) return true;
                finished?.Invoke(easing.Ease(1), false);
                if (repeat != null && repeat()) { started = DateTime.UtcNow; return true; }
                lock (_running) _running.Remove((self, name));
                return false;
            });
        }

        /// <summary>
        /// Removing the entry makes that animation's timer stop on its next tick without calling
        /// finished, unlike Forms, which calls finished with true for cancelled; starting another
        /// animation with the same name stops the earlier one in the same way.
        /// </summary>
        public static bool AbortAnimation(this IAnimatable self, string handle)
        {
            lock (_running) return _running.Remove((self, handle));
        }
    }

    [TypeConverter(typeof(BrushTypeConverter))]
    public abstract partial class Brush : BindableObject
    {
        public abstract bool IsEmpty { get; }
        public static implicit operator Brush(Color color) => new SolidColorBrush(color);
    }

    public partial class SolidColorBrush : Brush
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(SolidColorBrush), Color.Default);
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public override bool IsEmpty => Color.IsDefault;
        public override string ToString() => Color.ToString();
    }

    public partial class BrushTypeConverter : TypeConverter
    {
        /// <summary>
        /// Only solid colors are parsed here, unlike Forms, whose converter also reads linear- and
        /// radial-gradient strings.
        /// </summary>
        public override object ConvertFromInvariantString(string value) => new SolidColorBrush(Color.Parse(value));
    }
}
