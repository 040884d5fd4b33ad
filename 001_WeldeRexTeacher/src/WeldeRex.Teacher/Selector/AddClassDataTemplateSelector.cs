/*
 * Chooses one of two settable data templates for each TeacherList item, based on the item's
 * IsNoClass flag.
 */
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class AddClassDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }

        public DataTemplate NoClassTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var teacherListModel = item as TeacherList;

            // Items with IsNoClass false get NormalTemplate, and items with it true fall through
            // to NoClassTemplate.
            if (!teacherListModel.IsNoClass)
            {
                return this.NormalTemplate;
            }

            return this.NoClassTemplate;

        }
    }


}
