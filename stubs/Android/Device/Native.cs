// The device's native side: after each command every shown element gets its renderer (and its effects attach); `show`
// marks each element taken by one of the app's renderers or effects with the native state they set, and images whose
// file the app lacks; `tap` and `press` (long press) touch a view that listens for touches: finger down, held, up
// (`press` prints the view while held).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;
using Path = System.IO.Path;
using View = Android.Views.View;

namespace Android
{
    public sealed partial class Device
    {
        static void ShowNative()
        {
            if (Forms.Context == null) return;
            var alive = new HashSet<Element>(AlivePages().SelectMany(p => p.Descendants().Prepend(p)));
            NativeViews.Update(alive, Layers().SelectMany(l => Tree(l.Page)).Select(n => n.Element).ToList(), Forms.Context);
        }

        static IEnumerable<Page> AlivePages()
        {
            var main = Application.Current?.MainPage;
            if (main == null) yield break;
            foreach (var root in main.Navigation.ModalStack.Prepend(main))
            {
                yield return root;
                if (root is NavigationPage) foreach (var p in root.Navigation.NavigationStack) yield return p;
            }
            foreach (var p in PopupNavigation.Instance.PopupStack) yield return p;
        }

        static string MissingImage(object source) =>
            source is FileImageSource f && !string.IsNullOrEmpty(f.File) && !(Path.IsPathRooted(f.File) ? File.Exists(f.File) : Resources.HasDrawable(f.File)) ? " (missing)" : "";

        // " {Renderer: state}" for the app's renderer of the element, " {Effect: state}" for each attached platform effect.
        static string NativeMarks(Element e)
        {
            var sb = new StringBuilder();
            var view = NativeViews.Get(e);
            if (view != null && view.GetType().Assembly != typeof(NativeViews).Assembly)
                Mark(sb, view.GetType().Name, State(view.NativeControl ?? view).Concat(Drawn(view)));
            foreach (var effect in NativeViews.Effects(e).Where(x => x.IsAttached))
                Mark(sb, effect.GetType().Name, State(effect.Control ?? effect.Container));
            return sb.ToString();
        }

        static void Mark(StringBuilder sb, string name, IEnumerable<string> state)
        {
            var s = string.Join(", ", state);
            sb.Append(" {").Append(name).Append(s.Length > 0 ? ": " + s : "").Append('}');
        }

        static IEnumerable<string> State(View v)
        {
            switch (v.Background)
            {
                case GradientDrawable g when g.Color.A == 0 && g.StrokeWidth == 0: yield return "no border"; break;
                case GradientDrawable g: yield return $"background {g.Color}" + (g.StrokeWidth > 0 ? $" border {g.StrokeWidth}px {g.StrokeColor}" : ""); break;
                case ColorDrawable c: yield return c.Color.A == 0 ? "transparent background" : "background " + c.Color; break;
                case BitmapDrawable b: yield return "background " + b.Name; break;
            }
            if (v is Android.Widget.TextView t)
            {
                if (t.PaintFlags.HasFlag(PaintFlags.UnderlineText)) yield return "underline";
                if (t.PaintFlags.HasFlag(PaintFlags.StrikeThruText)) yield return "strike-through";
                if (t.ImeOptions != 0) yield return "ime " + (Enum.IsDefined(typeof(ImeAction), t.ImeOptions) ? t.ImeOptions.ToString() : ((ImeFlags)t.ImeOptions).ToString());
            }
            if (v is AndroidX.AppCompat.Widget.SwitchCompat s)
            {
                if (s.TrackTintList != null)
                    yield return $"track on {new Color(s.TrackTintList.GetColorForState(new[] { Resource.Attribute.StateChecked }, 0))} off {new Color(s.TrackTintList.GetColorForState(new int[0], 0))}";
                foreach (var d in Tint("thumb", s.ThumbDrawable)) yield return d;
            }
            if (v is Android.Widget.SeekBar sb)
                foreach (var d in Tint("thumb", sb.Thumb).Concat(Tint("bar", sb.ProgressDrawable))) yield return d;
            if (v.ScaleY != 1) yield return "scaleY " + v.ScaleY;
            if (v.ListensToTouch) yield return "touch";
        }

        static IEnumerable<string> Tint(string what, Drawable d)
        {
            if (d is BitmapDrawable b) yield return what + " " + b.Name;
            if (d?.ColorFilter is var (color, mode)) yield return $"{what} {mode} {color}";
        }

        // What a renderer that draws for itself puts on the canvas.
        static IEnumerable<string> Drawn(View v)
        {
            if (v.GetType().GetMethod(nameof(View.Draw)).DeclaringType.Assembly == typeof(View).Assembly) return Enumerable.Empty<string>();
            var canvas = new Canvas(v.Width, v.Height);
            v.Draw(canvas);
            return canvas.Drawn.Distinct();
        }

        // True when the touch went to a native view (or the target is missing); false when Forms handles the tap.
        bool NativeTouch(string target, double holdSeconds)
        {
            View view = null;
            Element touched = null;
            var missing = false;
            RunRaw(() =>
            {
                var node = Find(target);
                missing = node == null;
                for (var n = node; n != null && view == null; n = n.Parent)
                {
                    view = new[] { NativeViews.Get(n.Element)?.NativeControl, NativeViews.Get(n.Element) }.FirstOrDefault(x => x?.ListensToTouch == true);
                    touched = n.Element;
                    if (IsTappable(n.Element) || n.Element.GetType().GetMethod("NotifyItemTapped") != null) break;
                }
            });
            if (view == null) return missing;
            RunRaw(() => view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Down, (long)Now.TotalMilliseconds)));
            // The hold passes on the virtual clock, so timers due within it run at once and no
            // real time is spent, unlike a finger held on a real screen.
            AdvanceClock(TimeSpan.FromSeconds(holdSeconds));
            if (holdSeconds >= LongPress) RunRaw(() => Print("held: " + Describe(touched)));
            RunRaw(() => view.DispatchTouchEvent(new MotionEvent(MotionEventActions.Up, (long)Now.TotalMilliseconds)));
            AdvanceClock(TimeSpan.FromSeconds(0.4));
            Settle();
            return true;
        }
    }
}
