/*
 * Three tappable controls, a grid, a cached image and a shape, share one touch protocol. Each
 * constructor attaches AnimatableButtonEffect, which then calls TouchesBegan, followed by
 * TouchesEnded or TouchesCancelled, through IAnimatableTouch. A press shrinks the control. A
 * release restores scale 1, raises Tapped and runs the bound Command if CanExecute allows it.
 * TapCommand holds the shared pieces, so each class only forwards to it. ColorChangableButton also
 * switches to PressColor while pressed and remembers its previous colour so it can put it back.
 */
using System;
using System.Windows.Input;
using FFImageLoading.Forms;
using WeldeRex.Shared.Effect;
using WeldeRex.Shared.Interface;
using Xamarin.Forms;
using XFShapeView;

namespace WeldeRex.Shared.Control
{
    internal static class TapCommand
    {
        /// <summary>
        /// Each call creates a distinct BindableProperty, so it is called once per control type and
        /// kept in a static field, as the classes below do.
        /// </summary>
        public static BindableProperty Command<T>() => BindableProperty.Create("Command", typeof(ICommand), typeof(T));

        public static BindableProperty Parameter<T>() => BindableProperty.Create("CommandParameter", typeof(object), typeof(T));

        // The scale a pressed button shrinks to.
        public const double PressedScale = 0.95;

        // The platform's AnimatableButtonEffect reports the button's touches to it (IAnimatableTouch).
        public static void Attach(View view) => view.Effects.Add(new AnimatableButtonEffect());

        /// <summary>
        /// Does nothing when no command is bound or when CanExecute refuses, for example while an
        /// AwaitCommand is still running.
        /// </summary>
        public static void Run(ICommand command, object parameter)
        {
            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }

    public class AnimateGridButton : Grid, IAnimatableTouch
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<AnimateGridButton>();
        public static readonly BindableProperty CommandParameterProperty = TapCommand.Parameter<AnimateGridButton>();

        public AnimateGridButton()
        {
            TapCommand.Attach(this);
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

        public void TouchesBegan() => Scale = TapCommand.PressedScale;

        /// <summary>
        /// Scale is reset before Tapped and the command run, so handlers see the control at full
        /// size again. Tapped fires even when the command is null or cannot execute.
        /// </summary>
        public void TouchesEnded(Element sender)
        {
            TouchesCancelled();
            Tapped?.Invoke(this, EventArgs.Empty);
            TapCommand.Run(Command, CommandParameter);
        }

        public void TouchesCancelled() => Scale = 1;
    }

    public class AnimateImageButton : CachedImage, IAnimatableTouch
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<AnimateImageButton>();
        public static readonly BindableProperty CommandParameterProperty = TapCommand.Parameter<AnimateImageButton>();

        public AnimateImageButton()
        {
            TapCommand.Attach(this);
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

        public void TouchesBegan() => Scale = TapCommand.PressedScale;

        /// <summary>
        /// Same order as AnimateGridButton: restore the scale, raise Tapped, then run the command
        /// with CommandParameter.
        /// </summary>
        public void TouchesEnded(Element sender)
        {
            TouchesCancelled();
            Tapped?.Invoke(this, EventArgs.Empty);
            TapCommand.Run(Command, CommandParameter);
        }

        public void TouchesCancelled() => Scale = 1;
    }

    public partial class ColorChangableButton : ShapeView, IAnimatableTouch
    {
        public static readonly BindableProperty CommandProperty = TapCommand.Command<ColorChangableButton>();
        public static readonly BindableProperty PressColorProperty =
            BindableProperty.Create(nameof(PressColor), typeof(Color), typeof(ColorChangableButton), Color.Default);

        /// <summary>
        /// Holds the colour from before the press, and is null when no press is in progress, so a
        /// cancel without a begin leaves Color alone.
        /// </summary>
        private Color? _releasedColor;

        public ColorChangableButton()
        {
            TapCommand.Attach(this);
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

        public void TouchesBegan()
        {
            _releasedColor = Color;
            // A PressColor of Color.Default means no press colour, so only the scale changes.
            if (!PressColor.IsDefault) Color = PressColor;
            // ScaleFactor defaults to 1, so the button does not shrink unless ScaleFactor is set.
            Scale = ScaleFactor;
        }

        public void TouchesEnded(Element sender)
        {
            TouchesCancelled();
            Tapped?.Invoke(this, EventArgs.Empty);
            // This class has no CommandParameter property, so the command always receives null.
            TapCommand.Run(Command, null);
        }

        public void TouchesCancelled()
        {
            // Restores only the colour saved by TouchesBegan, then clears it so that a second end
            // or cancel does not apply a stale colour.
            if (_releasedColor != null) Color = _releasedColor.Value;
            _releasedColor = null;
            Scale = 1;
        }
    }
}
