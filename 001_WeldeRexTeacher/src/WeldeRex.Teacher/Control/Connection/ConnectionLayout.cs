using WeldeRex.Shared.Control;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public partial class ConnectionLayout : AbsoluteLayout
	{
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
		public List<Dictionary<int, List<int>>> answerDic
		{
			get => this.ansDic;

			set
			{
				if (object.Equals(this.ansDic, value))
					return;

				this.ansDic = value;

				this.OnPropertyChanged("GetResult");
				this.OnPropertyChanged(nameof(answerDic));
			}
		}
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

        public string GetResult {
			get {
				string output = "";
				if (isTwoCol)
				{
					for (int o = 0; o < answerDic[0].Count; o++)
					{
						if (answerDic[0][o].Count > 0)
						{
							string ans = string.Join("|", answerDic[0][o].Select(x => x + 1));
							string outstring = "";
							if (answerEntryDic.ContainsKey(o))
							{
								foreach (HomeworkEntry ent in answerEntryDic[o])
								{
									if (string.IsNullOrEmpty(ent.Text))
									{
										outstring += " |";
									}
									else
									{
										outstring += ent.Text + "|";
									}
								}
								outstring = outstring.TrimEnd("|".ToCharArray());
							}
							output += outstring == "" ? ans + "||" : ans + "|" + outstring + "||";
						}
						else { output += "-1||"; }
					}
					if (output.EndsWith("||"))
					{
						output = output.Remove(output.LastIndexOf("||"));
					}
					return output;
				}
				else
                {
                    if (answerDic.Count > 0)
					{
						List<int> rightanswer = new List<int>();
						List<int> midanswer = new List<int>();
						if (!string.IsNullOrEmpty(CorrectAnswer))
						{
							foreach (var c in CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None))
							{
								string[] c2 = c.Split(new string[] { "|" }, StringSplitOptions.None);
								rightanswer.Add(int.Parse(c2[0]));
                                midanswer.Add(int.Parse(c2[1]));
                            }
						}
						for (int o = 0; o < answerDic[0].Count; o++)
						{
							var left="-1";
							var right="-1";
							int rg = rightanswer[o];//右边第几个字母,从1开始
							if (answerDic[0][o].Count==0)
							{ 
							   left = "-1";
								if (answerDic[1][rg - 1].Count == 0)
								{
									right = "-1";
								}
								else 
								{
										right = (answerDic[1][rg - 1][0] + 1).ToString();		
								}
							}
							else 
							{								
								left = (answerDic[0][o][0] + 1).ToString();
								if (answerDic[1][rg-1].Count == 0)
								{
									right = "-1";
								}
								else
								{

									right = (answerDic[1][rg - 1][0] + 1).ToString();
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
        public ConnectionLayout()
        {
            _itemTapGesture = new TapGestureRecognizer();
            _itemTapGesture.Tapped += this.ItemTapGesture_Tapped;
            _lineTapGesture = new TapGestureRecognizer();
            _lineTapGesture.Tapped += this.LineTapGesture_Tapped;
        }
        #endregion


        #region 函数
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

            var groupSize = 1d / (length + 1d);
            int len = 0;
            this.answerDic = new List<Dictionary<int, List<int>>>();
            if (ItemCollection.Count > 2)
            {
                this.isTwoCol = false;
            }
            for (int o = 0; o < ItemCollection.Count-1;o++)
            {
                Dictionary<int, List<int>> p = new Dictionary<int, List<int>>();
                for (int i = 0; i < originItemCollection[1].Count; i++)
                {
                    p[i] = new List<int>();
                }
                this.answerDic.Add(p);
            }
            foreach (List<ConnectionItem> g in ItemCollection)
            {
                if (g != null && g.Count != 0)
                {
                    this.AddChild(g, len, (len * 2d / length), groupSize);
                    len++;
                }
            }
		}
		
		public void setPreAnswer()
		{
			if (preAnswer == "") { return; }
            else
            {
                if (isTwoCol)
                {

                    var b = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                    for (int i = 0; i < b.Count; i++)
                    {
                        if (b[i].Contains("|"))
                        {
                            var d = b[i].Split(new string[] { "|" }, StringSplitOptions.None).ToList();
                            if (answerEntryDic.ContainsKey(i))
                            {
                                for (int e = 0; e < d.Count; e++)
                                {
                                    if (e == 0)
                                    {
                                        if (!string.IsNullOrEmpty(d[0]) && d[0] != " " && d[0]!="-1")
                                        {
                                            var preNode = FindItemCollection(originItemCollection[0][int.Parse(d[0])-1]);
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
                                        int j = 1;
                                        if (!string.IsNullOrEmpty(d[e]) && d[e] != " ")
                                        {
                                            var preNode = FindItemCollection(originItemCollection[1][i]);
                                            for (int p = 0; p < (preNode.View as Layout<View>).Children.Count; p++)
                                            {
                                                if ((preNode.View as Layout<View>).Children[p] is HomeworkEntry && e == j++)
                                                {
                                                    ((preNode.View as Layout<View>).Children[p] as HomeworkEntry).Text = d[e];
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
                                foreach (var j in d)
                                {
                                    if (!string.IsNullOrEmpty(j) && j != " " && j!="-1")
                                    {
                                        var preNode = FindItemCollection(originItemCollection[0][int.Parse(j)-1]);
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
                            if (!string.IsNullOrEmpty(b[i]) && b[i] != " "&& b[i]!="-1")
                            {
                                var preNode = FindItemCollection(originItemCollection[0][int.Parse(b[i])-1]);
                                var node = FindItemCollection(originItemCollection[1][i]);
                                if (preNode != null && node != null)
                                {

                                    this.ConnectTo(preNode);
                                    this.ConnectTo(node);
                                }
                            }
                        }
                  

                }
                    return;
                }
                List<int> RightAns = new List<int>();
                List<string> preanslist;
                List<int> midAnslist = new List<int>();
                if (!string.IsNullOrEmpty(CorrectAnswer))
                {
                    foreach (var c in CorrectAnswer.Split(new string[] { "||" }, StringSplitOptions.None))
                    {
                        string[] c2 = c.Split(new string[] { "|" }, StringSplitOptions.None);
                        RightAns.Add(int.Parse(c2[0]));
                        midAnslist.Add(int.Parse(c2[1]));
                    }
                }
                preanslist = preAnswer.Split(new string[] { "||" }, StringSplitOptions.None).ToList();
                for (int j = 0; j < preanslist.Count; j++)
                {
                    var ps = preanslist[j].Split(new string[] { "|" }, StringSplitOptions.None).ToList(); //把一列answer用|分开，这是第几行的东东
                    var rightsub = RightAns[j];//对应第几行的是哪一列的正确答案
                    if (ps[0] != "-1")
                    {
                        var leftNode = FindItemCollection(originItemCollection[0][j]);
                        var midnode = FindItemCollection(originItemCollection[1][int.Parse(ps[0]) - 1]);
                        if (leftNode != null && midnode != null)
                        {
                            this.ConnectTo(leftNode);
                            this.ConnectTo(midnode);
                        }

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
		private ConnectionItem FindItemCollection(string originString)
		{
			foreach (var item in ItemCollection)
			{					
						foreach (var connItem in item)
						{
							if (connItem.Content == originString)
							{
							
							return connItem;
							}
						}
			
			}
			return null;
		}
		private void AddChild(List<ConnectionItem> group, int groupIndex, double fixedCood, double fixedSize)
		{
			int height = 0;
			var num = 0d;
			var itemCountPerRow = group.Count + (group.Count - 1d) / 5d;
			var itemSize = 1d / (itemCountPerRow + 1d);
			var temp = 0;
			foreach (var item in group)
			{
				View v = null;
				if (item.IsText)
				{
					v = new HorizontalThenVerticalWrapLayout();
					var ul = new UnderlineLayout(item.Content);
					ul.SetColor(Color.Green);
					ul.SetFontSize(18);
					if (item.Temp != null && item.Temp == "L7-3-2")
					{
						temp = originItemCollection[1].IndexOf(item.Content);
						answerEntryDic[temp] = new List<HomeworkEntry>();
					}
					ul.SetTapEvent(_itemTapGesture);
					foreach (var i in ul.returnAllobjects)
					{
						if (i is CustomLabel)
						{
							(v as HorizontalThenVerticalWrapLayout).Children.Add(i as CustomLabel);
							(i as CustomLabel).TextColor = Color.Green;
						}
						else if (i is HomeworkEntry)
						{
							if (item.Temp != null && item.Temp == "L7-3-2")
							{
								answerEntryDic[temp].Add(i as HomeworkEntry);
							}
							(v as HorizontalThenVerticalWrapLayout).Children.Add(i as HomeworkEntry);
						}
					}
				}
				else
				{
					v = new StackLayout();
					CustomImage img = new CustomImage
					{
						Source = item.IsFromResouce ? (ImageSource)item.Content : ImageSource.FromResource(item.Content),
						Aspect = Aspect.AspectFit
					};
					img.GestureRecognizers.Add(_itemTapGesture);
					(v as StackLayout).Children.Add(img);
				}

				if (this.Orientation == StackOrientation.Horizontal)
				{
					var layoutBounds = new Rectangle(num * 2d / itemCountPerRow, fixedCood, itemSize, fixedSize);
					this.Children.Add(v, layoutBounds, AbsoluteLayoutFlags.All);
				}
				else
				{
					var layoutBounds = new Rectangle(fixedCood, num * 2d / itemCountPerRow, fixedSize, itemSize);
					this.Children.Add(v, layoutBounds, AbsoluteLayoutFlags.All);
					if(v!=null)
                    {
						height += 120;
					}
					
				}
				item.View = v;
				item.Position = new Point(groupIndex, num);
				num++;
				var lastgroup = ItemCollection[ItemCollection.Count - 1];
				var lastitem = lastgroup[lastgroup.Count - 1];
				if (item == lastitem)
				{
					v.SizeChanged += childsizeChanged;
				}

				if (height > this.Width)
				{
					this.HeightRequest = height;
				}
			}
		}
		private void childsizeChanged(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				(sender as View).SizeChanged -= childsizeChanged;
				setPreAnswer();

			});
			}
		
		private void AddConnectionLine(ConnectionItem toItem)
		{
			var fromRect = this.GetRealRect(AbsoluteLayout.GetLayoutBounds(_lastTapped.View));
			var toRect = this.GetRealRect(AbsoluteLayout.GetLayoutBounds(toItem.View));

			Point from, to;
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

            var layoutBounds = new Rectangle(
                new Point(
                    from.X / (this.Width - distance),
                    from.Y / (this.Height - 3d)),
                new Size(
                    distance / this.Width,
                    3d / this.Height));

			ConnectionLine ln = new ConnectionLine(_lastTapped, toItem)
			{
				Color = this.LineColor,
				AnchorX = 0,
				AnchorY = 0.5,
				Rotation = angle,
			};
			ln.GestureRecognizers.Add(_lineTapGesture);
			this.Children.Add(ln, layoutBounds, AbsoluteLayoutFlags.All);
		}
		private Rectangle GetRealRect(Rectangle layoutBounds)
		{
			var width = layoutBounds.Width * this.Width;
			var height = layoutBounds.Height * this.Height;
			var h = (this.Width - width) * layoutBounds.X;
			var v = (this.Height - height) * layoutBounds.Y;

			return new Rectangle(h, v, width, height);
		}
		#endregion

		#region 事件
		private void LineTapGesture_Tapped(object sender, EventArgs e)
		{
			var ln = (ConnectionLine)sender;
			ln.From.ConnectTo.Remove(ln.To.Position);
			ln.To.ConnectTo.Remove(ln.From.Position);

			this.Children.Remove(ln);

			if (_lastTapped != null)
			{
				_lastTapped.UnSelect();
				_lastTapped = null;
			}
			if(this.isTwoCol)
            {
				if (originItemCollection[0].Contains(ln.From.Content))
				{
					var i = originItemCollection[0].IndexOf(ln.From.Content);
					var j = originItemCollection[1].IndexOf(ln.To.Content);
					this.answerDic[0][j].Remove(i);
					return;
				}
				else if(originItemCollection[1].Contains(ln.From.Content))
                {
					var i = originItemCollection[0].IndexOf(ln.To.Content);
					var j = originItemCollection[1].IndexOf(ln.From.Content);
					this.answerDic[0][j].Remove(i);
					return;
				}
			}
            else
            {
				if (originItemCollection[0].Contains(ln.From.Content))
				{
					if (originItemCollection[1].Contains(ln.To.Content))
					{
						var i = originItemCollection[0].IndexOf(ln.From.Content);
						var j = originItemCollection[1].IndexOf(ln.To.Content);
						this.answerDic[0][i].Remove(j);
						return;
					}
				}
				else if (originItemCollection[1].Contains(ln.From.Content))
				{
					if (originItemCollection[0].Contains(ln.To.Content))
					{
						var i = originItemCollection[0].IndexOf(ln.To.Content);
						var j = originItemCollection[1].IndexOf(ln.From.Content);
						this.answerDic[0][i].Remove(j);
						return;
					}
					else if (originItemCollection[2].Contains(ln.To.Content))
					{
						var i = originItemCollection[1].IndexOf(ln.From.Content);
						var j = originItemCollection[2].IndexOf(ln.To.Content);
						this.answerDic[1][i].Remove(j);
						return;
					}
				}
				else if (originItemCollection[2].Contains(ln.From.Content))
				{
					if (originItemCollection[1].Contains(ln.To.Content))
					{
						var i = originItemCollection[1].IndexOf(ln.To.Content);
						var j = originItemCollection[2].IndexOf(ln.From.Content);
						this.answerDic[1][i].Remove(j);
						return;
					}


				}
			}
			


        }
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
