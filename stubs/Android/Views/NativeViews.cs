// Stand-in for the native views of Mono.Android (Android.Views View/ViewGroup/MotionEvent/GestureDetector, Android.Widget,
// AndroidX SwitchCompat, ColorStateList, drawable resources): the state renderers and effects set on them, touch events
// (raised by the device), and the gesture detector timing taps and long presses on the device's clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views.InputMethods;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Resources Resources => Context.Resources;
        public Drawable Background { get; set; }
        public float ScaleY { get; set; } = 1;
        public int Width { get; internal set; }
        public int Height { get; internal set; }
        internal int Left, Top;

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<GenericMotionEventArgs> GenericMotion;

        internal bool ListensToTouch => Touch != null;

        public void SetBackgroundDrawable(Drawable drawable) => Background = drawable;
        public virtual void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        /// <summary>
        /// This draws only the background. Android's View also draws its content, scroll bars and
        /// foreground.
        /// </summary>
        public virtual void Draw(Canvas canvas) => Background?.Draw(canvas, Width, Height);

        internal bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return Touch != null && args.Handled;
        }

        internal bool DispatchGenericMotionEvent(MotionEvent e)
        {
            var args = new GenericMotionEventArgs(true, e);
            GenericMotion?.Invoke(this, args);
            return GenericMotion != null && args.Handled;
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public partial class GenericMotionEventArgs : EventArgs
        {
            public GenericMotionEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }
    }

    public partial class ViewGroup : View
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index < _children.Count ? _children[index] : null;
        /// <summary>
        /// The child is added without checking whether it already has a parent. Android throws an
        /// IllegalStateException when a view that has a parent is added to another group.
        /// </summary>
        public void AddView(View child) => _children.Add(child);
        public void RemoveView(View child) => _children.Remove(child);

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            foreach (var child in _children)
            {
                canvas.OffsetX += child.Left;
                canvas.OffsetY += child.Top;
                child.Draw(canvas);
                canvas.OffsetX -= child.Left;
                canvas.OffsetY -= child.Top;
            }
        }
    }

    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }

    public sealed partial class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(MotionEventActions action, long eventTime) { ActionMasked = action; EventTime = eventTime; }
        public MotionEventActions ActionMasked { get; }
        public long EventTime { get; }
    }

    // Down held for 500 ms is a long press; down and up with no second down within 300 ms is a confirmed single tap.
    public partial class GestureDetector : Java.Lang.Object
    {
        const int LongPressTimeout = 500, DoubleTapTimeout = 300;
        readonly IOnGestureListener _listener;
        readonly IOnDoubleTapListener _doubleTapListener;
        MotionEvent _down;
        int _generation;
        bool _stillDown, _inLongPress, _tapPending, _isDoubleTap;

        public GestureDetector(IOnGestureListener listener)
        {
            _listener = listener;
            _doubleTapListener = listener as IOnDoubleTapListener;
        }

        public bool OnTouchEvent(MotionEvent e)
        {
            // Move events are ignored, so moving the finger never cancels a pending long press or
            // tap here. Android's detector cancels them once the pointer leaves the touch slop.
            if (e.ActionMasked == MotionEventActions.Move) return false;
            var generation = ++_generation;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _down = e;
                    _isDoubleTap = _tapPending;
                    _tapPending = _inLongPress = false;
                    _stillDown = true;
                    After(LongPressTimeout, generation, () =>
                    {
                        _inLongPress = true;
                        _listener.OnLongPress(_down);
                    });
                    // Down and Up always report handled here. Android's detector returns what the
                    // listener's OnDown, OnSingleTapUp or double-tap callbacks return, and this
                    // stub never calls those callbacks.
                    return true;
                case MotionEventActions.Up:
                    _stillDown = false;
                    if (_inLongPress || _isDoubleTap) return true;
                    _tapPending = true;
                    After(DoubleTapTimeout, generation, () =>
                    {
                        _tapPending = false;
                        _doubleTapListener?.OnSingleTapConfirmed(_down);
                    });
                    return true;
                default:
                    _stillDown = _tapPending = _inLongPress = false;
                    return false;
            }
        }

        void After(int milliseconds, int generation, Action action) =>
            global::Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(milliseconds), () =>
            {
                if (generation == _generation) action();
                return false;
            });

        public partial interface IOnGestureListener
        {
            void OnLongPress(MotionEvent e);
        }

        public partial interface IOnDoubleTapListener
        {
            bool OnSingleTapConfirmed(MotionEvent e);
        }

        public partial class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener, IOnDoubleTapListener
        {
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { ImeNull = 0, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }

    [Flags]
    public enum ImeFlags { NoFullscreen = 0x2000000, NoExtractUi = 0x10000000 }
}

