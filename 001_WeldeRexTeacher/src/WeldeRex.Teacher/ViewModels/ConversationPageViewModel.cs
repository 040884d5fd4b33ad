/*
 * Backs a chat screen. Init stores the navigation argument as text in SessionId, such as the dean
 * id pushed by the class screen. ClosedCommand shows a notice and then pops the page.
 */
using System;
using System.Windows.Input;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Xamarin.Forms;

using FreshMvvm;

namespace WeldeRex.Teacher
{
    public class ConversationPageViewModel : FreshBasePageModel
    {
        private string sessionId;
        public string SessionId
        {
            get { return sessionId; }
            set
            {
                if (string.Equals(sessionId, value, StringComparison.Ordinal))
                    return;
                sessionId = value;
                RaisePropertyChanged(nameof(SessionId));
            }
        }

        public ConversationPageViewModel()
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // Needs a non-null argument; any object is turned into its string form.
            SessionId = initData.ToString();
        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (result,tcs) =>
                {
                    await CoreMethods.DisplayAlert("提示", "返回了", "确定");
                    await CoreMethods.PopPageModel(null);
                    tcs.SetResult(true);
                });
            }
        }

    }
}
