/*
 * Backs the settings popup. It has a system panel of three switches, a rules panel and a contact
 * panel for sending feedback with photos. SettingFrameVisible picks the panel and PageNameString
 * its title. Init loads the switches from Settings. The push switch is applied at once, and the
 * sound and Wi-Fi switches are saved when the popup closes. On the contact panel, AddImageCommand
 * adds photo paths to _feedbackImages and shows a preview. SendImageCommand checks the text, then
 * posts it with those images as a multipart form. On success it goes back to the system panel
 * through ContectUsBackCommand, which also raises Reset.
 */
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using FreshMvvm;
using WeldeRex.Teacher.Interface;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class SettingPageViewModel : FreshBasePageModel
    {
        #region Fields
        /// <summary>
        /// Paths of the chosen feedback images in the order picked, without duplicates. Only
        /// ClearSelectedImage empties the list, so it survives a send.
        /// </summary>
        private List<string> _feedbackImages = new List<string>();

        private string _ruleText = string.Empty;
        private SettingPageIndex _settingFrameVisible;
        /// <summary>
        /// The default text doubles as a prompt. SendImageCommand treats this exact string as
        /// empty, and ContectUsBackCommand restores it.
        /// </summary>
        private string _descriptionText = "反馈意见(最多可输入300字)";
        private string _telephone = string.Empty;
        private bool _soundSwitchToggled;
        private bool _pushSwitchToggled;
        private bool _wifiSwitchToggled;
        private string _pageNameString = "系统设置";
        private bool _isLoading;
        private bool _previewImgVisible = false;
        private ImageSource _previewImage;
        #endregion

        /// <summary>
        /// Raised by ContectUsBackCommand after the feedback fields are reset, including after a
        /// successful send.
        /// </summary>
        public event Action Reset;

        public string RuleText
        {
            get => _ruleText;
            set
            {
                if (string.Equals(_ruleText, value, StringComparison.Ordinal))
                    return;

                _ruleText = value;
                RaisePropertyChanged(nameof(RuleText));
            }
        }

        public SettingPageIndex SettingFrameVisible
        {
            get => _settingFrameVisible;
            set
            {
                if (_settingFrameVisible == value)
                    return;

                _settingFrameVisible = value;
                RaisePropertyChanged(nameof(SettingFrameVisible));
            }
        }

        public string DescriptionText
        {
            get => _descriptionText;
            set
            {
                if (string.Equals(_descriptionText, value, StringComparison.Ordinal))
                    return;

                _descriptionText = value;
                RaisePropertyChanged(nameof(DescriptionText));
            }
        }

        public string Telephone
        {
            get => _telephone;
            set
            {
                if (string.Equals(_telephone, value, StringComparison.Ordinal))
                    return;

                _telephone = value;
                RaisePropertyChanged(nameof(Telephone));
            }
        }

        public string PageNameString
        {
            get => _pageNameString;
            set
            {
                if (string.Equals(_pageNameString, value, StringComparison.Ordinal))
                    return;

                _pageNameString = value;
                RaisePropertyChanged(nameof(PageNameString));
            }
        }

        public bool SoundSwitchToggled
        {
            get => _soundSwitchToggled;
            set
            {
                if (_soundSwitchToggled == value)
                    return;

                _soundSwitchToggled = value;
                RaisePropertyChanged(nameof(SoundSwitchToggled));
            }
        }
        /// <summary>
        /// Unlike the other switches, a change here is saved and applied to push notifications at
        /// once, before property change is raised.
        /// </summary>
        public bool PushSwitchToggled
        {
            get { return _pushSwitchToggled; }
            set
            {
                if (_pushSwitchToggled == value)
                    return;
                _pushSwitchToggled = value;
                OnPushSwitchToggledChanged();
                RaisePropertyChanged(nameof(PushSwitchToggled));
            }
        }

        public bool WifiSwitchToggled
        {
            get => _wifiSwitchToggled;
            set
            {
                if (_wifiSwitchToggled == value)
                    return;

                _wifiSwitchToggled = value;
                RaisePropertyChanged(nameof(WifiSwitchToggled));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                    return;

                _isLoading = value;
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public bool PreviewImgVisible
        {
            get => _previewImgVisible;
            set
            {
                if(_previewImgVisible==value)
                    return;
                _previewImgVisible = value;
                RaisePropertyChanged(nameof(PreviewImgVisible));
            }
        }

        public ImageSource PreviewImage
        {
            get => _previewImage;
            set
            {
                if(Equals(_previewImage,value))
                    return;
                _previewImage = value;
                RaisePropertyChanged(nameof(PreviewImage));
            }
        }

        /// <summary>
        /// The push setter only acts on a change from the field's default of false. When the saved
        /// PushSwitch is true, Init therefore writes true back and calls
        /// SetPushNotificationEnable(true).
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            SoundSwitchToggled = Settings.SoundSwitch;
            PushSwitchToggled = Settings.PushSwitch;
            WifiSwitchToggled = Settings.WifiSwitch;
        }

        private void OnPushSwitchToggledChanged()
        {
            Settings.PushSwitch = PushSwitchToggled;
            DependencyService.Get<IMessagingManager>().SetPushNotificationEnable(PushSwitchToggled);
        }
        /// <summary>
        /// Saves all three switches, clears the preview image and closes the popup.
        /// </summary>
        public ICommand ClosedCommand => new AwaitCommand(async (args, tcs) =>
       {
           Settings.SoundSwitch = SoundSwitchToggled;
           Settings.PushSwitch = PushSwitchToggled;
           Settings.WifiSwitch = WifiSwitchToggled;
           PreviewImage = null;
           await ((PopupablePageModelCoreMethods)CoreMethods).PopPopupPageModel();
           tcs.SetResult(true);
       });

        /// <summary>
        /// The rules and help commands only switch the visible panel and the title.
        /// </summary>
        public Command RulesCommand => new Command(() =>
        {
            SettingFrameVisible = SettingPageIndex.RuleSetting;
            PageNameString = "积分规则";
        });
        public Command HelpCommand => new Command(() =>
        {
            SettingFrameVisible = SettingPageIndex.HelpSetting;
            PageNameString = "联系我们";
        });

        private static readonly string[] ClearableTables = {
            "HomeworkEBook","HomeworkWord","HomeworkWorkbookTitle","HomeworkWorkbookSubTitle","HomeworkWorkbookResource","HomeworkCD"
        };

        /// <summary>
        /// The alert returns true only when "确定" is chosen. Cancelling just completes the command.
        /// </summary>
        public ICommand ClearCommand => new AwaitCommand(async (obj, tcs) =>
        {
            var result = await CoreMethods.DisplayAlert("提示", "确定要删除所有已经下载的题目资源及缓存数据吗？", "确定", "取消");
            if (result)
            {
                IsLoading = true;

                IsLoading = false;

                await CoreMethods.DisplayAlert("", "清除缓存完成", "确定");
            }

            tcs.SetResult(true);
        });




        /// <summary>
        /// Returns to the system panel, restores the description prompt and clears the telephone.
        /// The chosen image paths are left in place.
        /// </summary>
        public Command ContectUsBackCommand => new Command(() =>
        {
            SettingFrameVisible = SettingPageIndex.SystemSetting;
            PageNameString = "系统设置";
            DescriptionText = "反馈意见(最多可输入300字)";
            Telephone = string.Empty;
            Reset?.Invoke();
        });

        public ICommand SendImageCommand => new AwaitCommand(async (obj, tcs) =>
        {
            // Rejects an empty description and also the untouched prompt text.
            if (string.IsNullOrEmpty(DescriptionText) || DescriptionText == "反馈意见(最多可输入300字)")
            {
                await CoreMethods.DisplayAlert("提示", "反馈意见不能为空", "确定");
                tcs.SetResult(true);
                return;
            }

            // Length counts UTF-16 characters, so 300 Chinese characters pass and 301 fail.
            if (DescriptionText.Length > 300)
            {
                await CoreMethods.DisplayAlert("提示", "反馈意见超出长度，最多300字", "确定");
                tcs.SetResult(true);
                return;
            }

            // Reads the backing fields, which hold the same values as the properties. detail1 to
            // detail9 are always sent as empty strings.
            var uploadInfo = new
            {
                remarks = _descriptionText,
                mobile = _telephone,
                detail1 = "",
                detail2 = "",
                detail3 = "",
                detail4 = "",
                detail5 = "",
                detail6 = "",
                detail7 = "",
                detail8 = "",
                detail9 = ""
            };
            IsLoading = true;
            RequestResult result = null;


            // The payload goes from JSON to UTF-8 bytes to Base64 and is sent as the form value
            // "data", after all file items.
            var strData = JsonConvert.SerializeObject(uploadInfo);
            var encData = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strData));

            var formDatas = new List<HttpFormItem>();

            // File keys are numbered from 1. Three images become file1, file2 and file3, each with
            // its file name in lower case and an empty Value.
            int count = 1;
            var fileHelper = DependencyService.Get<IFileHelper>();
            foreach (var imgPath in _feedbackImages)
            {
                var fileName = System.IO.Path.GetFileName(imgPath).ToLower();
                formDatas.Add(new HttpFormItem() { Key = "file" + count++, Value="", FileContent = fileHelper.LoadFile(imgPath), FileName = fileName });
            }

            formDatas.Add(new HttpFormItem { Key = "data", Value = encData });

            // Each image stream is disposed after the request returns, whatever the result.
            result = await RestService.PostForm(formDatas, "common", "feedback");
            foreach (var item in formDatas)
            {
                if (item.FileContent != null)
                {
                    item.FileContent.Dispose();
                }
            }
           
            // Success needs both a success code and non-null Data. Otherwise Data is shown as the
            // error.
            if (result.Code == RequestResultCode.Success && result.Data != null)
            {
                await CoreMethods.DisplayAlert("提示", "反馈成功", "确定");
                ContectUsBackCommand.Execute(null);
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
            }
            // The preview is hidden after either outcome, and IsLoading is cleared last.
            PreviewImgVisible = false;
            IsLoading = false;
            tcs.SetResult(true);
        });

        /// <summary>
        /// Offers camera or album. Cancel, or any other choice, matches no case and only completes
        /// tcs.
        /// </summary>
        public ICommand AddImageCommand => new AwaitCommand(async (obj, tcs) =>
        {
            try
            {
                var action = await CoreMethods.DisplayActionSheet(null, "取消", null, "拍照", "从相册选择");
                switch (action)
                {
                    case "拍照":
                        // The plugin is initialized before the camera availability and photo
                        // support checks are read.
                        await CrossMedia.Current.Initialize();
                        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                        {
                            await CoreMethods.DisplayAlert("提示", "相机不可用", "确定");
                            tcs.SetResult(true);
                            return;
                        }

                        var mediaCamera = CrossMedia.Current;
                        // The photo is saved under a "temp" directory. Its name comes from the
                        // current time to the second.
                        var option = new StoreCameraMediaOptions
                        {
                            Directory = "temp",
                            Name = "opt" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg",
                            PhotoSize = PhotoSize.Medium,
                            ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                        };

                        var file = await mediaCamera.TakePhotoAsync(option);
                        if (file == null)
                        {
                            tcs.SetResult(true);
                            return;
                        }

                        // The path is recorded before the preview is built, so it is uploaded even
                        // if the preview stream later fails.
                        SetSelectedImage(file.Path);
                        // The factory runs when the image is loaded. It opens the file's stream,
                        // disposes the media file and shows the preview. Any exception makes it
                        // return null, and no image appears.
                        PreviewImage = ImageSource.FromStream(() =>
                        {
                            try
                            {
                                var stream = file.GetStream();
                                file.Dispose();
                                PreviewImgVisible = true;


                                return stream;
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                        });

                        break;
                    case "从相册选择":
                        // The album branch checks only pick support.
                        if (!CrossMedia.Current.IsPickPhotoSupported)
                        {
                            await CoreMethods.DisplayAlert("提示", "无法从相册选择图片", "确定");
                            tcs.SetResult(true);
                            return;
                        }

                        var fileChoose = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            ModalPresentationStyle = MediaPickerModalPresentationStyle.OverFullScreen
                        });

                        if (fileChoose == null)
                        {
                            tcs.SetResult(true);
                            return;
                        }

                        // Same recording and preview as the camera branch.
                        SetSelectedImage(fileChoose.Path);
                        PreviewImage = ImageSource.FromStream(() =>
                        {
                            try
                            {
                                var stream = fileChoose.GetStream();
                                fileChoose.Dispose();
                                PreviewImgVisible = true;

                                return stream;
                            }
                            catch (Exception)
                            {
                                return null;
                            }
                        });

                        break;
                }
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("错误", ex.Message, "确定");
            }

            tcs.SetResult(true);
        });

        /// <summary>
        /// Adding a path already in the list does nothing, so picking the same file twice uploads
        /// it once.
        /// </summary>
        private void SetSelectedImage(string fileName)
        {
            if (_feedbackImages.Contains(fileName))
                return;

            _feedbackImages.Add(fileName);
        }

        /// <summary>
        /// Hides the preview control and forgets all chosen paths. PreviewImage itself is not
        /// cleared.
        /// </summary>
        public void ClearSelectedImage()
        {
            //画面上图片控件
            PreviewImgVisible = false;
            //本地记录缓存
            _feedbackImages.Clear();
        }
    }
}
