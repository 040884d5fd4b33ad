// The device's commands photo, install and select.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Android
{
    public sealed partial class Device
    {
        // Packages other than this app that count as installed (for launching another app).
        public HashSet<string> Installed { get; } = new HashSet<string>();

        void ShelfCommand(string command, string arg)
        {
            switch (command)
            {
                case "photo":
                    if (File.Exists(arg)) Plugin.Media.CrossMedia.NextPhoto = Path.GetFullPath(arg);
                    else Print("no file: " + arg);
                    break;
                case "install":
                    Installed.Add(arg);
                    break;
                case "select":
                    Run(() => Select(arg));
                    break;
            }
        }

        // Chooses the item shown as ITEM in the picker (anything with ItemsSource and SelectedItem) named TARGET.
        void Select(string arg)
        {
            var (target, text) = Split(arg);
            var picker = Find(target)?.Subtree().Select(n => n.Element).FirstOrDefault(e => e.GetType().GetProperty("SelectedItem") != null);
            if (picker == null) return;
            var item = ((Property(picker, "ItemsSource") as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()).FirstOrDefault(i => i?.ToString() == text);
            if (item == null) Print("no item: " + text);
            else picker.GetType().GetProperty("SelectedItem").SetValue(picker, item);
        }
    }
}
