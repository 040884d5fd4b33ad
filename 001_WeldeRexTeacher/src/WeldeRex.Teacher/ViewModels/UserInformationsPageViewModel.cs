/*
 * Backs the teacher's profile popup, which switches between a profile view, a nickname editor and
 * a password form through FramePageVisible, with PageNameString as the title. Init takes a
 * TeacherInfo and uses its username as the QR code text. Avatar and nickname changes run in two
 * steps: the IMessagingManager service acts first and reports through an IRequestCallback, then
 * the success handler sends the value to the REST service and updates Teacher and GlobalData.
 * IsLoading is raised while either change is in flight and blocks ClosedCommand. Logout and
 * account deletion both end by popping the popup and loading the login page.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class UserInformationsPageViewModel : FreshBasePageModel, IRequestCallback
    {
        /// <summary>
        /// Starts as true. Within this class only the avatar and nickname callbacks set it to
        /// false, and ClosedCommand does nothing while it is true.
        /// </summary>
        bool isLoading = true;
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                if (isLoading == value)
                    return;
                isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        TeacherInfo teacher;
        public TeacherInfo Teacher
        {
            get => teacher;
            set
            {
                if (Equals(teacher, value))
                    return;
                teacher = value;
                // Raising ChangeNameCommand together with Teacher makes bindings read the command
                // getter again, and that getter builds a new Command instance.
                RaisePropertyChanged("ChangeNameCommand");
                RaisePropertyChanged("Teacher");
            }
        }

        /// <summary>
        /// Holds the literal text "null" until Init replaces it with the teacher's username.
        /// </summary>
        string qRCodeValue = "null";
        public string QRCodeValue
        {
            get => qRCodeValue;
            set
            {
                if (string.Equals(qRCodeValue, value, StringComparison.Ordinal))
                    return;
                qRCodeValue = value;
                RaisePropertyChanged("QRCodeValue");
            }
        }

        List<MedalItem> medalItems;
        public List<MedalItem> MedalItems
        {
            get => medalItems;
            set
            {
                if (Equals(medalItems, value))
                    return;
                medalItems = value;
                RaisePropertyChanged("MedalItems");
            }
        }

        FramePageIndex framePageVisible;
        public FramePageIndex FramePageVisible
        {
            get => framePageVisible;
            set
            {
                if (framePageVisible == value)
                    return;
                framePageVisible = value;
                RaisePropertyChanged("FramePageVisible");
            }
        }

        /// <summary>
        /// This is the title shown above the current frame. Every command that switches frames sets
        /// it again.
        /// </summary>
        string pageNameString = "个人信息";
        public string PageNameString
        {
            get => pageNameString;
            set
            {
                if (string.Equals(pageNameString, value, StringComparison.Ordinal))
                    return;
                pageNameString = value;
                RaisePropertyChanged("PageNameString");
            }
        }

        string otherName;
        public string OtherName
        {
            get => otherName;
            set
            {
                if (string.Equals(otherName, value, StringComparison.Ordinal))
                    return;
                otherName = value;
                RaisePropertyChanged("OtherName");
            }
        }

        string oldPassword = string.Empty;
        public string OldPassword
        {
            get => oldPassword;
            set
            {
                if (string.Equals(oldPassword, value, StringComparison.Ordinal))
                    return;
                oldPassword = value;
                RaisePropertyChanged("OldPassword");
            }
        }

        string newPassword = string.Empty;
        public string NewPassword
        {
            get => newPassword;
            set
            {
                if (string.Equals(newPassword, value, StringComparison.Ordinal))
                    return;
                newPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }

        string confirmNewPassword = string.Empty;
        public string ConfirmNewPassword
        {
            get => confirmNewPassword;
            set
            {
                if (string.Equals(confirmNewPassword, value, StringComparison.Ordinal))
                    return;
                confirmNewPassword = value;
                RaisePropertyChanged("ConfirmNewPassword");
            }
        }

        /// <summary>
        /// IsLoading is raised before the local file path goes to the messaging service. This
        /// object is passed as the callback, so OnSuccess, OnFailed or OnException finishes the
        /// operation.
        /// </summary>
        public void UpdateHeader(string path)
        {
            IsLoading = true;
            DependencyService.Get<IMessagingManager>(DependencyFetchTarget.GlobalInstance).UpdateAvatar(path, this);
        }

        /// <summary>
        /// obj is the value the messaging service reports for the uploaded avatar. Its string form
        /// is sent as "head" to common/set_head and, on success, stored on Teacher and in
        /// GlobalData so other views pick it up. A null obj skips the request entirely.
        /// </summary>
        public async void OnSuccess(object obj)
        {
            if (obj != null)
            {
                var result = await RestService.SendRequest(new Dictionary<string, string>
                {
                    { "head", obj.ToString() }
                }, "common", "set_head");
                if (result.Code == RequestResultCode.Success)
                {
                    Teacher.HeadImage = obj.ToString();
                    GlobalData.Current.CurrentHeadImage = obj.ToString();
                }
                else
                    await CoreMethods.DisplayAlert("提示", result.Data.ToString(), "确定");
            }
            // Runs after both the success branch and the server-error branch, and also when obj is
            // null.
            IsLoading = false;
        }

        public async void OnFailed(int code)
        {
            IsLoading = false;
            // The code is appended to the message, so a code of 500 shows the message text
            // followed directly by 500.
            await CoreMethods.DisplayAlert("错误", "设置头像失败" + code, "确定");
        }

        public async void OnException(string ex)
        {
            IsLoading = false;
            await CoreMethods.DisplayAlert("错误", "设置头像失败", "确定");
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData == null)
                return;
            // Init expects a TeacherInfo payload. Its Username becomes the QR code value.
            Teacher = initData as TeacherInfo;
            QRCodeValue = Teacher.Username;
        }

        public ICommand ChangeNameCommand => new Command(delegate ()
        {
            FramePageVisible = FramePageIndex.ChangeName;
            PageNameString = "修改昵称";
            // Seeds the editor with the current name, so the field opens already filled in.
            OtherName = Teacher.Name;
        });

        /// <summary>
        /// Going back to the profile view also clears all three password fields, so the next visit
        /// to the form starts empty.
        /// </summary>
        public Command ChangeUserInfoCommand => new Command(delegate ()
        {
            FramePageVisible = FramePageIndex.UserInformation;
            PageNameString = "个人信息";
            OldPassword = string.Empty;
            NewPassword = string.Empty;
            ConfirmNewPassword = string.Empty;
        });

        public Command ModifyPasswordCommand => new Command(delegate ()
        {
            FramePageVisible = FramePageIndex.ChangePassword;
            PageNameString = "修改密码";
        });

        /// <summary>
        /// The fields are trimmed first, then checked in this order: old format, new format,
        /// confirm format, new equals confirm, new differs from old. Only the first failing check
        /// shows an alert. Example: new "abc123" and confirm "abc124", both in a valid format,
        /// reach the mismatch alert.
        /// </summary>
        public ICommand ChangePasswordCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            OldPassword = OldPassword.Trim();
            NewPassword = NewPassword.Trim();
            ConfirmNewPassword = ConfirmNewPassword.Trim();
            if (OldPassword != null && !Common.CheckPasswordFormat(OldPassword))
            {
                await CoreMethods.DisplayAlert("错误", "旧密码格式与长度不正确。", "确定");
            }
            else if (string.IsNullOrEmpty(NewPassword) || !Common.CheckPasswordFormat(NewPassword))
            {
                await CoreMethods.DisplayAlert("错误", "新密码格式与长度不正确。", "确定");
            }
            else if (string.IsNullOrEmpty(ConfirmNewPassword) || !Common.CheckPasswordFormat(ConfirmNewPassword))
            {
                await CoreMethods.DisplayAlert("错误", "确认密码格式与长度不正确。", "确定");
            }
            else if (NewPassword == ConfirmNewPassword)
            {
                if (OldPassword == NewPassword)
                {
                    await CoreMethods.DisplayAlert("错误", "新密码与旧密码不能相同。", "确定");
                }
                else
                {
                    var result = await RestService.SendRequest(new Dictionary<string, string>
                {
                    { "old", OldPassword },
                    { "new", NewPassword }
                }, "common", "modify_password");
                    if (result.Code == RequestResultCode.Success)
                    {
                        await CoreMethods.DisplayAlert("成功", "密码修改成功", "确定");
                        FramePageVisible = FramePageIndex.UserInformation;
                        // After a successful change the saved Settings.LastPassword is cleared and
                        // the form is emptied before returning to the profile view.
                        Settings.LastPassword = string.Empty;
                        OldPassword = string.Empty;
                        NewPassword = string.Empty;
                        ConfirmNewPassword = string.Empty;
                    }
                    else
                        await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                }
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", "两次密码不同，请重新输入", "确定");
            }
            // tcs is completed on every branch, so the AwaitCommand always finishes.
            tcs.SetResult(true);
        });

        public ICommand LogoffButtonCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            // Cancelling the confirmation skips everything and only completes tcs.
            if (await CoreMethods.DisplayAlert("提示", "确定要退出登录吗？", "确定", "取消"))
            {
                RequestResult requestResult = await RestService.SendRequest(null, "common", "logout");
                // On success the messaging service is logged out before navigation. On Offline the
                // server logout is skipped, but the user still goes to the login page. Any other
                // code shows the server's message and keeps the popup open.
                if (requestResult.Code == RequestResultCode.Success)
                {
                    DependencyService.Get<IMessagingManager>(DependencyFetchTarget.GlobalInstance).Logout();
                    await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(null, false);
                    ((App)Application.Current).LoadLoginPage();
                }
                else if (requestResult.Code == RequestResultCode.Offline)
                {
                    await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(null, false);
                    ((App)Application.Current).LoadLoginPage();
                }
                else
                    await CoreMethods.DisplayAlert("错误", requestResult.Data.ToString(), "确定");
            }
            tcs.SetResult(true);
        });

        public ICommand ClosedCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            // Does nothing while IsLoading is true. Otherwise it clears the medals and Teacher and
            // then pops the popup.
            if (!IsLoading)
            {
                MedalItems?.Clear();
                Teacher = null;
                await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(null, true);
            }
            tcs.SetResult(true);
        });

        public ICommand ConfirmCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            // CheckClassName is called with a limit of 15. It returns null when the name is
            // accepted, and otherwise returns the message to show.
            string errorTip = Common.CheckClassName(OtherName, 15);
            if (errorTip != null)
                await CoreMethods.DisplayAlert("错误", errorTip, "确定");
            else
            {
                IsLoading = true;
                // The messaging service renames first. UserNameCallback then sends the new name to
                // the server.
                DependencyService.Get<IMessagingManager>(DependencyFetchTarget.GlobalInstance).UpdateUserName(OtherName, new UserNameCallback(this));
            }
            tcs.SetResult(true);
        });

        /// <summary>
        /// A separate callback type is needed because the view model itself already serves as the
        /// avatar callback. It keeps a reference to the view model to reach its state and
        /// CoreMethods.
        /// </summary>
        class UserNameCallback : IRequestCallback
        {
            UserInformationsPageViewModel _vm;

            public UserNameCallback(UserInformationsPageViewModel vm)
            {
                _vm = vm;
            }

            public async void OnSuccess(object obj)
            {
                // Sends "ope" as "1" plus the name to teacher/info. OtherName is read at the
                // moment this runs, not when the command started.
                var result = await RestService.SendRequest(new Dictionary<string, string>
                {
                    { "ope", "1" },
                    { "name", _vm.OtherName }
                }, "teacher", "info");

                if (result.Code == RequestResultCode.Success)
                {
                    // On success it updates Teacher, clears the editor, returns to the profile
                    // view and publishes the name globally.
                    _vm.Teacher.Name = _vm.OtherName;
                    _vm.OtherName = string.Empty;
                    _vm.FramePageVisible = FramePageIndex.UserInformation;
                    _vm.PageNameString = "个人信息";
                    GlobalData.Current.CurrentUserName = _vm.Teacher.Name;
                }
                else
                    await _vm.CoreMethods.DisplayAlert("提示", result.Data.ToString(), "确定");
                // Cleared after both the success branch and the server-error branch.
                _vm.IsLoading = false;
            }

            public async void OnFailed(int code)
            {
                _vm.IsLoading = false;
                await _vm.CoreMethods.DisplayAlert("错误", "设置用户名失败" + code, "确定");
            }

            public async void OnException(string ex)
            {
                _vm.IsLoading = false;
                await _vm.CoreMethods.DisplayAlert("错误", "设置用户名失败", "确定");
            }
        }

        public ICommand SetHeaderCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            try
            {
                // The tapped label is compared with these exact strings, so the array entries and
                // the comparisons below must stay identical. Cancelling matches neither branch.
                string choice = await CoreMethods.DisplayActionSheet(null, "取消", null, new string[2]
                {
                    "拍照",
                    "从相册选择"
                });
                if (choice == "拍照")
                {
                    // The media plugin is initialized before camera availability is queried.
                    await CrossMedia.Current.Initialize();
                    if (!(CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported))
                    {
                        await CoreMethods.DisplayAlert("提示", "相机不可用", "确定");
                    }
                    else
                    {
                        // The photo is stored in a "temp" directory under a name built from the
                        // current local time, down to the second.
                        MediaFile mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                        {
                            DefaultCamera = CameraDevice.Rear,
                            PhotoSize = PhotoSize.Medium,
                            Directory = "temp",
                            Name = "opt" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg",
                            ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                        });
                        // Plugin.Media returns null when the user cancels, and in that case the
                        // avatar is left unchanged.
                        if (mediaFile != null)
                            UpdateHeader(mediaFile.Path);
                    }
                }
                else if (choice == "从相册选择")
                {
                    // The gallery branch checks only whether picking is supported before opening
                    // the picker.
                    if (CrossMedia.Current.IsPickPhotoSupported)
                    {
                        MediaFile mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                        });
                        if (mediaFile != null)
                            UpdateHeader(mediaFile.Path);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("提示", "无法从相册选择图片", "确定");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialogs or the media calls is shown as its message, and
                // tcs is still completed afterwards.
                await CoreMethods.DisplayAlert("错误", ex.Message, "确定");
            }
            tcs.SetResult(true);
        });

        public ICommand SwitchAppCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            await CoreMethods.PushPageModel<SwitchAppPageViewModel>(true);
            tcs.SetResult(true);
        });

        /// <summary>
        /// Uses FreshAwaitCommand with a TaskCompletionSource&lt;bool&gt;, unlike the other
        /// commands. It passes the user agreement and privacy policy URLs to the web popup.
        /// </summary>
        public ICommand AgreementCommand => new FreshAwaitCommand(async delegate (object obj, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushPageModel<PopupWebPageViewModel>(new PopupWebPageData(PopupWebPageType.Agreement,
                false, new string[] { CommonConstant.URL_USER_AGREEMENT,
                CommonConstant.URL_PRIVACY_POLICY }), false, true);
            tcs.SetResult(true);
        });

        public ICommand DeleteAccountCommand => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
        {
            // Choosing the second button completes tcs and returns without any request.
            if (!await CoreMethods.DisplayAlert("提示", "账号注销后，此账号的关联信息都将被清除且无法恢复，确定注销吗？", "注销", "再想想"))
            {
                tcs.SetResult(true);
                return;
            }

            RequestResult requestResult = await RestService.SendRequest(null, "common", "delete_account");
            // Only a successful reply logs out and opens the login page. Any other result shows
            // nothing and leaves the popup open.
            if (requestResult.Code == RequestResultCode.Success)
            {
                DependencyService.Get<IMessagingManager>(DependencyFetchTarget.GlobalInstance).Logout();
                await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel(null, false);
                ((App)Application.Current).LoadLoginPage();
            }
            tcs.SetResult(true);
        });
    }
}
