// The device's screen: the pages Application.Current shows (page, modal, Rg popups, alerts) as a text tree of visible
// views, and finding targets in it for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android
{
    public sealed partial class Device
    {
        sealed class Node
        {
            public Element Element;
            public Node Parent;
            public int Depth;
            public string Line;
            public readonly List<Node> Kids = new List<Node>();

            public IEnumerable<Node> Subtree() => new[] { this }.Concat(Kids.SelectMany(k => k.Subtree()));
        }

        static void ResetForms()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAllAsync(false);
            Application.Current = null;
        }

        // The pages on screen, bottom first: the page (top modal, else MainPage's current page), then the open popups.
        static List<(string Kind, Page Page)> Layers()
        {
            var layers = new List<(string, Page)>();
            var main = Application.Current?.MainPage;
            if (main == null) return layers;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            layers.Add((modal == null ? "page" : "modal", Shown(modal ?? main)));
            layers.AddRange(PopupNavigation.Instance.PopupStack.Select(p => ("popup", (Page)p)));
            return layers;
        }

        static Page Shown(Page page) => page is NavigationPage nav && nav.CurrentPage != null ? Shown(nav.CurrentPage) : page;

        static void LayoutPages()
        {
            // Every page is laid out at a fixed 360 by 640 size, while a real device lays pages
            // out to the size of its own screen.
            foreach (var (_, page) in Layers()) page.Layout(new Rectangle(0, 0, 360, 640));
            ShowNative();
        }

        static List<Node> Tree(Element root, int depth = 0, Node parent = null, List<Node> nodes = null)
        {
            nodes ??= new List<Node>();
            if (root is VisualElement v && !v.IsVisible) return nodes;
            var node = new Node { Element = root, Parent = parent, Depth = depth, Line = (IsItem(root) ? "- " : "") + Describe(root) };
            nodes.Add(node);
            parent?.Kids.Add(node);
            foreach (var child in root.LogicalChildren) Tree(child, depth + 1, node, nodes);
            return nodes;
        }

        // A public property by name; the most derived one when a control hides its base's.
        static object Property(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is PropertyInfo p && p.GetIndexParameters().Length == 0)
                    return p.GetValue(o);
            return null;
        }

        // List rows: ListView's cells; SfListView's item views (the list's ItemOf maps a row's element to its item).
        static bool IsItem(Element e) =>
            e.Parent is ListView || e.Parent?.Parent is Element list && ItemOf(list, e) != null && ItemOf(list, e.Parent) == null;

        static object ItemOf(Element list, Element e) =>
            list.GetType().GetMethod("ItemOf", new[] { typeof(Element) }) is MethodInfo m ? m.Invoke(list, new object[] { e })
            : list is ListView ? RowOf(list, e)?.BindingContext : null;

        static Element RowOf(Element list, Element e)
        {
            while (e != null && e.Parent != list) e = e.Parent;
            return e;
        }

        static string Describe(Element e)
        {
            var sb = new StringBuilder(Regex.Replace(e.GetType().Name, "`.*", ""));
            if (!string.IsNullOrEmpty(e.StyleId)) sb.Append(" [").Append(e.StyleId).Append(']');
            if (e is Page page && !string.IsNullOrEmpty(page.Title)) sb.Append(" \"").Append(page.Title).Append('"');
            var text = Text(e);
            if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text).Append('"');
            if (Property(e, "Placeholder") is string ph && ph.Length > 0) sb.Append(" placeholder=\"").Append(ph).Append('"');
            if (e is TextCell tc && !string.IsNullOrEmpty(tc.Detail)) sb.Append(" \"").Append(tc.Detail).Append('"');
            var source = e is Page ? null : Property(e, "Source");
            if (Source(source) is string file) sb.Append(' ').Append(file).Append(MissingImage(source));
            if (e is WebView && Property(e, "Title") is string title) sb.Append(" title=\"").Append(title).Append('"');
            if (e is CheckBox cb) sb.Append(cb.IsChecked ? " [x]" : " [ ]");
            if (e is Switch sw) sb.Append(sw.IsToggled ? " on" : " off");
            if (e is Slider sl) sb.Append(" value=").Append(sl.Value);
            if (e is ProgressBar pb) sb.Append(" progress=").Append(pb.Progress);
            if (e is XFShapeView.ShapeView shape && !shape.Color.IsDefault) sb.Append(" color=").Append(shape.Color.ToHex());
            if (e is VisualElement scaled && scaled.Scale != 1) sb.Append(" scale=").Append(scaled.Scale.ToString(CultureInfo.InvariantCulture));
            if (e is Syncfusion.SfPicker.XForms.SfPicker picker) sb.Append(" selected=\"").Append(picker.SelectedItem).Append('"');
            if (e is ZXing.Net.Mobile.Forms.ZXingBarcodeImageView z && z.Matrix != null) sb.Append(" qr=\"").Append(z.EncodedValue).Append("\" ").Append(z.Matrix.Width).Append('x').Append(z.Matrix.Height);
            if (IsTappable(e)) sb.Append(" (tap)");
            if (e is VisualElement ve && !ve.IsEnabled) sb.Append(" (disabled)");
            return sb.Append(NativeMarks(e)).ToString();
        }

        static string Text(Element e)
        {
            if (e is Label label && label.FormattedText != null) return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            if (e is TextCell cell) return cell.Text;
            if (!(Property(e, "Text") is string text)) return null;
            return e is Entry entry && entry.IsPassword ? new string('•', text.Length) : text;
        }

        static string Source(object source) => source switch
        {
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            UrlWebViewSource w => "url=" + w.Url,
            ImageSource i => i.GetType().Name,
            _ => null,
        };

        static bool IsTappable(Element e) =>
            e is Button || e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        static string Describe(AlertRequest a)
        {
            var sb = new StringBuilder(a.IsActionSheet ? "action sheet" : "alert");
            if (!string.IsNullOrEmpty(a.Title)) sb.Append(' ').Append(a.Title);
            sb.Append(':');
            if (!string.IsNullOrEmpty(a.Message)) sb.Append(' ').Append(a.Message);
            foreach (var b in Buttons(a)) sb.Append(" [").Append(b).Append(']');
            return sb.ToString();
        }

        static IEnumerable<string> Buttons(AlertRequest a) =>
            (a.Buttons ?? new string[0]).Concat(new[] { a.Accept, a.Cancel }).Where(b => !string.IsNullOrEmpty(b));

        string Render()
        {
            if (Activity == null || Activity.IsFinishing) return "(app closed)";
            var sb = new StringBuilder();
            foreach (var (kind, page) in Layers())
                foreach (var n in Tree(page))
                    sb.Append(' ', 2 * n.Depth).Append(n.Depth == 0 ? kind + " " : "").AppendLine(n.Line);
            foreach (var a in Alerts.Open) sb.AppendLine(Describe(a));
            return sb.ToString().TrimEnd('\n', '\r');
        }

        // Targets: in the top page or popup only; by x:Name, else by shown text, placeholder or image file, else by type; "#N" picks the Nth.
        Node Find(string target)
        {
            if (Alerts.Open.Count > 0) return Missing(target + " (an alert is open)");
            var m = Regex.Match(target, @"^(.*)#(\d+)$");
            var name = m.Success ? m.Groups[1].Value : target;
            var index = m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0;
            var top = Layers().LastOrDefault().Page;
            if (top == null) return Missing(target);
            var nodes = Tree(top);
            var found = nodes.Where(n => n.Element.StyleId == name).ToList();
            if (found.Count == 0) found = nodes.Where(n => Shows(n.Element, name)).ToList();
            if (found.Count == 0) found = nodes.Where(n => n.Element.GetType().Name == name).ToList();
            return index < found.Count ? found[index] : Missing(target);
        }

        Node Missing(string target)
        {
            Print("no target: " + target);
            return null;
        }

        static bool Shows(Element e, string name)
        {
            if (Text(e)?.Trim() == name || Property(e, "Placeholder") as string == name) return true;
            var file = Source(e is Page ? null : Property(e, "Source"));
            return file != null && (file == name || Path.GetFileName(file) == name || Path.GetFileNameWithoutExtension(file) == name);
        }
    }
}
