namespace WeldeRex.Teacher
{
    using FFImageLoading.Forms;
    using FFImageLoading.Transformations;

    using WeldeRex.Shared.Control;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Color = Xamarin.Forms.Color;
    using Grid = Xamarin.Forms.Grid;
    using Label = Xamarin.Forms.Label;

#if false
    [XamlCompilation(XamlCompilationOptions.Compile)]
#endif
    public partial class TheClassPage : ContentPage
    {
        #region datagridstyle

        private object LoadDataTemplate()
        {
            Grid mainGrid = new Grid();
            CachedImage back = new CachedImage()
                                   {
                                       Source = "studentBack.png", Aspect = Aspect.Fill,
                                   };
            mainGrid.Children.Add(back);

            Grid contentGrid = new Grid { ColumnSpacing = 0, RowSpacing = 0, Margin = new Thickness(0) };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            Grid headGrid = new Grid
                             {
                                 ColumnSpacing = 0,
                                 RowSpacing = 0,
                                 ColumnDefinitions =
                                     {
                                         new ColumnDefinition
                                             {
                                                 Width =
                                                     new GridLength(1.5,
                                                                    GridUnitType.Star)
                                             },
                                         new ColumnDefinition
                                             {
                                                 Width = new GridLength(9,
                                                                        GridUnitType.Star)
                                             },
                                         new ColumnDefinition
                                             {
                                                 Width = new GridLength(1,
                                                                        GridUnitType.Star)
                                             }
                                     },
                                 RowDefinitions =
                                     {
                                         new RowDefinition
                                             {
                                                 Height =
                                                     new GridLength(2,
                                                                    GridUnitType.Star)
                                             },
                                         new RowDefinition
                                             {
                                                 Height =
                                                     new GridLength(9,
                                                                    GridUnitType.Star)
                                             },
                                         new RowDefinition
                                             {
                                                 Height =
                                                     new GridLength(1.5,
                                                                    GridUnitType.Star)
                                             }
                                     }
                             };
            Grid.SetRowSpan(headGrid, 4);
            Grid.SetColumn(headGrid, 0);
            CachedImage image = new CachedImage
                                    {
                                        Transformations =
                                            {
                                                new CircleTransformation()
                                            },
                                        Aspect = Aspect.AspectFit
                                    };
            image.SetBinding(CachedImage.SourceProperty, new Binding("HeadImage"));
            Grid.SetColumn(image, 1);
            Grid.SetRow(image, 1);
            headGrid.Children.Add(image);

            IValueConverter visibilityConverter =
                (IValueConverter)(this.Resources.TryGetValue("intToVisiblityConverter", out object resource)
                                      ? resource
                                      : Application.Current.Resources["intToVisiblityConverter"]);

            var dingButton = new AnimateGridButton()
                           {
                               HorizontalOptions = LayoutOptions.Start,
                               VerticalOptions = LayoutOptions.Start
                           };
            dingButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("DingCount", converter: visibilityConverter));
            dingButton.Children.Add(new CachedImage()
                                  {
                                      Source = "ding.png"
                                  });
            dingButton.Children.Add(new Label
                                  {
                                      TextColor = Color.White,
                                      FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                      Text = "1",
                                      HorizontalOptions = LayoutOptions.Center,
                                      VerticalOptions = LayoutOptions.End,
                                  });
            headGrid.Children.Add(dingButton);

            contentGrid.Children.Add(headGrid);

            Label remark = new Label
                               {
                                   TextColor = Color.FromRgba(44, 86, 132, 255),
                                   HorizontalOptions = LayoutOptions.StartAndExpand,
                                   LineBreakMode = LineBreakMode.TailTruncation,
                                   FontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 16,
                                   VerticalOptions = LayoutOptions.End,
                               };
            remark.SetBinding(Label.TextProperty, new Binding("Remark"));
            Grid.SetColumn(remark, 1);
            Grid.SetRow(remark, 1);
            contentGrid.Children.Add(remark);

            Label points = new Label
                               {
                                   FontSize = Device.Idiom == TargetIdiom.Tablet ? 20 : 16,
                                   TextColor = Color.FromRgba(246, 179, 15, 255),
                                   HorizontalOptions = LayoutOptions.StartAndExpand,
                                   VerticalOptions = LayoutOptions.End
                               };
            points.SetBinding(Label.TextProperty, new Binding("PointsFormat"));
            Grid.SetColumn(points, 1);
            Grid.SetRow(points, 2);
            contentGrid.Children.Add(points);

            Label hint = new Label()
                             {
                                 TextColor = Color.FromRgba(87, 197, 216, 255),
                                 Text = "可叮",
                                 HorizontalOptions = LayoutOptions.End,
                                 Margin = new Thickness(10, 0, 10, 5),
                                 FontSize = Device.Idiom == TargetIdiom.Tablet ? 18 : 14
                             };
            hint.SetBinding(VisualElement.IsVisibleProperty, new Binding("Hintable"));
            Grid.SetColumn(hint, 1);
            Grid.SetRow(hint, 3);
            contentGrid.Children.Add(hint);
            mainGrid.Children.Add(contentGrid);

            CircleBadge badge = new CircleBadge
                                    {
                                        HeightRequest = 10,
                                        WidthRequest = 10,
                                        Margin = new Thickness(0, 0, 0, 0),
                                        HorizontalOptions = LayoutOptions.End,
                                        VerticalOptions = LayoutOptions.Start
                                    };
            badge.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasMessage"));
            mainGrid.Children.Add(badge);

            return mainGrid;
        }

        #endregion
    }
}
