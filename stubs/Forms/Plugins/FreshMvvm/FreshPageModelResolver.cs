// Stand-in for FreshMvvm's FreshPageModelResolver, IFreshPageModelMapper and FreshPageModelMapper: page model → page, bound together.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public partial interface IFreshPageModelMapper
    {
        string GetPageTypeName(Type pageModelType);
    }

    public partial class FreshPageModelMapper : IFreshPageModelMapper
    {
        public string GetPageTypeName(Type pageModelType)
            => pageModelType.AssemblyQualifiedName.Replace("PageModel", "Page").Replace("ViewModel", "Page");
    }

    public static partial class FreshPageModelResolver
    {
        public static IFreshPageModelMapper PageModelMapper { get; set; } = new FreshPageModelMapper();

        // Stand-in hook: when set, BindingPageModel takes the page model's CoreMethods from it.
        public static Func<Page, FreshBasePageModel, IPageModelCoreMethods> CoreMethodsFactory { get; set; }

        public static Page ResolvePageModel<T>(object data = null) where T : FreshBasePageModel
            => ResolvePageModel(typeof(T), data);

        /// <summary>
        /// Builds the page model with Activator.CreateInstance, so it needs a parameterless
        /// constructor; real FreshMvvm resolves page models from its FreshIOC container.
        /// </summary>
        public static Page ResolvePageModel(Type type, object data)
            => ResolvePageModel(data, (FreshBasePageModel)Create(type));

        public static Page ResolvePageModel(object data, FreshBasePageModel pageModel)
        {
            var name = PageModelMapper.GetPageTypeName(pageModel.GetType());
            var pageType = Type.GetType(name) ?? throw new InvalidOperationException(name + " not found");
            return BindingPageModel(data, (Page)Create(pageType), pageModel);
        }

        public static Page BindingPageModel(object data, Page page, FreshBasePageModel pageModel)
        {
            pageModel.WireEvents(page);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = CoreMethodsFactory?.Invoke(page, pageModel) ?? new PageModelCoreMethods(page, pageModel);
            pageModel.Init(data);
            page.BindingContext = pageModel;
            return page;
        }

        internal static object Create(Type type)
        {
            // Rethrows the constructor's own exception rather than the TargetInvocationException
            // that Activator.CreateInstance wraps it in.
            try { return Activator.CreateInstance(type); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }
}
