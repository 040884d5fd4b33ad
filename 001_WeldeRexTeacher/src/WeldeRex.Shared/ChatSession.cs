// Stand-in for the messaging SDK's chat view: it shows the session id and raises ChatBackEvent on back.
using System;
using Xamarin.Forms;

namespace WeldeRex.Shared
{
    public class ChatSession : ContentView
    {
        public static readonly BindableProperty SessionIdProperty =
            BindableProperty.Create(nameof(SessionId), typeof(string), typeof(ChatSession));

        /// <summary>
        /// Raised only by the back button. With no subscriber, a tap does nothing.
        /// </summary>
        public event EventHandler ChatBackEvent;

        public ChatSession()
        {
            var back = new Button { Text = "返回" };
            back.Clicked += (s, e) => ChatBackEvent?.Invoke(this, EventArgs.Empty);
            var session = new Label();
            // The binding's source is this control rather than its BindingContext, so the label
            // follows SessionId whatever context a page sets.
            session.SetBinding(Label.TextProperty, new Binding(nameof(SessionId), source: this));
            Content = new StackLayout { Children = { back, session } };
        }

        public string SessionId
        {
            get => (string)GetValue(SessionIdProperty);
            set => SetValue(SessionIdProperty, value);
        }
    }
}
