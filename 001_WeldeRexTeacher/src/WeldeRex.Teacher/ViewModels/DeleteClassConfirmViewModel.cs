/*
 * Runs a yes/no confirmation popup. Init turns its argument into a TopicType, and SetValue fills
 * the message, button text and background image for that topic. For DoHomeworkTopic the popup
 * returns a plain bool, true to confirm and false to cancel. For every other topic, confirm
 * returns the topic itself and cancel returns null.
 */
using System;
using System.Windows.Input;
using FreshMvvm;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher
{
	public class DeleteClassConfirmViewModel : FreshBasePageModel
	{
		/// <summary>
		/// Kept so the commands know which kind of result to return.
		/// </summary>
		private TopicType _type;

		private string _contentText;
		public string ContentText
		{
			get {
				return _contentText;
			}
			set
			{
				if (string.Equals(_contentText, value, StringComparison.Ordinal))
					return;
				_contentText = value;
				RaisePropertyChanged(nameof(ContentText));
			}
		}

		private string _confirmText;
		public string ConfirmText
		{
			get
			{
				return _confirmText;
			}
			set
			{
				if (string.Equals(_confirmText, value, StringComparison.Ordinal))
					return;
				_confirmText = value;
				RaisePropertyChanged(nameof(ConfirmText));
			}
		}

		private string _backName;
		public string BackName
		{
			get
			{
				return _backName;
			}
			set
			{
				if (string.Equals(_backName, value, StringComparison.Ordinal))
					return;
				_backName = value;
				RaisePropertyChanged(nameof(BackName));
			}
		}

		public override void Init(object initData)
		{
			base.Init(initData);
            // Enum.ToObject accepts either a TopicType or its underlying integer, so callers may
            // pass a raw number.
            _type = (TopicType)(Enum.ToObject(typeof(TopicType), initData));
            SetValue(_type);
		}

        private void SetValue(TopicType type)
        {
            // Topics not listed here leave all three texts unset.
            switch (type)
            {
                case TopicType.DeleteTopic:
                    ContentText = "删除班级后学生再次进班需要重新开卡，继续删除吗? ";
                    ConfirmText = "确认";
                    BackName = "editSchoolNameBack.png";
                    break;
                case TopicType.DoHomeworkTopic:
                    ContentText = "做完单元习题才能布置作业，现在需要做习题吗? ";
                    ConfirmText = "做题";
                    BackName = "back0.png";
                    break;
                case TopicType.UpdateResourceTopic:
                    ContentText = "请先更新本单元，才能正常使用哦! ";
                    ConfirmText = "更新";
                    BackName = "back0.png";
					break;
				case TopicType.UpdateTopic:
					ContentText = "是否确认升级该班级? ";
                    ConfirmText = "确认";
                    BackName = "editSchoolNameBack.png";
                    break;
			}
        }

        public ICommand CancelCommand
        {
            get
            {
                return new AwaitCommand(async (obj,tcs) =>
                {
                    // Cancel returns null for most topics and false for DoHomeworkTopic, so that
                    // caller gets an explicit answer.
                    if(_type!= TopicType.DoHomeworkTopic)
                        await ((CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null));
                    else
                        await ((CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(false));
                        tcs.SetResult(true);
                });
            }
        }

        public ICommand ConfirmCommand
        {
            get
            {
                return new AwaitCommand(async (obj,tcs) =>
                {
                    // Confirm returns the topic so the caller can tell which action was approved.
                    if (_type != TopicType.DoHomeworkTopic)
                        await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(_type);
                    else
                        await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(true);
                    tcs.SetResult(true);
                });
            }
        }
    }
}
