/*
 * Builds a wrapping line of text from a string in which "<u>…</u>" (or "</ u >") marks underlined
 * parts. The constructor scans the string one character at a time: an underlined segment becomes
 * one purple CustomLabel with LabelUnderlineEffect, and plain text is passed to CreateLabel, which
 * adds a label for each space-separated word, plus space labels, to a
 * HorizontalThenVerticalWrapLayout. CreateLabel also breaks every word into runs of underscores
 * and runs of other characters. Underscore runs get a HomeworkEntry sized to the measured text,
 * and other runs get a CustomLabel. These pieces are collected in the public lists but are not
 * added to the layout. SetColor, SetFontSize and SetTapEvent then act on the layout children or on
 * those lists.
 */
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

        /// <summary>
        /// One HomeworkEntry per underscore run, in reading order.
        /// </summary>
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

        /// <summary>
        /// One label per underscore run, holding the run's text, in the same order as the entries.
        /// </summary>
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

        /// <summary>
        /// All pieces in reading order: underlined labels, entries for underscore runs, labels for
        /// other runs, and separate " " labels between words.
        /// </summary>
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

        /// <summary>
        /// Same order as the list of all pieces, except that each underscore run appears as its
        /// label rather than its entry.
        /// </summary>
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

        /// <summary>
        /// Labels for non-underscore runs only; these receive the gesture recognizer in
        /// SetTapEvent.
        /// </summary>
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


        /// <summary>
        /// Nothing in this class adds to this list; SetTapEvent attaches gestures to whatever it
        /// holds.
        /// </summary>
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

        /// <summary>
        /// Holds exactly the views added to the layout, in the same order.
        /// </summary>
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
            // Column spacing is 0 because the separate " " labels supply the gaps between words.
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
                        // Both closing forms are accepted; any other "<" inside an underlined
                        // segment is kept as text.
                        if (oneText.Substring(i).StartsWith("</u>") || oneText.Substring(i).StartsWith("</ u >"))
                        {
                            // A space right after the closing tag is appended to the underlined
                            // label. The space itself is still read again as plain text on the
                            // next pass.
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
                            // Together with the loop's own increment, this skips the 4-character
                            // "</u>" or the 6-character "</ u >".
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
                        // Plain text gathered so far is flushed before the underlined segment
                        // starts, which keeps reading order; adding 2 plus the loop increment
                        // skips "<u>".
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

            // Flushes any plain text that follows the last tag.
            CreateLabel(ref temp);

            Content = stackLayout;
        }

        void CreateLabel(ref string temp)
        {
            if (!string.IsNullOrEmpty(temp))
            {
                // Splitting on single spaces leaves empty strings for repeated spaces; these are
                // skipped below. For example, "a  b" gives "a", "", "b" and is laid out as "a", "
                // ", "b".
                string[] labels = temp.Split(new string[] { " " }, StringSplitOptions.None);
                // A leading space gets one layout label, but no entry in the piece lists.
                if (temp.StartsWith(" "))
                {
                    CustomLabel spaceLabel = new CustomLabel(" ");
                    stackLayout.Children.Add(spaceLabel);
                    returnViews.Add(spaceLabel);
                }
                for (int j = 0; j < labels.Length; j++)
                {
                    string label = labels[j];
                    if (!string.IsNullOrEmpty(label))
                    {
                        List<string> pieces = new List<string>();
                        string laststring = "";
                        // Groups the characters into alternating runs: "ab__cd" becomes "ab",
                        // "__", "cd".
                        for (int i = 0; i < label.Length; i++)
                        {
                            string word = label.Substring(i, 1);

                            if (laststring == "")
                            {
                                pieces.Add(word);
                            }
                            else
                            {
                                if (word == "_" && laststring == "_" || word != "_" && laststring != "_")
                                {
                                    pieces[pieces.Count - 1] = pieces[pieces.Count - 1] + word;
                                }
                                else if (word == "_" && laststring != "_" || word != "_" && laststring == "_")
                                {
                                    pieces.Add(word);
                                }
                            }
                            laststring = word;
                        }

                        foreach (var piece in pieces)
                        {
                            if (piece.Contains("_") == true)
                            {
                                var entry = new HomeworkEntry();
                                var size = DependencyService.Get<ITextMeter>().MeasureLabelTextWidth(piece, Device.GetNamedSize(NamedSize.Large, typeof(Label)));

                                // The entry is 10 wider than the measured text and as tall as the
                                // text plus the platform's heightExtra.
                                entry.WidthRequest = size.Width + 10;
                                entry.HeightRequest = size.Height + heightExtra;
                                returnUnderLineEntrys.Add(entry);
                                returnAllobjects.Add(entry);

                                var blankLabel = new CustomLabel(piece);
                                returnAllobjectsforL3.Add(blankLabel);
                                returnUnderLineLabels.Add(blankLabel);
                            }
                            else
                            {

                                var textLabel = new CustomLabel(piece);
                                returnAllobjects.Add(textLabel);
                                returnAllobjectsforL3.Add(textLabel);
                                returnNoUnderLinelabels.Add(textLabel);
                            }
                        }

                        // The whole word, underscores included, goes into the layout as a single
                        // label; the pieces exist only in the lists.
                        var wordLabel = new CustomLabel(label);
                        stackLayout.Children.Add(wordLabel);
                        returnViews.Add(wordLabel);
                        // A space follows every word except the last one, unless the text itself
                        // ends with a space. Each list and the layout get their own separate label
                        // instance.
                        if (j != labels.Length - 1 || temp.EndsWith(" "))
                        {
                            returnAllobjects.Add(new CustomLabel(" "));
                            returnAllobjectsforL3.Add(new CustomLabel(" "));
                            var spaceLabel = new CustomLabel(" ");
                            stackLayout.Children.Add(spaceLabel);
                            returnViews.Add(spaceLabel);
                        }
                    }
                }
                // Clearing through ref resets the caller's buffer for the next run of plain text.
                temp = string.Empty;
            }
        }

        public void SetColor(Color color)
        {
            foreach (var child in stackLayout.Children)
            {
                if (!SetLabelTextColor(child as CustomLabel, color))
                {
                    // Any layout child that is not a CustomLabel must be a Grid, or this cast
                    // throws.
                    foreach (var gridChild in ((Grid)child).Children)
                    {
                        SetLabelTextColor(gridChild as CustomLabel, color);
                    }
                }
            }
        }

        private bool SetLabelTextColor(CustomLabel label, Color color)
        {
            // A null argument means the child was not a CustomLabel; false tells the caller to
            // look inside it as a Grid.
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
            foreach (var child in stackLayout.Children)
            {
                if (!SetLabelFontSize(child as CustomLabel, fontSize))
                {
                    foreach (var gridChild in ((Grid)child).Children)
                    {
                        SetLabelFontSize(gridChild as CustomLabel, fontSize);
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

        /// <summary>
        /// The same recognizer instance is added to every non-underlined piece label and every
        /// grid. Those piece labels are not the labels shown in the layout.
        /// </summary>
        public void SetTapEvent(GestureRecognizer gr)
        {
            foreach (var label in returnNoUnderLinelabels)
                label.GestureRecognizers.Add(gr);
            foreach (var grid in returnGrids)
                grid.GestureRecognizers.Add(gr);
        }
    }
}
