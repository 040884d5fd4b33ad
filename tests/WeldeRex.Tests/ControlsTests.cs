/*
 * Builds controls directly, without the app, lays each out on a phone-sized ContentPage through
 * Show, and drives them by sending taps to their gesture recognizers, setting entry texts or
 * calling their methods. Most tests cover the two matching layouts: Matching and Older fill their
 * item lists and the saved answer, call LoadItems and show the layout, Link taps pairs of items,
 * and GetResult is read back. GetResult holds rows split by "||" and values split by "|", with -1
 * for no link and a space for an empty blank. The constructor makes sure an ITextMeter is
 * registered, so size checks can work out their expected values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Effect;
using WeldeRex.Shared.Interface;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XFShapeView;
using Xunit;

namespace WeldeRex.Tests
{
    // The controls no page uses (issue 13). They touch DependencyService and UiThread, which are process-wide: same collection as the device tests.
    [Collection("app")]
    public class ControlsTests
    {
        /// <summary>
        /// Estimates text size linearly: width is 0.6 × font size per character and height is 1.3 ×
        /// font size, so "___" at size 20 gives 36 × 26.
        /// </summary>
        sealed class TestTextMeter : ITextMeter
        {
            public Size MeasureLabelTextWidth(string text, double fontSize) => new Size(text.Length * fontSize * 0.6, fontSize * 1.3);
        }

        public ControlsTests()
        {
            // The Android assembly is loaded before the lookup, and TestTextMeter is registered
            // only if no ITextMeter is found by then.
            Assembly.Load("WeldeRex.Teacher.Android");
            if (DependencyService.Get<ITextMeter>() == null)
                DependencyService.Register<TestTextMeter>();
        }

        /// <summary>
        /// Columns of equal length, three items each, for the two-column tests; Left, Middle and
        /// Right serve the three-column tests.
        /// </summary>
        static readonly string[] Fruit = { "apple", "banana", "cherry" }, Chinese = { "香蕉", "樱桃", "苹果" };
        static readonly string[] Left = { "A", "B", "C" }, Middle = { "1", "2", "3" }, Right = { "x", "y", "z" };

        // Lays the view out on a phone-sized page, then runs what it posted to the main thread.
        static T Show<T>(T view, double width = 360, double height = 640) where T : View
        {
            // UiThread.Post is pointed at a queue, so work a view posts during layout runs here
            // synchronously, after the layout.
            var posted = new Queue<Action>();
            UiThread.Post = posted.Enqueue;
            try
            {
                // Laying out through a page gives the view real bounds, 360 × 640 unless the
                // caller passes another size.
                new ContentPage { Content = view }.Layout(new Rectangle(0, 0, width, height));
                // A posted action may post more, so the loop runs until the queue is empty.
                while (posted.Count > 0)
                    posted.Dequeue()();
            }
            finally { UiThread.Post = null; }
            return view;
        }

        /// <summary>
        /// Sends a tap through the view's first TapGestureRecognizer, as a touch would.
        /// </summary>
        static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
        /// <summary>
        /// An item's view is a layout; its first child that has any gesture recognizer is the part
        /// that takes taps.
        /// </summary>
        static View Tappable(View itemView) => ((Layout<View>)itemView).Children.First(v => v.GestureRecognizers.Count > 0);
        static HomeworkEntry[] Blanks(View itemView) => ((Layout<View>)itemView).Children.OfType<HomeworkEntry>().ToArray();

        static ConnectionGridLayout Matching(string correct, string saved, params string[][] groups)
        {
            // originItemCollection holds the raw strings and ItemCollection wraps each one as an
            // item. CorrectAnswer and preAnswer use the GetResult format, and an empty preAnswer
            // starts with nothing linked.
            var grid = new ConnectionGridLayout
            {
                originItemCollection = groups.Select(g => g.ToList()).ToList(),
                ItemCollection = groups.Select(g => g.Select(c => new ConnectionGridItem { Content = c, Temp = "L7-3-2" }).ToList()).ToList(),
                CorrectAnswer = correct,
                preAnswer = saved
            };
            grid.LoadItems();
            // Three columns are laid out landscape at 640 × 360, and two columns portrait at 360 ×
            // 640.
            return Show(grid, groups.Length > 2 ? 640 : 360, groups.Length > 2 ? 360 : 640);
        }

        static void Link(ConnectionGridLayout grid, params (int g1, int i1, int g2, int i2)[] links)
        {
            foreach (var (g1, i1, g2, i2) in links)
            {
                // Each link is two taps: the first selects an item, the second links it to an item
                // in a neighbouring column.
                Tap(Tappable(grid.ItemCollection[g1][i1].View));
                Tap(Tappable(grid.ItemCollection[g2][i2].View));
            }
        }

        static ConnectionLayout Older(string correct, string saved, params string[][] groups)
        {
            // Same setup for the older ConnectionLayout, shown at the default size.
            var layout = new ConnectionLayout { originItemCollection = groups.Select(g => g.ToList()).ToList(), CorrectAnswer = correct, preAnswer = saved };
            layout.ItemCollection = groups.Select(g => g.Select(c => new ConnectionItem { Content = c, Temp = "L7-3-2" }).ToList()).ToList();
            layout.LoadItems();
            return Show(layout);
        }

        static void Link(ConnectionLayout layout, params (int g1, int i1, int g2, int i2)[] links)
        {
            foreach (var (g1, i1, g2, i2) in links)
            {
                Tap(Tappable(layout.ItemCollection[g1][i1].View));
                Tap(Tappable(layout.ItemCollection[g2][i2].View));
            }
        }

        [Fact]
        public void GridTwoColumnsLinksGiveOneSegmentPerRightItem()
        {
            // "2||3||1" has one segment per right item, holding the 1-based number of its left
            // item: right 0 goes to left 2, right 1 to left 3, and right 2 to left 1.
            var grid = Matching("2||3||1", "", Fruit, Chinese);
            // With nothing linked, every segment is -1.
            Assert.Equal("-1||-1||-1", grid.GetResult);
            Link(grid, (0, 0, 1, 2));
            // Linking left 0 to right 2 puts 1, left 0's 1-based number, in the third segment.
            Assert.Equal("-1||-1||1", grid.GetResult);
            // Tap order does not matter: the first pair starts from the right column.
            Link(grid, (1, 0, 0, 1), (0, 2, 1, 1));
            Assert.Equal(grid.CorrectAnswer, grid.GetResult);

            var line = grid.Children.OfType<ConnectionGridLine>().Single(l => l.From.Content == "apple");
            Assert.Equal(40, ConnectionGridLayout.connectionLineWidth);
            // The line width is the distance between its ends: 40 across and 240 down gives √(40²
            // + 240²) ≈ 243.3.
            Assert.Equal(Math.Sqrt(40 * 40 + 240 * 240), line.WidthRequest, 6);
            // The width comes from the two item positions through GetConnectionLineLength.
            Assert.Equal(ConnectionGridLine.GetConnectionLineLength(line.From.Position, line.To.Position), line.WidthRequest);
            // The rotation is the slope angle in degrees, atan2(240, 40) ≈ 80.5°.
            Assert.Equal(Math.Atan2(240, 40) * 180 / Math.PI, line.Rotation, 6);
            Assert.Equal(new Point(2, 5), line.To.Position);
        }

        [Fact]
        public void GridSelectsFirstAndLinksOnlyNeighbouringColumns()
        {
            var grid = Matching("2||3||1", "", Fruit, Chinese);
            var apple = (Label)Tappable(grid.ItemCollection[0][0].View);
            var banana = (Label)Tappable(grid.ItemCollection[0][1].View);
            Tap(apple);
            // The first tap selects: the item turns red.
            Assert.Equal(Color.Red, apple.TextColor);
            Tap(banana);
            // Tapping another item in the same column moves the selection, and the previous item
            // turns green.
            Assert.Equal(Color.Green, apple.TextColor);
            Assert.Equal(Color.Red, banana.TextColor);
            Tap(banana);
            // Tapping the selected item again deselects it.
            Assert.Equal(Color.Green, banana.TextColor);
            // Taps within one column only move or clear the selection, so no line is drawn.
            Assert.Empty(grid.Children.OfType<ConnectionGridLine>());
        }

        [Fact]
        public void GridManyToOneRowsAreSortedAndJoinedWithBars()
        {
            // The right column is shorter, so this is many-to-one: a segment lists every left
            // index linked to that right item.
            var grid = Matching("1|3||2", "", new[] { "a", "b", "e" }, new[] { "元音", "辅音" });
            Assert.False(grid.OneToOneMode);
            // The left items are linked as 3 then 1, yet the first segment reads "1|3", sorted and
            // joined with a bar.
            Link(grid, (0, 2, 1, 0), (0, 0, 1, 0), (1, 1, 0, 1));
            Assert.Equal("1|3||2", grid.GetResult);
        }

        [Fact]
        public void GridOneToOneModeReplacesTheItemsOldLine()
        {
            var grid = Matching("2||3||1", "", Fruit, Chinese);
            Assert.True(grid.OneToOneMode);
            // In one-to-one mode, linking left 0 to right 0 and then to right 2 keeps only the
            // second link.
            Link(grid, (0, 0, 1, 0), (0, 0, 1, 2));
            Assert.Equal("-1||-1||1", grid.GetResult);
            // Linking banana to right 2 replaces apple's line there, so the segment becomes 2 and
            // only one line is left.
            Link(grid, (1, 2, 0, 1));
            Assert.Equal("-1||-1||2", grid.GetResult);
            Assert.Single(grid.Children.OfType<ConnectionGridLine>());
        }

        [Fact]
        public void GridTappingALineClearsItsAnswer()
        {
            var grid = Matching("2||3||1", "", Fruit, Chinese);
            Link(grid, (0, 0, 1, 2), (0, 1, 1, 0), (0, 2, 1, 1));
            // Tapping a line removes it and sets its right segment back to -1; the other two lines
            // stay.
            Tap(grid.Children.OfType<ConnectionGridLine>().Single(l => l.To.Content == "樱桃"));
            Assert.Equal("2||-1||1", grid.GetResult);
            Assert.Equal(2, grid.Children.OfType<ConnectionGridLine>().Count());
            Link(grid, (1, 1, 0, 2));
            Assert.Equal("2||3||1", grid.GetResult);
        }

        [Fact]
        public void GridBlanksFollowTheirRowAndRowsWithoutBlanksStillAnswer()
        {
            // A right item containing "___" adds its blank's text after the left index, so "2|5"
            // means left 2 is linked and the blank holds 5. A row with no blank ends at its index,
            // like the third row's "3".
            var grid = Matching("2|5||1|2||3", "", new[] { "1+1", "2+3", "3+3" }, new[] { "五 = ___", "二 = ___", "六" });
            Link(grid, (0, 0, 1, 1), (0, 1, 1, 0), (0, 2, 1, 2));
            Blanks(grid.ItemCollection[1][0].View)[0].Text = "5";
            // An empty blank reads as a space, as in "1| ".
            Assert.Equal("2|5||1| ||3", grid.GetResult);
            Blanks(grid.ItemCollection[1][1].View)[0].Text = "2";
            Assert.Equal(grid.CorrectAnswer, grid.GetResult);
        }

        [Fact]
        public void GridTwoColumnRestoreRedrawsLinesAndBlankTexts()
        {
            string[] left = { "1+1", "2+3", "3+3", "1+5" }, right = { "五 = ___", "二", "六" };
            // Four left items against three right ones: the saved answer brings back the links,
            // the blank's text and all four lines, with right 2 holding both 3 and 4.
            var grid = Matching("2|5||1||3|4", "2|5||1||3|4", left, right);
            Assert.Equal("2|5||1||3|4", grid.GetResult);
            Assert.Equal("5", Blanks(grid.ItemCollection[1][0].View)[0].Text);
            Assert.Equal(4, grid.Children.OfType<ConnectionGridLine>().Count());

            // Even with no correct answer, a saved answer comes back as saved; with neither,
            // unlinked rows read -1 and the blank reads as a space.
            Assert.Equal("-1| ||-1||1", Matching("", "-1| ||-1||1", left, right).GetResult);
            Assert.Equal("-1| ||-1||-1", Matching("", "", left, right).GetResult);
        }

        [Fact]
        public void GridThreeColumnsGiveMiddleAndRightPerLeftRow()
        {
            // In three columns each left row has a segment holding its middle index and then a
            // right index.
            var grid = Matching("2|3||3|1||1|2", "", Left, Middle, Right);
            Assert.Equal("-1|-1||-1|-1||-1|-1", grid.GetResult);
            Link(grid, (1, 1, 2, 2));
            Assert.Equal("-1|3||-1|-1||-1|-1", grid.GetResult);
            Link(grid, (0, 0, 1, 1), (0, 1, 1, 2), (2, 0, 1, 2), (0, 2, 1, 0), (1, 0, 2, 1));
            Assert.Equal(grid.CorrectAnswer, grid.GetResult);
            // Tapping the line from A clears only its middle value; the right value 3 stays.
            Tap(grid.Children.OfType<ConnectionGridLine>().Single(l => l.From.Content == "A"));
            Assert.Equal("-1|3||3|1||1|2", grid.GetResult);

            // A left column longer than the middle one.
            string[] longer = { "A", "B", "C", "D" };
            // A left column of four against three middle items still gets a fourth segment.
            grid = Matching("2|3||3|1||1|2||2|1", "", longer, Middle, Right);
            Link(grid, (0, 3, 1, 1));
            Assert.Equal("-1|-1||-1|-1||-1|-1||2|-1", grid.GetResult);
            // Removing the only line sets that row back to -1.
            Tap(grid.Children.OfType<ConnectionGridLine>().Single());
            Assert.Equal("-1|-1||-1|-1||-1|-1||-1|-1", grid.GetResult);
            // The older layout gives the same result for the same link.
            var older = Older("2|3||3|1||1|2||2|1", "", longer, Middle, Right);
            Link(older, (0, 3, 1, 1));
            Assert.Equal("-1|-1||-1|-1||-1|-1||2|-1", older.GetResult);
        }

        [Fact]
        public void GridThreeColumnRestoreDrawsTheRightLineFromTheRowsOwnMiddleItem()
        {
            Assert.Equal("2|3||3|1||1|2", Matching("2|3||3|1||1|2", "2|3||3|1||1|2", Left, Middle, Right).GetResult);
            // A saved answer that differs from the correct one is restored as saved, not
            // corrected.
            var wrong = Matching("2|3||3|1||1|2", "1|3||3|1||2|2", Left, Middle, Right);
            Assert.Equal("1|3||3|1||2|2", wrong.GetResult);
            Assert.Contains(wrong.Children.OfType<ConnectionGridLine>(), l => l.From.Content == "2" && l.To.Content == "z");
            // A partly filled saved answer comes back with only those values.
            Assert.Equal("-1|3||-1|-1||1|-1", Matching("2|3||3|1||1|2", "-1|3||-1|-1||1|-1", Left, Middle, Right).GetResult);
        }

        [Fact]
        public void OlderLayoutLinksSelectsTextItemsAndKeepsBlanksPerRow()
        {
            var layout = Older("2|5||1|2", "", new[] { "1+1", "2+3" }, new[] { "五 = ___", "二 = ___" });
            // A right item that holds text and a blank can still be selected: its label turns red,
            // then green on the second tap.
            var five = (Label)Tappable(layout.ItemCollection[1][0].View);
            Tap(five);
            Assert.Equal(Color.Red, five.TextColor);
            Tap(five);
            Assert.Equal(Color.Green, five.TextColor);
            Link(layout, (0, 0, 1, 1), (0, 1, 1, 0));
            Blanks(layout.ItemCollection[1][0].View)[0].Text = "5";
            Blanks(layout.ItemCollection[1][1].View)[0].Text = "2";
            Assert.Equal("2|5||1|2", layout.GetResult);
            Assert.Equal(2, layout.Children.OfType<ConnectionLine>().Count());

            var back = Older("2|5||1|2", "2|5||1|2", new[] { "1+1", "2+3" }, new[] { "五 = ___", "二 = ___" });
            Assert.Equal("2|5||1|2", back.GetResult);
            // The restore puts each blank's text back into its own row.
            Assert.Equal("2", Blanks(back.ItemCollection[1][1].View)[0].Text);
        }

        [Fact]
        public void OlderLayoutRestoresBothAnswerForms()
        {
            // The older layout restores both the two-column and the three-column forms as saved.
            Assert.Equal("2||-1||1", Older("2||3||1", "2||-1||1", Fruit, Chinese).GetResult);
            Assert.Equal("1|3||3|1||2|2", Older("2|3||3|1||1|2", "1|3||3|1||2|2", Left, Middle, Right).GetResult);
        }

        [Fact]
        public void WrapLayoutWrapsPiecesIntoRowsWithinTheWidth()
        {
            var wrap = new HorizontalThenVerticalWrapLayout();
            // UnderlineLayout splits the sentence into pieces, which are added to the wrap one at
            // a time.
            foreach (View piece in new UnderlineLayout("My <u>school bag</u> holds a ___ , two ____ and the ruler my teacher gave me").returnAllobjects)
                wrap.Children.Add(piece);
            // A CustomLabel holding "\n" starts a new row: it sits at x 0, and the next piece
            // shares its row.
            var stop = new CustomLabel("\n");
            var after = new CustomLabel("end");
            wrap.Children.Add(stop);
            wrap.Children.Add(after);
            Show(wrap);

            // No piece may extend past the 360 width.
            Assert.All(wrap.Children, v => Assert.True(v.X + v.Width <= 360));
            var rows = wrap.Children.GroupBy(v => v.Y).ToList();
            Assert.True(rows.Count >= 3);
            // Within each row, the pieces are placed left to right.
            Assert.All(rows, r => Assert.Equal(r.Select(v => v.X).OrderBy(x => x), r.Select(v => v.X)));
            Assert.Equal((0d, stop.Y), (stop.X, after.Y));
            // Count - 3 is the last sentence piece, which must sit on an earlier row than the "\n"
            // label.
            Assert.True(stop.Y > wrap.Children[wrap.Children.Count - 3].Y);

            var y = after.Y;
            // A larger RowSpacing pushes later rows down on the next layout.
            wrap.RowSpacing = 20;
            wrap.ForceLayout();
            Assert.True(after.Y > y);
            Assert.True(wrap.Measure(360, double.PositiveInfinity).Request.Height > 0);

            // A tall piece's height counts in its own row, on every pass; measuring wraps as laying out does.
            var boxes = new HorizontalThenVerticalWrapLayout();
            // Each box is 200 wide, so only one fits across 360 and every box gets its own row.
            foreach (var height in new[] { 20, 60, 20, 20, 60 })
                boxes.Children.Add(new BoxView { WidthRequest = 200, HeightRequest = height });
            Show(boxes);
            // Each top is the previous top plus that box's height plus 2: 0+20+2=22, 22+60+2=84,
            // 84+20+2=106, 106+20+2=128.
            var tops = new[] { 0d, 22, 84, 106, 128 };
            Assert.Equal(tops, boxes.Children.Select(v => v.Y));
            // A second layout pass has to give the same tops.
            boxes.ForceLayout();
            Assert.Equal(tops, boxes.Children.Select(v => v.Y));
            // Uses the height of one text line at the Large named size.
            var line = DependencyService.Get<ITextMeter>().MeasureLabelTextWidth("L", Device.GetNamedSize(NamedSize.Large, typeof(Label))).Height;
            var lines = new HorizontalThenVerticalWrapLayout();
            for (var i = 0; i < 5; i++)
                lines.Children.Add(new BoxView { WidthRequest = 200, HeightRequest = line });
            Show(lines);
            // The measured height must reach at least the bottom of the last box.
            Assert.True(lines.Measure(360, double.PositiveInfinity).Request.Height >= lines.Children.Last().Bounds.Bottom);
        }

        [Fact]
        public void UnderlineLayoutSplitsUnderlinesWordsAndBlanks()
        {
            var underline = new UnderlineLayout("I <u>like</u> ___ tea");
            var pieces = underline.returnAllobjects;
            // "I <u>like</u> ___ tea" yields I, a space, "like " underlined with its trailing
            // space, the blank, which is not a Label and so reads null, a space and tea.
            Assert.Equal(new[] { "I", " ", "like ", null, " ", "tea" }, pieces.Select(p => (p as Label)?.Text));
            // returnViews is exactly the children of the content layout.
            Assert.Equal(((Layout<View>)underline.Content).Children, underline.returnViews);
            var like = (CustomLabel)pieces[2];
            Assert.True(like.IsUnderline);
            Assert.Equal(Color.Purple, like.TextColor);
            Assert.IsType<LabelUnderlineEffect>(Assert.Single(like.Effects));
            Assert.True(LabelUnderlineEffect.GetHasUnderline(like));
            Assert.False(LabelUnderlineEffect.GetHasThruline(like));

            var blank = Assert.IsType<HomeworkEntry>(pieces[3]);
            var size = DependencyService.Get<ITextMeter>().MeasureLabelTextWidth("___", Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            // The blank is the meter's "___" size plus 10 in width and plus 14 in height.
            Assert.Equal(size.Width + 10, blank.WidthRequest);
            Assert.Equal(size.Height + 14, blank.HeightRequest);
            Assert.Equal("___", Assert.Single(underline.returnUnderLineLabels).Text);

            var tap = new TapGestureRecognizer();
            // SetTapEvent adds the recognizer only to labels without an underline.
            underline.SetTapEvent(tap);
            Assert.All(underline.returnNoUnderLinelabels, l => Assert.Contains(tap, l.GestureRecognizers));
            Assert.DoesNotContain(tap, like.GestureRecognizers);
        }

        [Fact]
        public void HomeworkEntryHoldsTextAndShowsFocus()
        {
            var blank = new HomeworkEntry { FontSize = 20 };
            // The HomeworkEntry's first child is the Entry that holds its text.
            var entry = (Entry)blank.Children[0];
            Assert.Equal(Color.LightGray, blank.BackgroundColor);
            blank.SetCheck();
            Assert.True(entry.IsFocused);
            // The background shows focus: light gray when idle, light green after SetCheck.
            Assert.Equal(Color.LightGreen, blank.BackgroundColor);
            blank.SetCheck(false);
            Assert.Equal(Color.LightGray, blank.BackgroundColor);

            blank.Text = "ca";
            // AddText appends to the current text.
            blank.AddText("t");
            Assert.Equal("cat", entry.Text);
            Assert.Equal("cat", blank.GetTextValue());
            blank.Clear();
            Assert.Equal("", blank.Text);

            blank.SetWidth("ab");
            // For "ab" the width equals the meter's width of "WWW" at font size 20, which is 36
            // with the test meter.
            Assert.Equal(DependencyService.Get<ITextMeter>().MeasureLabelTextWidth("WWW", 20).Width, blank.WidthRequest);
            blank.SetWidth(80);
            // The number overload sets the width of the inner Entry.
            Assert.Equal(80, entry.WidthRequest);
        }

        /// <summary>
        /// Records the last parameter it was executed with; it can always execute.
        /// </summary>
        sealed class Probe : ICommand
        {
            public object Last;
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => Last = parameter;
        }

        [Fact]
        public void RadioButtonsUncheckTheOthersOfTheirGroup()
        {
            // Three buttons without a GroupName and two in the "size" group.
            var plain = Enumerable.Range(0, 3).Select(_ => new RadioButton { WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Start }).ToList();
            var group = Enumerable.Range(0, 2).Select(_ => new RadioButton { GroupName = "size", WidthRequest = 30, HeightRequest = 30, HorizontalOptions = LayoutOptions.Start }).ToList();
            var stack = new StackLayout();
            foreach (var r in plain.Concat(group))
                stack.Children.Add(r);
            Show(stack);
            var probe = new Probe();
            plain[2].CheckedCommand = probe;
            plain[2].CheckedCommandParameter = "third";
            plain[2].CheckedColor = Color.Blue;
            var events = new List<bool>();
            plain[1].CheckChanged += (s, on) => events.Add(on);

            Tap(plain[1]);
            Tap(group[0]);
            Tap(plain[2]);
            // Buttons without a GroupName act as one group, so tapping plain[2] unchecks plain[1]
            // but leaves group[0] checked.
            Assert.Equal(new[] { false, false, true }, plain.Select(r => r.IsChecked));
            Assert.Equal(new[] { true, false }, group.Select(r => r.IsChecked));
            // plain[1] raised CheckChanged twice: true when tapped, false when plain[2] took over.
            Assert.Equal(new[] { true, false }, events);
            Assert.Equal("third", probe.Last);
            var dot = Assert.IsType<ShapeView>(plain[2].Content);
            Assert.Equal(Color.Blue, dot.Color);
            // The dot's size: 30 − 2 × 2 − 4 = 22.
            Assert.Equal(30 - 2 * 2 - 4, dot.WidthRequest);
            // An unchecked button has no content.
            Assert.Null(plain[1].Content);
            Tap(Show(new RadioButton { WidthRequest = 30, HeightRequest = 30 }));
            Assert.True(plain[2].IsChecked); // a button on another page keeps its state

            var closed = ShowAndDropARadioButton();
            // Two collections with finalizers run in between free anything that is only weakly
            // referenced.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(closed.IsAlive); // no group keeps the button of a closed page
        }

        /// <summary>
        /// NoInlining keeps the strong reference inside this helper's frame, so the caller holds
        /// only the WeakReference.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference ShowAndDropARadioButton() => new WeakReference(Show(new RadioButton { WidthRequest = 30, HeightRequest = 30 }));

        /// <summary>
        /// A label bound to the item itself, used as the item template.
        /// </summary>
        static object TextCell()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, ".");
            return label;
        }

        [Fact]
        public void HorizontalItemsViewTapTogglesSelectionAndFollowsTheCollection()
        {
            var classes = new ObservableCollection<string> { "一班", "二班", "三班" };
            var view = new HorizontalItemsView { SelectionBackgroundColor = Color.Yellow, ItemTemplate = new DataTemplate(TextCell), ItemsSource = classes };
            var log = new List<string>();
            view.ItemSelected += (s, e) => log.Add("+" + e.Data);
            view.ItemUnSelected += (s, e) => log.Add("-" + e.Data);
            // Changes made to the collection before Show are reflected: 三班 removed, 四班 appended.
            classes.Add("四班");
            classes.Remove("三班");
            Show(view);
            var strip = (StackLayout)((ScrollView)view.Content).Content;
            Assert.Equal(new[] { "一班", "二班", "四班" }, strip.Children.Select(v => ((Label)v).Text));
            // The strip is horizontal: later items sit further right.
            Assert.True(strip.Children[2].X > strip.Children[1].X);

            Tap(strip.Children[1]);
            // With single selection, tapping another item replaces the selection without raising
            // ItemUnSelected for the old one, which is why the log has no "-二班".
            Tap(strip.Children[2]);
            Assert.Equal(new object[] { "四班" }, view.SelectedItems);
            Assert.Equal(Color.Yellow, strip.Children[2].BackgroundColor);
            Assert.Equal(Color.Transparent, strip.Children[1].BackgroundColor);
            // Tapping the selected item unselects it.
            Tap(strip.Children[2]);
            Assert.Empty(view.SelectedItems);
            Assert.Equal(new[] { "+二班", "+四班", "-四班" }, log);

            view.MultiSelection = true;
            view.SelectItem("一班");
            view.SelectItem("二班");
            // ItemIsSelected accepts either the item or its view.
            Assert.True(view.ItemIsSelected("一班") && view.ItemIsSelected(strip.Children[1]));

            var next = new ObservableCollection<string> { "五班", "六班" };
            // A new ItemsSource rebuilds the strip from the new collection.
            view.ItemsSource = next;
            Assert.Equal(new[] { "五班", "六班" }, strip.Children.Select(v => ((Label)v).Text));
            next.Move(1, 0);
            // After Move only the set of texts is checked, sorted, not their order.
            Assert.Equal(new[] { "五班", "六班" }, strip.Children.Select(v => ((Label)v).Text).OrderBy(t => t, StringComparer.Ordinal));
            next.Clear();
            Assert.Empty(strip.Children);

            var numbers = new ObservableCollection<int> { 1, 2, 3 };
            view.ItemsSource = numbers;
            // The ints are shown through the binding as text, and SelectItem takes the item value.
            numbers.Remove(2);
            view.SelectItem(3);
            Assert.Equal(new[] { "1", "3" }, strip.Children.Select(v => ((Label)v).Text));
            Assert.Equal(new object[] { 3 }, view.SelectedItems);

            var console = Console.Out;
            var written = new System.IO.StringWriter();
            // Console.Out is swapped to catch the message and restored in finally even if the
            // assignment throws.
            Console.SetOut(written);
            try { view.ItemsSource = new List<string> { "七班" }; }
            finally { Console.SetOut(console); }
            // A List, which lacks INotifyCollectionChanged, is still shown, and a console message
            // names that interface.
            Assert.Equal("七班", ((Label)Assert.Single(strip.Children)).Text);
            Assert.Contains("INotifyCollectionChanged", written.ToString());
        }

        [Fact]
        public void ListWithGridLayoutFillsRowsOfColumnCount()
        {
            var list = new ListWithGridLayout { ColumnCount = 3, ItemTemplate = new DataTemplate(TextCell) };
            list.ItemsSource = new[] { "张三", "李四", "王五", "赵六", "钱七", "孙八", "周九" };
            Show(list);
            Assert.Equal(3, list.RowDefinitions.Count);
            // Seven items at three columns: row = i / 3 and column = i % 3, so item 6 goes to row
            // 2, column 0.
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2 }, list.Children.Select(Grid.GetRow));
            Assert.Equal(new[] { 0, 1, 2, 0, 1, 2, 0 }, list.Children.Select(Grid.GetColumn));
            // With the Xamarin.Forms default column spacing of 6, each column is (360 − 12) / 3 =
            // 116 wide, so x = i × 122.
            Assert.Equal(new[] { 0d, 122, 244 }, list.Children.Take(3).Select(v => v.X));
            Assert.Equal("周九", ((Label)list.Children[6]).Text);
            list.RowHeight = 60;
            // Setting RowHeight changes every row definition.
            Assert.All(list.RowDefinitions, r => Assert.Equal(60, r.Height.Value));
        }

        [Fact]
        public void SelectableListViewItemColoursFollowItsState()
        {
            var item = new SelectableListViewItem { Text = "7", SelectedColor = Color.Orange, NormalTextColor = Color.Black, WidthRequest = 60, HeightRequest = 60, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
            Show(item);
            // Children[0] is the ShapeView, and its content is the Label.
            var shape = (ShapeView)item.Children[0];
            var label = (Label)shape.Content;
            Assert.Equal("7", label.Text);
            item.IsSelected = true;
            // When selected, the shape is orange with white text.
            Assert.Equal((Color.Orange, Color.White), (shape.Color, label.TextColor));
            item.SpecialState = true;
            item.IsSelected = false;
            // With SpecialState set and not selected, the shape is green (99, 222, 110) with white
            // text.
            Assert.Equal((Color.FromRgb(99, 222, 110), Color.White), (shape.Color, label.TextColor));
            item.SpecialState = false;
            // With neither set, the shape is white and the text is NormalTextColor.
            Assert.Equal((Color.White, Color.Black), (shape.Color, label.TextColor));
            item.ShapeType = ShapeType.Box;
            // The Box shape uses a corner radius of 10.
            Assert.Equal(10, shape.CornerRadius);
            item.Marked = true;
            // Marked adds a second child 20 wide, and unmarking removes it again.
            Assert.Equal(20, item.Children[1].WidthRequest);
            item.Marked = false;
            Assert.Single(item.Children);
        }

        [Fact]
        public void TrackableSliderReportsWhereTheDragEnded()
        {
            var slider = Show(new TrackableSlider { Maximum = 300 });
            var changed = new List<string>();
            slider.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            double? ended = null;
            slider.StopTrackingTouch += (s, p) => ended = p;
            slider.ThumbColor = Color.Red;
            slider.BarColor = Color.Orange;
            // RaiseStopTracking raises StopTrackingTouch with the value passed in.
            slider.RaiseStopTracking(0.4);
            Assert.Equal(0.4, ended);
            // Both colour setters raise PropertyChanged with their property names.
            Assert.Contains("ThumbColor", changed);
            Assert.Contains("BarColor", changed);
        }
    }
}
