/*
 * Shows a popup list of TeacherList entries that the user narrows by typing in an entry and
 * pressing Completed, matching teacher name or class name. The back button is sent to the bound
 * view model's ClosedCommand when one is present.
 */
using System;
using WeldeRex.Shared.Control;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class TransferStudentPage : CustomPopupPage
    {
        TransferStudentPageViewModel _vm;


        public TransferStudentPage()
        {
            InitializeComponent();


        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as cast leaves _vm null when the binding context is another type, so the back
            // button then falls back to the default behaviour.
            _vm = this.BindingContext as TransferStudentPageViewModel;

        }

        protected override bool OnBackButtonPressed()
        {

            if (_vm != null)
            {
                _vm.ClosedCommand.Execute(null);
                // Returning true consumes the back press, so closing goes through the command
                // instead.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        void CustomEntry_Completed(object sender, EventArgs e)
        {
            if (_listview.DataSource != null)
            {
                // Filtering runs only on Completed, not per keystroke; RefreshFilter re-evaluates
                // FilterContacts over every item.
                _listview.DataSource.Filter = FilterContacts;
                _listview.DataSource.RefreshFilter();
            }
        }
        bool FilterContacts(object item)
        {

            // Empty text matches everything, so clearing the entry and completing restores the
            // full list.
            if (_entry == null || string.IsNullOrEmpty(_entry.Text))
                return true;

            var teacherInfo = item as TeacherList;
            // Case-insensitive substring match: typing "ma" keeps a teacher named "Maria" or a
            // class named "Math 3".
            if (teacherInfo.TeacherInformation.Name.ToLower().Contains(_entry.Text.ToLower()) ||
                teacherInfo.ClassName.ToLower().Contains(_entry.Text.ToLower()))
            {
                return true;

            }
            return false;
        }
    }
}
