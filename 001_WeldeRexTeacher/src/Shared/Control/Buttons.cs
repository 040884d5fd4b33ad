using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using Xamarin.Forms;
using XFShapeView;

namespace WeldeRex.Shared.Control
{
    internal static class TapCommand
    {
        public static BindableProperty Command<T>() => BindableProperty.Create("Command", typeof(ICommand), typeof(T));

        public static BindableProperty Parameter<T>() => BindableProperty.Create("CommandParameter", typeof(object), typeof(T));

        public static void Attach(View view, Action tapped)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => tapped();
            view.GestureRecognizers.Add(tap);
        }

        public static void Run(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }

    public class AnimateGridButton : Grid
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<AnimateGridButton>();
        public static readonly BindableProperty CommandParameterProperty = TapCommand.Parameter<AnimateGridButton>();

        public AnimateGridButton()
        {
            TapCommand.Attach(this, OnTapped);
        }

        public event EventHandler Tapped;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
            TapCommand.Run(Command, CommandParameter);
        }
    }

    public class AnimateImageButton : CachedImage
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<AnimateImageButton>();
        public static readonly BindableProperty CommandParameterProperty = TapCommand.Parameter<AnimateImageButton>();

        public AnimateImageButton()
        {
            TapCommand.Attach(this, OnTapped);
        }

        public event EventHandler Tapped;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        private void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
            TapCommand.Run(Command, CommandParameter);
        }
    }

    public partial class ColorChangableButton : ShapeView
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<ColorChangableButton>();
        public static readonly BindableProperty PressColorProperty =
            BindableProperty.Create(nameof(PressColor), typeof(Color), typeof(ColorChangableButton), Color.Default);

        public ColorChangableButton()
        {
            TapCommand.Attach(this, OnTapped);
        }

        public event EventHandler Tapped;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color PressColor
        {
            get => (Color)GetValue(PressColorProperty);
            set => SetValue(PressColorProperty, value);
        }

        private void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
            TapCommand.Run(Command, null);
        }
    }
}
