/*
 * Code-behind for a settings popup that fakes an editor placeholder by swapping a default text in
 * and out on focus, and forwards image clearing to its view model.
 */
using FreshMvvm;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public partial class SettingPage : Shared.Control.CustomPopupPage
	{
		private SettingPageViewModel _vm;
		/// <summary>
		/// Put back whenever the editor loses focus empty; the focus handler clears the editor only
		/// on an exact match with this value.
		/// </summary>
		private string _defaultText = "反馈意见(最多可输入300字)";

		private System.Collections.Generic.List<long> touchIds = new System.Collections.Generic.List<long>();

		public SettingPage()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			_vm = BindingContext as SettingPageViewModel;
			if (_vm != null)
				_vm.Reset += _vm.ClearSelectedImage;
		}

		void ScoreRuleBackTapped(object sender, System.EventArgs e)
		{
		}

		void ScoreRuleTapped(object sender, System.EventArgs e)
		{
		}

		void MyEditor_Focused(object sender, FocusEventArgs e)
		{
			// Only the default text is cleared, so feedback the user typed survives refocusing.
			if (_tablecontent.Text == _defaultText)
				_tablecontent.Text = string.Empty;
		}

		void MyEditor_Unfocused(object sender, FocusEventArgs e)
		{
			if (string.IsNullOrEmpty(_tablecontent.Text))
				_tablecontent.Text = _defaultText;
		}


		void DeteleTapped(object sender, System.EventArgs e)
		{
			// The null check means a tap before a view model is bound does nothing.
			_vm?.ClearSelectedImage();
		}
	}
}
