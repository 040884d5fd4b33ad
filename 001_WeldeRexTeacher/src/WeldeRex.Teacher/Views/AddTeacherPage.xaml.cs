using System;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public partial class AddTeacherPage : CustomPopupPage
	{
		public AddTeacherPage()
		{
			this.InitializeComponent();
			// Top padding is SafeTopMargin capped at 34 (47 gives 34, 20 stays 20); other sides
			// stay zero.
			base.Padding = new Thickness(0.0, Math.Min(WeldeRexApp.SafeTopMargin, 34.0), 0.0, 0.0);
		}
	}
}
