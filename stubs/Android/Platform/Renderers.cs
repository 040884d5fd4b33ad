// Stand-in for the renderer side of Xamarin.Forms.Platform.Android: ExportRenderer/ExportEffect/ResolutionGroupName, the
// renderers (VisualElementRenderer, ViewRenderer and those of Entry, Editor, Frame, ProgressBar, Slider, Switch, Label),
// PlatformEffect, the Color/Context extensions and ResourceManager. NativeViews gives each element the device shows its
// renderer (the most derived registration) and attaches its platform effects; it lets them go when the element leaves.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(EntryRenderer))]
[assembly: ExportRenderer(typeof(Editor), typeof(EditorRenderer))]
[assembly: ExportRenderer(typeof(Frame), typeof(FrameRenderer))]
[assembly: ExportRenderer(typeof(ProgressBar), typeof(ProgressBarRenderer))]
[assembly: ExportRenderer(typeof(Slider), typeof(SliderRenderer))]
[assembly: ExportRenderer(typeof(Switch), typeof(SwitchRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        internal Type Handler { get; }
        internal Type Target { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName)
        {
            Type = effectType;
            Id = uniqueName;
        }

        internal Type Type { get; }
        internal string Id { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed partial class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) { ShortName = name; }
        internal string ShortName { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public partial interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public partial class FormsViewGroup : global::Android.Views.ViewGroup
    {
        public FormsViewGroup(Context context) : base(context) { }
        internal virtual global::Android.Views.View NativeControl => null;
    }

    public partial class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
    }

    public partial class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }
        internal override global::Android.Views.View NativeControl => Control;

        protected virtual TNativeView CreateNativeControl() => null;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // In this stub the base class creates and attaches the native control itself, once an
            // element arrives and no control exists yet. In Xamarin.Forms the base does not do
            // this; each renderer calls SetNativeControl from its own OnElementChanged.
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control) SetNativeControl(control);
        }
    }

    public partial class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public partial class FormsTextView : global::Android.Widget.TextView
    {
        public FormsTextView(Context context) : base(context) { }
    }

    public partial class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public partial class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public partial class LabelRenderer : ViewRenderer<Label, FormsTextView>
    {
        public LabelRenderer(Context context) : base(context) { }
        protected override FormsTextView CreateNativeControl() => new FormsTextView(Context);
    }

    public partial class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ProgressBar CreateNativeControl() => new global::Android.Widget.ProgressBar(Context) { Max = 10000 };
    }

    public partial class SliderRenderer : ViewRenderer<Slider, global::Android.Widget.SeekBar>
    {
        public SliderRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.SeekBar CreateNativeControl() => new global::Android.Widget.SeekBar(Context) { Max = 1000 };

        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);
            // Progress is set only when an element is assigned here, so later changes to Value,
            // Minimum or Maximum leave it as it was. The Xamarin.Forms slider renderer also
            // updates it on those property changes. Example: Minimum 0, Maximum 10 and Value 2.5
            // give 0.25 × 1000 = 250.
            if (e.NewElement != null && e.NewElement.Maximum > e.NewElement.Minimum)
                Control.Progress = (int)((e.NewElement.Value - e.NewElement.Minimum) / (e.NewElement.Maximum - e.NewElement.Minimum) * Control.Max);
        }
    }

    public partial class SwitchRenderer : ViewRenderer<Switch, global::AndroidX.AppCompat.Widget.SwitchCompat>
    {
        public SwitchRenderer(Context context) : base(context) { }
        protected override global::AndroidX.AppCompat.Widget.SwitchCompat CreateNativeControl() => new global::AndroidX.AppCompat.Widget.SwitchCompat(Context);
    }

    // The legacy Frame renderer: the frame's own view, drawn by Draw.
    public partial class FrameRenderer : VisualElementRenderer<Frame>
    {
        /// <summary>
        /// This renderer adds nothing to its base here, so a frame shows only its plain background.
        /// The legacy Xamarin.Forms frame renderer also draws the border colour, the corner radius
        /// and the shadow.
        /// </summary>
        public FrameRenderer(Context context) : base(context) { }
    }

    sealed class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    // Bound to the element's renderer when it is shown: attached then, detached when the element leaves or drops the effect.
    public abstract partial class PlatformEffect : Effect
    {
        public global::Android.Views.ViewGroup Container { get; internal set; }
        public global::Android.Views.View Control { get; internal set; }

        public override void SendAttached()
        {
            if (Container == null && !NativeViews.Bind(this)) return;
            base.SendAttached();
        }

        public override void SendDetached()
        {
            base.SendDetached();
            Container = null;
            Control = null;
        }

        public override void SendOnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            if (IsAttached) OnElementPropertyChanged(args);
        }

        protected virtual void OnElementPropertyChanged(PropertyChangedEventArgs args) { }
    }

    public static partial class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) => self.IsDefault ? global::Android.Graphics.Color.Transparent
            : new global::Android.Graphics.Color((byte)(255 * self.R), (byte)(255 * self.G), (byte)(255 * self.B), (byte)(255 * self.A));
    }

    public static partial class ContextExtensions
    {
        public static double ToPixels(this Context self, double dp) => dp * self.Resources.DisplayMetrics.Density;
    }

    public static partial class ResourceManager
    {
        // The id of the app's drawable NAME (file name, extension and case aside); 0 if it has none.
        public static int GetDrawableByName(string name) =>
            (int?)global::Android.Content.Res.Resources.DrawableIds()
                .FirstOrDefault(f => string.Equals(f.Name, System.IO.Path.GetFileNameWithoutExtension(name ?? ""), StringComparison.OrdinalIgnoreCase))?.GetRawConstantValue() ?? 0;
    }

    internal static class NativeViews
    {
        static readonly Dictionary<Type, Type> Renderers = new Dictionary<Type, Type>();
        static readonly Dictionary<VisualElement, FormsViewGroup> Views = new Dictionary<VisualElement, FormsViewGroup>();

        // At Forms.Init: the renderers and effects the loaded assemblies export (the app's after the platform's, so they win).
        internal static void Register()
        {
            Renderers.Clear();
            Views.Clear();
            var platform = typeof(NativeViews).Assembly;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).OrderBy(a => a == platform ? 0 : 1))
            {
                foreach (var r in a.GetCustomAttributes<ExportRendererAttribute>()) Renderers[r.Handler] = r.Target;
                var group = a.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName;
                foreach (var e in a.GetCustomAttributes<ExportEffectAttribute>()) Registrar.RegisterEffect(group, e.Id, e.Type);
            }
        }

        internal static FormsViewGroup Get(Element element) => element is VisualElement v && Views.TryGetValue(v, out var view) ? view : null;

        internal static IEnumerable<PlatformEffect> Effects(Element element) =>
            element.Effects.Select(e => e as PlatformEffect ?? (e as RoutingEffect)?.Inner as PlatformEffect).Where(e => e != null);

        internal static bool Bind(PlatformEffect effect)
        {
            var view = Get(effect.Element);
            if (view == null) return false;
            effect.Container = view;
            effect.Control = view.NativeControl;
            return true;
        }

        // Lets go of elements no longer alive, then gives each shown element its renderer (sized and placed in pixels).
        internal static void Update(ICollection<Element> alive, IEnumerable<Element> shown, Context context)
        {
            foreach (var gone in Views.Keys.Where(e => !alive.Contains(e)).ToList()) Release(gone);
            var density = context.Resources.DisplayMetrics.Density;
            foreach (var element in shown.OfType<VisualElement>())
            {
                var view = Get(element) ?? Create(element, context);
                // Renderers get their pixel size and position only from this loop. In
                // Xamarin.Forms they are placed through Android's Layout call during the layout
                // pass.
                view.Width = (int)(Math.Max(0, element.Width) * density);
                view.Height = (int)(Math.Max(0, element.Height) * density);
                view.Left = (int)(element.X * density);
                view.Top = (int)(element.Y * density);
                if (view.NativeControl is global::Android.Views.View control)
                {
                    control.Width = view.Width;
                    control.Height = view.Height;
                }
            }
        }

        static FormsViewGroup Create(VisualElement element, Context context)
        {
            var type = element.GetType();
            while (type != null && !Renderers.ContainsKey(type)) type = type.BaseType;
            var view = (FormsViewGroup)Activator.CreateInstance(type == null ? typeof(DefaultRenderer) : Renderers[type], context);
            Views[element] = view;
            Get(element.Parent)?.AddView(view);
            ((IVisualElementRenderer)view).SetElement(element);
            foreach (var effect in Effects(element)) effect.SendAttached();
            return view;
        }

        static void Release(VisualElement element)
        {
            foreach (var effect in Effects(element)) effect.SendDetached();
            var view = Views[element];
            Views.Remove(element);
            Get(element.Parent)?.RemoveView(view);
            view.Dispose();
        }
    }
}
