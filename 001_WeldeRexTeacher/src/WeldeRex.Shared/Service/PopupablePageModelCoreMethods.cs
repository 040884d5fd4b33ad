/*
 * Sends FreshMvvm navigation for popup pages through the Rg popup stack, and sends all other pages
 * through the page's normal navigation. App installs this class as the core-methods factory before
 * it resolves its first page, so later pushes pass through PushPage here. PopPopupPageModel closes
 * the top popup and can pass data back to the previous page model.
 */
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using Rg.Plugins.Popup.Pages;
using WeldeRex.Shared.Interface;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace WeldeRex.Shared.Service
{
    public partial class PopupablePageModelCoreMethods : PageModelCoreMethods
    {
        public PopupablePageModelCoreMethods(Page currentPage, FreshBasePageModel pageModel) : base(currentPage, pageModel)
        {
        }

        protected override Task PushPage(Page page, FreshBasePageModel model, bool modal, bool animate)
        {
            // A PopupPage goes only onto the popup stack, and the modal flag is ignored for it.
            return page is PopupPage popup ? PopupNavigation.Instance.PushAsync(popup, animate) : base.PushPage(page, model, modal, animate);
        }

        // Pops the way the page was really pushed, whatever modal flag the caller passes, then tells the page model it is back.
        public override async Task PopPageModel(bool modal = false, bool animate = true)
        {
            // Modal is true only when the top of the modal stack is the current page or its parent
            // container; in every other case the pop is non-modal.
            await base.PopPageModel(CurrentPage.Navigation.ModalStack.LastOrDefault() is Page top && (top == CurrentPage || top == CurrentPage.Parent), animate);
            (CurrentPageModel.PreviousPageModel as IBackToPre)?.OnBack();
        }

        public async Task PopPopupPageModel(object data = null, bool animate = true)
        {
            // A popup that is no longer on the popup stack is not popped again, and no data is
            // passed back.
            if (CurrentPage is PopupPage page && !PopupNavigation.Instance.PopupStack.Contains(page))
                return;
            // Whatever popup is on top is popped, even when the current page is not a popup; an
            // empty stack is skipped.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync(animate);
            // Null data means ReverseInit is not called on the previous page model.
            if (data != null)
                CurrentPageModel.PreviousPageModel?.ReverseInit(data);
        }
    }
}
