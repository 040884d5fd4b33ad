/*
 * Picks a list template per item: items flagged as the add entry show the add-button template, and
 * every other item shows the normal one.
 */
using WeldeRex.Shared.Model;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class AdditableListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NormalTemplate { get; set; }
        public DataTemplate AddButtonTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items are read as SelectableObject, and IsAdd alone decides the template.
            if (!(item as SelectableObject).IsAdd ) { return NormalTemplate; }
            return AddButtonTemplate;
        }
    }
}
