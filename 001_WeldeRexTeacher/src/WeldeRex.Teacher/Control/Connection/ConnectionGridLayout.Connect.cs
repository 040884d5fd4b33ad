/*
 * Turns taps into links between items in neighbouring groups of a grid, where each item's Position
 * is a grid cell and two columns make one group (X / 2). ConnectTo draws the line through
 * AddConnectionLine, records each end in the other's ConnectTo, stores the pair in answerDic and
 * raises GetResult. One-to-one mode first removes the clashing lines. GetAngle uses
 * ConnectionGridLine.Offset to turn the cell distance into pixels.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class ConnectionGridLayout
    {
        /// <summary>First tap selects an item; a tap on an item of a neighbouring column links the two.</summary>
        private void ConnectTo(ConnectionGridItem item)
        {
            var from = _lastTapped;
            // Any tap clears the previous selection, so tapping the selected item again only
            // deselects it.
            from?.UnSelect();
            _lastTapped = null;
            if (from == item)
                return;
            // With no previous tap, fromGroup equals group and the difference is 0, so the item is
            // just selected. Columns 0 and 2 give groups 0 and 1, which are neighbours; columns 0
            // and 4 are not.
            int group = (int)item.Position.X / 2, fromGroup = from == null ? group : (int)from.Position.X / 2;
            if (Math.Abs(fromGroup - group) != 1)
            {
                item.Select();
                _lastTapped = item;
                return;
            }
            // A pair that is already linked is left as it is, and nothing stays selected.
            if (from.ConnectTo.Contains(item.Position))
                return;
            if (OneToOneMode)
            {
                // Removes lines from from into item's group and lines from item into from's group,
                // using the line-tap handler; ToList fixes the set before any handler runs.
                foreach (var old in Children.OfType<ConnectionGridLine>().Where(l => Links(l, from, group) || Links(l, item, fromGroup)).ToList())
                    LineTapGesture_Tapped(old, EventArgs.Empty);
            }
            // _lastTapped holds from only while AddConnectionLine runs, and is cleared straight
            // after.
            _lastTapped = from;
            AddConnectionLine(item);
            _lastTapped = null;
            from.ConnectTo.Add(item.Position);
            item.ConnectTo.Add(from.Position);
            // Orders the pair by group, so the answer is stored left to right whatever order the
            // taps came in.
            var (left, right) = fromGroup < group ? (from, item) : (item, from);
            int leftGroup = Math.Min(fromGroup, group);
            // Each index is the position of the item's content in originItemCollection for its
            // group, not its grid row.
            int leftIndex = originItemCollection[leftGroup].IndexOf(left.Content), rightIndex = originItemCollection[leftGroup + 1].IndexOf(right.Content);
            // In two-column mode answers are keyed by the right index; otherwise they are keyed
            // per group by the left index. Linking left 2 to right 0 adds 2 to answerDic[0][0] in
            // the first case, or 0 to answerDic[0][2] in the second.
            if (isTwoCol)
                answerDic[0][rightIndex].Add(leftIndex);
            else
                answerDic[leftGroup][leftIndex].Add(rightIndex);
            OnPropertyChanged(nameof(GetResult));
        }

        /// <summary>
        /// True when the line has item at one end and its other end lies in otherGroup.
        /// </summary>
        private static bool Links(ConnectionGridLine line, ConnectionGridItem item, int otherGroup) =>
            (line.From == item || line.To == item) && (int)(line.From == item ? line.To : line.From).Position.X / 2 == otherGroup;

        /// <summary>Rotation in degrees of a line from cell <paramref name="first"/> to cell <paramref name="second"/>; positive when it goes down.</summary>
        private double GetAngle(Point first, Point second)
        {
            var (dx, dy) = ConnectionGridLine.Offset(first, second);
            // dx from Offset is never negative, so results lie from -90 to 90. For example, dx 100
            // and dy 100 give 45.
            return Math.Atan2(dy, dx) * 180 / Math.PI;
        }
    }
}
