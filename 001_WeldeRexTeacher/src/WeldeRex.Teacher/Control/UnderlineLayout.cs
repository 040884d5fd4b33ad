using System;
using System.Collections.Generic;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using Xamarin.Forms;
using WeldeRex.Shared.Effect;

namespace WeldeRex.Teacher
{
    public class UnderlineLayout : ContentView
    {
        double heightExtra = Device.RuntimePlatform == Device.Android ? 14 : 0;//修复填上划线高度不足问题

        int flag;
        public int Flag
        {
            get { return flag; }
            set
            {
                if (flag == value)
                    return;

                flag = value;
                OnPropertyChanged(nameof(Flag));
            }
        }

        List<HomeworkEntry> underLineEntrys = new List<HomeworkEntry>();
        public List<HomeworkEntry> returnUnderLineEntrys
        {
            set
            {
                if (Equals(underLineEntrys, value))
                    return;

                underLineEntrys = value;
                OnPropertyChanged(nameof(returnUnderLineEntrys));
            }
            get { return underLineEntrys; }
        }

        List<CustomLabel> underLineLabels = new List<CustomLabel>();
        public List<CustomLabel> returnUnderLineLabels
        {
            set
            {
                if (Equals(underLineLabels, value))
                    return;

                underLineLabels = value;
                OnPropertyChanged(nameof(returnUnderLineLabels));
            }
            get { return underLineLabels; }
        }

        List<object> allObjects = new List<object>();

        public List<object> returnAllobjects
        {
            set
            {
                if (Equals(allObjects, value))
                    return;

                allObjects = value;
                OnPropertyChanged(nameof(returnAllobjects));
            }
            get { return allObjects; }
        }

        List<object> allObjectsForL3 = new List<object>();
        public List<object> returnAllobjectsforL3
        {
            set
            {
                if (Equals(allObjectsForL3, value))
                    return;

                allObjectsForL3 = value;
                OnPropertyChanged(nameof(returnAllobjectsforL3));
            }
            get { return allObjectsForL3; }
        }

        List<CustomLabel> noUnderLineLabels = new List<CustomLabel>();
        public List<CustomLabel> returnNoUnderLinelabels
        {
            set
            {
                if (Equals(noUnderLineLabels, value))
                    return;

                noUnderLineLabels = value;
                OnPropertyChanged(nameof(returnNoUnderLinelabels));
            }
            get { return noUnderLineLabels; }
        }


        List<Grid> grids = new List<Grid>();
        public List<Grid> returnGrids
        {
            set
            {
                if (Equals(grids, value))
                    return;

                grids = value;
                OnPropertyChanged(nameof(returnGrids));
            }
            get { return grids; }
        }

        List<View> views = new List<View>();
        public List<View> returnViews
        {
            set
            {
                if (Equals(views, value))
                    return;

                views = value;
                OnPropertyChanged(nameof(returnViews));
            }
            get { return views; }
        }


        HorizontalThenVerticalWrapLayout stackLayout = new HorizontalThenVerticalWrapLayout();

