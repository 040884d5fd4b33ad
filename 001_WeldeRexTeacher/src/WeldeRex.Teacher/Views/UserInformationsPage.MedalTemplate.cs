/*
 * Builds the item view for a medal: a padded grid whose opacity binds to MedalOpacity and which
 * holds a centred, aspect-fit cached image bound to MedalImage. Each item's binding context must
 * therefore expose both names.
 */
using FFImageLoading.Forms;
using WeldeRex.Shared.Control;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserInformationsPage : CustomPopupPage
	{
        private static object CreateMedalTemplate()
        {
            var grid = new Grid
            {
                Margin = new Thickness(5)
            };
            grid.SetBinding(VisualElement.OpacityProperty, "MedalOpacity");

            var medalImage = new CachedImage
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center
            };
            medalImage.SetBinding(CachedImage.SourceProperty, "MedalImage");

            grid.Children.Add(medalImage);
            return grid;
        }
	}
}
