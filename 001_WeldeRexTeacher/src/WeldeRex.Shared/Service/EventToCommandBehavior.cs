/*
 * Turns a named event of the view it is attached to into a command call. On attach it looks the
 * event up by name through reflection, builds a delegate of that event's handler type pointing at
 * OnEvent, and subscribes it; on detach it removes the same delegate. It also copies the view's
 * BindingContext, so a Command bound in XAML resolves against the view's data.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Shared.Service
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private View _view;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View view)
        {
            base.OnAttachedTo(view);
            _view = view;
            BindingContext = view.BindingContext;
            view.BindingContextChanged += OnBindingContextChanged;
            // EventName must be set before attaching and must name a public event on the view's
            // type; otherwise this returns null and the next line throws.
            _event = view.GetType().GetRuntimeEvent(EventName);
            // OnEvent's object parameters let the delegate bind to handler types whose argument
            // types are classes.
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent))
                .CreateDelegate(_event.EventHandlerType, this);
            _event.AddEventHandler(view, _handler);
        }

        protected override void OnDetachingFrom(View view)
        {
            _event.RemoveEventHandler(view, _handler);
            view.BindingContextChanged -= OnBindingContextChanged;
            _view = null;
            base.OnDetachingFrom(view);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _view.BindingContext;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // The event args themselves become the command parameter.
            if (Command != null && Command.CanExecute(eventArgs))
                Command.Execute(eventArgs);
        }
    }
}
