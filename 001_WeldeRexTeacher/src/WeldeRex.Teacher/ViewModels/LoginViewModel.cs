/*
 * Runs the login page: loads remembered credentials, makes the user accept the user agreement
 * before logging in, and signs in through a REST call followed by a messaging-service login.
 * LoginCommnand performs the REST login; on success it hands this object to the messaging manager,
 * whose OnSuccess, OnFailed or OnException callback finishes the flow and clears IsLoading.
 * ReverseInit receives results from pushed pages: a bool from the password-reset page reloads
 * saved credentials, and an accepted agreement resumes a login that was interrupted to show it.
 * _isLogining is the shared flag that links the agreement popup back to the login command.
 */
using Xamarin.Forms;

using FreshMvvm;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Newtonsoft.Json;
using WeldeRex.Shared;
using WeldeRex.Shared.Service;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Teacher.Interface;

namespace WeldeRex.Teacher
{
    public class LoginViewModel : FreshBasePageModel, IRequestCallback
    {
        /// <summary>
        /// Set when a login is interrupted to show the agreement, so ReverseInit can restart the
        /// login once the agreement is accepted; cleared on messaging failure or exception.
        /// </summary>
        private bool _isLogining = false;

        private string _usernameText = string.Empty;

        private string _passwordText = string.Empty;

        private bool _autoLoginSwitch;

        public bool AutoLoginSwitch
        {
            get => _autoLoginSwitch;
            set
            {
                if (_autoLoginSwitch == value)
                    return;
                _autoLoginSwitch = value;
                // Also raises a change for the checkbox command, so bindings fetch a fresh command
                // instance when the switch changes.
                RaisePropertyChanged("OnCheckBoxTappedCommand");
                RaisePropertyChanged("AutoLoginSwitch");
            }
        }

        public string UsernameText
        {
            get => _usernameText;
            set
            {
                if (string.Equals(_usernameText, value, StringComparison.Ordinal))
                    return;
                _usernameText = value;
                RaisePropertyChanged("UsernameText");
            }
        }

        public string PasswordText
        {
            get => _passwordText;
            set
            {
                if (string.Equals(_passwordText, value, StringComparison.Ordinal))
                    return;
                _passwordText = value;
                RaisePropertyChanged("PasswordText");
            }
        }

        private string _appVersion;

        public string AppVersion
        {
            get => _appVersion;
            set
            {
                if (string.Equals(_appVersion, value, StringComparison.Ordinal))
                    return;
                _appVersion = value;
                RaisePropertyChanged("AppVersion");
            }
        }


        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                    return;
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Initializes the REST client before any command can send requests, and raises the stored
        /// app version to the configured initial version if it is lower.
        /// </summary>
        public LoginViewModel()
        {
            RestService.Init();
            AppVersion = "v" + DependencyService.Get<IFileHelper>().AppVersionName();                     
            if (Settings.AppVersion < SystemConfig.InitVersions["app_ver"])
                Settings.AppVersion = SystemConfig.InitVersions["app_ver"];
        }

        public override async void Init(object initData)
        {
            base.Init(initData);
            AutoLoginSwitch = Settings.AutoLogin;
            UsernameText = Settings.LastUsername;
            // The remembered password is only filled in when auto-login was enabled, matching
            // OnSuccess, which only stores it in that case.
            if(AutoLoginSwitch)
                PasswordText = Settings.LastPassword;

            // On first launch the agreement popup is pushed after a short delay; its result
            // arrives in ReverseInit.
            if (!Settings.ShownUserAgreement){
                await Task.Delay(200);
                await CoreMethods.PushPageModel<PopupWebPageViewModel>(new PopupWebPageData(
                    PopupWebPageType.Agreement, true, new string[] { CommonConstant.URL_USER_AGREEMENT, CommonConstant.URL_PRIVACY_POLICY }));
            }
        }

        public ICommand OnCheckBoxTappedCommand{
            get => new AwaitCommand(delegate (object obj, TaskCompletionSource<object> tcs){
                AutoLoginSwitch = !AutoLoginSwitch;
                tcs.SetResult(true);
            });
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            // A bool comes back from the password-reset page, which has just written the new
            // username and cleared the password in Settings.
            if (returnedData is bool){
                UsernameText = Settings.LastUsername;
                PasswordText = Settings.LastPassword;
            }
            if (returnedData is PopupWebPageData){
                PopupWebPageData data = (PopupWebPageData)returnedData;
                // Only an accepted agreement shown as a request to agree counts; declining leaves
                // ShownUserAgreement false, so the popup appears again on the next login attempt.
                if (data.Type == PopupWebPageType.Agreement && data.AskForAgree == true && data.Result == true){
                    Settings.ShownUserAgreement = true;
                    if (_isLogining)
                        LoginCommnand.Execute(null);
                }
            }
        }