        public UnderlineLayout(string oneText)
        {
            stackLayout.ColumnSpacing = 0;

            string temp = string.Empty;

            bool isUnderline = false;
            string underlineText = string.Empty;
            for (int i = 0; i < oneText.Length; i++)
            {
                string word = oneText.Substring(i, 1);
                if (isUnderline)
                {
                    if (word == "<")
                    {
                        if (oneText.Substring(i).StartsWith("</u>") || oneText.Substring(i).StartsWith("</ u >"))
                        {
                            if (oneText.Substring(i).StartsWith("</u> ") || oneText.Substring(i).StartsWith("</ u > "))
                            {
                                underlineText += " ";
                            }
                            CustomLabel label = new CustomLabel(underlineText, Color.Purple, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
                            label.Effects.Add(new LabelUnderlineEffect());
                            label.IsUnderline = true;
                            returnViews.Add(label);
                            stackLayout.Children.Add(label);
                            returnAllobjects.Add(label);
                            returnAllobjectsforL3.Add(label);
                            i = i + ((oneText.Substring(i).StartsWith("</u>")) ? 3 : 5);
                            underlineText = string.Empty;
                            isUnderline = false;
                        }
                        else
                        {
                            underlineText += word;
                        }
                    }
                    else
                    {
                        underlineText += word;
                    }
                }
                else
                {
                    if (word == "<" && oneText.Substring(i).StartsWith("<u>"))
                    {
                        CreateLabel(ref temp);
                        isUnderline = true;
                        i = i + 2;
                    }
                    else
                    {
                        temp += word;
                    }

                }

            }

            CreateLabel(ref temp);

            Content = stackLayout;
        }

        void CreateLabel(ref string temp)
        {
            if (!string.IsNullOrEmpty(temp))
            {
                string[] labels = temp.Split(new string[] { " " }, StringSplitOptions.None);
                if (temp.StartsWith(" "))
                {
                    CustomLabel a = new CustomLabel(" ");
                    stackLayout.Children.Add(a);
                    returnViews.Add(a);
                }
                for (int j = 0; j < labels.Length; j++)
                {
                    string label = labels[j];
                    if (!string.IsNullOrEmpty(label))
                    {
                        List<string> temps = new List<string>();
                        string laststring = "";
                        for (int i = 0; i < label.Length; i++)
                        {
                            string word = label.Substring(i, 1);

                            if (laststring == "")
                            {
                                temps.Add(word);
                            }
                            else
                            {
                                if (word == "_" && laststring == "_" || word != "_" && laststring != "_")
                                {
                                    temps[temps.Count - 1] = temps[temps.Count - 1] + word;
                                }
                                else if (word == "_" && laststring != "_" || word != "_" && laststring == "_")
                                {
                                    temps.Add(word);
                                }
                            }
                            laststring = word;
                        }

                        foreach (var t in temps)
                        {
                            if (t.Contains("_") == true)
                            {
                                object c = new HomeworkEntry();
                                var size = DependencyService.Get<ITextMeter>().MeasureLabelTextWidth(t, Device.GetNamedSize(NamedSize.Large, typeof(Label)));

                                (c as HomeworkEntry).WidthRequest = size.Width + 10;
                                (c as HomeworkEntry).HeightRequest = size.Height + heightExtra;
                                returnUnderLineEntrys.Add(c as HomeworkEntry);
                                returnAllobjects.Add(c);

                                var d = new CustomLabel(t);
                                returnAllobjectsforL3.Add(d);
                                returnUnderLineLabels.Add(d);
                            }
                            else
                            {

                                var label1 = new CustomLabel(t);
                                returnAllobjects.Add(label1);
                                returnAllobjectsforL3.Add(label1);
                                returnNoUnderLinelabels.Add(label1 as CustomLabel);
                            }
                        }

                        var b = new CustomLabel(label);
                        stackLayout.Children.Add(b);
                        returnViews.Add(b);
                        if (j != labels.Length - 1 || temp.EndsWith(" "))
                        {
                            returnAllobjects.Add(new CustomLabel(" "));
                            returnAllobjectsforL3.Add(new CustomLabel(" "));
                            stackLayout.Children.Add(new CustomLabel(" "));
                            returnViews.Add(new CustomLabel(" "));
                        }
                    }
                }
                temp = string.Empty;
            }
        }

        public void SetColor(Color color)
        {
            foreach (var v in stackLayout.Children)
            {
                if (!SetLabelTextColor(v as CustomLabel, color))
                {
                    foreach (var v2 in ((Grid)v).Children)
                    {
                        SetLabelTextColor(v2 as CustomLabel, color);
                    }
                }
            }
        }

        private bool SetLabelTextColor(CustomLabel label, Color color)
        {
            if (label != null)
            {
                label.TextColor = color;

                #region 这个save if 和effect api文档上面结合SubmitPage保存答案解决切屏幕之后Effect失效的问题
                if (label.IsUnderline)
                {
                    label.Effects.Clear();
                    label.Effects.Add(new LabelUnderlineEffect());
                    label.IsUnderline = true;
                }
                #endregion
                return true;
            }

            return false;
        }

        public void SetFontSize(double fontSize)
        {
            foreach (var v in stackLayout.Children)
            {
                if (!SetLabelFontSize(v as CustomLabel, fontSize))
                {
                    foreach (var v2 in ((Grid)v).Children)
                    {
                        SetLabelFontSize(v2 as CustomLabel, fontSize);
                    }
                }
            }
        }

        private bool SetLabelFontSize(CustomLabel label, double fontSize)
        {
            if (label != null)
            {
                label.FontSize = fontSize;
                return true;
            }

            return false;
        }

        public void SetTapEvent(GestureRecognizer gr)
        {
            foreach (var label in returnNoUnderLinelabels)
                label.GestureRecognizers.Add(gr);
            foreach (var grid in returnGrids)
                grid.GestureRecognizers.Add(gr);
        }
    }
}
