/*
 * Starts a separate teacher app from a popup. ConfirmCommand first asks the common/start_app_param
 * endpoint for a launch value. It then joins a fixed prefix, the logged-in account and that value
 * into one parameter, and asks the platform IOpenApp service to open the app with it. If the
 * launch works the popup closes; a failed launch or a server error shows an alert and leaves the
 * popup open.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Service;
using WeldeRex.Teacher.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class SwitchAppPageViewModel : FreshBasePageModel
    {
        /// <summary>
        /// 确认
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    var request = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        {"app","com.only.reot.teacher" }
                    }, "common", "start_app_param");

                    if (request.Code == RequestResultCode.Success)
                    {
                        // Parameter shape: prefix, account and server value joined by underscores;
                        // for example, account "t01" and data "abc" produce "<prefix>_t01_abc".
                        string param = $"com.only.welderex.teacher_{WeldeRexApp.LoginInfo.Account}_{request.Data.ToString()}";
                        // iOS opens the app by a different identifier than the other platforms.
                        string package = Device.RuntimePlatform == Device.iOS ? "only.pocketFamilyEducation.Teacher" : "com.only.reot.teacher";

                        bool isSuccessed = await DependencyService.Get<IOpenApp>().LaunchApp(package, param);
                        if (isSuccessed)
                        {
                            await ((CoreMethods as PopupablePageModelCoreMethods)).PopPopupPageModel();
                        }
                        else
                        {
                            await CoreMethods.DisplayAlert("", "启动“口袋家教老师”失败，请确定已经正确安装该APP", "确定");
                        }
                    }
                    else
                    {
                        // On failure, the server's Data is shown as the error text.
                        await CoreMethods.DisplayAlert("错误", request.Data.ToString(), "确定");
                    }

                    tcs.SetResult(true);
                });
            }
        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    await ((CoreMethods as PopupablePageModelCoreMethods)).PopPopupPageModel();


                    tcs.SetResult(true);
                });
            }
        }
    }
}
