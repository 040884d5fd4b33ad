/*
 * Lays out a matching exercise as a grid of two or three item columns with spacer columns between
 * them. It draws rotated line views between tapped items and turns the links into an answer
 * string. LoadItems must run after ItemCollection and originItemCollection are set: it sizes the
 * rows and columns, builds an empty answerDic and places each item through AddChild, which records
 * the item's (column, row) Position. When the last item of the last group is first sized,
 * setPreAnswer replays a saved answer by calling ConnectTo on pairs of items, the same call a tap
 * makes. Tapping a line removes it and its index from answerDic, and GetResult turns answerDic and
 * the fill-in entries into a string delimited by '|' and '||'.
 */
using WeldeRex.Shared.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	/// <summary>
	/// 连线题的布局
	/// </summary>
	public partial class ConnectionGridLayout : Grid
	{
		#region 参数
		/// <summary>
		/// 具体每一格的高度
		/// </summary>
		public static double eachLineHeight = 100;

		/// <summary>
		/// 每一格上下的间隔
		/// </summary>
		public static double eachBlank = 20;

		/// <summary>
		/// 每一格左右的间隔
		/// </summary>
		public static double eachColWidth = 160;

		/// <summary>
		/// 连线粗细
		/// </summary>
		public static double connectionLineWidth = 100;

		/// <summary>
		/// Height of the tallest group in pixels; LoadItems only ever raises it and copies it into
		/// HeightRequest.
		/// </summary>
		private double maxHeight;
		private double maxWidth;
		/// <summary>
		/// Item count of the tallest group; it sets how many item rows the grid gets and is the
		/// reference AddChild uses to centre shorter groups.
		/// </summary>
		private int dataLineNumber;
		/// <summary>
		/// Number of groups, empty ones included, which fixes how many fixed-width item columns
		/// LoadItems creates.
		/// </summary>
		private int dataColNumber;
		/// <summary>
		/// The item at the starting end of a pending connection; AddConnectionLine draws from its
		/// Position, and a line tap unselects and clears it.
		/// </summary>
		private ConnectionGridItem _lastTapped;
		/// <summary>
		/// One recognizer is shared by every item view and one by every line, so the handlers find
		/// their target from the sender.
		/// </summary>
		private TapGestureRecognizer _itemTapGesture;
		private TapGestureRecognizer _lineTapGesture;
		#endregion

        #region Internal Collections
        /// <summary>
        /// One list of items per column, left to right; empty groups are skipped when items are
        /// placed but still count toward dataColNumber.
        /// </summary>
        private List<List<ConnectionGridItem>> _itemCollection;
        public List<List<ConnectionGridItem>> ItemCollection
        {
            get { return _itemCollection; }
            set { if (object.Equals(_itemCollection, value)) { return; } _itemCollection = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Raw content strings per column; an item's 0-based index here is the number stored in
        /// answerDic, and that index plus one is the number written into answer strings.
        /// </summary>
        private List<List<string>> _originItemCollection;
		public List<List<string>> originItemCollection
        {
            get { return _originItemCollection; }
            set { if (object.Equals(_originItemCollection, value)) { return; } _originItemCollection = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// With two columns this holds one dictionary keyed by right-hand index, whose values are
        /// the linked left-hand indices; with three, dictionary 0 maps left index to middle indices
        /// and dictionary 1 maps middle index to right indices. Only assigning a new list raises
        /// the GetResult notification; edits to the inner lists do not.
        /// </summary>
        private List<Dictionary<int, List<int>>> _answerDic;
        public List<Dictionary<int, List<int>>> answerDic
        {
            get { return _answerDic; }
            set { if (object.Equals(_answerDic, value)) { return; } _answerDic = value; OnPropertyChanged("GetResult"); OnPropertyChanged(); }
        }

        /// <summary>
        /// True until LoadItems sees more than two groups; selects the answer format in GetResult
        /// and setPreAnswer and the index bookkeeping in line removal.
        /// </summary>
        private bool _isTwoCol = true;
        private bool isTwoCol
        {
            get { return _isTwoCol; }
            set { if (_isTwoCol == value) { return; } _isTwoCol = value; OnPropertyChanged("GetResult"); OnPropertyChanged(); }
        }

        /// <summary>
        /// Fill-in entries keyed by their item's index in originItemCollection[1], in the order
        /// UnderlineLayout returned them; GetResult writes their texts after the links of the same
        /// row.
        /// </summary>
        private Dictionary<int, List<HomeworkEntry>> _answerEntryDic = new Dictionary<int, List<HomeworkEntry>>();
        private Dictionary<int, List<HomeworkEntry>> answerEntryDic
        {
            get { return _answerEntryDic; }
            set { if (object.Equals(_answerEntryDic, value)) { return; } _answerEntryDic = value; OnPropertyChanged("GetResult"); OnPropertyChanged(); }
        }
        #endregion

        #region 功能性代码
        private Color _lineColor = Color.GreenYellow;

		/// <summary>
		/// 连线的颜色
		/// </summary>
		public Color LineColor
		{
            get { return _lineColor; }
            set { if (_lineColor == value) { return; } _lineColor = value; OnPropertyChanged(); }
        }

        private bool _oneToOneMode = true;

        /// <summary>
        /// 1对1模式 当前组1对组2 组2对组1
        /// </summary>
        public bool OneToOneMode
        {
            get { return _oneToOneMode; }
            set { if (_oneToOneMode == value) { return; } _oneToOneMode = value; OnPropertyChanged(); }
        }

        private StackOrientation _orientation = StackOrientation.Horizontal;
        public StackOrientation Orientation
        {
            get { return _orientation; }
            set { if (_orientation == value) { return; } _orientation = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// A saved answer in the GetResult format; the empty string means there is nothing to
        /// restore.
        /// </summary>
        private string _preAnswer = "";
        public string preAnswer {
            get { return _preAnswer; }
            set { if (string.Equals(_preAnswer, value, StringComparison.Ordinal)) { return; } _preAnswer = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Rows separated by '||', each row holding two integers separated by '|'; in the
        /// three-column format, the first integer of row i is the 1-based middle item whose
        /// right-hand link is reported for left item i.
        /// </summary>
        private string _correctAnswer;
		public string CorrectAnswer
		{
            get { return _correctAnswer; }
            set { if (string.Equals(_correctAnswer, value, StringComparison.Ordinal)) { return; } _correctAnswer = value; OnPropertyChanged("GetResult"); OnPropertyChanged(); }
        }

        private string _templateString;
        public string TemplateString
        {
            get { return _templateString; }
            set { if (string.Equals(_templateString, value, StringComparison.Ordinal)) { return; } _templateString = value; OnPropertyChanged(); }
        }

        public string GetResult
        {
            get
            {
                string result = "";
                // Two columns: one row per right-hand item, holding its sorted 1-based left links
                // and then any entry texts. For example, links {0:[1,0], 1:[]} give "1|2||-1".
                if (isTwoCol)
                {
                    for (int i = 0; i < answerDic[0].Count; i++)
                    {
                        List<int> ints = new List<int>();
                        for (int j = 0; j < answerDic[0][i].Count; j++)
                        {
                            ints.Add(answerDic[0][i][j] + 1);
                        }
                        string strLinks = "-1";
                        if (ints.Count > 0)
                        {
                            ints.Sort();
                            strLinks = String.Join("|", ints);
                        }

                        string strAnswer = "";
                        // Entries are appended only for rows that registered some; a row without
                        // entries keeps just its link part.
                        if (answerEntryDic.ContainsKey(i) && answerEntryDic[i] != null && answerEntryDic[i].Count() > 0)
                        {
                            foreach (HomeworkEntry item in answerEntryDic[i])
                            {
                                if (string.IsNullOrEmpty(item.Text))
                                {
                                    // An empty entry becomes a single space so the number of parts
                                    // stays fixed; texts "a" and "" give "a| " after the trailing
                                    // '|' is trimmed.
                                    strAnswer += " |";
                                    continue;
                                }
                                strAnswer = strAnswer + item.Text + "|";
                            }
                            strAnswer = strAnswer.TrimEnd("|".ToCharArray());
                        }

                        // Link part and entry part join with one '|', and every row ends in '||';
                        // links [1,2] with entries "a| " give "1|2|a| ||".
                        result += strAnswer == "" ? strLinks + "||" : strLinks + "|" + strAnswer + "||";
                    }
                    // Every row ended with '||', so removing its last occurrence leaves the
                    // separators only between rows.
                    if (result.EndsWith("||"))
                    {
                        result = result.Remove(result.LastIndexOf("||"));
                    }
                    return result;
                }

                // Three columns: one row per left item, written as "middle|right" with 1-based
                // numbers.
                if (answerDic.Count > 0)
                {
                    List<int> xValue = new List<int>();
                    List<int> zValue = new List<int>();
                    if (!string.IsNullOrEmpty(CorrectAnswer))
                    {
                        foreach (string item in CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None))
                        {
                            string[] temp = item.Split(new string[] { "|" }, StringSplitOptions.None);
                            xValue.Add(int.Parse(temp[0]));
                            zValue.Add(int.Parse(temp[1]));
                        }
                    }
                    for (int i = 0; i < answerDic[0].Count; i++)
                    {
                        string strColValue1;
                        string strColValue2;

                        // CorrectAnswer must have at least as many rows as there are left items,
                        // because row i reads its middle number from there.
                        int y = xValue[i];
                        if (answerDic[0][i].Count == 0)
                        {
                            strColValue1 = "-1";
                            // The second value is the first right-hand link of the correct middle
                            // item y, whatever middle item the student linked. With CorrectAnswer
                            // "2|1||1|2", answerDic[0]={0:[1],1:[]} and
                            // answerDic[1]={0:[1],1:[0]}, the result is "2|1||-1|2".
                            if (answerDic[1][y - 1].Count == 0)
                            {
                                strColValue2 = "-1";
                            }
                            else
                            {
                                strColValue2 = (answerDic[1][y - 1][0] + 1).ToString();
                            }
                        }
                        else
                        {
                            // Only the first linked middle index is reported, even if several are
                            // linked.
                            strColValue1 = (answerDic[0][i][0] + 1).ToString();
                            if (answerDic[1][y - 1].Count == 0)
                            {
                                strColValue2 = "-1";
                            }
                            else
                            {
                                strColValue2 = (answerDic[1][y - 1][0] + 1).ToString();
                            }
                        }
                        result = result + strColValue1 + "|" + strColValue2 + "||";
                    }
                    if (result.EndsWith("||"))
                    {
                        result = result.Remove(result.LastIndexOf("||"));
                    }
                    return result;
                }
                // No link dictionaries exist before LoadItems has run, so the result is empty.
                return String.Empty;
            }
        }
        #endregion

        #region 类方法
        /// <summary>
        /// Zero spacing leaves item placement entirely to the row and column definitions that
        /// LoadItems adds.
        /// </summary>
        public ConnectionGridLayout()
		{
			RowSpacing = 0;
			ColumnSpacing = 0;
			_itemTapGesture = new TapGestureRecognizer();
			_itemTapGesture.Tapped += ItemTapGesture_Tapped;
			_lineTapGesture = new TapGestureRecognizer();
			_lineTapGesture.Tapped += LineTapGesture_Tapped;
		}

		/// <summary>
		/// 加载之前 一定先确定好所有的Item
		/// </summary>
		public void LoadItems()
		{
			// Nonempty groups minus one, doubled; with fewer than two nonempty groups the value is
			// below 2 and loading stops.
			double lineCount = ItemCollection.Count(x => x.Count > 0) - 1;
			lineCount *= 2;//行数
			if (lineCount < 2)
			{
				throw new InvalidOperationException("加载内容前必须至少先设置2组Item");
			}
			dataColNumber = ItemCollection.Count;
			// More than two groups switches every answer path to the three-column format.
			if (ItemCollection.Count > 2)
			{
				isTwoCol = false;
			}
			// OneToOneMode is turned off whenever the first two groups, or with three groups any
			// pair, differ in size; it is never turned back on here.
			if (ItemCollection[0].Count != ItemCollection[1].Count)
			{
				OneToOneMode = false;
			}
			else if (ItemCollection.Count > 2)
			{
				if (ItemCollection[0].Count != ItemCollection[1].Count || ItemCollection[1].Count != ItemCollection[2].Count)
				{
					OneToOneMode = false;
				}
			}
			foreach (var group in ItemCollection)
			{
				// For example, a group of 4 needs 4 * (100 + 20) + 20 = 500 pixels: a gap above
				// each item and one more below the last.
				double height = group.Count() * (eachLineHeight + eachBlank) + eachBlank;
				if (maxHeight < height)
				{
					maxHeight = height;
					dataLineNumber = group.Count();
				}
			}
			HeightRequest = maxHeight;
			//行
			for (int i = 0; i < dataLineNumber; i++)
			{
				// Rows alternate gap and item, plus a closing gap, so item k sits in row 2k+1; 4
				// lines give 9 rows.
				RowDefinitions.Add(new RowDefinition() { Height = new GridLength(eachBlank, GridUnitType.Absolute) });
				RowDefinitions.Add(new RowDefinition() { Height = new GridLength(eachLineHeight, GridUnitType.Absolute) });
			}
            RowDefinitions.Add(new RowDefinition() { Height = new GridLength(eachBlank, GridUnitType.Absolute) });
            //列
            for (int i = 0; i < dataColNumber; i++)
			{
				// A star-sized spacer column goes before every item column except the first, so 2
				// groups give 3 columns and 3 groups give 5; items sit in even columns and lines
				// in odd ones.
				if (i != 0)
				{
					ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
				}
				ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(eachColWidth, GridUnitType.Absolute) });
			}

            int groupIndex = 0;
			// The dictionaries are rebuilt empty with one key per item, so every key exists before
			// a line is added or removed.
			answerDic = new List<Dictionary<int, List<int>>>();
			for (int i = 0; i < ItemCollection.Count - 1; i++)
			{
				var dict = new Dictionary<int, List<int>>();
				// The key count comes from the right-hand column with two groups, and from column
				// i otherwise, matching how answerDic is indexed.
				for (int j = 0; j < originItemCollection[isTwoCol ? 1 : i].Count; j++)
				{
					dict[j] = new List<int>();
				}
				answerDic.Add(dict);
			}
			foreach (var group in ItemCollection)
			{
				// Empty groups do not take up a column slot, so the remaining groups land in
				// columns 0, 2 and 4.
				if (group == null || group.Count == 0)
				{
					continue;
				}
				AddChild(group, groupIndex * 2);
				groupIndex++;
			}
		}

		/// <summary>
		/// Rebuilds the links of preAnswer by calling ConnectTo on the two ends, as two taps would,
		/// and restores the entry texts.
		/// </summary>
		public void setPreAnswer()
		{
			if (preAnswer == "")
				return;
			if (isTwoCol)
			{
				// Two columns: part i of the answer belongs to right-hand item i, and its numbers
				// are 1-based left-hand items.
				List<string> answers = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
				for (int i = 0; i < answers.Count; i++)
				{
					if (answers[i].Contains("|"))
					{
						List<string> answerParts = answers[i].Split(new string[] { "|" }, StringSplitOptions.None).ToList();
						// Rows that own entries treat only their first value as a link and put
						// each later value into entry j-1; for "2|x" the left item 2 is linked and
						// "x" goes into the first entry.
						if (answerEntryDic.ContainsKey(i))
						{
							for (int j = 0; j < answerParts.Count; j++)
							{
								if (j == 0)
								{
									// An empty value, a single space or -1 means no link was made.
									if (!string.IsNullOrEmpty(answerParts[0]) && answerParts[0] != " " && answerParts[0] != "-1")
									{
										ConnectionGridItem leftItem = FindItemCollection(originItemCollection[0][int.Parse(answerParts[0]) - 1]);
										ConnectionGridItem rightItem = FindItemCollection(originItemCollection[1][i]);
										if (leftItem != null && rightItem != null)
										{
											ConnectTo(leftItem);
											ConnectTo(rightItem);
										}
									}
									continue;
								}
								if (!string.IsNullOrEmpty(answerParts[j]) && answerParts[j] != " ")
								{
									answerEntryDic[i][j - 1].Text = answerParts[j];
								}
							}
						}
						else
						{
							// Rows without entries treat every value as a left-hand number and
							// reconnect each one.
							foreach (string answerPart in answerParts)
							{
								if (!string.IsNullOrEmpty(answerPart) && answerPart != " " && answerPart != "-1")
								{
									ConnectionGridItem leftItem = FindItemCollection(originItemCollection[0][int.Parse(answerPart) - 1]);
									ConnectionGridItem rightItem = FindItemCollection(originItemCollection[1][i]);
									if (leftItem != null && rightItem != null)
									{
										ConnectTo(leftItem);
										ConnectTo(rightItem);
									}
								}
							}
						}
					}
					else if (!string.IsNullOrEmpty(answers[i]) && answers[i] != " " && answers[i] != "-1")
					{
						ConnectionGridItem leftItem = FindItemCollection(originItemCollection[0][int.Parse(answers[i]) - 1]);
						ConnectionGridItem rightItem = FindItemCollection(originItemCollection[1][i]);
						if (leftItem != null && rightItem != null)
						{
							ConnectTo(leftItem);
							ConnectTo(rightItem);
						}
					}
				}
				return;
			}
			// Three columns: row r is left item r; its first value is the 1-based middle item and
			// its second is the right item linked from the correct middle item xValue[r].
			List<int> xValue = new List<int>();
			List<int> zValue = new List<int>();
			if (!string.IsNullOrEmpty(CorrectAnswer))
			{
				string[] correctRows = CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None);
				foreach (string correctRow in correctRows)
				{
					string[] rowValues = correctRow.Split(new string[] { "|" }, StringSplitOptions.None);
					xValue.Add(int.Parse(rowValues[0]));
					zValue.Add(int.Parse(rowValues[1]));
				}
			}
			List<string> rowAnswers = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
			for (int row = 0; row < rowAnswers.Count; row++)
			{
				List<string> answerParts = rowAnswers[row].Split(new string[] { "|" }, StringSplitOptions.None).ToList();
				int correctMiddleNumber = xValue[row];
				if (answerParts[0] != "-1")
				{
					ConnectionGridItem leftItem = FindItemCollection(originItemCollection[0][row]);
					ConnectionGridItem middleItem = FindItemCollection(originItemCollection[1][int.Parse(answerParts[0]) - 1]);
					if (leftItem != null && middleItem != null)
					{
						ConnectTo(leftItem);
						ConnectTo(middleItem);
					}
					if (answerParts[1] != "-1")
					{
						ConnectionGridItem rightItem = FindItemCollection(originItemCollection[2][int.Parse(answerParts[1]) - 1]);
						// The right-hand link is redrawn from the correct middle item, mirroring
						// how GetResult reads it.
						if (FindItemCollection(originItemCollection[1][correctMiddleNumber - 1]) != null && rightItem != null)
						{
							ConnectTo(FindItemCollection(originItemCollection[1][correctMiddleNumber - 1]));
							ConnectTo(rightItem);
						}
					}
				}
				else if (answerParts[1] != "-1")
				{
					ConnectionGridItem middleItem = FindItemCollection(originItemCollection[1][correctMiddleNumber - 1]);
					ConnectionGridItem rightItem = FindItemCollection(originItemCollection[2][int.Parse(answerParts[1]) - 1]);
					if (middleItem != null && rightItem != null)
					{
						ConnectTo(middleItem);
						ConnectTo(rightItem);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first item in any group whose Content equals the string, so duplicate
		/// contents always resolve to the earliest group; null if none matches.
		/// </summary>
		private ConnectionGridItem FindItemCollection(string originString)
		{
			foreach (List<ConnectionGridItem> group in ItemCollection)
			{
				foreach (ConnectionGridItem item in group)
				{
					if (item.Content == originString)
					{
						return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// groupIndex here is the grid column (group number times two), which also picks the text
		/// alignment.
		/// </summary>
		private void AddChild(List<ConnectionGridItem> group, int groupIndex)
		{
			// Integer division centres a shorter group: with 5 lines and 2 items, (5 - 2) / 2 * 2
			// + 1 = 3, so the items take rows 3 and 5.
			double rowStart = (dataLineNumber - group.Count()) / 2 * 2 + 1;
            int whichIsText = 0;
            foreach (var item in group)
			{
				View view = null;
				if (item.IsText)
				{
					// Content with underline tags or underscores is built by UnderlineLayout,
					// whose parts are moved one by one into a wrapping layout.
					if (item.Content.Contains("<u>") || item.Content.Contains("</u>") || item.Content.Contains("_"))
					{
						view = new HorizontalThenVerticalWrapLayout();
						view.HeightRequest = eachLineHeight;
						view.WidthRequest = eachColWidth;
						UnderlineLayout underlineLayout = new UnderlineLayout(item.Content);
						underlineLayout.SetColor(Color.Green);
                        // Only items whose Temp contains this marker register their entries, keyed
                        // by their index in the second column.
                        if(item.Temp != null && item.Temp.Contains("L7-3-2"))
                        {
                            whichIsText = originItemCollection[1].IndexOf(item.Content);
                            answerEntryDic[whichIsText] = new List<HomeworkEntry>();
                        }

                        // The parts of the underline layout get the shared item tap gesture.
                        underlineLayout.SetTapEvent(_itemTapGesture);
						foreach (var part in underlineLayout.returnAllobjects)
						{
							if (part is HomeworkEntry)
							{
                                if (item.Temp != null && item.Temp.Contains("L7-3-2")) {
                                    answerEntryDic[whichIsText].Add(part as HomeworkEntry);
                                }
                                (view as HorizontalThenVerticalWrapLayout).Children.Add(part as HomeworkEntry);
                            }
							else if (part is CustomLabel)
							{
								(part as CustomLabel).TextColor = Color.Green;
								(view as HorizontalThenVerticalWrapLayout).Children.Add(part as CustomLabel);
							}
							else if (part is Grid)
							{
								(view as HorizontalThenVerticalWrapLayout).Children.Add(part as Grid);
							}
						}
					}
					else
					{
						view = new StackLayout();
						view.HeightRequest = eachLineHeight;
						view.WidthRequest = eachColWidth;
						CustomLabel label = new CustomLabel(item.Content);
						label.TextColor = Color.Green;
						label.GestureRecognizers.Add(_itemTapGesture);
						(view as StackLayout).Children.Add(label);
						// Text is pushed toward the connecting lines: column 0 aligns right,
						// column 2 centres and column 4 aligns left.
						if (groupIndex == 0)
						{
							view.HorizontalOptions = LayoutOptions.End;
						}
						else if (groupIndex == 2)
						{
							view.HorizontalOptions = LayoutOptions.Center;
						}
						else if (groupIndex == 4)
						{
							view.HorizontalOptions = LayoutOptions.Start;
						}
					}
				}
				else
				{
					// Images get a square of eachLineHeight inside a cell as wide as the column.
					view = new StackLayout();
					view.HeightRequest = eachLineHeight;
					view.WidthRequest = eachColWidth;
					// When IsFromResouce is true, Content goes through the implicit string
					// conversion to ImageSource; otherwise it is loaded as an embedded resource.
					CustomImage image = new CustomImage
					{
						HeightRequest = eachLineHeight,
						WidthRequest = eachLineHeight,
						Source = item.IsFromResouce ? (ImageSource)item.Content : ImageSource.FromResource(item.Content),
						Aspect = Aspect.AspectFit
					};

					image.GestureRecognizers.Add(_itemTapGesture);
					(view as StackLayout).Children.Add(image);
					view.HorizontalOptions = LayoutOptions.Start;
				}
				// Each item takes an item row and advances by two, skipping the gap row.
				Grid.SetRow(view, (int)rowStart);
				Grid.SetColumn(view, groupIndex);
				view.VerticalOptions = LayoutOptions.Center;
				Children.Add(view);
				item.View = view;
				// Position stores (column, row) rather than pixels; AddConnectionLine and line
				// removal rely on these grid coordinates.
				item.Position = new Point(groupIndex, rowStart);
				rowStart += 2;
                //如果是最后一组的最后一项,添加sizeChanged事件，完成pre答案
                List<ConnectionGridItem> finalGroup = ItemCollection[ItemCollection.Count - 1];
				// Only the last item of the last group gets the size hook, so saved answers are
				// replayed once the layout has real sizes.
				ConnectionGridItem finalItem = finalGroup[finalGroup.Count - 1];
				if (item == finalItem)
				{
					view.SizeChanged += childsizeChanged;
				}

			}
		}

		/// <summary>
		/// Unsubscribes first so the replay runs only once, then restores links on the main thread
		/// after Width is known, which AddConnectionLine needs.
		/// </summary>
		private void childsizeChanged(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				(sender as View).SizeChanged -= childsizeChanged;
				setPreAnswer();
			}
			);
		}

		/// <summary>
		/// Draws one line from _lastTapped to toItem as a view rotated around its left-middle
		/// anchor.
		/// </summary>
		private void AddConnectionLine(ConnectionGridItem toItem)
		{
			var fromPoint = _lastTapped.Position;
			var toPoint = toItem.Position;

			var firstPoint = new Point();
			var secondPoint = new Point();

			// Orders the endpoints by column so the angle is always measured from the left-hand
			// end.
			if (fromPoint.X < toPoint.X)
			{
				firstPoint = new Point(fromPoint.X, fromPoint.Y);
				secondPoint = new Point(toPoint.X, toPoint.Y);
			}
			else
			{
				firstPoint = new Point(toPoint.X, toPoint.Y);
				secondPoint = new Point(fromPoint.X, fromPoint.Y);
			}

			// Width of one spacer column: total width minus the fixed item columns, divided by the
			// number of spacers. With 3 columns and Width 600 it is (600 - 2 * 160) / 1 = 280.
			var realLayoutWidth = (Width - Math.Ceiling(ColumnDefinitions.Count / 2.0) * eachColWidth) / ((ColumnDefinitions.Count - 1) / 2);

			// The static field is shared by all instances, so the most recent line sets it for
			// every layout.
			connectionLineWidth = realLayoutWidth;

			//计算角度
			var angle = GetAngle(firstPoint, secondPoint);

			//计算线的长度
			var distance = ConnectionGridLine.GetConnectionLineLength(firstPoint, secondPoint);


			// The line joins the two items, so a tap on it can find both ends.
			var line = new ConnectionGridLine(_lastTapped, toItem)
			{
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				Color = LineColor,
				AnchorX = 0,
				AnchorY = 0.5,
				WidthRequest = distance,//宽度就是线的长度				
				HeightRequest = 5,//高度就是线的粗细
				Rotation = angle,//进行旋转
			};
			line.GestureRecognizers.Add(_lineTapGesture);

			//设置位置
			line.Margin = new Thickness(0, eachLineHeight / 2, -(distance - realLayoutWidth), 0);
			// The line starts in the spacer column half an item height down. A negative right
			// margin lets it run past that column by distance minus the spacer width. It sits in
			// the upper row when the angle is positive and in the lower row otherwise, spanning at
			// least one row.
			Grid.SetRow(line, angle > 0 ? (int)Math.Min(fromPoint.Y, toPoint.Y) : (int)Math.Max(fromPoint.Y, toPoint.Y));
			Grid.SetColumn(line, (int)Math.Min(fromPoint.X, toPoint.X) + 1);//+1 是因为中间实际上还空出了一列
			Grid.SetRowSpan(line, Math.Max((int)Math.Abs(fromPoint.Y - toPoint.Y), 1));
			Children.Add(line);
		}

		/// <summary>
		/// Turns proportional bounds into pixels the way AbsoluteLayout does: a 0.5-wide box at X 1
		/// in a 400-wide layout gives width 200 and x 200.
		/// </summary>
		private Rectangle GetRealRect(Rectangle layoutBounds)
		{
			var width = layoutBounds.Width * Width;
			var height = layoutBounds.Height * Height;
			var x = (Width - width) * layoutBounds.X;
			var y = (Height - height) * layoutBounds.Y;
			return new Rectangle(x, y, width, height);
		}

		/// <summary>
		/// Removing a line undoes both endpoints' links by Position, drops any pending selection
		/// and then clears the index pair from answerDic.
		/// </summary>
		private void LineTapGesture_Tapped(object sender, EventArgs e)
		{
			var line = sender as ConnectionGridLine;

			line.From.ConnectTo.Remove(line.To.Position);
			line.To.ConnectTo.Remove(line.From.Position);

			AbsoluteLayout.GetLayoutBounds(line);
			Children.Remove(line);
			if (_lastTapped != null)
			{
				_lastTapped.UnSelect();
				_lastTapped = null;
			}
			// Two columns: the right-hand index is the key whichever end the line started from.
			if (isTwoCol)
			{
				if (originItemCollection[0].Contains(line.From.Content))
				{
					int leftIndex = originItemCollection[0].IndexOf(line.From.Content);
					int rightIndex = originItemCollection[1].IndexOf(line.To.Content);
					answerDic[0][rightIndex].Remove(leftIndex);
				}
				else if (originItemCollection[1].Contains(line.From.Content))
				{
					int leftIndex = originItemCollection[0].IndexOf(line.To.Content);
					int rightIndex = originItemCollection[1].IndexOf(line.From.Content);
					answerDic[0][rightIndex].Remove(leftIndex);
				}
				return;
			}

			// Three columns: lines between columns 0 and 1 live in dictionary 0 keyed by the left
			// index, and lines between columns 1 and 2 live in dictionary 1 keyed by the middle
			// index.
			if (originItemCollection[0].Contains(line.From.Content))
			{
				if (originItemCollection[1].Contains(line.To.Content))
				{
					int leftIndex = originItemCollection[0].IndexOf(line.From.Content);
					int rightIndex = originItemCollection[1].IndexOf(line.To.Content);
					answerDic[0][leftIndex].Remove(rightIndex);
				}
				return;
			}

			if (originItemCollection[1].Contains(line.From.Content))
			{
				if (originItemCollection[0].Contains(line.To.Content))
				{
					int leftIndex = originItemCollection[0].IndexOf(line.To.Content);
					int rightIndex = originItemCollection[1].IndexOf(line.From.Content);
					answerDic[0][leftIndex].Remove(rightIndex);
					return;
				}

				if (originItemCollection[2].Contains(line.To.Content))
				{
					int leftIndex = originItemCollection[1].IndexOf(line.From.Content);
					int rightIndex = originItemCollection[2].IndexOf(line.To.Content);
					answerDic[1][leftIndex].Remove(rightIndex);
				}
				return;
			}

			// Covers a line drawn from the right column back to the middle one.
			if (originItemCollection[2].Contains(line.From.Content) && originItemCollection[1].Contains(line.To.Content))
			{
				int leftIndex = originItemCollection[1].IndexOf(line.To.Content);
				int rightIndex = originItemCollection[2].IndexOf(line.From.Content);
				answerDic[1][leftIndex].Remove(rightIndex);
			}
		}

		/// <summary>
		/// 显示栏的点击事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ItemTapGesture_Tapped(object sender, EventArgs e)
		{
			// The sender is a label, image or underline part, so the item is the one whose view
			// holds that sender as a direct child; the first match gets the tap.
			foreach (var group in ItemCollection)
			{
				if (group == null || group.Count <= 0)
				{
					continue;
				}

				var currentItem = group.FirstOrDefault(x => (x.View as Layout<View>).Children.Contains(sender));
				if (currentItem != null)
				{
					ConnectTo(currentItem);
					break;
				}
			}
		}
		#endregion
	}
}
