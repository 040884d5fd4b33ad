/*
 * Lays out two or three groups of items on an AbsoluteLayout and lets the user link items by
 * tapping them. Each link is drawn as a rotated line, and the links are stored per column pair in
 * answerDic. The caller sets originItemCollection and ItemCollection, plus CorrectAnswer and
 * preAnswer if needed, then calls LoadItems; LoadItems sizes answerDic and places each group
 * through AddChild. Once the last item is resized, setPreAnswer replays the saved answer by
 * passing item pairs to ConnectTo, the same call a tap makes. Tapping a line removes it and its
 * answerDic entry, and GetResult turns answerDic back into an answer string.
 */
using WeldeRex.Shared.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public partial class ConnectionLayout : AbsoluteLayout
	{
		/// <summary>
		/// Display items per group, in column order; LoadItems needs at least two non-empty groups,
		/// and FindItemCollection and the tap handler search every group.
		/// </summary>
		public List<List<ConnectionItem>> ItemCollection
		{
			get => this.itemCollection;

			set
			{
				if (object.Equals(this.itemCollection, value))
					return;

				this.itemCollection = value;

				this.OnPropertyChanged(nameof(ItemCollection));
			}
		}
		/// <summary>
		/// Raw strings per group in the same order as ItemCollection; answerDic and the answer
		/// strings store indexes into these lists, found by IndexOf on an item's Content.
		/// </summary>
		public List<List<string>> originItemCollection
		{
			get => this.originitemCollection;

			set
			{
				if (object.Equals(this.originitemCollection, value))
					return;

				this.originitemCollection = value;

				this.OnPropertyChanged(nameof(originItemCollection));
			}
		}
		/// <summary>
		/// One dictionary per adjacent group pair, all indexes zero-based. In two-column mode
		/// answerDic[0] maps a right-item index to its linked left indexes. In three-column mode
		/// answerDic[0] maps a left index to middle indexes, and answerDic[1] maps a middle index
		/// to right indexes.
		/// </summary>
		public List<Dictionary<int, List<int>>> answerDic
		{
			get => this.ansDic;

			set
			{
				if (object.Equals(this.ansDic, value))
					return;

				this.ansDic = value;

				// Raising GetResult here makes bindings re-read the computed answer whenever an
				// input it depends on is replaced.
				this.OnPropertyChanged("GetResult");
				this.OnPropertyChanged(nameof(answerDic));
			}
		}
		/// <summary>
		/// Stays true unless LoadItems finds more than two groups; it selects the answer layout
		/// used by GetResult, setPreAnswer and the line-tap handler.
		/// </summary>
		private bool isTwoCol
		{
			get => this.istwoCol;

			set
			{
				if (this.istwoCol == value)
					return;

				this.istwoCol = value;
				this.OnPropertyChanged("GetResult");
				this.OnPropertyChanged(nameof(isTwoCol));
			}
		}
		/// <summary>
		/// Entry fields of text items that carry the special Temp value checked in AddChild, keyed
		/// by the item's index in originItemCollection[1]; GetResult appends their text to that row
		/// and setPreAnswer refills them.
		/// </summary>
		private Dictionary<int, List<HomeworkEntry>> answerEntryDic
		{
			get => this.AnswerEntryDic;

			set
			{
				if (object.Equals(this.AnswerEntryDic, value))
					return;

				this.AnswerEntryDic = value;

				this.OnPropertyChanged("GetResult");
				this.OnPropertyChanged(nameof(answerEntryDic));
			}
		}
		private List<List<ConnectionItem>> itemCollection;
		private List<List<string>> originitemCollection;
		private List<Dictionary<int, List<int>>> ansDic;
		private bool istwoCol = true;
		private Dictionary<int, List<HomeworkEntry>> AnswerEntryDic = new Dictionary<int, List<HomeworkEntry>>();

		public Color LineColor {
            get => this.lineColor;

            set {
                if (this.lineColor == value)
                    return;

                this.lineColor = value;
                this.OnPropertyChanged(nameof(LineColor));
            }
        }
        private Color lineColor = Color.GreenYellow;

        /// <summary>
        /// LoadItems clears this when the first two groups, or the first three, differ in item
        /// count.
        /// </summary>
        public bool OneToOneMode
        {
            get => this.oneToOneMode;

            set
            {
                if (this.oneToOneMode == value)
                    return;

                this.oneToOneMode = value;
                this.OnPropertyChanged(nameof(OneToOneMode));
            }
        }
        private bool oneToOneMode = true;

        
        /// <summary>
        /// Horizontal makes each group a row at a fixed Y with its items spread along X; Vertical
        /// makes each group a column. AddConnectionLine chooses line end points to match.
        /// </summary>
        public StackOrientation Orientation
        {
            get => this.orientation;

            set
            {
                if (this.orientation == value)
                    return;

                this.orientation = value;
                this.OnPropertyChanged(nameof(Orientation));
            }
        }
        private StackOrientation orientation = StackOrientation.Horizontal;

        /// <summary>
        /// Saved answer in the format GetResult produces; setPreAnswer replays it after layout.
        /// </summary>
        public string preAnswer
        {
            get => this.preans;

            set
            {
                if (string.Equals(this.preans, value, System.StringComparison.Ordinal))
                    return;

                this.preans = value;
                this.OnPropertyChanged(nameof(preAnswer));
            }
        }
        private string preans = "";

        /// <summary>
        /// Rows of two 1-based numbers joined by "|" and separated by "||"; in three-column mode
        /// the first number of row o names the middle item whose right-side link fills row o.
        /// </summary>
        public string CorrectAnswer
        {
            get => this.correctAnswer;

            set
            {
                if (string.Equals(this.correctAnswer, value, System.StringComparison.Ordinal))
                    return;

                this.correctAnswer = value;
                this.OnPropertyChanged("GetResult");
                this.OnPropertyChanged(nameof(CorrectAnswer));
            }
        }
        private string correctAnswer = "";

        public string TemplateString
        {
            get => this.templateString;

            set
            {
                if (string.Equals(this.templateString, value, System.StringComparison.Ordinal))
                    return;

                this.templateString = value;
                this.OnPropertyChanged(nameof(TemplateString));
            }
        }
        private string templateString = "";

        /// <summary>
        /// Builds the answer string from answerDic, with rows joined by "||", 1-based indexes and
        /// "-1" for an unlinked row.
        /// </summary>
        public string GetResult {
			get {
				string output = "";
				if (isTwoCol)
				{
					// One row per right item. Example: answerDic[0] = {0:[2], 1:[]}, with row 0
					// having entries "a" and empty, gives "3|a| " for row 0 and "-1" for row 1, so
					// the result is "3|a| ||-1".
					for (int o = 0; o < answerDic[0].Count; o++)
					{
						if (answerDic[0][o].Count > 0)
						{
							string ans = string.Join("|", answerDic[0][o].Select(x => x + 1));
							string outstring = "";
							if (answerEntryDic.ContainsKey(o))
							{
								foreach (HomeworkEntry entry in answerEntryDic[o])
								{
									if (string.IsNullOrEmpty(entry.Text))
									{
										// An empty entry is written as a space so the row keeps
										// one slot per entry.
										outstring += " |";
									}
									else
									{
										outstring += entry.Text + "|";
									}
								}
								// Only trailing pipes are removed, so "a| |" becomes "a| " and the
								// blank slot survives.
								outstring = outstring.TrimEnd("|".ToCharArray());
							}
							output += outstring == "" ? ans + "||" : ans + "|" + outstring + "||";
						}
						else { output += "-1||"; }
					}
					// Drops the separator after the last row.
					if (output.EndsWith("||"))
					{
						output = output.Remove(output.LastIndexOf("||"));
					}
					return output;
				}
				else
                {
                    // Three-column format: row o is "left|right". Left is the first middle item
                    // linked to left item o; right is the first right item linked to the middle
                    // item that CorrectAnswer assigns to row o.
                    if (answerDic.Count > 0)
					{
						List<int> rightanswer = new List<int>();
						List<int> midanswer = new List<int>();
						if (!string.IsNullOrEmpty(CorrectAnswer))
						{
							// Each CorrectAnswer row must hold two integers, or int.Parse and
							// rowValues[1] throw.
							foreach (var correctRow in CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None))
							{
								string[] rowValues = correctRow.Split(new string[] { "|" }, StringSplitOptions.None);
								rightanswer.Add(int.Parse(rowValues[0]));
                                midanswer.Add(int.Parse(rowValues[1]));
                            }
						}
						for (int o = 0; o < answerDic[0].Count; o++)
						{
							var left="-1";
							var right="-1";
							// rightanswer has one entry per CorrectAnswer row, so CorrectAnswer
							// must hold a row for every left item. Example: CorrectAnswer
							// "2|1||1|2", answerDic[0] = {0:[1],1:[]} and answerDic[1] =
							// {0:[0],1:[1]} give "2|2||-1|1".
							int correctMiddleNumber = rightanswer[o];//右边第几个字母,从1开始
							if (answerDic[0][o].Count==0)
							{ 
							   left = "-1";
								// The right part is read even when the left item is unlinked, so a
								// middle-to-right link still counts on its own.
								if (answerDic[1][correctMiddleNumber - 1].Count == 0)
								{
									right = "-1";
								}
								else 
								{
										right = (answerDic[1][correctMiddleNumber - 1][0] + 1).ToString();		
								}
							}
							else 
							{								
								left = (answerDic[0][o][0] + 1).ToString();
								if (answerDic[1][correctMiddleNumber-1].Count == 0)
								{
									right = "-1";
								}
								else
								{

									right = (answerDic[1][correctMiddleNumber - 1][0] + 1).ToString();
								}
							}							
                          output = output + left + "|" + right + "||"; 
						}
						if (output.EndsWith("||"))
						{
							output = output.Remove(output.LastIndexOf("||"));
						}
						return output;
					}
					else
					{
						return string.Empty;
					}
				}
			}
		}


        #region ATTENTION
        private TapGestureRecognizer _itemTapGesture;
        private TapGestureRecognizer _lineTapGesture;
        private ConnectionItem _lastTapped;
        #endregion

        #region 构造
        /// <summary>
        /// A single recognizer serves every item view and another serves every line; the handlers
        /// find the tapped item or line from the sender.
        /// </summary>
        public ConnectionLayout()
        {
            _itemTapGesture = new TapGestureRecognizer();
            _itemTapGesture.Tapped += this.ItemTapGesture_Tapped;
            _lineTapGesture = new TapGestureRecognizer();
            _lineTapGesture.Tapped += this.LineTapGesture_Tapped;
        }
        #endregion


        #region 函数
        /// <summary>
        /// length is twice the number of gaps between non-empty groups: two groups give 2 and three
        /// give 4. Fewer than two non-empty groups gives less than 2 and throws.
        /// </summary>
        public void LoadItems()
        {
            var length = ((ItemCollection.Count(x => x.Count > 0) - 1d) * 2d);
            if (length < 2d)
                throw new InvalidOperationException("加载内容前必须至少先设置2组Item");
            if(ItemCollection[0].Count!= ItemCollection[1].Count)
            {
                this.OneToOneMode = false;
            }
            else if (ItemCollection.Count > 2)
            {
                if (ItemCollection[0].Count != ItemCollection[1].Count || ItemCollection[1].Count != ItemCollection[2].Count)
                {
                    this.OneToOneMode = false;
                }
            }

            // Each group's thickness along the stacking axis: 1/3 for two groups and 1/5 for
            // three. The group offsets (groupIndex*2/length) are 0 and 1, or 0, 0.5 and 1.
            var groupSize = 1d / (length + 1d);
            int groupIndex = 0;
            this.answerDic = new List<Dictionary<int, List<int>>>();
            if (ItemCollection.Count > 2)
            {
                // This must be set before answerDic is sized, because the sizing loop reads
                // isTwoCol.
                this.isTwoCol = false;
            }
            for (int o = 0; o < ItemCollection.Count-1;o++)
            {
                Dictionary<int, List<int>> groupAnswers = new Dictionary<int, List<int>>();
                // In two-column mode the single dictionary is keyed by right-item indexes;
                // otherwise dictionary o is keyed by the indexes of group o.
                for (int i = 0; i < originItemCollection[isTwoCol ? 1 : o].Count; i++)
                {
                    groupAnswers[i] = new List<int>();
                }
                this.answerDic.Add(groupAnswers);
            }
            // Null or empty groups are skipped, so groupIndex counts only placed groups, matching
            // how length was computed.
            foreach (List<ConnectionItem> group in ItemCollection)
            {
                if (group != null && group.Count != 0)
                {
                    this.AddChild(group, groupIndex, (groupIndex * 2d / length), groupSize);
                    groupIndex++;
                }
            }
		}
		
		/// <summary>
		/// Replays preAnswer as links by calling ConnectTo on each pair in turn, just as two taps
		/// would. It runs once after layout because line geometry uses this.Width and this.Height.
		/// </summary>
		public void setPreAnswer()
		{
			if (preAnswer == "") { return; }
            else
            {
                if (isTwoCol)
                {

                    // Row i belongs to right item i; parts that are empty, a space or "-1" are
                    // skipped.
                    var answers = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                    for (int i = 0; i < answers.Count; i++)
                    {
                        if (answers[i].Contains("|"))
                        {
                            var answerParts = answers[i].Split(new string[] { "|" }, StringSplitOptions.None).ToList();
                            // A right item with entry fields stores its linked left index first
                            // and the entry texts after it.
                            if (answerEntryDic.ContainsKey(i))
                            {
                                for (int partIndex = 0; partIndex < answerParts.Count; partIndex++)
                                {
                                    if (partIndex == 0)
                                    {
                                        if (!string.IsNullOrEmpty(answerParts[0]) && answerParts[0] != " " && answerParts[0]!="-1")
                                        {
                                            var preNode = FindItemCollection(originItemCollection[0][int.Parse(answerParts[0])-1]);
                                            var node = FindItemCollection(originItemCollection[1][i]);
                                            if (preNode != null && node != null)
                                            {

                                                this.ConnectTo(preNode);
                                                this.ConnectTo(node);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // j counts only HomeworkEntry children, since j++ in the
                                        // condition runs only for them, so part k fills the k-th
                                        // entry of right item i.
                                        int j = 1;
                                        if (!string.IsNullOrEmpty(answerParts[partIndex]) && answerParts[partIndex] != " ")
                                        {
                                            var preNode = FindItemCollection(originItemCollection[1][i]);
                                            for (int p = 0; p < (preNode.View as Layout<View>).Children.Count; p++)
                                            {
                                                if ((preNode.View as Layout<View>).Children[p] is HomeworkEntry && partIndex == j++)
                                                {
                                                    ((preNode.View as Layout<View>).Children[p] as HomeworkEntry).Text = answerParts[partIndex];
                                                    j++;
                                                }
                                            }
                                        }
                                        else { j++; }
                                    }
                                }
                            }
                            else
                            {
                                // A plain multi-part row lists several left indexes linked to the
                                // same right item.
                                foreach (var answerPart in answerParts)
                                {
                                    if (!string.IsNullOrEmpty(answerPart) && answerPart != " " && answerPart!="-1")
                                    {
                                        var preNode = FindItemCollection(originItemCollection[0][int.Parse(answerPart)-1]);
                                        var node = FindItemCollection(originItemCollection[1][i]);
                                        if (preNode != null && node != null)
                                        {

                                            this.ConnectTo(preNode);
                                            this.ConnectTo(node);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(answers[i]) && answers[i] != " "&& answers[i]!="-1")
                            {
                                var preNode = FindItemCollection(originItemCollection[0][int.Parse(answers[i])-1]);
                                var node = FindItemCollection(originItemCollection[1][i]);
                                if (preNode != null && node != null)
                                {

                                    this.ConnectTo(preNode);
                                    this.ConnectTo(node);
                                }
                            }
                        }
                  

                }
                    // Two-column replay ends here; the code below handles three columns.
                    return;
                }
                List<int> rightAns = new List<int>();
                List<string> preanslist;
                List<int> midAnslist = new List<int>();
                if (!string.IsNullOrEmpty(CorrectAnswer))
                {
                    foreach (var correctRow in CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None))
                    {
                        string[] rowValues = correctRow.Split(new string[] { "|" }, StringSplitOptions.None);
                        rightAns.Add(int.Parse(rowValues[0]));
                        midAnslist.Add(int.Parse(rowValues[1]));
                    }
                }
                preanslist = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                for (int j = 0; j < preanslist.Count; j++)
                {
                    // ps[0] is the 1-based middle index for left row j and ps[1] the 1-based right
                    // index.
                    var ps = preanslist[j].Split(new string[] { "|" }, StringSplitOptions.None).ToList(); //把一列answer用|分开，这是第几行的东东
                    var rightsub = rightAns[j];//对应第几行的是哪一列的正确答案
                    if (ps[0] != "-1")
                    {
                        var leftNode = FindItemCollection(originItemCollection[0][j]);
                        var midnode = FindItemCollection(originItemCollection[1][int.Parse(ps[0]) - 1]);
                        if (leftNode != null && midnode != null)
                        {
                            this.ConnectTo(leftNode);
                            this.ConnectTo(midnode);
                        }

                        // The right link starts from the middle item CorrectAnswer names for row
                        // j, mirroring how GetResult reads it.
                        if (ps[1] != "-1")
                        {
                            var rightnode = FindItemCollection(originItemCollection[2][int.Parse(ps[1]) - 1]);
                            if (FindItemCollection(originItemCollection[1][rightsub - 1]) != null && rightnode != null)
                            {
                                this.ConnectTo(FindItemCollection(originItemCollection[1][rightsub - 1]));
                                this.ConnectTo(rightnode);
                            }
                        }
                    }
                    else if (ps[1] != "-1")
                    {
                        var midnode = FindItemCollection(originItemCollection[1][rightsub - 1]);
                        var rightnode = FindItemCollection(originItemCollection[2][int.Parse(ps[1]) - 1]);
                        if (midnode != null && rightnode != null)
                        {
                            this.ConnectTo(midnode);
                            this.ConnectTo(rightnode);
                        }
                    }
                }
            }
               

		}
		/// <summary>
		/// Returns the first item, scanning groups in order, whose Content equals the string, or
		/// null if none does. Duplicate strings across groups therefore resolve to the earlier
		/// group.
		/// </summary>
		private ConnectionItem FindItemCollection(string originString)
		{
			foreach (var group in ItemCollection)
			{					
						foreach (var connItem in group)
						{
							if (connItem.Content == originString)
							{
							
							return connItem;
							}
						}
			
			}
			return null;
		}
		/// <summary>
		/// Builds a view for each item of one group and places it with proportional bounds:
		/// fixedCood and fixedSize on the group axis, and per-item offsets along the other axis. It
		/// also records View and Position on each item.
		/// </summary>
		private void AddChild(List<ConnectionItem> group, int groupIndex, double fixedCood, double fixedSize)
		{
			int height = 0;
			var indexInGroup = 0d;
			// Counts each gap as a fifth of an item. Example: 2 items give 2.2, an item size of
			// 1/3.2 and offsets 0 and about 0.909.
			var itemCountPerRow = group.Count + (group.Count - 1d) / 5d;
			var itemSize = 1d / (itemCountPerRow + 1d);
			var textIndex = 0;
			foreach (var item in group)
			{
				View view = null;
				if (item.IsText)
				{
					view = new HorizontalThenVerticalWrapLayout();
					var underlineLayout = new UnderlineLayout(item.Content);
					underlineLayout.SetColor(Color.Green);
					underlineLayout.SetFontSize(18);
					if (item.Temp != null && item.Temp == "L7-3-2")
					{
						// Entries are recorded against this item's index in
						// originItemCollection[1], which GetResult and setPreAnswer use as the row
						// number.
						textIndex = originItemCollection[1].IndexOf(item.Content);
						answerEntryDic[textIndex] = new List<HomeworkEntry>();
					}
					underlineLayout.SetTapEvent(_itemTapGesture);
					foreach (var part in underlineLayout.returnAllobjects)
					{
						if (part is CustomLabel)
						{
							(view as HorizontalThenVerticalWrapLayout).Children.Add(part as CustomLabel);
							(part as CustomLabel).TextColor = Color.Green;
						}
						else if (part is HomeworkEntry)
						{
							if (item.Temp != null && item.Temp == "L7-3-2")
							{
								answerEntryDic[textIndex].Add(part as HomeworkEntry);
							}
							(view as HorizontalThenVerticalWrapLayout).Children.Add(part as HomeworkEntry);
						}
					}
				}
				else
				{
					view = new StackLayout();
					CustomImage image = new CustomImage
					{
						Source = item.IsFromResouce ? (ImageSource)item.Content : ImageSource.FromResource(item.Content),
						Aspect = Aspect.AspectFit
					};
					image.GestureRecognizers.Add(_itemTapGesture);
					(view as StackLayout).Children.Add(image);
				}

				if (this.Orientation == StackOrientation.Horizontal)
				{
					var layoutBounds = new Rectangle(indexInGroup * 2d / itemCountPerRow, fixedCood, itemSize, fixedSize);
					this.Children.Add(view, layoutBounds, AbsoluteLayoutFlags.All);
				}
				else
				{
					var layoutBounds = new Rectangle(fixedCood, indexInGroup * 2d / itemCountPerRow, fixedSize, itemSize);
					this.Children.Add(view, layoutBounds, AbsoluteLayoutFlags.All);
					// In vertical layout each item adds 120 to height, and HeightRequest grows
					// once that exceeds the layout width.
					if(view!=null)
                    {
						height += 120;
					}
					
				}
				item.View = view;
				item.Position = new Point(groupIndex, indexInGroup);
				indexInGroup++;
				// Only the last item of the last group gets the size handler, so the replay waits
				// for the final view; the last group must be non-empty.
				var lastgroup = ItemCollection[ItemCollection.Count - 1];
				var lastitem = lastgroup[lastgroup.Count - 1];
				if (item == lastitem)
				{
					view.SizeChanged += childsizeChanged;
				}

				if (height > this.Width)
				{
					this.HeightRequest = height;
				}
			}
		}
		/// <summary>
		/// Detaches itself first so the saved answer is replayed once, not on every later resize.
		/// </summary>
		private void childsizeChanged(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				(sender as View).SizeChanged -= childsizeChanged;
				setPreAnswer();

			});
			}
		
		/// <summary>
		/// Draws a line from the selected item to toItem. Both proportional bounds are converted to
		/// pixels, and the line is placed as a 3-pixel-high box rotated about its start point.
		/// </summary>
		private void AddConnectionLine(ConnectionItem toItem)
		{
			var fromRect = this.GetRealRect(AbsoluteLayout.GetLayoutBounds(_lastTapped.View));
			var toRect = this.GetRealRect(AbsoluteLayout.GetLayoutBounds(toItem.View));

			Point from, to;
			// End points are ordered so the line always starts at the upper (or left) item's
			// facing edge, whichever item was tapped first.
			if (this.Orientation == StackOrientation.Horizontal)
			{
				if (fromRect.Y < toRect.Y)
				{
					from = new Point(fromRect.Center.X, fromRect.Bottom);
					to = new Point(toRect.Center.X, toRect.Top);
				}
				else
				{
					from = new Point(toRect.Center.X, toRect.Bottom);
					to = new Point(fromRect.Center.X, fromRect.Top);
				}
			}
			else
			{
				if (fromRect.X < toRect.X)
				{
					from = new Point(fromRect.Right, fromRect.Center.Y);
					to = new Point(toRect.Left, toRect.Center.Y);
				}
				else
				{
					from = new Point(toRect.Right, toRect.Center.Y);
					to = new Point(fromRect.Left, fromRect.Center.Y);
				}
			}


			//计算角度
			var angle = this.GetAngle(from, to);
			//计算距离
			var distance = from.Distance(to);

            // Inverts GetRealRect so the box's left edge lands on from.X. Example: Width 400,
            // distance 200 and from.X 100 give an X of 0.5, and (400-200)*0.5 = 100.
            var layoutBounds = new Rectangle(
                new Point(
                    from.X / (this.Width - distance),
                    from.Y / (this.Height - 3d)),
                new Size(
                    distance / this.Width,
                    3d / this.Height));

			// AnchorX 0 and AnchorY 0.5 make the rotation pivot at the start point.
			ConnectionLine line = new ConnectionLine(_lastTapped, toItem)
			{
				Color = this.LineColor,
				AnchorX = 0,
				AnchorY = 0.5,
				Rotation = angle,
			};
			line.GestureRecognizers.Add(_lineTapGesture);
			this.Children.Add(line, layoutBounds, AbsoluteLayoutFlags.All);
		}
		/// <summary>
		/// Turns proportional bounds into pixels: a size is a fraction of the layout, and a
		/// position is a fraction of the space left over. Example: Width 300, X 1 and width 1/3
		/// give width 100 at x 200.
		/// </summary>
		private Rectangle GetRealRect(Rectangle layoutBounds)
		{
			var width = layoutBounds.Width * this.Width;
			var height = layoutBounds.Height * this.Height;
			var x = (this.Width - width) * layoutBounds.X;
			var y = (this.Height - height) * layoutBounds.Y;

			return new Rectangle(x, y, width, height);
		}
		#endregion

		#region 事件
		/// <summary>
		/// Undoes one link: both items drop each other's Position, the line and any selection are
		/// cleared, and the matching index leaves answerDic.
		/// </summary>
		private void LineTapGesture_Tapped(object sender, EventArgs e)
		{
			var line = (ConnectionLine)sender;
			line.From.ConnectTo.Remove(line.To.Position);
			line.To.ConnectTo.Remove(line.From.Position);

			this.Children.Remove(line);

			if (_lastTapped != null)
			{
				_lastTapped.UnSelect();
				_lastTapped = null;
			}
			// The pair's column is found by looking up each end's Content, so the link is removed
			// correctly whichever way it was drawn.
			if(this.isTwoCol)
            {
				if (originItemCollection[0].Contains(line.From.Content))
				{
					var leftIndex = originItemCollection[0].IndexOf(line.From.Content);
					var rightIndex = originItemCollection[1].IndexOf(line.To.Content);
					this.answerDic[0][rightIndex].Remove(leftIndex);
					return;
				}
				else if(originItemCollection[1].Contains(line.From.Content))
                {
					var leftIndex = originItemCollection[0].IndexOf(line.To.Content);
					var rightIndex = originItemCollection[1].IndexOf(line.From.Content);
					this.answerDic[0][rightIndex].Remove(leftIndex);
					return;
				}
			}
            else
            {
				if (originItemCollection[0].Contains(line.From.Content))
				{
					if (originItemCollection[1].Contains(line.To.Content))
					{
						var leftIndex = originItemCollection[0].IndexOf(line.From.Content);
						var rightIndex = originItemCollection[1].IndexOf(line.To.Content);
						this.answerDic[0][leftIndex].Remove(rightIndex);
						return;
					}
				}
				else if (originItemCollection[1].Contains(line.From.Content))
				{
					if (originItemCollection[0].Contains(line.To.Content))
					{
						var leftIndex = originItemCollection[0].IndexOf(line.To.Content);
						var rightIndex = originItemCollection[1].IndexOf(line.From.Content);
						this.answerDic[0][leftIndex].Remove(rightIndex);
						return;
					}
					else if (originItemCollection[2].Contains(line.To.Content))
					{
						var leftIndex = originItemCollection[1].IndexOf(line.From.Content);
						var rightIndex = originItemCollection[2].IndexOf(line.To.Content);
						this.answerDic[1][leftIndex].Remove(rightIndex);
						return;
					}
				}
				else if (originItemCollection[2].Contains(line.From.Content))
				{
					if (originItemCollection[1].Contains(line.To.Content))
					{
						var leftIndex = originItemCollection[1].IndexOf(line.To.Content);
						var rightIndex = originItemCollection[2].IndexOf(line.From.Content);
						this.answerDic[1][leftIndex].Remove(rightIndex);
						return;
					}


				}
			}
			


        }
		/// <summary>
		/// Finds the item whose View directly contains the tapped label or image and hands it to
		/// ConnectTo.
		/// </summary>
		private void ItemTapGesture_Tapped(object sender, EventArgs e)
		{
			foreach (var connCollection in this.ItemCollection)
			{
				if (connCollection == null || connCollection.Count == 0) continue;

				var toItem = connCollection.FirstOrDefault(x => (x.View as Layout<View>).Children.Contains(sender as View));
				if (toItem != null)
				{
					this.ConnectTo(toItem);
					break;
				}
			}
		}
		#endregion
	}
}
