// The device's commands: show, tap, press, type, check, answer, back, intent, wait, quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android
{
    public sealed partial class Device
    {
        const double LongPress = 0.6;

        // Runs one command line and returns what the device printed (with anything printed since the last command).
        public string Execute(string commandLine)
        {
            var line = (commandLine ?? "").Trim();
            var command = line.Split(' ')[0];
            var arg = line.Substring(command.Length).Trim();
            if (Activity?.IsFinishing == true && command != "quit") command = "show";
            switch (command)
            {
                case "": Run(() => { }); break;
                case "show":
                    Run(() => { });
                    lock (_opened) _opened.Clear();
                    Print(Invoke(Render));
                    break;
                case "tap": if (!NativeTouch(arg, 0.1)) Run(() => Tap(arg)); break;
                case "press": if (!NativeTouch(arg, LongPress)) Print("nothing to press: " + arg); break;
                case "swipe": Run(() => Swipe(arg)); break;
                case "type": Run(() => TypeText(arg)); break;
                case "check": Run(() => Check(arg)); break;
                case "scan": Run(() => Scan(arg)); break;
                case "answer": Run(() => Answer(arg)); break;
                case "back": Run(Back); break;
                case "intent": Run(() => Activity?.PerformNewIntent(new Intent().PutExtra("ext_param", arg))); break;
                case "wait":
                    if (!double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)) Print("usage: wait SECONDS");
                    else AdvanceClock(TimeSpan.FromSeconds(seconds));
                    Settle();
                    break;
                case "quit": RunRaw(() => Activity?.PerformStop()); break;
                case "photo": case "install": case "select": ShelfCommand(command, arg); break;
                default: Print("unknown command: " + command); break;
            }
            return TakeOutput();
        }

        /// <summary>
        /// Tap calls the element's SendClicked, its tap recognizers or NotifyItemTapped directly,
        /// walking up from the target, while a real device routes the touch through the native view
        /// under the finger.
        /// </summary>
        void Tap(string target)
        {
            var node = Find(target);
            for (var n = node; n != null; n = n.Parent)
            {
                var e = n.Element;
                if (e is VisualElement ve && !ve.IsEnabled)
                {
                    Print("disabled: " + target);
                    return;
                }
                var clicked = e.GetType().GetMethod("SendClicked", BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
                if (clicked != null)
                {
                    clicked.Invoke(e, null);
                    return;
                }
                var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().Where(t => t.NumberOfTapsRequired <= 1).ToList();
                if (taps?.Count > 0)
                {
                    foreach (var t in taps) t.SendTapped((View)e);
                    return;
                }
                var itemTapped = e.GetType().GetMethod("NotifyItemTapped", new[] { typeof(object) });
                if (itemTapped != null && ItemOf(e, node.Element) is object item)
                {
                    itemTapped.Invoke(e, new[] { item });
                    return;
                }
            }
            if (node != null) Print("nothing to tap: " + target);
        }

        void TypeText(string arg)
        {
            var (target, text) = Split(arg);
            var node = Find(target);
            if (node == null) return;
            var input = node.Subtree().Select(n => n.Element).OfType<InputView>().FirstOrDefault();
            if (input == null)
            {
                Print("not an entry: " + target);
                return;
            }
            input.Focus();
            // The whole text is set in one assignment, so TextChanged fires once rather than per
            // keystroke as with a real keyboard, and Completed is then sent though no done key was
            // pressed.
            input.Text = text;
            input.GetType().GetMethod("SendCompleted", Type.EmptyTypes)?.Invoke(input, null);
            input.Unfocus();
        }

        // The check box or switch in the target, else the nearest one beside it (the target is its label).
        void Check(string target)
        {
            var node = Find(target);
            if (node == null) return;
            Element e = null;
            for (var n = node; n != null && e == null; n = n.Parent)
                e = n.Subtree().Select(x => x.Element).FirstOrDefault(x => x is CheckBox || x is Switch);
            if (e is CheckBox cb) cb.IsChecked = !cb.IsChecked;
            else if (e is Switch sw) sw.IsToggled = !sw.IsToggled;
            else Print("not a check box or switch: " + target);
        }

        // Back cancels an open alert or action sheet (dismisses one with no cancel button); else it reaches the activity.
        void Back()
        {
            if (Alerts.Open.LastOrDefault() is AlertRequest alert) alert.Answer(alert.Cancel);
            else Activity?.OnBackPressed();
        }

        void Answer(string button)
        {
            var alert = Alerts.Open.LastOrDefault();
            if (alert == null) Print("no alert open");
            else if (!Buttons(alert).Contains(button)) Print("no target: " + button);
            else alert.Answer(button);
        }

        // "TARGET TEXT" or "\"TARGET WITH SPACES\" TEXT"
        static (string, string) Split(string arg)
        {
            if (arg.StartsWith("\"") && arg.IndexOf('"', 1) is int q && q > 0)
                return (arg.Substring(1, q - 1), arg.Substring(q + 1).TrimStart());
            var i = arg.IndexOf(' ');
            return i < 0 ? (arg, "") : (arg.Substring(0, i), arg.Substring(i + 1));
        }
    }
}
