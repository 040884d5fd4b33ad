/*
 * A BoxView standing for a link between two grid items, with static helpers that turn a pair of
 * cell coordinates into a pixel offset and length.
 */
using System;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class ConnectionGridLine : BoxView
    {
        public ConnectionGridItem From { get; }
        public ConnectionGridItem To { get; }

        public ConnectionGridLine(ConnectionGridItem from, ConnectionGridItem to)
        {
            From = from;
            To = to;
        }

        /// <summary>Pixel length of a line between two grid cells (X = column, Y = row).</summary>
        public static double GetConnectionLineLength(Point from, Point to)
        {
            var (dx, dy) = Offset(from, to);
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal static (double dx, double dy) Offset(Point from, Point to)
        {
            // Columns 0 and 4 give 2 gaps, which means 2 line widths plus 1 column width. dy is
            // half the row difference times row height plus blank, and keeps its sign.
            int gaps = (int)Math.Abs(to.X - from.X) / 2;
            return (gaps * ConnectionGridLayout.connectionLineWidth + Math.Max(gaps - 1, 0) * ConnectionGridLayout.eachColWidth,
                (to.Y - from.Y) / 2 * (ConnectionGridLayout.eachLineHeight + ConnectionGridLayout.eachBlank));
        }
    }
}
