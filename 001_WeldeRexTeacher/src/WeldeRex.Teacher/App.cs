/*
 * Starts the app on a login navigation stack, and replaces the whole MainPage with a class-list
 * stack through LoadMainPage. The constructor first installs a page-model-to-page mapper and the
 * popup-aware core methods, and only then resolves the first page. UpdateClassList reaches into
 * the current stack to refresh the class page.
 */
using System;
using System.Linq;
using FreshMvvm;
using WeldeRex.Shared.Service;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class App : Application
    {
        private string _lessonCode;

        public App(string lessonCode)
        {
            _lessonCode = lessonCode;
            FreshPageModelResolver.PageModelMapper = new PageModelMapper();
            // This must come before LoadLoginPage, so that the login page model already gets
            // popup-aware navigation.
            FreshPageModelResolver.CoreMethodsFactory = (page, pageModel) => new PopupablePageModelCoreMethods(page, pageModel);
            LoadLoginPage();
        }

        public void LoadLoginPage()
        {
            MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<LoginViewModel>());
        }

        public void LoadMainPage()
        {
            MainPage = new FreshNavigationContainer(FreshPageModelResolver.ResolvePageModel<ClassShowPageViewModel>());
        }

        /// <summary>
        /// Does nothing unless MainPage is a navigation page with a ClassShowPage on its stack;
        /// only the first such page is updated.
        /// </summary>
        public void UpdateClassList(int selId = 0)
        {
            (MainPage as NavigationPage)?.Navigation.NavigationStack.OfType<ClassShowPage>().FirstOrDefault()?.UpdateClass(selId);
        }

        public void StartupFromExternal(string lessonCode)
        {
            _lessonCode = lessonCode;
        }

        private class PageModelMapper : IFreshPageModelMapper
        {
            public string GetPageTypeName(Type pageModelType)
            {
                var name = pageModelType.FullName;
                // For example, WeldeRex.Teacher.LoginViewModel maps to the type
                // WeldeRex.Teacher.Login in the same assembly. A name that does not end in
                // ViewModel maps to itself.
                if (name.EndsWith("ViewModel", StringComparison.Ordinal))
                    name = name.Substring(0, name.Length - "ViewModel".Length);
                // Appending the assembly name makes this an assembly-qualified type name.
                return name + ", " + pageModelType.Assembly.FullName;
            }
        }
    }
}
