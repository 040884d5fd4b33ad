/*
 * Chooses a list item's template from the item's is_exist flag: zero gets NoExistTemplate.
 */
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
   public class UnitListItemTemplateSelectors : DataTemplateSelector//规定选择模板 一个是是否被安排进进度 一个是 没被安排进进度
    {
       public DataTemplate FristTemplate { get; set; }
       public DataTemplate NoExistTemplate { get; set; }
       protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
       {
           // Expects each item to be a ModuleStarsInfo; any nonzero is_exist, such as 1, falls
           // through to FristTemplate.
           if((item as ModuleStarsInfo).is_exist==0){
               return NoExistTemplate;
           }
           return FristTemplate;
       }
    }
}
