/*
 * Builds a page whose root view is pushed down by the app's safe top margin, capped at 24.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WeldeRex.Shared.Service;
using Syncfusion.ListView.XForms;

namespace WeldeRex.Teacher
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StudentSailingPage : ContentPage
	{
		public StudentSailingPage()
		{
			// Must run first, because it creates the XAML elements, including _main.
			InitializeComponent();
			// Example: a safe margin of 44 gives a top offset of 24, and one of 20 stays 20.
			_main.Margin = new Thickness(0, Math.Min(WeldeRexApp.SafeTopMargin, 24), 0, 0);
		}
	}
}
