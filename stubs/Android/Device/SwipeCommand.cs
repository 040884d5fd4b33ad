// The device's command swipe: opens a list row's swipe template (SfListView.SwipeItem on the row that holds the target).
using System.Reflection;

namespace Android
{
    public sealed partial class Device
    {
        void Swipe(string target)
        {
            var node = Find(target);
            for (var n = node; n != null; n = n.Parent)
                if (n.Element.GetType().GetMethod("SwipeItem", new[] { typeof(object) }) is MethodInfo swipe && ItemOf(n.Element, node.Element) is object item)
                {
                    if (!(bool)swipe.Invoke(n.Element, new[] { item })) Print("not swiped: " + target);
                    return;
                }
            if (node != null) Print("nothing to swipe: " + target);
        }
    }
}
