// Stand-in for FreshMvvm's IPageModelCoreMethods / PageModelCoreMethods: alerts and page-model navigation from a page model.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FreshMvvm
{
    public partial interface IPageModelCoreMethods
    {
        Task DisplayAlert(string title, string message, string cancel);
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel);
        Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
        Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel;
        Task PushPageModel(Type pageModelType, object data, bool modal = false, bool animate = true);
        Task PopPageModel(bool modal = false, bool animate = true);
        Task PopPageModel(object data, bool modal = false, bool animate = true);
    }

    public partial class PageModelCoreMethods : IPageModelCoreMethods
    {
        public PageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel)
        {
            CurrentPage = currentPage;
            CurrentPageModel = pageModel;
        }

        protected Page CurrentPage { get; }
        protected FreshBasePageModel CurrentPageModel { get; }

        public virtual Task DisplayAlert(string title, string message, string cancel)
            => CurrentPage.DisplayAlert(title, message, cancel);

        public virtual Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
            => CurrentPage.DisplayAlert(title, message, accept, cancel);

        public virtual Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
            => CurrentPage.DisplayActionSheet(title, cancel, destruction, buttons);

        public virtual Task PushPageModel<T>(object data, bool modal = false, bool animate = true) where T : FreshBasePageModel
            => PushPageModel(typeof(T), data, modal, animate);

        public virtual Task PushPageModel<T>(bool animate = true) where T : FreshBasePageModel
            => PushPageModel(typeof(T), null, false, animate);

        /// <summary>
        /// This stub pushes and pops through the current page's Navigation, while FreshMvvm sends
        /// them through the IFreshNavigationService registered under the page model's navigation
        /// service name.
        /// </summary>
        public virtual Task PushPageModel(Type pageModelType, object data, bool modal = false, bool animate = true)
        {
            var model = (FreshBasePageModel)FreshPageModelResolver.Create(pageModelType);
            model.PreviousPageModel = CurrentPageModel;
            var page = FreshPageModelResolver.ResolvePageModel(data, model);
            return PushPage(page, model, modal, animate);
        }

        protected virtual Task PushPage(Page page, FreshBasePageModel model, bool modal, bool animate)
            => modal ? CurrentPage.Navigation.PushModalAsync(new NavigationPage(page), animate)
                     : CurrentPage.Navigation.PushAsync(page, animate);

        public virtual Task PopPageModel(bool modal = false, bool animate = true)
            => modal ? CurrentPage.Navigation.PopModalAsync(animate) : CurrentPage.Navigation.PopAsync(animate);

        public virtual async Task PopPageModel(object data, bool modal = false, bool animate = true)
        {
            await PopPageModel(modal, animate);
            if (data != null)
                CurrentPageModel.PreviousPageModel?.ReverseInit(data);
        }
    }
}
