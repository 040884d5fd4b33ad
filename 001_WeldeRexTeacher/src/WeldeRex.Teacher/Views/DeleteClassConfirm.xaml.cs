/*
 * Confirmation popup whose hardware back button runs the bound view model's cancel command.
 */
using WeldeRex.Shared.Control;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
	public partial class DeleteClassConfirm : CustomPopupPage
	{
		public DeleteClassConfirm()
		{
			InitializeComponent();
		}

		protected override bool OnBackButtonPressed()
		{
			(this.BindingContext as DeleteClassConfirmViewModel)?.CancelCommand.Execute(null);
			// Returning true marks the press handled, so default back navigation is skipped.
			return true;
		}
	}
}
