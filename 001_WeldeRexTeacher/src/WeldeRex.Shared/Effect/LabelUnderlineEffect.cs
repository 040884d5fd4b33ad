/*
 * A routing effect whose two attached flags, HasUnderline (default true) and HasThruline (default
 * false), are read through the static getters by the platform effect that draws the label.
 */
using Xamarin.Forms;

namespace WeldeRex.Shared.Effect
{
    public class LabelUnderlineEffect : RoutingEffect
    {
        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.CreateAttached("HasUnderline", typeof(bool), typeof(LabelUnderlineEffect), true);

        public static readonly BindableProperty HasThrulineProperty =
            BindableProperty.CreateAttached("HasThruline", typeof(bool), typeof(LabelUnderlineEffect), false);

        public LabelUnderlineEffect() : base("WeldeRex.LabelUnderlineEffect") { }

        public static bool GetHasUnderline(BindableObject view) => (bool)view.GetValue(HasUnderlineProperty);

        public static bool GetHasThruline(BindableObject view) => (bool)view.GetValue(HasThrulineProperty);
    }
}
