// Stand-in for FreshMvvm's FreshBasePageModel: the page model base (init data, core methods, page events).
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace FreshMvvm
{
    public abstract partial class FreshBasePageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Page CurrentPage { get; set; }
        public FreshBasePageModel PreviousPageModel { get; set; }
        public IPageModelCoreMethods CoreMethods { get; set; }

        public virtual void Init(object initData) { }
        public virtual void ReverseInit(object returnedData) { }
        protected virtual void ViewIsAppearing(object sender, EventArgs e) { }
        protected virtual void ViewIsDisappearing(object sender, EventArgs e) { }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void WireEvents(Page page)
        {
            page.Appearing += ViewIsAppearing;
            page.Disappearing += ViewIsDisappearing;
        }
    }
}
