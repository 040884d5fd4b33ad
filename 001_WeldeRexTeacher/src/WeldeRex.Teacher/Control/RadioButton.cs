/*
 * Makes a round ShapeView that behaves as a radio button. A tap sets IsChecked. When a button
 * becomes checked, it unchecks the other members of its group, shows an inner circle drawn in
 * CheckedColor, runs CheckedCommand if that command can execute, and raises CheckChanged. Group
 * membership is kept in static lists of weak references that every instance shares: a button with
 * no GroupName belongs to a default group that only affects buttons on the same page, and a named
 * group lives in a dictionary keyed by name. Dead references are pruned whenever a button joins a
 * group.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using XFShapeView;
using System.Diagnostics.Contracts;

namespace WeldeRex.Teacher
{
    public class RadioButton : ShapeView
    {
        // Weak references: a group must not keep the buttons of closed pages alive.
        static List<WeakReference<RadioButton>> defaultGroup = new List<WeakReference<RadioButton>>();
        /// <summary>
        /// Named groups, keyed by GroupName. A group is created when its first button joins and
        /// removed when its last button leaves.
        /// </summary>
        static Dictionary<string, List<WeakReference<RadioButton>>> radioGroups = new Dictionary<string, List<WeakReference<RadioButton>>>();
        Xamarin.Forms.TapGestureRecognizer tapRecognizer;
        /// <summary>
        /// The bool argument is the new checked state.
        /// </summary>
        public event EventHandler<bool> CheckChanged;
        public static readonly BindableProperty CheckedCommandParameterProperty =
            BindableProperty.Create("CheckedCommandParameter", typeof(object), typeof(RadioButton), null);

        public static readonly BindableProperty CheckedCommandProperty =
            BindableProperty.Create("CheckedCommand", typeof(ICommand), typeof(RadioButton), null);

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create("CheckedColor", typeof(Color), typeof(RadioButton), Color.Default);

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create("IsChecked", typeof(bool), typeof(RadioButton), default(bool),
                propertyChanged: OnIsCheckedChanged);

        public static readonly BindableProperty GroupNameProperty =
            BindableProperty.Create("GroupName", typeof(string), typeof(RadioButton), default(string),
                propertyChanged: OnGroupNameChanged);

        public RadioButton()
        {
            ShapeType = ShapeType.Circle;
            BorderWidth = 2;

            // Shown as Content only while the button is checked. Its colour follows this button's
            // CheckedColor through a one-way binding whose source is this button.
            _innerCircle = new ShapeView
            {
                ShapeType = ShapeType.Circle,
                BorderWidth = 0,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            _innerCircle.SetBinding(ShapeView.ColorProperty,
                new Binding("CheckedColor", BindingMode.OneWay, null, null, null, this));

            tapRecognizer = new TapGestureRecognizer();
            tapRecognizer.Tapped += OnTapRecognizerTapped;
            GestureRecognizers.Add(tapRecognizer);
            // Every new button starts in the default group, because GroupName defaults to null;
            // setting a name later moves it through OnGroupNameChanged.
            defaultGroup.RemoveAll(r => !r.TryGetTarget(out _));
            defaultGroup.Add(new WeakReference<RadioButton>(this));
        }

        public object CheckedCommandParameter
        {
            get { return GetValue(CheckedCommandParameterProperty); }
            set
            {
                if (Equals(CheckedCommandParameter, value))
                    return;

                SetValue(CheckedCommandParameterProperty, value);
                OnPropertyChanged(nameof(CheckedCommandParameter));
            }
        }

        public ICommand CheckedCommand
        {
            get { return (ICommand)GetValue(CheckedCommandProperty); }
            set
            {
                if (Equals(CheckedCommand, value))
                    return;

                SetValue(CheckedCommandProperty, value);
                OnPropertyChanged(nameof(CheckedCommand));
            }
        }

        public Color CheckedColor
        {
            get { return (Color)GetValue(CheckedColorProperty); }
            set
            {
                if (CheckedColor == value)
                    return;

                SetValue(CheckedColorProperty, value);
                OnPropertyChanged(nameof(CheckedColor));
            }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set
            {
                if (IsChecked == value)
                    return;

                SetValue(IsCheckedProperty, value);
                OnPropertyChanged(nameof(IsChecked));
            }
        }

        static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = (RadioButton)bindable;

            if ((bool)newValue)
            {
                var groupName = radioButton.GroupName;

                List<WeakReference<RadioButton>> radioGroup = null;

                if (string.IsNullOrEmpty(groupName))
                {
                    radioGroup = defaultGroup;
                }
                else
                {
                    // The key is present because setting a non-empty GroupName adds the button to
                    // that named group.
                    radioGroup = radioGroups[groupName];
                }

                // Setting IsChecked to false on another button runs this handler again for that
                // button, clearing its Content and raising its CheckChanged(false). Buttons that
                // are already unchecked return early in the setter.
                foreach (var reference in radioGroup)
                    if (reference.TryGetTarget(out var button) && !ReferenceEquals(button, radioButton)
                        && (radioGroup != defaultGroup || PageOf(button) == PageOf(radioButton)))
                        button.IsChecked = false;

                // The inner circle becomes Content only while the button is checked; unchecking
                // sets Content back to null.
                radioButton.Content = radioButton._innerCircle;

                // The command runs only when CanExecute returns true for CheckedCommandParameter.
                if (radioButton.CheckedCommand != null && radioButton.CheckedCommand.CanExecute(radioButton.CheckedCommandParameter))
                {
                    radioButton.CheckedCommand.Execute(radioButton.CheckedCommandParameter);
                }

                radioButton.CheckChanged?.Invoke(radioButton, true);
            }
            else
            {
                radioButton.Content = null;
                radioButton.CheckChanged?.Invoke(radioButton, false);
            }
        }

        // Buttons without a group name only uncheck each other on the same page.
        static Xamarin.Forms.Page PageOf(Element element)
        {
            // Walks up the Parent chain. The result is null for a button that is not under any
            // Page, so two detached buttons count as being on the same page.
            while (element != null && !(element is Xamarin.Forms.Page))
                element = element.Parent;
            return (Xamarin.Forms.Page)element;
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set
            {
                // Group names are compared ordinally, so names differing only in case are separate
                // groups.
                if (string.Equals(GroupName, value, StringComparison.Ordinal))
                    return;

                SetValue(GroupNameProperty, value);
                OnPropertyChanged(nameof(GroupName));
            }
        }

        static void OnGroupNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var radioButton = (RadioButton)bindable;
            string oldGroupName = (string)oldValue;
            string newGroupName = (string)newValue;

            // Remove from the old group either the default or a name-identified one
            if (string.IsNullOrEmpty(oldGroupName))
            {
                // The same pass also drops references whose buttons have been collected.
                defaultGroup.RemoveAll(r => !r.TryGetTarget(out var button) || button == radioButton);
            }
            else
            {
                List<WeakReference<RadioButton>> oldRadioGroup = radioGroups[oldGroupName];
                oldRadioGroup.RemoveAll(r => !r.TryGetTarget(out var button) || button == radioButton);

                // An emptied named group is removed so the dictionary does not keep stale names.
                if (oldRadioGroup.Count == 0)
                    radioGroups.Remove(oldGroupName);
            }

            // Add to the new group either the default or a name-identified one
            if (string.IsNullOrEmpty(newGroupName))
            {
                defaultGroup.Add(new WeakReference<RadioButton>(radioButton));
            }
            else
            {
                List<WeakReference<RadioButton>> newRadioGroup = null;

                if (radioGroups.ContainsKey(newGroupName))
                {
                    newRadioGroup = radioGroups[newGroupName];
                }
                else
                {
                    newRadioGroup = new List<WeakReference<RadioButton>>();
                    radioGroups.Add(newGroupName, newRadioGroup);
                }

                // Dead references are pruned before the button is added.
                newRadioGroup.RemoveAll(r => !r.TryGetTarget(out _));
                newRadioGroup.Add(new WeakReference<RadioButton>(radioButton));
            }
        }

        ShapeView _innerCircle;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // For example, with a 24 × 24 allocation and BorderWidth 2, the inner circle becomes
            // 24 − 4 − 4 = 16 on each side.
            if (width > 0 || height > 0)
            {
                _innerCircle.HeightRequest =
                    _innerCircle.WidthRequest = Math.Max(width, height) - BorderWidth * 2 - 4;
            }
        }

        /// <summary>
        /// A tap can only check the button. It is unchecked when another button in its group is
        /// checked or when IsChecked is set directly.
        /// </summary>
        void OnTapRecognizerTapped(object sender, EventArgs args)
        {
            IsChecked = true;
        }
    }
}