namespace Android.Widget
{
    public partial class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public PaintFlags PaintFlags { get; set; } = PaintFlags.AntiAlias;
        public ImeAction ImeOptions { get; set; }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public partial class CompoundButton : TextView
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
    }

    public partial class ProgressBar : Android.Views.View
    {
        public ProgressBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public int Max { get; set; } = 100;
        public Drawable ProgressDrawable { get; set; } = new Drawable();
    }

    public partial class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context) { }
        public Drawable Thumb { get; set; } = new Drawable();
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        internal void SendStopTrackingTouch() => StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));

        public partial class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar) { SeekBar = seekBar; }
            public SeekBar SeekBar { get; }
        }
    }

    public partial class ScrollView : Android.Views.ViewGroup
    {
        public ScrollView(Context context) : base(context) { }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public ColorStateList TrackTintList { get; set; }
        public Drawable ThumbDrawable { get; set; } = new Drawable();
    }
}

namespace Android
{
    public partial class Resource
    {
        public partial class Attribute
        {
            public const int StateChecked = 16842912;
        }
    }
}

namespace Android.Content.Res
{
    public partial class ColorStateList : Java.Lang.Object
    {
        readonly int[][] _states;
        readonly int[] _colors;

        public ColorStateList(int[][] states, int[] colors)
        {
            _states = states;
            _colors = colors;
        }

        // The colour of the first state spec the given state set satisfies.
        public int GetColorForState(int[] stateSet, int defaultColor)
        {
            for (var i = 0; i < _states.Length; i++)
                if (_states[i].All(s => s > 0 ? stateSet.Contains(s) : !stateSet.Contains(-s))) return _colors[i];
            return defaultColor;
        }
    }

    // Drawable resources: the ids of the app's Resource.Drawable, the files packed as drawable/NAME.png in the app.
    public partial class Resources
    {
        public Drawable GetDrawable(int id)
        {
            var name = DrawableIds().FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name;
            if (name == null || !HasDrawable(name)) throw new NotFoundException($"Resource ID #0x{id:x}");
            return new BitmapDrawable(name);
        }

        internal static IEnumerable<FieldInfo> DrawableIds() =>
            Android.Content.PM.PackageManager.AppAssembly?.GetTypes().FirstOrDefault(t => t.Name == "Drawable" && t.DeclaringType?.Name == "Resource")
                ?.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral) ?? Enumerable.Empty<FieldInfo>();

        internal static bool HasDrawable(string file) =>
            Android.Content.PM.PackageManager.AppAssembly?.GetManifestResourceNames()
                .Any(r => r.StartsWith("drawable/") && string.Equals(System.IO.Path.GetFileNameWithoutExtension(r), System.IO.Path.GetFileNameWithoutExtension(file), StringComparison.OrdinalIgnoreCase)) == true;

        public partial class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Content
{
    public abstract partial class Context
    {
        public Drawable GetDrawable(int id) => Resources.GetDrawable(id);
    }
}

namespace Android.App
{
    public partial class Activity
    {
        public Android.Content.PM.ScreenOrientation RequestedOrientation { get; set; }
    }
}
