/*
 * Filters a Syncfusion list of teachers by the search entry's text once the entry is completed,
 * and caps the page's top margin at 24.
 */
using Syncfusion.ListView.XForms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace WeldeRex.Teacher
{
	public partial class ClassesListPage : ContentPage
	{
		ClassesListPageViewModel _vm;
		public ClassesListPage()
		{
			InitializeComponent();

			// Takes the smaller of the safe-area top margin and 24, so 44 gives 24 and 10 gives
			// 10.
			_main.Margin = new Thickness(0, Math.Min(Shared.Service.WeldeRexApp.SafeTopMargin, 24), 0, 0);
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			_vm = BindingContext as ClassesListPageViewModel;
		}

		private void CustomEntry_Completed(object sender, EventArgs e)
		{
			if (_listview.DataSource != null)
			{
				_listview.DataSource.Filter = FilterContacts;
				// Re-runs the filter over the list using the entry's current text.
				_listview.DataSource.RefreshFilter();
			}
		}

        private bool FilterContacts(object item)
        {
            // An empty search keeps every item.
            if (_entry == null || string.IsNullOrEmpty(_entry.Text))
                return true;

            var teacherInfo = item as TeacherList;

            // The name matches on any part and the username only on the whole text, both ignoring
            // case, so "ann" matches the name "Joanna" but only the username "ann".
            if (teacherInfo.TeacherInformation.Name.ToLower().Contains(_entry.Text.ToLower()) ||
                teacherInfo.TeacherInformation.UserName.ToLower().Equals(_entry.Text.ToLower()))
                return true;

            return false;
        }
    }
}
