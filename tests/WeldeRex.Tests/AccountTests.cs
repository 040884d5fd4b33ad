/*
 * Drives the teacher app through scripted command lists such as "tap", "type", "check", "answer"
 * and "show", running against the stub server that each AppSession holds. Each test asserts on the
 * text the app prints back and on the server's in-memory state. To check what persists across
 * restarts, a test starts a second run with Program.Launch and inspects its first screen. The
 * "app" collection makes xUnit run these tests one after another, which matters because one test
 * changes the process-wide WELDEREX_SERVER variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Rg.Plugins.Popup.Services;
using WeldeRex.Shared.Control;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // The account jobs of issue 5: log in, the user agreement, reset a password, register.
    [Collection("app")]
    public class AccountTests
    {
        /// <summary>
        /// The trailing space lets a phone number be appended directly to form the full type
        /// command.
        /// </summary>
        const string Account = @"type 输入您的账号\手机号 ";

        /// <summary>
        /// Single fails the test when no teacher, or more than one, has the phone; ImOnline is read
        /// straight from the stub server's state.
        /// </summary>
        static bool Online(AppSession app, string phone) => app.Server.State.Teachers.Single(t => t.Phone == phone).ImOnline;

        [Fact]
        public void LogInAndAutoLoginFillsThePasswordOnTheNextStart()
        {
            using var app = new AppSession();
            // Tapping "同 意" first accepts the agreement popup, which otherwise stays over the
            // login screen.
            var output = app.Run("tap 同 意", Account + "13800000001", "type 输入您的密码 123456", "check 自动登录", "tap dl1.png");

            Assert.DoesNotContain("alert", output);
            Assert.DoesNotContain("error:", output);
            Assert.True(Online(app, "13800000001"));
            // The saved preferences must not hold the password as plain text.
            Assert.DoesNotContain("123456", File.ReadAllText(Path.Combine(app.Home, "preferences.json")));
            // A fresh launch must restore the phone and a six-dot mask matching the length of
            // "123456". It must also skip the agreement popup, since the first run already
            // accepted it.
            using var next = Program.Launch();
            var screen = next.Execute("show");
            Assert.Contains("NoBorderEntry \"13800000001\"", screen);
            Assert.Contains("NoBorderEntry \"••••••\"", screen);
            Assert.DoesNotContain("popup PopupWebPage", screen);
        }

        [Fact]
        public void LogInChecksTheFieldsAndShowsServerAndNetworkErrors()
        {
            using var app = new AppSession();
            Assert.Contains("alert 提示: 用户名和密码不能为空", app.Run("tap 同 意", "tap dl1.png"));
            // "answer 确定" dismisses the previous alert. The seeded account's password is 123456,
            // so 654321 is rejected by the server.
            Assert.Contains("alert: 密码错误", app.Run("answer 确定", Account + "13800000001", "type 输入您的密码 654321", "tap dl1.png"));

            // Binding port 0 picks a free port. Stopping the listener leaves nothing listening
            // there, so the next login attempt cannot connect, and the app must report this as
            // having no network.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Environment.SetEnvironmentVariable("WELDEREX_SERVER", "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port);
            port.Stop();
            Assert.Contains("alert 提示: 没有网络连接", app.Run("answer 确定", "tap dl1.png"));
        }

        [Fact]
        public void AgreementSwitchesTabsAndStaysUntilAccepted()
        {
            using var app = new AppSession();
            Assert.Contains("url=" + app.Server.Url + "/page/privacy.html title=\"隐私政策\"", app.Run("tap 隐私政策", "show"));
            Assert.Contains("url=" + app.Server.Url + "/page/agreement.html", app.Run("tap 用户服务协议", "show"));
            // Declining must ask for confirmation rather than close the popup at once.
            Assert.Contains("alert 提示: 不同意用户协议内容将无法正常使用本应用，确定退出吗？ [退出] [再想想]", app.Run("tap 不同意"));
            Assert.Contains("popup PopupWebPage", app.Run("answer 再想想", "show"));
            Assert.DoesNotContain("popup PopupWebPage", app.Run("tap 不同意", "answer 退出", "show"));
            // After choosing to exit, the popup closed, but tapping login brings it back, because
            // nothing was accepted.
            Assert.Contains("popup PopupWebPage", app.Run("tap dl1.png", "show"));

            // The empty-field alert shows that, once the agreement is accepted, the popup no
            // longer blocks the login button.
            Assert.Contains("alert 提示: 用户名和密码不能为空", app.Run("tap 同 意"));
            using var next = Program.Launch();
            Assert.DoesNotContain("popup PopupWebPage", next.Execute("show"));
        }

        [Fact]
        public void ResetPasswordThenLogInWithTheNewOne()
        {
            using var app = new AppSession();
            app.Run("tap 同 意", "tap 忘记密码");
            // A five-digit number is refused before any code is requested.
            Assert.Contains("alert 错误: 请输入正确的手机号", app.Run("type 输入您的手机号 12345", "tap 获取验证码"));
            Assert.Contains("alert 信息: 验证码发送成功", app.Run("answer 确定", "type 输入您的手机号 13800000002", "tap 获取验证码"));
            // LastSmsCode reads the code the stub server recorded, so no real SMS is needed.
            var code = app.Server.State.LastSmsCode("13800000002");
            // Choosing 111111 when the real code is 000000, and 000000 otherwise, guarantees a
            // wrong code.
            Assert.Contains("alert 错误: 验证码错误", app.Run("answer 确定", "type 输入验证码 " + (code == "000000" ? "111111" : "000000"), "tap 确认"));
            app.Run("answer 确定", "type 输入验证码 " + code, "tap 确认");
            Assert.Contains("alert 成功: 密码重置成功，请登录",
                app.Run("type 输入您的密码 abc12345", "type 确认您的密码 abc12345", "tap 确认"));

            // After the reset, the login screen comes back with the phone already filled in.
            Assert.Contains("NoBorderEntry \"13800000002\"", app.Run("answer 确定", "show"));
            Assert.DoesNotContain("alert", app.Run("type 输入您的密码 abc12345", "tap dl1.png"));
            Assert.True(Online(app, "13800000002"));
        }

        [Fact]
        public void ExpiredSmsCodeIsRefused()
        {
            using var app = new AppSession();
            // The test relies on a zero SmsLifetime making the code already expired by the time it
            // is entered.
            app.Server.State.SmsLifetime = TimeSpan.Zero;
            app.Run("tap 同 意", "tap 忘记密码", "type 输入您的手机号 13800000002", "tap 获取验证码", "answer 确定");
            var output = app.Run("type 输入验证码 " + app.Server.State.LastSmsCode("13800000002"), "tap 确认");
            Assert.Contains("alert 错误: 验证码已过期，请重新获取", output);
        }

        [Fact]
        public void RegisterNeedsTheAgreementThenTheNewAccountLogsIn()
        {
            using var app = new AppSession();
            app.Run("tap 同 意", "tap zc1.png", "type 登录用的手机号 13900000009");
            // Without the agreement checkbox ticked, requesting a registration code is refused.
            Assert.Contains("alert 提示: 需要阅读并同意《用户服务协议》相关条款后才能注册", app.Run("tap 获取验证码"));
            app.Run("answer 确定", "check 已阅读并同意《用户服务协议》和《隐私政策》", "tap 获取验证码");
            app.Run("type 输入验证码 " + app.Server.State.LastSmsCode("13900000009"), "tap 确认",
                "type 输入您的姓名 王老师", "type 输入您的密码 abc123", "type 确认您的密码 abc123");
            Assert.Contains("alert 成功: 注册成功，请登录", app.Run("tap 注册"));

            // The new account's phone is prefilled on the login screen, and that account must then
            // log in and appear online.
            Assert.Contains("NoBorderEntry \"13900000009\"", app.Run("answer 确定", "show"));
            Assert.DoesNotContain("alert", app.Run("type 输入您的密码 abc123", "tap dl1.png"));
            Assert.True(Online(app, "13900000009"));
        }
    }
}
