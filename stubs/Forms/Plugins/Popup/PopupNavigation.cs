// Stand-in for Rg.Plugins.Popup's IPopupNavigation / PopupNavigation: the app-wide stack of open popup pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public partial interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static partial class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

        // For the device's back button: the top popup handles it or is closed; false when no popup is open.
        public static bool SendBackPressed()
        {
            var stack = Instance.PopupStack;
            if (stack.Count == 0)
                return false;
            var top = stack[stack.Count - 1];
            if (!top.SendBackButtonPressed())
                Instance.RemovePageAsync(top);
            return true;
        }
    }

    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        /// <summary>
        /// The animate flag is ignored and the returned task is already complete; the real service
        /// plays the popup's animation before its task completes.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            _stack.Add(page);
            page.Parent = Application.Current;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            return RemovePageAsync(_stack[_stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            while (_stack.Count > 0)
                await PopAsync(animate);
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_stack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
