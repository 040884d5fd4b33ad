/*
 * Builds, in code, the view trees for two kinds of list item on the class page: an add-student
 * tile that shows one image, and a student row with a ring button and a delete button. Each
 * builder keeps a root reference to the owning page. The row builder uses it to find the page
 * element named _page and to hook the page's Ring_Tapped handler. Both row buttons send their
 * command to the _page element's binding context and pass the row's own item as the parameter.
 */
using FFImageLoading.Forms;
using WeldeRex.Shared.Control;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public partial class TheClassPage : ContentPage
    {
        private sealed class AddStudentTemplate
        {
            internal TheClassPage root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                grid.Children.Add(new CachedImage
                {
                    Source = "addStudent.png",
                    Aspect = Aspect.Fill
                });
                return grid;
            }
        }

        private sealed class StudentRowTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because the builder calls FindByName and
            /// reads Ring_Tapped through it; a null root throws there.
            /// </summary>
            internal TheClassPage root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0d,
                    Margin = new Thickness(0d, 3d)
                };

                var ringButton = new AnimateGridButton
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.FromRgb(0, 158, 218)
                };
                Grid.SetColumn(ringButton, 0);
                ringButton.SetValue(Grid.RowSpacingProperty, 0d);
                // The button is shown only for items whose Hintable value is true.
                ringButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("Hintable"));
                // The binding's source is the _page element rather than the row, since the row's
                // binding context is its item; RingCommand is read from the page's own context.
                ringButton.SetBinding(AnimateGridButton.CommandProperty,
                    new Binding("BindingContext.RingCommand", source: root.FindByName<Element>("_page")));
                // The "." path binds the item itself, so the command receives the student that the
                // row shows.
                ringButton.SetBinding(AnimateGridButton.CommandParameterProperty, new Binding("."));
                // The page's Ring_Tapped handler is attached alongside the command binding.
                ringButton.Tapped += root.Ring_Tapped;

                // When the item's Hintable value matches the trigger value, the setter moves the
                // button from column 0 to column 1.
                var hintTrigger = new DataTrigger(typeof(AnimateGridButton))
                {
                    Binding = new Binding("Hintable"),
                    Value = "true"
                };
                hintTrigger.Setters.Add(new Setter { Property = Grid.ColumnProperty, Value = 1 });
                ringButton.Triggers.Add(hintTrigger);

                ringButton.Children.Add(CreateIcon("\uEA8F"));
                grid.Children.Add(ringButton);

                var deleteButton = new AnimateGridButton
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.FromRgb(220, 89, 95)
                };
                deleteButton.SetValue(Grid.RowSpacingProperty, 0d);
                // As with RingCommand, DeleteCommand is resolved on the page's binding context,
                // and the row item goes in as the parameter.
                deleteButton.SetBinding(AnimateGridButton.CommandProperty,
                    new Binding("BindingContext.DeleteCommand", source: root.FindByName<Element>("_page")));
                deleteButton.SetBinding(AnimateGridButton.CommandParameterProperty, new Binding("."));

                deleteButton.Children.Add(CreateIcon("\uE74D"));
                grid.Children.Add(deleteButton);

                return grid;
            }

            /// <summary>
            /// Builds a centered, white, 22-point glyph label. The font family is chosen per
            /// platform: iOS takes the family name, Android takes the font file plus the family
            /// name after '#', and other platforms get null.
            /// </summary>
            private static Label CreateIcon(string glyph)
            {
                return new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = glyph,
                    FontSize = 22d,
                    TextColor = Color.White,
                    FontFamily = Device.RuntimePlatform == Device.iOS
                        ? "Segoe MDL2 Assets"
                        : Device.RuntimePlatform == Device.Android
                            ? "Segoe MDL2 Assets.ttf#Segoe MDL2 Assets"
                            : null
                };
            }
        }
    }
}
