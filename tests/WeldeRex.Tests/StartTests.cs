/*
 * Checks a first start with no saved login: a new AppSession shows the login page, with its
 * account and password placeholders, forgot-password and auto-login labels and version label,
 * underneath the user agreement popup.
 */
using Android.App;
using Xunit;

namespace WeldeRex.Tests
{
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsLoginUnderTheAgreementPopup()
        {
            using var app = new AppSession();
            var screen = app.Run("show");
            // The expected text is the installed package's VersionName, read from the Android
            // package manager, so the _ver label has to show that value prefixed with "v".
            var version = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

            Assert.Contains("page Login", screen);
            Assert.Contains("placeholder=\"输入您的账号\\手机号\"", screen);
            Assert.Contains("placeholder=\"输入您的密码\"", screen);
            Assert.Contains("Label \"忘记密码\" (tap)", screen);
            Assert.Contains("Label \"自动登录\"", screen);
            Assert.Contains($"Label [_ver] \"v{version}\"", screen);
            Assert.Contains("popup PopupWebPage", screen);
            Assert.Contains("\"用户服务协议\"", screen);
            Assert.DoesNotContain("error:", screen);
        }
    }
}
