/*
 * Drives the forgotten-password page in three steps: send an SMS code to a phone number, check
 * that code, then reset the password for that number. SendCodeCommand records the number it sent
 * to in _verifiedName and starts a one-second countdown timer that blocks resending until it
 * expires. VerifyCodeCommand only checks a code against that same number and, on success, sets
 * IsModifyVisible to reveal the new-password inputs. ConfirmCommand validates the two passwords,
 * calls the reset endpoint and returns to the previous page with true as returned data.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;

namespace WeldeRex.Teacher
{
    public class GetbackPasswordPageViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Phone number the last code was successfully sent to; stays empty until a send succeeds,
        /// which is how VerifyCodeCommand detects that no code was sent.
        /// </summary>
        private string _verifiedName = string.Empty;

        private string _sendText = "获取验证码";

        public string SendText{
            get => _sendText;
            set{
                if (string.Equals(_sendText, value, StringComparison.Ordinal))
                    return;
                _sendText = value;
                RaisePropertyChanged("SendText");
            }
        }

        private string _sendTime = "";

        public string SendTime{
            get => _sendTime;
            set{
                if (string.Equals(_sendTime, value, StringComparison.Ordinal))
                    return;
                _sendTime = value;
                RaisePropertyChanged("SendTime");
            }
        }

        /// <summary>
        /// Created on the first successful send and reused for later sends; SendCode_OnTimer stops
        /// it when the countdown ends.
        /// </summary>
        private CustomTimer _buttonTimer;

        /// <summary>
        /// Seconds left in the resend countdown; set to 60 on each successful send and decremented
        /// once per timer tick.
        /// </summary>
        private int _timerCounter;

        /// <summary>
        /// False while the countdown runs, so SendCodeCommand returns early and no second code
        /// request is made.
        /// </summary>
        private bool _isSendable = true;

        public bool IsSendable{
            get => _isSendable;
            set{
                if (_isSendable == value)
                    return;
                _isSendable = value;
                RaisePropertyChanged("IsSendable");
            }
        }

        public bool IsModifyVisible{
            get => _isModifyVisible;
            set{
                if (_isModifyVisible == value)
                    return;
                _isModifyVisible = value;
                RaisePropertyChanged("IsModifyVisible");
            }
        }

        private bool _isModifyVisible;

        private string _phoneNumber = string.Empty;

        public string PhoneNumber{
            get => _phoneNumber;
            set{
                if (string.Equals(_phoneNumber, value, StringComparison.Ordinal))
                    return;
                _phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        private string _validText = string.Empty;


        public string ValidText{
            get => _validText;
            set{
                if (string.Equals(_validText, value, StringComparison.Ordinal))
                    return;
                _validText = value;
                RaisePropertyChanged("ValidText");
            }
        }

        private string _newPassword = string.Empty;

        public string NewPassword{
            get => _newPassword;
            set{
                if (string.Equals(_newPassword, value, StringComparison.Ordinal))
                    return;
                _newPassword = value;
                RaisePropertyChanged("NewPassword");
            }
        }

        private string _confirmNewPassword = string.Empty;

        public string ConfirmNewPassword{
            get => _confirmNewPassword;
            set{
                if (string.Equals(_confirmNewPassword, value, StringComparison.Ordinal))
                    return;
                _confirmNewPassword = value;
                RaisePropertyChanged("ConfirmNewPassword");
            }
        }


        /// <summary>
        /// The login page passes its trimmed username here, so the phone field starts filled; with
        /// null data the field stays empty.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            if (initData == null)
                return;
            PhoneNumber = initData.ToString();
        }

        /// <summary>
        /// Tests the counter before decrementing it. Starting from 60, the first tick shows 59
        /// seconds and the tick at 1 shows 0; the next tick sees 0, leaves the counter at -1, stops
        /// the timer and re-enables sending, so sending is blocked for about 61 ticks.
        /// </summary>
        private void SendCode_OnTimer()
        {
            if (_timerCounter-- > 0)
            {
                SendText = string.Format("重新发送", _timerCounter);
                SendTime = string.Format("{0}秒", _timerCounter);
                return;
            }
            _buttonTimer.Stop();
            IsSendable = true;
            SendText = "重新发送";
            SendTime = "";
        }

        public ICommand BackCommand{
            get => new AwaitCommand(delegate (object obj, TaskCompletionSource<object> tcs){
                // Pops without returned data, so the login page does not reload its saved
                // credentials.
                CoreMethods.PopPageModel(true, true);
                tcs.SetResult(true);
            });
        }

        public ICommand SendCodeCommand{
            get => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs){
                if (!IsSendable)
                {
                    tcs.SetResult(true);
                    return;
                }
                // Trims the bound value itself, so the number stored in _verifiedName later
                // matches what VerifyCodeCommand compares against.
                PhoneNumber = PhoneNumber.Trim();
                if (string.IsNullOrEmpty(PhoneNumber) || !Common.CheckMobilephone(PhoneNumber))
                {
                    await CoreMethods.DisplayAlert("错误", "请输入正确的手机号", "确定");
                    tcs.SetResult(true);
                    return;
                }
                // Asks the server to text a code to the account for the current role; on failure
                // the server's message in result.Data is shown and no countdown starts.
                RequestResult result = await RestService.SendRequest(new System.Collections.Generic.Dictionary<string, string>{
                    {
                        "account",
                        PhoneNumber
                    },
                    {
                        "role",
                        LoginInfo.Role
                    }
                }, "account", "send_msg");
                if (result.Code != RequestResultCode.Success)
                {
                    await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                    tcs.SetResult(true);
                    return;
                }
                await CoreMethods.DisplayAlert("信息", "验证码发送成功", "确定");
                _timerCounter = 60;
                SendText = string.Format("重新发送", _timerCounter);
                SendTime = string.Format("{0}秒", _timerCounter);
                // Starts the countdown and locks the button only after the success alert is
                // dismissed.
                if (_buttonTimer == null)
                    _buttonTimer = new CustomTimer(TimeSpan.FromSeconds(1.0), SendCode_OnTimer);
                _buttonTimer.Start();
                IsSendable = false;
                _verifiedName = PhoneNumber;
                tcs.SetResult(true);
            });
        }

        public ICommand VerifyCodeCommand{
            get => new Command(async delegate (){
                // Uses a plain Command rather than AwaitCommand, so nothing here blocks repeated
                // taps while the check request is in flight.
                if (string.IsNullOrEmpty(_verifiedName))
                {
                    await CoreMethods.DisplayAlert("错误", "未发送验证码", "确定");
                    return;
                }
                // Rejects verification if the phone field was edited after the code was sent,
                // since the code belongs to the earlier number.
                if (_verifiedName != PhoneNumber)
                {
                    await CoreMethods.DisplayAlert("错误", "请使用刚刚输入的手机号码", "确定");
                    return;
                }
                RequestResult result = await RestService.SendRequest(new System.Collections.Generic.Dictionary<string, string>{
                    {
                    "account",
                    PhoneNumber
                },
                    {
                        "code",
                        ValidText
                    }
                }, "account", "check_msg");
                // A successful check only reveals the password inputs; no verification token is
                // kept for the reset call.
                if (result.Code == RequestResultCode.Success)
                    IsModifyVisible = true;
                else
                    await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
            });
        }

        public ICommand ConfirmCommand{
            get => new AwaitCommand(async delegate (object obj, TaskCompletionSource<object> tcs){
                // Both fields are trimmed in place before validation, so the user sees the trimmed
                // values after submitting.
                NewPassword = NewPassword.Trim();
                ConfirmNewPassword = ConfirmNewPassword.Trim();
                if (string.IsNullOrEmpty(NewPassword) || !Common.CheckPasswordFormat(NewPassword))
                {
                    await CoreMethods.DisplayAlert("警告", "新密码格式与长度不正确。", "确定");
                    tcs.SetResult(true);
                    return;
                }
                if (string.IsNullOrEmpty(ConfirmNewPassword) || !Common.CheckPasswordFormat(ConfirmNewPassword))
                {
                    await CoreMethods.DisplayAlert("警告", "确认密码格式与长度不正确。", "确定");
                    tcs.SetResult(true);
                    return;
                }
                // Format is checked for each field separately before comparing, so a mismatch is
                // reported only when both are well formed.
                if (NewPassword == ConfirmNewPassword)
                {
                    RequestResult result = await RestService.SendRequest(new System.Collections.Generic.Dictionary<string, string>{
                        {
                        "role",
                        LoginInfo.Role
                    },
                        {
                            "account",
                            PhoneNumber
                        },
                        {
                            "password",
                            NewPassword
                        }
                    }, "account", "reset_password");
                    if (result.Code == RequestResultCode.Success)
                    {
                        await CoreMethods.DisplayAlert("成功", "密码重置成功，请登录", "确定");
                        // The command completes before the settings are written and the page is
                        // popped.
                        tcs.SetResult(true);
                        // Saves the verified number as the last username and clears any remembered
                        // password, so the login page cannot fill in a stale password.
                        Settings.LastUsername = _verifiedName;
                        Settings.LastPassword = string.Empty;
                        // Passes true as returned data; the login page's ReverseInit treats a bool
                        // as the signal to reload the username and password from Settings.
                        await CoreMethods.PopPageModel(true, true, true);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                        tcs.SetResult(true);
                    }
                }
                else
                {
                    await CoreMethods.DisplayAlert("错误", "两次密码不同，请重新输入", "确定");
                    tcs.SetResult(true);
                }
            });
        }
    }
}
