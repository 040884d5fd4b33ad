/*
 * Fields for named parts of TheClassPage, plus three loader classes that build data templates.
 * Each loader holds the root page and hands off to a LoadDataTemplate method.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.SfRadialMenu.XForms;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    // The names TheClassPage's hand-written InitializeComponent registers, and its template loaders pointed at the parts' templates.
    public partial class TheClassPage
    {
        private TheClassPage _page;
        private Grid _menuContainer;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;
        private SfRadialMenu _menu;

        private sealed class StudentTemplateLoader
        {
            internal object[] parentValues;
            internal TheClassPage root;
            /// <summary>
            /// Builds from the page's own LoadDataTemplate. The other two loaders instead create a
            /// fresh template object bound to the same root.
            /// </summary>
            internal object LoadDataTemplate() => root.LoadDataTemplate();
        }

        private sealed class AddButtonTemplateLoader
        {
            internal object[] parentValues;
            internal TheClassPage root;
            /// <summary>
            /// Each call creates a new AddStudentTemplate with root set, and returns what it
            /// builds.
            /// </summary>
            internal object LoadDataTemplate() => new AddStudentTemplate { root = root }.LoadDataTemplate();
        }

        private sealed class RightSwipeTemplateLoader
        {
            internal object[] parentValues;
            internal TheClassPage root;
            /// <summary>
            /// Like the add-button loader, but it builds a StudentRowTemplate.
            /// </summary>
            internal object LoadDataTemplate() => new StudentRowTemplate { root = root }.LoadDataTemplate();
        }
    }
}