        /// <summary>
        /// Called by the messaging manager after its own login succeeds, and is the step that
        /// finally opens the main page. The username is trimmed as in LoginCommnand, but the
        /// password is kept as typed.
        /// </summary>
        public void OnSuccess(object obj)
        {
            var currentUsername = UsernameText.Trim();
            var currentPassword = PasswordText;

            // Settings are saved only here, so a failed login does not overwrite the remembered
            // username or auto-login choice.
            Settings.AutoLogin = AutoLoginSwitch;
            Settings.LastUsername = currentUsername;
            if (AutoLoginSwitch)
                Settings.LastPassword = currentPassword;

            // Writes into the LoginInfo just deserialized in LoginCommnand, adding the credentials
            // the server response did not carry.
            WeldeRexApp.LoginInfo.Account = currentUsername;
            WeldeRexApp.LoginInfo.Password = currentPassword;
            (Application.Current as App).LoadMainPage();
            IsLoading = false;
        }

        public async void OnFailed(int code)
        {
            IsLoading = false;
            _isLogining = false;
            await CoreMethods.DisplayAlert("错误", "登录失败(im:" + code + ")", "确定");
        }

        public async void OnException(string ex)
        {
            IsLoading = false;
            _isLogining = false;
            await CoreMethods.DisplayAlert("错误", "登录失败(im:异常)", "确定");
        }

        public ICommand LoginCommnand{
            get => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs){
                // IsLoading stays true from the REST request until a messaging callback runs, so
                // repeated taps during that time do nothing.
                if (IsLoading){
                    tcs.SetResult(true);
                    return;
                }

                if (!Settings.ShownUserAgreement){
                    _isLogining = true;
                    await CoreMethods.PushPageModel<PopupWebPageViewModel>(new PopupWebPageData(
                        PopupWebPageType.Agreement, true, new string[]{ CommonConstant.URL_USER_AGREEMENT, CommonConstant.URL_PRIVACY_POLICY}));
                    tcs.SetResult(true);
                    return;
                }

                // A refused storage permission only produces a warning; the login continues.
                if (!await DependencyService.Get<IFileHelper>().RequestStoragePermission())
                    await CoreMethods.DisplayAlert("提示", "获取读写内存的权限失败，可能无法正常使用", "确定");

                // Selects the teacher database helper before GlobalData.Init and the messaging
                // login can use DbHelper.DB.
                DbHelper.DB = new TeacherDbHelper();

                var username = UsernameText.Trim();
                var password = PasswordText;


                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password)){
                    await CoreMethods.DisplayAlert("提示", "用户名和密码不能为空", "确定");
                    tcs.SetResult(true);
                    return;
                }
                // Set before third-party and messaging setup so the UI shows loading during the
                // whole login sequence.
                IsLoading = true;
                DependencyService.Get<INativeFunction>().InitThirdPartyLibs();
                DependencyService.Get<IMessagingManager>().Init();
                var result = await LoginInfo.DoLoginAsync(username, password, false);
                switch (result.Code){
                    case RequestResultCode.Success:
                        // Replaces the app-wide LoginInfo with the server's response. IsLoading is
                        // not cleared in this case; the messaging manager's callback to this
                        // object clears it.
                        WeldeRexApp.LoginInfo = JsonConvert.DeserializeObject<LoginInfo>(result.Data.ToString());
                        GlobalData.Init();
                        DependencyService.Get<IMessagingManager>().Login(this);
                        break;
                    case RequestResultCode.Offline:
                        IsLoading = false;
                        await CoreMethods.DisplayAlert("提示", "没有网络连接", "确定");
                        break;
                    default:
                        IsLoading = false;
                        // Other failure codes show the server's message from result.Data with no
                        // title.
                        await CoreMethods.DisplayAlert(string.Empty, result.Data.ToString(), "确定");
                        break;
                }
                tcs.SetResult(true);
            });
        }

        public ICommand GetBackPasswordCommnand
        {
            get => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
            {
                // Passes the trimmed username so the reset page can prefill it as the phone
                // number.
                await CoreMethods.PushPageModel<GetbackPasswordPageViewModel>(UsernameText.Trim(), true, true);
                tcs.SetResult(true);
            });
        }

        public ICommand RegisterCommnand
        {
            get => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs)
            {
                await CoreMethods.PushPageModel<RegisterAccountViewModel>(null, true, true);
                tcs.SetResult(true);
            });
        }
    }
}
