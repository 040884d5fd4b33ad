// The controls no page uses, each built with data of its own under the Forms stand-in, laid out at a phone size and acted on.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XFShapeView;

// The controls measure text through DependencyService.Get<ITextMeter>(); on a phone the Android head supplies it.
class ExampleTextMeter : ITextMeter
{
    /// <summary>
    /// Each character above 0x2E80 counts a whole font size of width and every other one 0.55 of
    /// it, and the height is 1.3 font sizes, both rounded up: "apple" at size 14 is 5 × 7.7 = 38.5,
    /// so 39 wide, and 18.2 rounds up to 19 high.
    /// </summary>
    public Size MeasureLabelTextWidth(string text, double fontSize) =>
        new Size(Math.Ceiling(text.Sum(c => c > 0x2E80 ? fontSize : fontSize * 0.55)), Math.Ceiling(fontSize * 1.3));
}

/// <summary>
/// Every section goes through Show, the only place the MainThread queue is drained, so posted work
/// runs only after a layout pass.
/// </summary>
static class Program
{
    // Work the controls post with Device.BeginInvokeOnMainThread runs after the layout pass, as on the phone's UI thread.
    static readonly Queue<Action> MainThread = new Queue<Action>();

    /// <summary>
    /// Runs one section per control: each builds the control from its own data, lays it out, drives
    /// it with taps or property changes and prints positions and results.
    /// </summary>
    static void Main()
    {
        // Registered before any control is built, so the meter is already there whenever one
        // measures text.
        DependencyService.Register<ITextMeter, ExampleTextMeter>();
        // Posted work goes into the queue instead of running at once, and Show runs it after its
        // layout pass.
        UiThread.Post = MainThread.Enqueue;

        Console.WriteLine("== ConnectionGridLayout, 2 columns (correct 2||3||1)");
        // English words on the left and Chinese on the right; the empty saved answer starts the
        // grid with no links.
        var two = Matching("2||3||1", "", new[] { "apple", "banana", "cherry" }, new[] { "香蕉", "樱桃", "苹果" });
        // Joins apple to 苹果, banana to 香蕉 and cherry to 樱桃, with one tap on each end.
        Link(two, (0, 0, 1, 2), (0, 1, 1, 0), (0, 2, 1, 1));
        Result(two);
        // The predicate checks both ends of each line, so it finds the cherry line whichever end
        // holds 樱桃.
        Tap(two.Children.OfType<ConnectionGridLine>().First(l => l.To.Content == "樱桃" || l.From.Content == "樱桃"));
        Console.WriteLine($"  line cherry-樱桃 tapped away: {two.GetResult}");
        // A fresh grid that gets the correct answer as its saved answer, so Result also reports
        // whether GetResult equals it.
        Result(Matching("2||3||1", "2||3||1", new[] { "apple", "banana", "cherry" }, new[] { "香蕉", "樱桃", "苹果" }), "restored \"2||3||1\"");

        Console.WriteLine("== ConnectionGridLayout, 2 columns with blanks (L7-3-2)");
        var blanks = Matching("2|5||1|2||3", "", new[] { "1+1", "2+3", "3+3" }, new[] { "五 = ___", "二 = ___", "六" });
        Link(blanks, (0, 0, 1, 1), (0, 1, 1, 0), (0, 2, 1, 2));
        // The links pair 1+1 with 二 and 2+3 with 五, so 五's blank gets 5 and 二's blank gets 2.
        Blank(blanks.ItemCollection[1][0]).Text = "5";
        Blank(blanks.ItemCollection[1][1]).Text = "2";
        Result(blanks);
        // The first grid's GetResult becomes the saved answer of a second grid, and the blanks are
        // then read back from the second grid's entries.
        var back = Matching("2|5||1|2||3", blanks.GetResult, new[] { "1+1", "2+3", "3+3" }, new[] { "五 = ___", "二 = ___", "六" });
        Result(back, $"restored \"{back.preAnswer}\", blanks \"{Blank(back.ItemCollection[1][0]).Text}\" \"{Blank(back.ItemCollection[1][1]).Text}\"");

        Console.WriteLine("== ConnectionGridLayout, 3 columns on a landscape phone (correct 2|3||3|1||1|2)");
        string[] left = { "A", "B", "C" }, middle = { "1", "2", "3" }, right = { "x", "y", "z" };
        // Passes 640 by 360 instead of Show's default of 360 by 640.
        var three = Matching("2|3||3|1||1|2", "", 640, 360, left, middle, right);
        // Links run only between neighbouring columns: each tuple joins column 0 to column 1 or
        // column 1 to column 2.
        Link(three, (0, 0, 1, 1), (1, 1, 2, 2), (0, 1, 1, 2), (1, 2, 2, 0), (0, 2, 1, 0), (1, 0, 2, 1));
        Result(three);
        // The saved answer differs from the correct one, so if GetResult equals the saved answer
        // it cannot also match the correct answer.
        Result(Matching("2|3||3|1||1|2", "1|3||3|1||2|2", 640, 360, left, middle, right), "restored \"1|3||3|1||2|2\"");

        Console.WriteLine("== ConnectionLayout (older), 2 rows (correct 2||3||1)");
        var old = new ConnectionLayout
        {
            originItemCollection = new[] { new[] { "sun", "moon", "star" }.ToList(), new[] { "月亮", "星星", "太阳" }.ToList() }.ToList(),
            CorrectAnswer = "2||3||1"
        };
        // The items are built here from the strings, in the same shape Matching gives the grid but
        // without Temp.
        old.ItemCollection = old.originItemCollection.Select(g => g.Select(c => new ConnectionItem { Content = c }).ToList()).ToList();
        // LoadItems runs after both collections and CorrectAnswer are set, the same order Matching
        // keeps.
        old.LoadItems();
        Show(old);
        // Pairs sun with 太阳, moon with 月亮 and star with 星星: tuple (a, b) taps item a of the first
        // group, then item b of the second.
        foreach (var (a, b) in new[] { (0, 2), (1, 0), (2, 1) })
        {
            Tap(old.ItemCollection[0][a]);
            Tap(old.ItemCollection[1][b]);
        }
        old.ForceLayout();
        Console.WriteLine("  items at " + string.Join(" ", old.ItemCollection.SelectMany(g => g).Select(i => $"{i.Content}@({i.View.X:0},{i.View.Y:0})")));
        // This older line type is printed with its laid-out Width, where Result prints the
        // WidthRequest of ConnectionGridLine.
        foreach (var l in old.Children.OfType<ConnectionLine>())
            Console.WriteLine($"  line {l.From.Content}-{l.To.Content}: {l.Width:0}px long, rotated {l.Rotation:0.#}°");
        Console.WriteLine($"  GetResult {old.GetResult}, matches the correct answer: {old.GetResult == old.CorrectAnswer}");

        Console.WriteLine("== UnderlineLayout in a HorizontalThenVerticalWrapLayout: fill the blanks");
        var sentence = new UnderlineLayout("My <u>school bag</u> holds a ___ , two ____ and the ruler my teacher gave me");
        var wrap = new HorizontalThenVerticalWrapLayout();
        // Each element of returnAllobjects is cast to View as it is added to the wrap layout.
        foreach (View piece in sentence.returnAllobjects)
            wrap.Children.Add(piece);
        Show(wrap);
        // Views that share a Y value form one printed row; any view that is neither a
        // HomeworkEntry nor a Label would fail the cast.
        foreach (var row in wrap.Children.GroupBy(v => v.Y))
            Console.WriteLine($"  row y={row.Key:0}: " + string.Concat(row.Select(v => v is HomeworkEntry ? "[____]" : ((Label)v).Text)));
        sentence.returnUnderLineEntrys[0].Text = "pen";
        sentence.returnUnderLineEntrys[1].Text = "pencils";
        Console.WriteLine("  answer: " + string.Join("|", sentence.returnUnderLineEntrys.Select(e => e.GetTextValue())));

        Console.WriteLine("== RadioButton: a button without GroupName and a group \"size\"");
        var plain = Enumerable.Range(0, 3).Select(_ => new RadioButton { WidthRequest = 30, HeightRequest = 30 }).ToList();
        var sizes = Enumerable.Range(0, 3).Select(_ => new RadioButton { GroupName = "size", WidthRequest = 30, HeightRequest = 30 }).ToList();
        var radios = new StackLayout();
        foreach (var r in plain.Concat(sizes))
        {
            // Start keeps each button at the left of the stack instead of the default Fill across
            // its width.
            r.HorizontalOptions = LayoutOptions.Start;
            // Prints the group, or "plain" when GroupName is null, and the button's index within
            // its own list.
            r.CheckChanged += (s, on) => Console.WriteLine($"  {(((RadioButton)s).GroupName ?? "plain")} #{(plain.Contains(s) ? plain : sizes).IndexOf((RadioButton)s)} {(on ? "checked" : "unchecked")}");
            radios.Children.Add(r);
        }
        Show(radios);
        Tap(plain[0]); Tap(plain[2]); Tap(sizes[1]);
        Console.WriteLine($"  plain {string.Join(" ", plain.Select(r => r.IsChecked))}; size {string.Join(" ", sizes.Select(r => r.IsChecked))}; inner dot {((ShapeView)plain[2].Content).WidthRequest}px");

        Console.WriteLine("== HorizontalItemsView: tap a class chip");
        var classes = new ObservableCollection<string> { "一班", "二班", "三班" };
        var chips = new HorizontalItemsView { SelectionBackgroundColor = Color.LightGreen, ItemTemplate = new DataTemplate(TextCell), ItemsSource = classes };
        chips.ItemSelected += (s, e) => Console.WriteLine($"  selected {e.Data}");
        chips.ItemUnSelected += (s, e) => Console.WriteLine($"  unselected {e.Data}");
        // Added after ItemsSource is set, so a fourth chip appears only if the view follows the
        // collection's changes.
        classes.Add("四班");
        Show(chips);
        // Reaches the chips through Content as a ScrollView whose Content is a StackLayout; either
        // cast throws if the tree is shaped differently.
        var strip = (StackLayout)((ScrollView)chips.Content).Content;
        Console.WriteLine("  chips at x: " + string.Join(" ", strip.Children.Select(v => $"{((Label)v).Text}={v.X:0}")));
        // Chip 3 is tapped twice in a row, so the second tap acts on a chip that is already
        // selected.
        Tap(strip.Children[1]); Tap(strip.Children[3]); Tap(strip.Children[3]); Tap(strip.Children[0]);
        Console.WriteLine($"  SelectedItems: {string.Join(",", chips.SelectedItems)}");

        Console.WriteLine("== ListWithGridLayout: 7 students in 3 columns");
        var list = new ListWithGridLayout { ColumnCount = 3, ItemTemplate = new DataTemplate(TextCell) };
        list.ItemsSource = new[] { "张三", "李四", "王五", "赵六", "钱七", "孙八", "周九" };
        Show(list);
        foreach (var row in list.Children.GroupBy(Grid.GetRow))
            Console.WriteLine($"  row {row.Key}: " + string.Join(" ", row.Select(v => $"{((Label)v).Text}@({v.X:0},{v.Y:0})")));

        Console.WriteLine("== SelectableListViewItem: states and colours");
        // The Start options let the 60 by 60 request stand instead of stretching the cell across
        // the page.
        var cell = new SelectableListViewItem { Text = "7", SelectedColor = Color.Orange, NormalTextColor = Color.Black, WidthRequest = 60, HeightRequest = 60, HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start };
        Show(cell);
        // The first child is taken as the ShapeView, and its Content as the Label whose colours
        // State prints.
        var shape = (ShapeView)cell.Children[0];
        void State(string name) => Console.WriteLine($"  {name}: fill {shape.Color.ToHex()} text {((Label)shape.Content).TextColor.ToHex()}");
        State("normal");
        cell.IsSelected = true; State("selected");
        // Selection is cleared before SpecialState is set, so the special line is printed with
        // IsSelected false.
        cell.IsSelected = false; cell.SpecialState = true; State("special");
        cell.MarkImageSource = "mark.png"; cell.Marked = true;
        Console.WriteLine($"  marked: {cell.Children.Count} children, mark {cell.Children[1].WidthRequest}px");

        Console.WriteLine("== TrackableSlider: end a drag");
        var slider = new TrackableSlider { Maximum = 300, BarColor = Color.Orange };
        // Turns the fraction back into seconds: a progress of 0.4 gives 0 + 0.4 × 300 = 120 when
        // Minimum is 0.
        slider.StopTrackingTouch += (s, progress) => Console.WriteLine($"  drag ended at {progress:P0} = {slider.Minimum + progress * (slider.Maximum - slider.Minimum):0} s");
        Show(slider);
        slider.Value = 120;
        // Raises the end of the drag directly, with the value's fraction of the range: (120 − 0) /
        // (300 − 0) = 0.4 when Minimum is 0.
        slider.RaiseStopTracking((slider.Value - slider.Minimum) / (slider.Maximum - slider.Minimum));
    }

