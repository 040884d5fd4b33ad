/*
 * Popup for editing a name. Init seeds SchoolName from the passed value, and ConfirmCommand checks
 * it with Common.CheckClassName at a limit of 15, sends it to "teacher/man_team" with op 1, and
 * closes the popup returning the new name only on success. ClosedCommand closes with null instead,
 * so the opener can tell a cancel from a change.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WeldeRex.Teacher
{
    public class EditSchoolNamePageViewModel : FreshMvvm.FreshBasePageModel
    {
        private string schoolName = string.Empty;
        public string SchoolName
        {
            get => schoolName;
            set
            {
                // With an ordinal comparison any character difference, including case, raises a
                // change notification.
                if (string.Equals(schoolName, value, StringComparison.Ordinal))
                    return;
                schoolName = value;
                RaisePropertyChanged(nameof(SchoolName));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // initData must be non-null because ToString is called on it directly.
            SchoolName = initData.ToString();
        }

        //关闭
        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null, true);
                    tcs.SetResult(true);
                });
            }
        }

        //确定
        public ICommand ConfirmCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    string errorTip = Common.CheckClassName(SchoolName, 15);
                    // A non-null result is an error message to show; the popup stays open and the
                    // task is still completed before returning.
                    if (errorTip != null)
                    {
                        await CoreMethods.DisplayAlert("错误", errorTip, "确定");
                        tcs.SetResult(true);
                        return;
                    }
                    //修改班级信息
                    RequestResult result = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        {"op", "1"},//修改信息
                        { "name", SchoolName}
                    }, "teacher", "man_team", false);
                    if (result.Code == RequestResultCode.Success)
                    {//修改成功
                        await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(SchoolName, true);
                    }
                    else
                    {
                        // On a server failure the popup stays open so the user can correct the
                        // name.
                        await CoreMethods.DisplayAlert("", result.Data.ToString(), "确定");
                    }
                    tcs.SetResult(true);
                });
            }
        }
    }
}
