/*
 * Backs a popup that shows one of several web pages and, when it shows an agreement, records
 * whether the user accepted it. Init unboxes a PopupWebPageData and must run before any command,
 * because every command reads that stored copy. Init shows the first URL, and ContentCommand
 * switches Url between the supplied addresses by index. AgreeCommand and ClosedCommand set Result
 * to true or false, run the Closing callback and pop the popup, handing the data back. When
 * consent is required, ClosedCommand first asks the user to confirm.
 */
using System;
using System.Windows.Input;
using FreshMvvm;
using WeldeRex.Shared.Command;
using WeldeRex.Shared.Service;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// Because this is a struct, the view model holds its own copy. Result changes reach the caller
    /// only through the value passed when the popup is popped.
    /// </summary>
    public struct PopupWebPageData
    {
        public PopupWebPageType Type { get; set; }
        public bool AskForAgree { get; set; }
        public string[] Urls { get; set; }
        public bool Result { get; set; }

        public PopupWebPageData(PopupWebPageType type, bool askForAgree, params string[] urls)
        {
            Type = type;
            AskForAgree = askForAgree;
            Urls = urls;
            // Result stays false until AgreeCommand sets it.
            Result = false;
        }
    }

    public class PopupWebPageViewModel: FreshBasePageModel
    {
        private PopupWebPageData _initData;

        private Action _closing;
        public Action Closing
        {
            get { return _closing; }
            set
            {
                if (Equals(_closing, value))
                {
                    return;
                }
                _closing = value;
                RaisePropertyChanged(nameof(Closing));
            }
        }

        private bool _askForAgree;
        public bool AskForAgree
        {
            get { return _askForAgree; }
            set
            {
                if (_askForAgree == value)
                    return;
                _askForAgree = value;
                RaisePropertyChanged(nameof(AskForAgree));
            }
        }

        private bool _isAgreement;
        public bool IsAgreement
        {
            get { return _isAgreement; }
            set
            {
                if (_isAgreement == value)
                    return;
                _isAgreement = value;
                RaisePropertyChanged(nameof(IsAgreement));
            }
        }
        public ICommand ClosedCommand
        {
            get
            {
                // Each read of this property builds a new command instance.
                return new FreshAwaitCommand(async (_, tcs) =>
                {
                    // 如果是用户协议，不同意则提示是否退出应用
                    if (_initData.Type == PopupWebPageType.Agreement && _initData.AskForAgree)
                    {
                        // DisplayAlert returns true for the first button (exit). Choosing the
                        // second button completes the task and leaves the popup open.
                        if (!await CoreMethods.DisplayAlert("提示", "不同意用户协议内容将无法正常使用本应用，确定退出吗？", "退出", "再想想"))
                        {
                            tcs.SetResult(true);
                            return;
                        }
                    }
                    // Closing runs before the pop, then the stored data is handed back with Result
                    // set to false.
                    _initData.Result = false;
                    Closing?.Invoke();
                    await ((PopupablePageModelCoreMethods) CoreMethods).PopPopupPageModel(_initData, true);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand AgreeCommand
        {
            get
            {
                return new FreshAwaitCommand(async (obj, tcs) =>
                {
                    _initData.Result = true;
                    Closing?.Invoke();
                    await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(_initData, true);
                    tcs.SetResult(true);
                });
            }
        }

        private int _selectContent;
        public int SelectContent
        {
            get { return _selectContent; }
            set
            {
                if (_selectContent == value)
                    return;
                _selectContent = value;
                // The ContentCommand getter creates a new command on every read, so raising its
                // change makes bindings fetch a fresh instance.
                RaisePropertyChanged(nameof(ContentCommand));
                RaisePropertyChanged(nameof(SelectContent));
            }
        }

        public ICommand ContentCommand
        {
            get
            {
                return new FreshAwaitCommand((obj, tcs) =>
                {
                    var contentIndex = Convert.ToInt32(obj);
                    // An index at or beyond Urls.Length is ignored, and so is re-selecting the
                    // current item. For example, with two URLs and SelectContent 0, a parameter of
                    // "1" shows the second URL, while "2" does nothing.
                    if (_initData.Urls.Length > contentIndex && SelectContent != contentIndex)
                    {
                        SelectContent = contentIndex;
                        // 切换到所选内容的地址
                        Url = _initData.Urls[contentIndex];
                    }
                    tcs.SetResult(true);
                });
            }
        }

        private string _url;
        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                // string.Equals accepts nulls, so clearing an already null Url raises no change.
                if (string.Equals(_url,value))
                    return;
                _url = value;
                RaisePropertyChanged(nameof(Url));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            _initData = (PopupWebPageData) initData;
            AskForAgree = _initData.AskForAgree;
            IsAgreement = _initData.Type == PopupWebPageType.Agreement;
            // Init needs at least one URL, and an empty array throws here. SelectContent keeps its
            // default of 0, which matches this first URL.
            Url = _initData.Urls[0];
        }
    }
}