    /// <summary>
    /// The view becomes the content of a new page laid out at width by height, 360 by 640 portrait
    /// by default. Posted work then runs in order, and because the loop reads Count on each pass,
    /// work queued while draining also runs before Show returns.
    /// </summary>
    static View Show(View view, double width = 360, double height = 640)
    {
        new ContentPage { Content = view }.Layout(new Rectangle(0, 0, width, height));
        while (MainThread.Count > 0)
            MainThread.Dequeue()();
        return view;
    }

    /// <summary>
    /// Item template for the chips and the list: a padded label whose Text binds to the item itself
    /// through the path ".".
    /// </summary>
    static object TextCell()
    {
        var label = new Label { Padding = new Thickness(10, 4) };
        label.SetBinding(Label.TextProperty, ".");
        return label;
    }

    static ConnectionGridLayout Matching(string correct, string saved, params string[][] groups) => Matching(correct, saved, 360, 640, groups);

    /// <summary>
    /// Every item gets Temp "L7-3-2", and originItemCollection keeps the plain strings beside the
    /// items built from them.
    /// </summary>
    static ConnectionGridLayout Matching(string correct, string saved, double width, double height, params string[][] groups)
    {
        var grid = new ConnectionGridLayout
        {
            originItemCollection = groups.Select(g => g.ToList()).ToList(),
            ItemCollection = groups.Select(g => g.Select(c => new ConnectionGridItem { Content = c, Temp = "L7-3-2" }).ToList()).ToList(),
            CorrectAnswer = correct,
            preAnswer = saved
        };
        // LoadItems runs once all four properties are set, and only then is the grid laid out.
        grid.LoadItems();
        Show(grid, width, height);
        return grid;
    }

