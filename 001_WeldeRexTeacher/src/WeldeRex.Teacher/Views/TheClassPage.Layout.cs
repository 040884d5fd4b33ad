using FFImageLoading.Forms;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRadialMenu.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XFShapeView;

namespace WeldeRex.Teacher
{
    public partial class TheClassPage : ContentPage
    {
#if false
        public TheClassPage()
        {
            InitializeComponent();
        }
#endif

        private void InitializeComponent()
        {
            var blue = Color.FromHex("#3C3CD2");
            var orange = Color.FromHex("#FF9D25");

            // Resources
            var resources = new ResourceDictionary();
            resources.Add("intToVisiblityConverter", new IntToVisiblityConverter());

            var menuItemContainerStyle = new Style(typeof(ColorChangableButton));
            menuItemContainerStyle.Setters.Add(new Setter { Property = ShapeView.ShapeTypeProperty, Value = ShapeType.Circle });
            menuItemContainerStyle.Setters.Add(new Setter { Property = ShapeView.ColorProperty, Value = Color.FromHex("#3D3BD2") });
            menuItemContainerStyle.Setters.Add(new Setter { Property = ColorChangableButton.PressColorProperty, Value = orange });
            menuItemContainerStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            menuItemContainerStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            menuItemContainerStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d });
            menuItemContainerStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 40d });
            resources.Add("menuItemContainerStyle", menuItemContainerStyle);

            var menuItemContentStyle = new Style(typeof(Label));
            menuItemContentStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            menuItemContentStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 18d });
            menuItemContentStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            menuItemContentStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            menuItemContentStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            resources.Add("menuItemContentStyle", menuItemContentStyle);

            var studentTemplate = new DataTemplate();
            ((IDataTemplate)studentTemplate).LoadTemplate = new StudentTemplateLoader
            {
                parentValues = new object[] { studentTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("_studentTemplate", studentTemplate);

            var addButtonTemplate = new DataTemplate();
            ((IDataTemplate)addButtonTemplate).LoadTemplate = new AddButtonTemplateLoader
            {
                parentValues = new object[] { addButtonTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("_addButtonTemplate", addButtonTemplate);

            var templateSelector = new AdditableListDataTemplateSelector
            {
                NormalTemplate = studentTemplate,
                AddButtonTemplate = addButtonTemplate
            };
            resources.Add("_templateSelector", templateSelector);

            Resources = resources;
            BackgroundColor = blue;

            // Root layout
            var rootGrid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Color.White
            };
            rootGrid.SizeChanged += Grid_SizeChanged;
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

            // Header
            var headerGrid = new Grid
            {
                Margin = new Thickness(0),
                RowSpacing = 0
            };
            headerGrid.Children.Add(new BoxView
            {
                BackgroundColor = blue,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            });

            var menuContainer = new Grid
            {
                RowSpacing = 2,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(8, GridUnitType.Star) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(4, GridUnitType.Star) });
            menuContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Star) });

            var schoolLabel = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = new OnIdiom<double> { Default = 16d, Tablet = 22d }
            };
            schoolLabel.SetBinding(Label.TextProperty, "ClassInfo.SchoolName");
            Grid.SetRow(schoolLabel, 2);
            menuContainer.Children.Add(schoolLabel);

            var classNameGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(classNameGrid, 3);
            classNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            classNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            classNameGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var classNameLabel = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = new OnIdiom<double> { Default = 30d, Tablet = 40d }
            };
            classNameLabel.SetBinding(Label.TextProperty, "ClassInfo.ClassName");
            Grid.SetColumn(classNameLabel, 1);
            classNameGrid.Children.Add(classNameLabel);
            menuContainer.Children.Add(classNameGrid);

            var bookLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                FontSize = new OnIdiom<double> { Default = 18d, Tablet = 24d }
            };
            bookLabel.SetBinding(Label.TextProperty, "ClassInfo.CurrentBook");
            Grid.SetRow(bookLabel, 4);
            menuContainer.Children.Add(bookLabel);

            var countGrid = new Grid
            {
                ColumnSpacing = 3,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(countGrid, 5);
            countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var countLabel = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = new OnIdiom<double> { Default = 16d, Tablet = 22d }
            };
            countLabel.SetBinding(Label.TextProperty, "ClassInfo.StudentCounts");
            Grid.SetColumn(countLabel, 0);
            countGrid.Children.Add(countLabel);

            var studentsLabel = new Label
            {
                TextColor = Color.White,
                Text = "名学生",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = new OnIdiom<double> { Default = 16d, Tablet = 22d }
            };
            Grid.SetColumn(studentsLabel, 1);
            countGrid.Children.Add(studentsLabel);
            menuContainer.Children.Add(countGrid);

            headerGrid.Children.Add(menuContainer);
            rootGrid.Children.Add(headerGrid);

            // Student list
            var contentGrid = new Grid
            {
                BackgroundColor = Color.FromHex("#E9E9E9")
            };
            Grid.SetRow(contentGrid, 1);

            var studentList = new SfListView
            {
                Margin = new Thickness(15, 5)
            };
            studentList.SetBinding(SfListView.SelectedItemProperty, new Binding("LastTappedStudent", BindingMode.TwoWay));
            studentList.SetBinding(SfListView.ItemsSourceProperty, "StudentList");
            studentList.SetValue(SfListView.ItemSpacingProperty, new Thickness(5));
            studentList.SetBinding(SfListView.AllowSwipingProperty, "CanEdit");
            studentList.SetValue(SfListView.SwipeThresholdProperty, 30d);
            studentList.SetValue(SfListView.SwipeOffsetProperty, 100d);
            studentList.SetValue(SfListView.SelectionBackgroundColorProperty, Color.Transparent);
            studentList.SwipeStarted += SfListView_SwipeStarted;
            studentList.ItemTemplate = templateSelector;
            double itemSize = new OnIdiom<double> { Default = 80d, Tablet = 120d, Desktop = 120d };
            studentList.SetValue(SfListView.ItemSizeProperty, itemSize);

            var gridLayout = new GridLayout();
            gridLayout.SetValue(GridLayout.SpanCountProperty, 2);
            studentList.SetValue(SfListView.LayoutManagerProperty, gridLayout);

            var tapBehavior = new EventToCommandBehavior();
            tapBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            tapBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "ItemTappedCommand");
            studentList.Behaviors.Add(tapBehavior);

            var rightSwipeTemplate = new DataTemplate();
            ((IDataTemplate)rightSwipeTemplate).LoadTemplate = new RightSwipeTemplateLoader
            {
                parentValues = new object[] { rightSwipeTemplate, studentList, contentGrid, rootGrid, this },
                root = this
            }.LoadDataTemplate;
            studentList.SetValue(SfListView.RightSwipeTemplateProperty, rightSwipeTemplate);
            contentGrid.Children.Add(studentList);

            // Radial menu
            var menu = new SfRadialMenu();
            menu.SetValue(SfRadialMenu.RimRadiusProperty, 110d);
            menu.SetValue(SfRadialMenu.AnimationDurationProperty, 10);
            menu.SetValue(SfRadialMenu.EnableCenterButtonAnimationProperty, true);
            menu.SetValue(SfRadialMenu.LayoutTypeProperty, Syncfusion.SfRadialMenu.XForms.LayoutType.Custom);
            menu.SetValue(SfRadialMenu.VisibleSegmentsCountProperty, 9);
            menu.SetValue(SfRadialMenu.EnableRotationProperty, false);
            menu.SetValue(SfRadialMenu.RimColorProperty, Color.Transparent);
            menu.SetValue(SfRadialMenu.SelectionColorProperty, Color.Transparent);
            menu.SetValue(SfRadialMenu.CenterButtonFontSizeProperty, 22d);
            menu.SetValue(SfRadialMenu.CenterButtonBorderColorProperty, orange);
            menu.SetValue(SfRadialMenu.CenterButtonBackgroundColorProperty, orange);
            menu.SetValue(SfRadialMenu.CenterButtonTextProperty, "\uE713");
            menu.SetValue(SfRadialMenu.CenterButtonBackTextProperty, "\uE72B");
            menu.SetValue(SfRadialMenu.CenterButtonFontFamilyProperty, "Segoe MDL2 Assets.ttf");
            menu.SetValue(SfRadialMenu.CenterButtonBackFontFamilyProperty, "Segoe MDL2 Assets.ttf");
            menu.SetValue(SfRadialMenu.IsDragEnabledProperty, true);
            menu.SetBinding(VisualElement.IsVisibleProperty, "CanEdit");
            double centerButtonRadius = new OnPlatform<double> { Android = 26d, iOS = 24d };
            menu.SetValue(SfRadialMenu.CenterButtonRadiusProperty, centerButtonRadius);

            void AddMenuItem(int segmentIndex, string styleId, string text)
            {
                var item = new SfRadialMenuItem();
                item.SetValue(SfRadialMenuItem.ItemWidthProperty, 40d);
                item.SetValue(SfRadialMenuItem.ItemHeightProperty, 40d);
                item.SetValue(SfRadialMenuItem.SegmentIndexProperty, segmentIndex);

                var button = new ColorChangableButton
                {
                    Style = menuItemContainerStyle,
                    StyleId = styleId
                };
                button.Tapped += MenuItem_Tapped;
                button.Content = new Label
                {
                    Text = text,
                    Style = menuItemContentStyle
                };

                item.SetValue(SfRadialMenuItem.ViewProperty, button);
                menu.Items.Add(item);
            }

            AddMenuItem(2, "Delete", "删");
            AddMenuItem(0, "Rename", "名");
            AddMenuItem(8, "Transfer", "转");
            AddMenuItem(1, "Upgrade", "升");
            AddMenuItem(7, "Setting", "设");

            contentGrid.Children.Add(menu);
            rootGrid.Children.Add(contentGrid);

            // Back button
            var backButton = new AnimateImageButton
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = new OnIdiom<double> { Default = 26d, Tablet = 30d },
                WidthRequest = new OnIdiom<double> { Default = 50d, Tablet = 60d }
            };
            backButton.SetValue(CachedImage.SourceProperty, ImageSource.FromFile("t_fanhui.png"));
            backButton.SetBinding(AnimateImageButton.CommandProperty, "BackCommand");
            backButton.SetValue(CachedImage.AspectProperty, Aspect.AspectFit);
            rootGrid.Children.Add(backButton);

            // Names
            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("_page", this);
            if (StyleId == null)
                StyleId = "_page";
            nameScope.RegisterName("_menuContainer", menuContainer);
            if (menuContainer.StyleId == null)
                menuContainer.StyleId = "_menuContainer";
            nameScope.RegisterName("listView", studentList);
            if (studentList.StyleId == null)
                studentList.StyleId = "listView";
            nameScope.RegisterName("RightSwipeTemplate", rightSwipeTemplate);
            nameScope.RegisterName("_menu", menu);
            if (menu.StyleId == null)
                menu.StyleId = "_menu";

            _page = this;
            _menuContainer = menuContainer;
            listView = studentList;
            RightSwipeTemplate = rightSwipeTemplate;
            _menu = menu;

            Content = rootGrid;
        }
    }
}
