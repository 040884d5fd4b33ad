// Stand-in for Xamarin.Forms pages and navigation: Page, ContentPage, NavigationPage, INavigation (push/pop/modal), Application, alerts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public partial interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    // Navigation of any element: the nearest NavigationPage above it, modal pages on the application.
    sealed class NavigationProxy : INavigation
    {
        readonly Element _owner;
        public NavigationProxy(Element owner) { _owner = owner; }

        NavigationPage Nav()
        {
            for (var e = _owner; e != null; e = e.Parent) if (e is NavigationPage n) return n;
            return null;
        }

        NavigationPage NavOrThrow() => Nav() ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        public IReadOnlyList<Page> NavigationStack => Nav()?.Stack.ToList() ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        public IReadOnlyList<Page> ModalStack => Application.Current?.ModalPages.ToList() ?? (IReadOnlyList<Page>)Array.Empty<Page>();
        public void InsertPageBefore(Page page, Page before) => NavOrThrow().InsertPageBefore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => NavOrThrow().PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => Task.FromResult(Application.Current.PopModal());
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => NavOrThrow().PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => NavOrThrow().PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// Here `animated` is ignored and the returned task is already complete once the page is on
        /// the modal stack. In Xamarin.Forms `animated` chooses whether the modal transition is
        /// animated, and the task ends when the platform has shown the page.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) { Application.Current.PushModal(page); return Task.CompletedTask; }
        public void RemovePage(Page page) => NavOrThrow().RemovePage(page);
    }

    public partial class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness),
            propertyChanged: (b, o, n) => ((Page)b).UpdateChildrenLayout());
        public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create(nameof(BackgroundImage), typeof(string), typeof(Page), null);

        bool _hasAppeared;

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public string BackgroundImage { get => (string)GetValue(BackgroundImageProperty); set => SetValue(BackgroundImageProperty, value); }
        public bool HasAppeared => _hasAppeared;

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }

        public void SendAppearing()
        {
            if (_hasAppeared) return;
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            (this as IPageContainer<Page>)?.CurrentPage?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared) return;
            (this as IPageContainer<Page>)?.CurrentPage?.SendDisappearing();
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        public bool SendBackButtonPressed() => OnBackButtonPressed();

        protected virtual bool OnBackButtonPressed()
        {
            if (!(Parent is Application app) || app.MainPage == this) return false;
            if (app.ModalPages.Contains(this)) { app.PopModal(); return true; }
            return false;
        }

        /// <summary>
        /// No dialog is shown in this stub. Each call adds an AlertRequest to Alerts.Open, raises
        /// Alerts.Opened and returns a task that finishes only when AlertRequest.Answer is called.
        /// In Xamarin.Forms the platform shows the alert and completes the task when the user taps
        /// a button.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel) => Alerts.Show(title, message, null, cancel, null, false);

        public async Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => await Alerts.Show(title, message, accept, cancel, null, false) == accept && accept != null;

        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var all = new List<string>();
            if (destruction != null) all.Add(destruction);
            all.AddRange(buttons ?? Array.Empty<string>());
            // The destruction text goes out both as Accept and as the first entry of Buttons. In
            // Xamarin.Forms the action sheet keeps the destruction button apart from the other
            // buttons.
            return Alerts.Show(title, null, destruction, cancel, all.ToArray(), true);
        }

        protected virtual void LayoutChildren(double x, double y, double width, double height)
        {
            foreach (var c in LogicalChildren.OfType<VisualElement>())
                if (c is Page p) p.Layout(new Rectangle(x, y, width, height));
                else Xamarin.Forms.Layout.LayoutChildIntoBoundingRegion(c, new Rectangle(x, y, width, height));
        }

        protected void UpdateChildrenLayout()
        {
            if (Width <= 0 || Height <= 0) return;
            var p = Padding;
            LayoutChildren(p.Left, p.Top, Math.Max(0, Width - p.HorizontalThickness), Math.Max(0, Height - p.VerticalThickness));
        }

        public void ForceLayout() => UpdateChildrenLayout();
        internal override void RelayoutChildren() => UpdateChildrenLayout();

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateChildrenLayout();
        }
    }

    [ContentProperty("Content")]
    public partial class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var page = (ContentPage)b;
                page.RemoveLogical((View)o);
                page.AddLogical((View)n);
                page.UpdateChildrenLayout();
            });
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public partial class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        static readonly BindablePropertyKey CurrentPagePropertyKey = BindableProperty.CreateReadOnly(nameof(CurrentPage), typeof(Page), typeof(NavigationPage), null);
        public static readonly BindableProperty CurrentPageProperty = CurrentPagePropertyKey.BindableProperty;

        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage() { }
        public NavigationPage(Page root) { PushPage(root); }

        public Page CurrentPage => (Page)GetValue(CurrentPageProperty);
        public Page RootPage => Stack.FirstOrDefault();
        public int StackDepth => Stack.Count;


        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);

        void PushPage(Page page)
        {
            // Only a page already in this stack is refused. Xamarin.Forms throws this exception
            // for any page that already has a parent, such as a page held by another
            // NavigationPage.
            if (Stack.Contains(page)) throw new InvalidOperationException("Page must not already have a parent.");
            Stack.Add(page);
            AddLogical(page);
            SetValue(CurrentPagePropertyKey, page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        /// <summary>
        /// `animated` is ignored by every push and pop in this stub, and the returned task is
        /// always already complete. In Xamarin.Forms `animated` controls the transition, and the
        /// task ends after the platform navigation.
        /// </summary>
        public Task PushAsync(Page page, bool animated)
        {
            var old = CurrentPage;
            bool shown = HasAppeared;
            if (shown) old?.SendDisappearing();
            PushPage(page);
            if (shown) page.SendAppearing();
            UpdateChildrenLayout();
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.FromResult<Page>(null);
            var page = Stack[Stack.Count - 1];
            bool shown = HasAppeared;
            if (shown) page.SendDisappearing();
            Stack.RemoveAt(Stack.Count - 1);
            RemoveLogical(page);
            SetValue(CurrentPagePropertyKey, Stack[Stack.Count - 1]);
            if (shown) CurrentPage.SendAppearing();
            UpdateChildrenLayout();
            return Task.FromResult(page);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (Stack.Count <= 1) return Task.CompletedTask;
            bool shown = HasAppeared;
            if (shown) CurrentPage.SendDisappearing();
            while (Stack.Count > 1)
            {
                var p = Stack[Stack.Count - 1];
                Stack.RemoveAt(Stack.Count - 1);
                RemoveLogical(p);
            }
            SetValue(CurrentPagePropertyKey, Stack[0]);
            if (shown) CurrentPage.SendAppearing();
            UpdateChildrenLayout();
            return Task.CompletedTask;
        }

        internal void InsertPageBefore(Page page, Page before)
        {
            int i = Stack.IndexOf(before);
            if (i < 0) throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            Stack.Insert(i, page);
            AddLogical(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage) { PopAsync(false); return; }
            if (Stack.Remove(page)) RemoveLogical(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed()) return true;
            if (StackDepth > 1) { PopAsync(); return true; }
            return base.OnBackButtonPressed();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
            => CurrentPage?.Layout(new Rectangle(x, y, width, height));
    }

    public partial class Application : Element
    {
        static Application _current;
        Page _mainPage;
        ResourceDictionary _resources;
        internal readonly List<Page> ModalPages = new List<Page>();

        public Application() { Current = this; }

        public static Application Current { get => _current; set => _current = value; }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (_mainPage == value) return;
                var old = _mainPage;
                if (old != null) { if (ModalPages.Count == 0) old.SendDisappearing(); RemoveLogical(old); }
                _mainPage = value;
                if (value != null)
                {
                    AddLogical(value);
                    if (ModalPages.Count == 0) value.SendAppearing();
                }
                OnPropertyChanged();
            }
        }

        public ResourceDictionary Resources
        {
            get => _resources ??= new ResourceDictionary();
            set { _resources = value; OnPropertyChanged(); }
        }
        internal override ResourceDictionary ResourcesOrNull => _resources;


                internal Page TopPage => ModalPages.Count > 0 ? ModalPages[ModalPages.Count - 1] : MainPage;



        internal void PushModal(Page page)
        {
            TopPage?.SendDisappearing();
            ModalPages.Add(page);
            AddLogical(page);
            page.SendAppearing();
        }

        internal Page PopModal()
        {
            if (ModalPages.Count == 0) throw new InvalidOperationException("PopModalAsync failed because the ModalStack is empty.");
            var page = ModalPages[ModalPages.Count - 1];
            page.SendDisappearing();
            ModalPages.RemoveAt(ModalPages.Count - 1);
            RemoveLogical(page);
            TopPage?.SendAppearing();
            return page;
        }

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
    }
}

namespace Xamarin.Forms.Internals
{
    public partial class AlertRequest
    {
        readonly TaskCompletionSource<string> _tcs = new TaskCompletionSource<string>();
        public string Title, Message, Accept, Cancel;
        public string[] Buttons;
        public bool IsActionSheet;
        public Task<string> Result => _tcs.Task;

        public void Answer(string button)
        {
            Alerts.Open.Remove(this);
            _tcs.TrySetResult(button);
        }
    }

    public static partial class Alerts
    {
        public static List<AlertRequest> Open = new List<AlertRequest>();
        public static event Action<AlertRequest> Opened;

        internal static Task<string> Show(string title, string message, string accept, string cancel, string[] buttons, bool sheet)
        {
            var r = new AlertRequest { Title = title, Message = message, Accept = accept, Cancel = cancel, Buttons = buttons ?? Array.Empty<string>(), IsActionSheet = sheet };
            Open.Add(r);
            Opened?.Invoke(r);
            return r.Result;
        }
    }
}