    /// <summary>
    /// Each tuple is one link: a tap on item i1 of group g1, then a tap on item i2 of group g2.
    /// </summary>
    static void Link(ConnectionGridLayout grid, params (int g1, int i1, int g2, int i2)[] links)
    {
        foreach (var (g1, i1, g2, i2) in links)
        {
            Tap(grid.ItemCollection[g1][i1]);
            Tap(grid.ItemCollection[g2][i2]);
        }
    }

    /// <summary>
    /// The comparison with the saved answer is added only when what is not "connected".
    /// </summary>
    static void Result(ConnectionGridLayout grid, string what = "connected")
    {
        Console.WriteLine($"  {what}: items at " + string.Join(" ", grid.ItemCollection.SelectMany(g => g).Select(i => $"{i.Content}@({i.View.X:0},{i.View.Y:0})")));
        foreach (var l in grid.Children.OfType<ConnectionGridLine>())
            Console.WriteLine($"  line {l.From.Content}-{l.To.Content}: {l.WidthRequest:0}px long, rotated {l.Rotation:0.#}°");
        Console.WriteLine($"  GetResult {grid.GetResult}, matches the correct answer: {grid.GetResult == grid.CorrectAnswer}" + (what == "connected" ? "" : $", same as saved: {grid.GetResult == grid.preAnswer}"));
    }

    /// <summary>
    /// The item's view is taken as a layout and its first HomeworkEntry is returned; First throws
    /// when there is none.
    /// </summary>
    static HomeworkEntry Blank(ConnectionGridItem item) => ((Layout<View>)item.View).Children.OfType<HomeworkEntry>().First();

    /// <summary>
    /// Taps the first child that carries any gesture recognizer; the overload below then needs that
    /// child to hold a TapGestureRecognizer.
    /// </summary>
    static void Tap(ConnectionGridItem item) => Tap(((Layout<View>)item.View).Children.First(v => v.GestureRecognizers.Count > 0));

    static void Tap(ConnectionItem item) => Tap(((Layout<View>)item.View).Children.First(v => v.GestureRecognizers.Count > 0));

    /// <summary>
    /// Fires the first TapGestureRecognizer as if the view had been tapped; First throws if the
    /// view has none.
    /// </summary>
    static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
}
