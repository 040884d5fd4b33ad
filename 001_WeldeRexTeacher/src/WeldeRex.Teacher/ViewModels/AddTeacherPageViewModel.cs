/*
 * Drives a popup for adding a teacher by mobile number: the number is typed or scanned (a scan
 * result comes back through ReverseInit and starts a search), the teacher search fills name, id
 * and avatar, and saving sends that id to the teacher add call. TeacherID links the two steps: the
 * search clears it first and sets it only on a usable reply, and saving does nothing while it is
 * empty. Closing the popup returns whether any teacher was added.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class AddTeacherPageViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Set true after a successful add and never reset; handed back as the popup result on
        /// close.
        /// </summary>
        private bool isChanged; // 是否修改
        private string _teacherTelephone = string.Empty; // 电话
        private string _teacherID;
        private string _teacherName;
        private string _headImage;
        private bool _canSave = false;

        // 老师ID
        public string TeacherID
        {
            get => _teacherID;
            set
            {
                if (string.Equals(_teacherID, value, StringComparison.Ordinal))
                {
                    return;
                }

                _teacherID = value;

                RaisePropertyChanged(nameof(TeacherID));
            }
        }

        // 头像
        public string HeadImage
        {
            get => _headImage;
            set
            {
                if (string.Equals(_headImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _headImage = value;
                RaisePropertyChanged(nameof(HeadImage));
            }
        }

        // 是否可用保存
        public bool CanSave
        {
            get => _canSave;
            set
            {
                if (_canSave == value)
                {
                    return;
                }

                _canSave = value;
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        // 老师号码
        public string TeacherTelephone
        {
            get => _teacherTelephone;
            set
            {
                if (string.Equals(_teacherTelephone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _teacherTelephone = value;
                RaisePropertyChanged(nameof(TeacherTelephone));
            }
        }

        // 名称
        public string TeacherName
        {
            get => _teacherName;
            set
            {
                if (string.Equals(_teacherName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _teacherName = value;
                RaisePropertyChanged(nameof(TeacherName));
            }
        }

        // 清空数据
        private void ClearData()
        {
            TeacherName = string.Empty;
            TeacherID = string.Empty;
            HeadImage = string.Empty;
            CanSave = false;
        }

        // 返回的时候检查扫描结果
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            // 扫描带回的数据
            if (returnedData is CodeScanResult result)
            {
                // Empty scan content leaves the page untouched; anything else is searched as a
                // phone number straight away.
                if (!string.IsNullOrEmpty(result.CodeContent))
                {
                    TeacherTelephone = result.CodeContent;
                    SearchCommand.Execute(null);
                }
            }
        }

        // 打开扫描界面
        public ICommand ScanCommand => new AwaitCommand(async (args, tcs) =>
        {
            // Reuses the account scanner; its result returns through ReverseInit.
            await CoreMethods.PushPageModel<CodeScanPageViewModel>(QRCodeType.UserAccount);
            tcs.SetResult(true);
        });

        // 关闭添加老师页面
        public ICommand ClosedCommand => new AwaitCommand(async (args, tcs) =>
        {
            // Hands isChanged back as the popup result, then forces a garbage collection.
            await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(isChanged);
            GC.Collect();
            tcs.SetResult(true);
        });

        // 搜索老师
        public Command SearchCommand => new Command(async () =>
        {
            // Clearing the id first makes saving a no-op until this search succeeds, even when the
            // search returns early.
            TeacherID = string.Empty;
            var telephone = TeacherTelephone.Trim();
            if (string.IsNullOrEmpty(telephone))
            {
                return;
            }

            if (!Common.CheckMobilephone(telephone))
            {
                await CoreMethods.DisplayAlert(string.Empty, "请输入正确的手机号！", "确定");
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                { "account", telephone }
            };
            var requestResult = await RestService.SendRequest(parameters, "teacher", "search");
            if (requestResult.Code == RequestResultCode.Success)
            {
                var jsonInfo = new
                {
                    id = "",
                    name = "",
                    head_url = "",
                    tip = ""
                };

                jsonInfo = JsonConvert.DeserializeAnonymousType(requestResult.Data.ToString(), jsonInfo);
                // A null reply changes nothing further and shows no alert, so the earlier name and
                // avatar remain while TeacherID stays empty.
                if (jsonInfo != null)
                {
                    HeadImage = string.IsNullOrEmpty(jsonInfo.head_url) ? "ding_head.png" : jsonInfo.head_url;
                    TeacherName = jsonInfo.name;
                    TeacherID = jsonInfo.id;
                    CanSave = true;
                }
            }
            else
            {
                // On a failed request the server's Data text is shown and all search results are
                // reset.
                await CoreMethods.DisplayAlert(string.Empty, requestResult.Data.ToString(), "确定");
                ClearData();
            }
        });

        // 添加老师
        public Command SaveButtonClickedCommand => new Command(async () =>
        {
            // Nothing is sent until a search has produced an id.
            if (string.IsNullOrEmpty(TeacherID))
            {
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                { "tid", TeacherID }
            };
            var requestResult = await RestService.SendRequest(parameters, "teacher", "add");
            if (requestResult.Code == RequestResultCode.Success)
            {
                await CoreMethods.DisplayAlert(string.Empty, "老师添加成功！", "确定");
                // The new teacher's id is passed to GlobalData's badge update before the page is
                // reset for another search.
                GlobalData.Current.UpdateMessageBadgeCount(TeacherID);
                isChanged = true;
                // Clearing the phone and the results readies the page for the next teacher;
                // isChanged stays true.
                TeacherTelephone = string.Empty;
                ClearData();
            }
            else
            {
                // On failure the found teacher stays loaded, so saving can be tried again.
                await CoreMethods.DisplayAlert(string.Empty, requestResult.Data.ToString(), "确定");
            }
        });
    }
}
