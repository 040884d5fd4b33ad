/*
 * Edits a class's name in a popup. Init receives the ClassDetail to edit and copies its name and
 * id. ConfirmCommand trims and checks the new name, then sends it to the class edit endpoint. On
 * success it updates the same ClassDetail object, refreshes the app's class list and closes the
 * popup, passing that object back. ClosedCommand closes the popup without saving.
 */
using System;
using System.Windows.Input;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using WeldeRex.Shared.Model;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// 班级设置
    /// </summary>
    public class SetClassInfoPageViewModel : FreshMvvm.FreshBasePageModel
    {
        #region Fields
        /// <summary>
        /// Set once, when the model is built, to a third of the screen height.
        /// </summary>
        private double _gridHeight = WeldeRexApp.ScreenHeight / 3;

        private int _classId;
        private string _oldValue;
        private ClassDetail _classDetail;
        private string _className;
        #endregion

        #region Property
        /// <summary>
        /// Grid高度
        /// </summary>
        public double GridHeight
        {
            get => _gridHeight;
            set
            {
                if (_gridHeight == value)
                    return;

                _gridHeight = value;
                RaisePropertyChanged(nameof(GridHeight));
            }
        }

        public string ClassName
        {
            get => _className;
            set
            {
                if (string.Equals(_className, value, StringComparison.Ordinal))
                    return;

                _className = value;
                RaisePropertyChanged(nameof(ClassName));
            }
        }

        #endregion

        #region Command

        public ICommand ClosedCommand => new AwaitCommand((args, tcs) =>
        {
            CloseWin();
            tcs.SetResult(true);
        });
        /// <summary>
        /// 修改班级名
        /// </summary>
        public Command ConfirmCommand => new Command(async () =>
        {
            // CheckClassName is called with 10 as its second argument. A non-null return is an
            // error message, and the name is rejected.
            ClassName = ClassName.Trim();
            var msg = Shared.Control.Common.CheckClassName(ClassName, 10);
            if (msg != null)
            {
				await CoreMethods.DisplayAlert("错误", msg, "确定");
				return;
            }

	        // Sends "ope" as "1" along with the new name and the class id taken in Init.
	        var result = await RestService.SendRequest(new Dictionary<string, string>
	        {
		        {"ope", "1"},
		        {"name", ClassName},
		        {"id", _classId.ToString()}
	        }, "class", "edit");

            if (result.Code == RequestResultCode.Success)
            {
                await CoreMethods.DisplayAlert("提示", "修改班级名成功", "确定");
                // Changes the ClassDetail passed to Init in place, so every holder of that
                // reference sees the new name. The same object is then returned from the popup.
                _classDetail.ClassName=ClassName;
                (Application.Current as App).UpdateClassList(0);
                await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(_classDetail);
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", "修改班级名错误:" + result.Data.ToString(), "确定");
            }
        });
        #endregion

        /// <summary>
        /// When initData is not a ClassDetail, ClassName stays null and _classId stays 0.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            var classDetail = initData as ClassDetail;
            _classDetail = classDetail;
            _oldValue = _classDetail?.ClassName;
            if (classDetail == null)
                return;

            ClassName = classDetail.ClassName ?? string.Empty;
            _classId = classDetail.Id;
        }

        /// <summary>
        /// async void, so ClosedCommand completes its task before the popup has finished closing.
        /// </summary>
        public async void CloseWin()
        {
            await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel();
        }
    }
}
