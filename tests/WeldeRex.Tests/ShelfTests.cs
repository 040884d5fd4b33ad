/*
 * Drives a logged-in app session through text commands ("show", "tap", "type", "select", "answer")
 * and checks both the printed screen and the fake server's state for the class shelf. Each test
 * logs in by phone number through AppSession.LogIn, sometimes editing server state first through
 * its callback, and disposes the session when it ends. Shelf reads the root page's view model so a
 * test can check which class is selected, and At turns screen text into positions so tests can
 * assert the order of cards.
 */
using System.Linq;
using WeldeRex.Shared.Model;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 6: the class shelf after login, and creating a class.
    [Collection("app")]
    public class ShelfTests
    {
        /// <summary>
        /// Casts the BindingContext of the first page on the main navigation stack, so it only
        /// works while the shelf is that root page, as it is right after login.
        /// </summary>
        internal static ClassShowPageViewModel Shelf() =>
            (ClassShowPageViewModel)Application.Current.MainPage.Navigation.NavigationStack[0].BindingContext;

        /// <summary>
        /// Returns the ordinal index of the first match, or -1 when the text is absent; a missing
        /// card would therefore compare as coming first.
        /// </summary>
        static int At(string screen, string text) => screen.IndexOf(text, System.StringComparison.Ordinal);

        [Fact]
        public void DeanShelfShowsHeaderBadgeAndCardsAndOpensInfoAndClass()
        {
            using var app = AppSession.LogIn("13800000001");
            var screen = app.Run("show");

            Assert.Contains("page ClassShowPage", screen);
            Assert.Contains("Label \"张明华\"", screen);
            Assert.Contains("Label \"教务长\"", screen);
            Assert.Contains("jiaowuguanli.png (tap)", screen);
            Assert.Contains("CircleBadge", screen);
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);
            Assert.Equal(RoleType.JiaoWuTeacher, LoginInfo.RoleType);
            Assert.Equal("3", LoginInfo.Role); // a new login (LoginInfo.Update) sends the dean's role
            Assert.Contains("Label \"一中教务组\"", screen);
            Assert.Contains("Label [ClassLabel] \"五年级一班\" (tap)", screen);
            Assert.Contains("Label \"0名学生\"", screen);
            Assert.DoesNotContain("error:", screen);

            // These runs depend on each other: the header image opens the info popup, winClose.png
            // closes it again, and only then does the class label navigate to the class page.
            Assert.Contains("popup UserInformationsPage", app.Run("tap _headImgae", "show"));
            Assert.DoesNotContain("popup", app.Run("tap winClose.png", "show"));
            Assert.Contains("page TheClassPage", app.Run("tap 五年级一班", "show"));
        }

        [Fact]
        public void TeacherWithoutClassesOrTeamSeesTheHint()
        {
            using (var app = AppSession.LogIn("13800000004"))
            {
                var screen = app.Run("show");
                Assert.Contains("Label \"目前还没有班级哦~\" (tap)", screen);
                Assert.Contains("Label \"老师\"", screen);
                Assert.Contains("jiaowuguanli.png (tap)", screen); // a teacher with a dean: the chat with the dean (issue 11)
            }
            // The callback removes every class whose TeacherId is 1003 before the app loads, so
            // this account shows the hint instead of class cards.
            using (var app = AppSession.LogIn("13800000003", s => s.Classes.RemoveAll(c => c.TeacherId == 1003)))
                Assert.Contains("Label \"目前还没加入教务群哟~\" (tap)", app.Run("show"));
        }

        [Fact]
        public void ShelfOrderIsRankingThenIdReversed()
        {
            using (var app = AppSession.LogIn("13800000002"))
            {
                var screen = app.Run("show");
                // With the default data, 三年级二班 is printed ahead of 三年级一班.
                Assert.True(At(screen, "三年级二班") < At(screen, "三年级一班"));
            }
            // Raising student 2003's points to 500 before login reverses that order, so points
            // feed the ranking that sorts the shelf.
            using (var app = AppSession.LogIn("13800000002", s => s.Student(2003).Points = 500))
            {
                var screen = app.Run("show");
                Assert.True(At(screen, "三年级一班") < At(screen, "三年级二班"));
            }
        }

        [Fact]
        public void CreateClassReloadsTheShelfWithTheNewClassSelected()
        {
            using var app = AppSession.LogIn("13800000002");
            Assert.Contains("popup TeacherCreateClass", app.Run("tap ding_tianjia.png", "show"));
            // The class name is typed into the entry found by its placeholder, and the two pickers
            // choose course "Sailing" and level 3; the confirm text below joins them as
            // "Sailing-3".
            Assert.Contains("SfPicker [_sfp2] selected=\"3\"", app.Run("type 请输入班级名称  三年级三班 ", "select _sfp1 Sailing", "select _sfp2 3", "show"));
            var confirm = app.Run("tap baocun.png");
            Assert.Contains("alert: 确定要创建课程为【Sailing-3】的班级【三年级三班】吗？ [确定] [取消]", confirm);

            // Confirming creates the class, closes the popup and reloads the shelf, which now
            // places the new class ahead of 三年级二班.
            var screen = app.Run("answer 确定", "show");
            Assert.DoesNotContain("popup", screen);
            Assert.True(At(screen, "三年级三班") < At(screen, "三年级二班"));
            var created = app.Server.State.Classes.Single(c => c.Name == "三年级三班");
            // The new class takes course 3 from the pickers and teacher 1002, the id of the
            // account logged in with 13800000002.
            Assert.Equal((3, 1002), (created.CourseId, created.TeacherId));
            // Pos indexes ClassList, so after the reload the selected card must be the class that
            // was just created.
            Assert.Equal(created.Id, Shelf().ClassList[Shelf().Pos].Id);
        }

        [Fact]
        public void ClassNameIsCheckedBeforeAsking()
        {
            using var app = AppSession.LogIn("13800000002");
            app.Run("tap ding_tianjia.png");
            // An empty name is rejected before any confirm dialog is shown.
            Assert.Contains("alert 错误: 名称不能为空", app.Run("type 请输入班级名称", "tap baocun.png"));
            // Eleven characters are rejected and ten pass, so the limit is ten characters; with
            // the pickers left untouched the course reads Sailing-1.
            Assert.Contains("alert 错误: 名称不能超过10个字", app.Run("answer 确定", "type 请输入班级名称 一二三四五六七八九十一", "tap baocun.png"));
            Assert.Contains("确定要创建课程为【Sailing-1】的班级【一二三四五六七八九十】吗？", app.Run("answer 确定", "type 请输入班级名称 一二三四五六七八九十", "tap baocun.png"));
            app.Run("answer 取消");
            // Answering 取消 on the confirm leaves no such class on the server.
            Assert.DoesNotContain(app.Server.State.Classes, c => c.Name == "一二三四五六七八九十");
        }
    }
}
