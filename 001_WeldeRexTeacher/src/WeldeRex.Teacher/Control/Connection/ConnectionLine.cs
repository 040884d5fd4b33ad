/*
 * A thin BoxView standing for one link and carrying its two endpoint items, so the line-tap
 * handler can undo the link from the line alone.
 */
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public class ConnectionLine: BoxView   
	{
		private ConnectionItem from;
		private ConnectionItem to;

		public ConnectionItem From
		{
			get => this.from;

			private set
			{
				if (object.Equals(this.from, value))
					return;

				this.from = value;

				this.OnPropertyChanged(nameof(From));
			}
		}

		public ConnectionItem To
		{
			get => this.to;

			private set
			{
				if (object.Equals(this.to, value))
					return;

				this.to = value;

				this.OnPropertyChanged(nameof(To));
			}
		}
		/// <summary>
		/// Endpoints are fixed here because both setters are private.
		/// </summary>
		public ConnectionLine(ConnectionItem from, ConnectionItem to) 
        {
            this.From = from;
            this.To = to;
        }
	}
}
