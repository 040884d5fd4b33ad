/*
 * Covers the personal information popup (QR code, nickname, password, avatar, logout, account
 * deletion, switching apps) and the settings popup opened from a class menu. OpenInfo logs in and
 * taps the header image, and OpenSettings opens a class, its menu and the settings entry; both
 * return undisposed sessions. Png writes an image file into the session's home folder for "photo"
 * commands to supply, and Me looks up the teacher record on the fake server by phone, so tests can
 * check that changes were stored there.
 */
using System;
using System.IO;
using System.Linq;
using WeldeRex.Server;
using WeldeRex.Shared.Service;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 7: my information, switching to the other app, settings.
    [Collection("app")]
    public class UserInfoTests
    {
        static AppSession OpenInfo(string phone = "13800000002")
        {
            var app = AppSession.LogIn(phone);
            app.Run("tap _headImgae");
            return app;
        }

        static string Png(AppSession app)
        {
            // Writes fixed PNG bytes from base64 to face.png under app.Home; tests queue this path
            // with "photo" and later compare uploaded bytes against the file.
            var path = Path.Combine(app.Home, "face.png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            return path;
        }

        /// <summary>
        /// FindTeacher returns null once the account has been deleted, which the deletion test
        /// relies on.
        /// </summary>
        static Server.Teacher Me(AppSession app, string phone = "13800000002") => app.Server.State.FindTeacher(phone);

        [Fact]
        public void QrCodeHoldsTheAccount()
        {
            using var app = OpenInfo();
            var screen = app.Run("show");
            Assert.Contains("popup UserInformationsPage", screen);
            // The QR code encodes the account's phone number.
            Assert.Contains("ZXingBarcodeImageView qr=\"13800000002\"", screen);
            Assert.Contains("Label \"个人信息\"", screen);
        }

        [Fact]
        public void NickNameChangesOnThePopupAndTheShelf()
        {
            using var app = OpenInfo();
            Assert.Contains("Label \"修改昵称\"", app.Run("tap 修改昵称", "show"));
            Assert.Contains("alert 错误: 名称不能为空", app.Run("type 昵称", "tap 确定"));
            var screen = app.Run("answer 确定", "type 昵称 小燕老师", "tap 确定", "show");
            Assert.Contains("Label \"小燕老师\"", screen);
            Assert.Contains("Label \"个人信息\"", screen);
            // Saving the nickname updates both Name and ImName on the server.
            Assert.Equal(("小燕老师", "小燕老师"), (Me(app).Name, Me(app).ImName));
            // After the popup closes, the shelf header shows the new name.
            Assert.Contains("Label \"小燕老师\"", app.Run("tap winClose.png", "show"));
        }

        [Fact]
        public void PasswordChecksThenOnlyTheNewPasswordLogsIn()
        {
            using var app = OpenInfo();
            app.Run("tap 修改密码");
            // Each attempt ends by answering 确定 to dismiss its alert, so the form stays open for
            // the next call.
            string Change(string old, string @new, string confirm) =>
                app.Run($"type 旧密码 {old}", $"type 新密码 {@new}", $"type 确认密码 {confirm}", "tap 确定", "answer 确定");
            // Checks run in this order: old, new and confirm password format, then mismatch, then
            // new equal to old, then the server's check of the old password.
            Assert.Contains("alert 错误: 旧密码格式与长度不正确。", Change("12", "abc12345", "abc12345"));
            Assert.Contains("alert 错误: 新密码格式与长度不正确。", Change("123456", "ab", "abc12345"));
            Assert.Contains("alert 错误: 确认密码格式与长度不正确。", Change("123456", "abc12345", "ab"));
            Assert.Contains("alert 错误: 两次密码不同，请重新输入", Change("123456", "abc12345", "abc123456"));
            Assert.Contains("alert 错误: 新密码与旧密码不能相同。", Change("123456", "123456", "123456"));
            // 654321 is well formed but wrong, so only the server rejects it.
            Assert.Contains("alert 错误: 原密码错误", Change("654321", "abc12345", "abc12345"));
            Assert.Contains("alert 成功: 密码修改成功", Change("123456", "abc12345", "abc12345"));
            // The server stores the MD5 of the new password.
            Assert.Equal(ServerState.Md5("abc12345"), Me(app).PasswordMd5);

            app.Run("tap 退出登录", "answer 确定");
            // After logging out, the old password fails and only the new one logs in.
            Assert.Contains("alert: 密码错误", app.Run(@"type 输入您的账号\手机号 13800000002", "type 输入您的密码 123456", "tap dl1.png"));
            Assert.Contains("page ClassShowPage", app.Run("answer 确定", "type 输入您的密码 abc12345", "tap dl1.png", "show"));
        }

        [Fact]
        public void AvatarFromCameraOrAlbumBecomesTheUploadedFile()
        {
            using var app = OpenInfo();
            var png = Png(app);
            // "photo" queues the file as the next camera or album result; tapping the avatar first
            // asks for the source.
            Assert.Contains("action sheet: [拍照] [从相册选择] [取消]", app.Run("photo " + png, "tap ding_head.png"));
            app.Run("answer 拍照");
            var url = Me(app).HeadUrl;
            // The uploaded avatar is served under /files/ with a name that starts with avatar and
            // the teacher id 1002.
            Assert.StartsWith(app.Server.Url + "/files/avatar1002_", url);
            Assert.Contains(url, app.Run("show"));

            // The current avatar is tapped by its file name; the album upload gets a new URL, and
            // both files stay on the server.
            app.Run("photo " + png, "tap " + Path.GetFileName(url), "answer 从相册选择");
            Assert.NotEqual(url, Me(app).HeadUrl);
            Assert.Equal(2, app.Server.State.Files.Keys.Count(k => k.StartsWith("avatar1002_")));
        }

        [Fact]
        public void LogOutGoesBackToLogin()
        {
            using var app = OpenInfo();
            Assert.Contains("alert 提示: 确定要退出登录吗？ [确定] [取消]", app.Run("tap 退出登录"));
            var screen = app.Run("answer 确定", "show");
            Assert.Contains("page Login", screen);
            Assert.DoesNotContain("popup", screen);
            // Logging out marks the user offline for chat and removes every server session.
            Assert.False(Me(app).ImOnline);
            Assert.Empty(app.Server.State.Sessions);
        }

        [Fact]
        public void DeletedAccountCanNoLongerLogIn()
        {
            using var app = OpenInfo("13800000004");
            Assert.Contains("alert 提示: 账号注销后，此账号的关联信息都将被清除且无法恢复，确定注销吗？ [注销] [再想想]", app.Run("tap 注销"));
            // 再想想 cancels and leaves the info popup open.
            Assert.Contains("popup UserInformationsPage", app.Run("answer 再想想", "show"));
            Assert.Contains("page Login", app.Run("tap 注销", "answer 注销", "show"));
            // Deleting removes the teacher record, so a later login reports that the account does
            // not exist.
            Assert.Null(Me(app, "13800000004"));
            Assert.Contains("alert: 该账号不存在", app.Run(@"type 输入您的账号\手机号 13800000004", "type 输入您的密码 123456", "tap dl1.png"));
        }

        [Fact]
        public void SwitchAppLaunchesTheInstalledApp()
        {
            using var app = OpenInfo();
            Assert.Contains("popup SwitchAppPage", app.Run("tap 切换", "show"));
            // Launching fails with an alert until the target package is installed.
            Assert.Contains("alert: 启动“口袋家教老师”失败，请确定已经正确安装该APP", app.Run("tap 确认"));
            // "install" registers the package; the launch then passes ext_param made of this app's
            // package id, the phone and the newest token the server has issued.
            var output = app.Run("answer 确定", "install com.only.reot.teacher", "tap 确认");
            var token = app.Server.State.LaunchTokens.Keys.Last();
            Assert.Contains("started com.only.reot.teacher ext_param=com.only.welderex.teacher_13800000002_" + token, output);
            Assert.DoesNotContain("SwitchAppPage", app.Run("show"));
        }
            static AppSession OpenSettings(string phone = "13800000002")
        {
            // Like OpenInfo, the session is returned for the caller to dispose.
            var app = AppSession.LogIn(phone);
            app.Run("tap 三年级一班", "tap _menu", "tap 设");
            return app;
        }

        [Fact]
        public void SettingSwitchesPersistAcrossStarts()
        {
            using var app = OpenSettings();
            var screen = app.Run("show");
            Assert.Contains("popup SettingPage", screen);
            Assert.Contains("Switch [_soundSwitch] on", screen);
            // Turning all three switches off and closing the popup is enough for the push setting
            // to reach the server.
            app.Run("check _soundSwitch", "check _pushSwitch", "check _wifiSwitch", "tap winClose.png");
            Assert.False(Me(app).Push);

            // A second launch talks to the same server; Execute runs one command and returns its
            // output, and the settings it shows come from the first session's saved choices.
            using var next = Program.Launch();
            screen = string.Join("\n", new[] { @"type 输入您的账号\手机号 13800000002", "type 输入您的密码 123456", "tap dl1.png",
                "tap 三年级一班", "tap _menu", "tap 设", "show" }.Select(next.Execute));
            Assert.Contains("Switch [_soundSwitch] off", screen);
            Assert.Contains("Switch [_pushSwitch] off", screen);
            Assert.Contains("Switch [_wifiSwitch] off", screen);
            next.Execute("check _pushSwitch");
            // Turning push on again in the second session updates the same server record.
            Assert.True(Me(app).Push);
        }

        [Fact]
        public void ContactUsSendsTheFeedbackWithItsPhoto()
        {
            using var app = OpenSettings();
            var png = Png(app);
            Assert.Contains("Label \"联系我们\"", app.Run("tap 联系我们", "show"));
            Assert.Contains("alert 提示: 反馈意见不能为空", app.Run("tap 确认并发送"));
            // Empty feedback and 301 characters are rejected, so the limit is 300.
            Assert.Contains("alert 提示: 反馈意见超出长度，最多300字", app.Run("answer 确定", "type _tablecontent " + new string('字', 301), "tap 确认并发送"));
            app.Run("answer 确定", "type 电话 13800000002", "type _tablecontent 作业太多了", "photo " + png, "tap 上传...", "answer 从相册选择");
            // Deleting the album photo removes the preview, so only the camera photo taken next is
            // sent.
            Assert.DoesNotContain("_perviewImage", app.Run("tap _deleteImage", "show"));
            app.Run("photo " + png, "tap 上传...", "answer 拍照");
            Assert.Contains("CachedImage [_perviewImage] StreamImageSource", app.Run("show"));
            var output = app.Run("tap 确认并发送");
            Assert.Contains("alert 提示: 反馈成功", output);
            var feedback = app.Server.State.Feedbacks.Single();
            // The fake server records the feedback fields as strings, with user_id 1002.
            Assert.Equal(("作业太多了", "13800000002", "1002"), (feedback["remarks"], feedback["mobile"], feedback["user_id"]));
            // file1 holds a URL whose last path segment is the server file key, and its bytes
            // match the written PNG; with one photo there is no file2.
            Assert.Equal(File.ReadAllBytes(png), app.Server.State.Files[feedback["file1"].Split('/').Last()].Bytes);
            Assert.False(feedback.ContainsKey("file2"));
            // Dismissing the success alert returns to the settings view.
            Assert.Contains("Label \"系统设置\"", app.Run("answer 确定", "show"));
        }

        [Fact]
        public void ClearCacheConfirmsThenReportsDone()
        {
            using var app = OpenSettings();
            Assert.Contains("alert 提示: 确定要删除所有已经下载的题目资源及缓存数据吗？ [确定] [取消]", app.Run("tap 清理缓存"));
            // Only after confirmation does the clear run and report completion.
            Assert.Contains("alert: 清除缓存完成", app.Run("answer 确定"));
        }

        [Fact]
        public void ScoreRulesShowTheRuleFrame()
        {
            using var app = OpenSettings();
            var screen = app.Run("tap 积分规则", "show");
            Assert.Contains("Label \"积分规则\"", screen);
            // The rules frame replaces the settings content, so the sound setting label is gone;
            // winClose.png then closes the popup.
            Assert.DoesNotContain("音效", screen);
            Assert.DoesNotContain("popup SettingPage", app.Run("tap winClose.png", "show"));
        }
    }
}
