/*
 * Popup page that loads its XAML layout, then pads only its top edge by the app's safe top margin.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher{
	public partial class AddStudentPage : WeldeRex.Shared.Control.CustomPopupPage{
		public AddStudentPage(){
			InitializeComponent ();
			// The margin is capped at 34, so 44 gives 34 while 20 stays 20.
			Padding = new Thickness (0, Math.Min (WeldeRexApp.SafeTopMargin, 34), 0, 0);
		}

	}
}
