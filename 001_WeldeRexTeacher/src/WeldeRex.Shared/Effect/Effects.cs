/*
 * The RoutingEffect classes name platform effects by qualified ids, which the platform projects
 * register under the same strings. ChangeColorEffect's attached properties add a
 * ChangeColorSwitchEffect on their first change, and the platform side reads the colours through
 * the getters. IAnimatableTouch and ISnapshotable are the contracts that platform code calls into.
 * GestrueRecognizerGrid exposes public methods that outside code calls to raise its two events.
 */
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Shared.Effect
{
    public class AnimatableButtonEffect : RoutingEffect
    {
        /// <summary>
        /// The id must match the group and effect name exported on each platform; an id that
        /// resolves to nothing leaves the effect without any effect.
        /// </summary>
        public AnimatableButtonEffect() : base("WeldeRex.AnimatableButtonEffect") { }
    }

    public class ChangeColorSwitchEffect : RoutingEffect
    {
        public ChangeColorSwitchEffect() : base("WeldeRex.ChangeColorSwitchEffect") { }
    }

    public class SnapshotableEffect : RoutingEffect
    {
        public SnapshotableEffect() : base("WeldeRex.SnapshotableEffect") { }
    }

    // Switch colours: setting any of them puts a ChangeColorSwitchEffect on the switch, which applies them natively.
    public static class ChangeColorEffect
    {
        public static readonly BindableProperty TrueColorProperty = Create("TrueColor", typeof(Color), Color.Default);
        public static readonly BindableProperty FalseColorProperty = Create("FalseColor", typeof(Color), Color.Default);
        /// <summary>
        /// A string that defaults to null, unlike the two colour properties, which default to
        /// Color.Default.
        /// </summary>
        public static readonly BindableProperty ThumbBackgroundProperty = Create("ThumbBackground", typeof(string), null);

        public static Color GetTrueColor(BindableObject view) => (Color)view.GetValue(TrueColorProperty);
        public static void SetTrueColor(BindableObject view, Color value) => view.SetValue(TrueColorProperty, value);
        public static Color GetFalseColor(BindableObject view) => (Color)view.GetValue(FalseColorProperty);
        public static void SetFalseColor(BindableObject view, Color value) => view.SetValue(FalseColorProperty, value);
        public static string GetThumbBackground(BindableObject view) => (string)view.GetValue(ThumbBackgroundProperty);
        public static void SetThumbBackground(BindableObject view, string value) => view.SetValue(ThumbBackgroundProperty, value);

        static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.CreateAttached(name, type, typeof(ChangeColorEffect), defaultValue, propertyChanged: (b, o, n) =>
            {
                // Any of the three properties may be set first; the Any check keeps a single
                // effect per element however many of them are set.
                if (b is Element e && !e.Effects.OfType<ChangeColorSwitchEffect>().Any())
                    e.Effects.Add(new ChangeColorSwitchEffect());
            });
    }
}

namespace WeldeRex.Shared.Interface
{
    public interface IAnimatableTouch
    {
        void TouchesBegan();
        /// <summary>
        /// The sender lets the caller pass the touched element; the buttons in this project ignore
        /// it.
        /// </summary>
        void TouchesEnded(Element sender);
        void TouchesCancelled();
    }

    public interface ISnapshotable
    {
        System.Func<string, bool> OnSnapshot { get; set; }
    }
}

namespace WeldeRex.Shared.Control
{
    // A grid that reports a long press and a (confirmed) single tap; the Android renderer detects them.
    public class GestrueRecognizerGrid : Grid
    {
        public event System.EventHandler LongPressed;
        public event System.EventHandler SingleTapped;

        /// <summary>
        /// Public so outside code can call it; nothing in Grid raises LongPressed by itself.
        /// </summary>
        public void OnLongPress() => LongPressed?.Invoke(this, System.EventArgs.Empty);

        public void OnSingleTap() => SingleTapped?.Invoke(this, System.EventArgs.Empty);
    }
}
