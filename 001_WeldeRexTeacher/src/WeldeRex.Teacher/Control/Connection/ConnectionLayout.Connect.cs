/*
 * Turns taps into links between items in neighbouring groups of a free layout, where an item's
 * Position.X is its group index. ConnectTo draws the line through AddConnectionLine, records each
 * end in the other's ConnectTo, stores the pair in answerDic and raises GetResult. One-to-one mode
 * first removes the lines that clash.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class ConnectionLayout
    {
        /// <summary>First tap selects an item; a tap on an item of a neighbouring group links the two.</summary>
        private void ConnectTo(ConnectionItem item)
        {
            var from = _lastTapped;
            // Every tap clears the old selection; a second tap on the same item only deselects it.
            from?.UnSelect();
            _lastTapped = null;
            if (from == item)
                return;
            // With no earlier tap both groups match and the difference is 0, so the item becomes
            // selected. Groups 1 and 2 link, but groups 0 and 2 do not.
            int group = (int)item.Position.X, fromGroup = from == null ? group : (int)from.Position.X;
            if (Math.Abs(fromGroup - group) != 1)
            {
                item.Select();
                _lastTapped = item;
                return;
            }
            // A pair that is already linked does nothing more.
            if (from.ConnectTo.Contains(item.Position))
                return;
            if (OneToOneMode)
            {
                // Drops lines that join from to item's group, or item to from's group, through the
                // same handler a line tap uses. The list is copied before the handlers run.
                foreach (var old in Children.OfType<ConnectionLine>().Where(l => Links(l, from, group) || Links(l, item, fromGroup)).ToList())
                    LineTapGesture_Tapped(old, EventArgs.Empty);
            }
            // AddConnectionLine sees from in _lastTapped only during this call.
            _lastTapped = from;
            AddConnectionLine(item);
            _lastTapped = null;
            from.ConnectTo.Add(item.Position);
            item.ConnectTo.Add(from.Position);
            // The lower group is always treated as left, whichever item was tapped first.
            var (left, right) = fromGroup < group ? (from, item) : (item, from);
            int leftGroup = Math.Min(fromGroup, group);
            // Indexes come from each item's content in its group's originItemCollection.
            int leftIndex = originItemCollection[leftGroup].IndexOf(left.Content), rightIndex = originItemCollection[leftGroup + 1].IndexOf(right.Content);
            // In two-column mode, each right index lists its left indexes. Otherwise each left
            // index lists its right indexes per group; for example, group 1 item 3 to group 2 item
            // 0 adds 0 to answerDic[1][3].
            if (isTwoCol)
                answerDic[0][rightIndex].Add(leftIndex);
            else
                answerDic[leftGroup][leftIndex].Add(rightIndex);
            OnPropertyChanged(nameof(GetResult));
        }

        /// <summary>
        /// Matches a line touching item whose opposite end sits in otherGroup.
        /// </summary>
        private static bool Links(ConnectionLine line, ConnectionItem item, int otherGroup) =>
            (line.From == item || line.To == item) && (int)(line.From == item ? line.To : line.From).Position.X == otherGroup;

        /// <summary>Rotation in degrees of the line from <paramref name="from"/> to <paramref name="to"/> (pixels).</summary>
        private double GetAngle(Point from, Point to) => Math.Atan2(to.Y - from.Y, to.X - from.X) * 180 / Math.PI;
    }
}
