/*
 * Drives the teacher sign-up page in three steps: request an SMS code for a phone number, verify
 * that code, then create the account. SendCodeCommand checks that the number is allowed to
 * register. It then starts a one-second countdown that locks the send button and records the
 * number in _verifiedName. VerifyCodeCommand and RegisterCommand both refuse to go on unless the
 * current PhoneNumber still matches that recorded number. A correct code reveals the detail fields
 * through IsDetailsVisible. A successful registration saves the phone as the last username and
 * closes the page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows.Input;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// 注册账号
    /// </summary>
    public class RegisterAccountViewModel : FreshMvvm.FreshBasePageModel
    {
        #region Fields
        /// <summary>
        /// Trimmed phone number from the last send-code attempt that passed check_register. It
        /// stays empty until then. The later steps compare PhoneNumber against it, and
        /// RegisterCommand sends it as the account.
        /// </summary>
        private string _verifiedName = string.Empty;

        private string _phoneNumber = string.Empty;
        private string _validText = string.Empty;
        private string _userName = string.Empty;
        private string _newPassword = string.Empty;
        private string _confirmNewPassword = string.Empty;
        private bool _isDetailsVisible = false;
        private string _sendText = "获取验证码";
        private string _sendTime = "";
        private bool _isSendable = true;
        private bool _isAgreementConfirm = false;
        /// <summary>
        /// Created on the first successful registration check and reused afterwards. Each start
        /// runs SendCode_OnTimer once per second until the counter runs out.
        /// </summary>
        private CustomTimer _buttonTimer;
        /// <summary>
        /// Seconds left before the send button is enabled again. SendCodeCommand sets it to 60.
        /// </summary>
        private int _timerCounter;
        #endregion

        #region Method

        /// <summary>
        /// Countdown tick. It shows the remaining seconds, and at the end it stops the timer and
        /// enables sending again.
        /// </summary>
        private void SendCode_OnTimer()
        {
            // The test uses the value before the decrement. With the counter at 1, the test
            // passes, the counter becomes 0 and the button shows "0秒". On the next tick the test
            // fails, the counter drops to -1 and the else branch runs.
            if (_timerCounter-- > 0)
            {
                SendText = $"重新发送";
                SendTime = $"{_timerCounter}秒";
            }
            else
            {
                _buttonTimer.Stop();

                IsSendable = true;
                SendText = $"重新发送";
                SendTime = "";
            }
        }
        #endregion
        #region Property
        /// <summary>
        /// 手机号
        /// </summary>
        public string PhoneNumber
        {
            get => _phoneNumber;
            set
            {
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                    return;

                _phoneNumber = value;
                RaisePropertyChanged(nameof(PhoneNumber));
            }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public string ValidText
        {
            get => _validText;
            set
            {
                if (string.Equals(_validText, value, StringComparison.Ordinal))
                    return;

                _validText = value;
                RaisePropertyChanged(nameof(ValidText));
            }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get => _userName;
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                    return;

                _userName = value;
                RaisePropertyChanged(nameof(UserName));
            }
        }
        /// <summary>
        /// 密码
        /// </summary>
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (string.Equals(_newPassword, value, StringComparison.Ordinal))
                    return;

                _newPassword = value;
                RaisePropertyChanged(nameof(NewPassword));
            }
        }

        /// <summary>
        /// Repeat of the new password. RegisterCommand compares it with NewPassword after trimming
        /// both.
        /// </summary>
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set
            {
                if (string.Equals(_confirmNewPassword, value, StringComparison.Ordinal))
                    return;

                _confirmNewPassword = value;
                RaisePropertyChanged(nameof(ConfirmNewPassword));
            }
        }

        /// <summary>
        ///可见
        /// </summary>
        public bool IsDetailsVisible
        {
            get => _isDetailsVisible;
            set
            {
                if (_isDetailsVisible == value)
                    return;

                _isDetailsVisible = value;
                RaisePropertyChanged(nameof(IsDetailsVisible));
            }
        }

        /// <summary>
        /// 发送验证码按钮文本
        /// </summary>
        public string SendText
        {
            get => _sendText;
            set
            {
                if (string.Equals(_sendText, value, StringComparison.Ordinal))
                    return;

                _sendText = value;
                RaisePropertyChanged(nameof(SendText));
            }
        }

        /// <summary>
        /// 发送验证码按钮文本
        /// </summary>
        public string SendTime
        {
            get => _sendTime;
            set
            {
                if (string.Equals(_sendTime, value, StringComparison.Ordinal))
                    return;

                _sendTime = value;
                RaisePropertyChanged(nameof(SendTime));
            }
        }

        /// <summary>
        /// 是否可以发送
        /// </summary>
        public bool IsSendable
        {
            get => _isSendable;
            set
            {
                if (_isSendable == value)
                    return;

                _isSendable = value;
                RaisePropertyChanged(nameof(IsSendable));
            }
        }

        /// <summary>
        ///是否able
        /// </summary>
        public bool IsAgreementConfirm
        {
            get => _isAgreementConfirm;
            set
            {
                if (_isAgreementConfirm == value)
                    return;

                _isAgreementConfirm = value;
                RaisePropertyChanged(nameof(IsAgreementConfirm));
            }
        }

        #endregion

        #region Command
        /// <summary>
        /// 发送验证码命令
        /// </summary>
        public ICommand SendCodeCommand => new AwaitCommand(async (arg, tcs) =>
        {
            // While the countdown is running, a tap does nothing.
            if (!IsSendable)
            {
                tcs.SetResult(true);
                return;
            }

            if (!IsAgreementConfirm)
            {
                await CoreMethods.DisplayAlert("提示", "需要阅读并同意《用户服务协议》相关条款后才能注册", "确定");
                tcs.SetResult(true);
                return;
            }
            // Writes the trimmed number back into the bound property, so the field and
            // _verifiedName hold the same text.
            PhoneNumber = PhoneNumber.Trim();
            if (string.IsNullOrEmpty(PhoneNumber) ||
                 !Shared.Control.Common.CheckMobilephone(PhoneNumber))
            {
                await CoreMethods.DisplayAlert("错误", "请输入正确的手机号", "确定");
                tcs.SetResult(true);
                return;
            }

            // Asks the server whether this account and role may register. On failure the server's
            // Data is shown as the message, and the timer never starts.
            var result = await RestService.SendRequest(new Dictionary<string, string>
            {
                {"account", PhoneNumber},
                {"role",LoginInfo.Role },
            }, "account", "check_register");

            if (result.Code != RequestResultCode.Success)
            {
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                tcs.SetResult(true);
                return;
            }

            // The countdown starts and the button is locked before send_msg is sent, so the button
            // cannot be tapped again while the request is pending.
            _timerCounter = 60;
            SendText = $"重新发送";
            SendTime = $"{_timerCounter}秒";

            if (_buttonTimer == null)
                _buttonTimer = new CustomTimer(TimeSpan.FromSeconds(1),
                    SendCode_OnTimer);
            _buttonTimer.Start();
            IsSendable = false;

            // Recorded before send_msg returns, so it is set even if sending the SMS fails.
            _verifiedName = PhoneNumber;

            result = await RestService.SendRequest(new Dictionary<string, string>
            {
                {"account", PhoneNumber},
                {"role",LoginInfo.Role }
            }, "account", "send_msg");

            // Runs one tick at once, on top of any timer ticks during the request. With the
            // counter still at 60, the display drops straight to "59秒".
            SendCode_OnTimer();

            if (result.Code != RequestResultCode.Success)
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");

            tcs.SetResult(true);
        });
        /// <summary>
        /// 返回命令
        /// </summary>
        public ICommand BackCommand => new AwaitCommand((obj, tcs) =>
        {
            CoreMethods.PopPageModel(true, true);
            tcs.SetResult(true);
        });

        /// <summary>
        /// 手机验证
        /// </summary>
        public ICommand VerifyCodeCommand => new AwaitCommand(async (obj, tcs) =>
        {
            if (!IsAgreementConfirm)
            {
                await CoreMethods.DisplayAlert("提示", "需要阅读并同意《用户服务协议》相关条款后才能继续注册", "确定");
                tcs.SetResult(true);
                return;
            }

            if (string.IsNullOrEmpty(PhoneNumber) ||
                !Shared.Control.Common.CheckMobilephone(PhoneNumber))
            {
                await CoreMethods.DisplayAlert("错误", "请输入正确的手机号", "确定");
                tcs.SetResult(true);
                return;
            }

            // An empty value means no code request has passed the registration check yet.
            if (string.IsNullOrEmpty(_verifiedName))
            {
                await CoreMethods.DisplayAlert("错误", "请输入验证码", "确定");
                tcs.SetResult(true);
                return;
            }
            if (_verifiedName != PhoneNumber)
            {
                await CoreMethods.DisplayAlert("错误", "请使用刚刚输入的手机号码", "确定");
                tcs.SetResult(true);
                return;
            }

            // Sends the phone and the typed code for checking. Only a success reveals the username
            // and password fields.
            var result = await RestService.SendRequest(new Dictionary<string, string>
            {
                {"account", PhoneNumber},
                {"code",ValidText }
            }, "account", "check_msg");

            if (result.Code == RequestResultCode.Success)
            {
                IsDetailsVisible = true;
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
            }
            tcs.SetResult(true);
        });

        /// <summary>
        /// Final step. It checks the phone, username and passwords, then calls add_admin.
        /// </summary>
        public ICommand RegisterCommand => new AwaitCommand(async (obj, tcs) =>
        {
            // Ordinal comparison, so any edit to the phone after the code was sent blocks
            // registration.
            if (_verifiedName != PhoneNumber)
            {
                await CoreMethods.DisplayAlert("错误", "请使用刚刚验证的手机号码", "确定");
                tcs.SetResult(true);
                return;
            }

            UserName = UserName.Trim();
            if (string.IsNullOrEmpty(UserName))
            {
                await CoreMethods.DisplayAlert("错误", "用户名不能为空", "确定");
                tcs.SetResult(true);
                return;
            }

            NewPassword = NewPassword.Trim();
            ConfirmNewPassword = ConfirmNewPassword.Trim();


            // Compares the values after trimming, so passwords that differ only in outer spaces
            // count as equal.
            if (NewPassword != ConfirmNewPassword)
            {
                await CoreMethods.DisplayAlert("错误", "两次密码不同，请重新输入", "确定");
                tcs.SetResult(true);
                return;
            }

            // The account comes from _verifiedName, not from the editable PhoneNumber.
            var result = await RestService.SendRequest(new Dictionary<string, string>
            {
                {"account", _verifiedName},
                {"password", NewPassword},
                {"name",UserName },
            }, "account", "add_admin");

            if (result.Code == RequestResultCode.Success)
            {
                // tcs is completed after the alert closes. The last username is then set to the
                // phone, the stored password is cleared, and the page is popped.
                await CoreMethods.DisplayAlert("成功", "注册成功，请登录", "确定");
                tcs.SetResult(true);
                Settings.LastUsername = _verifiedName;
                Settings.LastPassword = string.Empty;
                await CoreMethods.PopPageModel(true, true, true);
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                tcs.SetResult(true);
            }
        });

        /// <summary>
        /// 显示用户协议
        /// </summary>
        public System.Windows.Input.ICommand AgreementCommand => new FreshMvvm.FreshAwaitCommand(async (obj, tcs) =>
        {
            await CoreMethods.PushPageModel<PopupWebPageViewModel>(
                new PopupWebPageData(PopupWebPageType.Agreement, false,CommonConstant.URL_USER_AGREEMENT, CommonConstant.URL_PRIVACY_POLICY));
            tcs.SetResult(true);
        });
        #endregion
    }
}
