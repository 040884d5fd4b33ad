/*
 * Opens a class page as a logged-in teacher and drives its list, swipe buttons, radial menu and
 * popups through command strings. Each test checks both the text dump and the state of StubServer:
 * the students of a class, its name and course, the pending requests and the hints. OpenClass logs
 * in and taps into the class. InOrder checks that parts of the dump come in the given order. Some
 * tests reach into view models through the navigation stack of Application.Current, and the last
 * test builds DeleteClassConfirmViewModel directly for each TopicType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldeRex.Server;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 8: managing a class on TheClassPage: students, the delete/upgrade requests, renaming, handing it over.
    [Collection("app")]
    public class ClassPageTests
    {
        /// <summary>
        /// The texts of the two buttons a swipe reveals; tests search for them and tap them as they
        /// stand.
        /// </summary>
        internal const string Delete = "\uE74D", Ring = "\uEA8F";

        // 李晓燕 on the page of 三年级一班 (class 101: 刘小雨 56 points, 陈子涵 42).
        internal static AppSession OpenClass(Action<ServerState> before = null)
        {
            // before runs against the fresh server state, before the login commands are sent.
            var app = AppSession.LogIn("13800000002", before);
            app.Run("tap 三年级一班");
            return app;
        }

        internal static void InOrder(string screen, params string[] parts)
        {
            // at moves past the end of each match, so a repeated part has to occur again later:
            // for the parts "A","A", the screen "AxA" matches at 0 and then at 2, but "Ax" fails
            // on the second part.
            var at = 0;
            foreach (var part in parts)
            {
                // An ordinal search compares exact characters, which the Chinese texts need.
                var i = screen.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(i >= 0, $"\"{part}\" not found in order in:\n{screen}");
                at = i + part.Length;
            }
        }

        /// <summary>
        /// Counts pending requests of every class, not only class 101; the first server state
        /// already holds one, as the delete test shows.
        /// </summary>
        static int Pending(AppSession app) => app.Server.State.Requests.Count(r => r.Status == RequestStatus.Pending);

        [Fact]
        public void ClassPageShowsHeaderCardsAndAddTileAndOpensStudentAndAddPopup()
        {
            using var app = OpenClass();
            var screen = app.Run("show");

            // The header, the student count, each row with its points, the add tile and finally
            // the menu must come in this order.
            InOrder(screen, "page TheClassPage", "Label \"一中教务组\"", "Label \"三年级一班\"", "Label \"Sailing-1\"", "Label \"2\"", "Label \"名学生\"",
                "SfListView [listView]", "Label \"刘小雨\"", "Label \"56\"", "Label \"可叮\"", "Label \"陈子涵\"", "Label \"42\"", "CachedImage addStudent.png",
                "SfRadialMenu [_menu]");
            Assert.DoesNotContain("error:", screen);

            // The add tile is not a student row, so a swipe on it is refused.
            Assert.Contains("not swiped: addStudent.png", app.Run("swipe addStudent.png"));
            Assert.Contains("page StudentSailingPage", app.Run("tap 刘小雨", "show"));
            Assert.Contains("page TheClassPage", app.Run("tap t_fanhuihei.png", "show"));
            Assert.Contains("popup AddStudentPage", app.Run("tap addStudent.png", "show"));
        }

        [Fact]
        public void SwipeDeleteRemovesTheStudentUpdatesTheCountAndTheShelf()
        {
            using var app = OpenClass();
            List<string> ids = null;
            // UserUpdated gives the class and the student ids left after a change; they are
            // captured to check what the shelf receives.
            GlobalData.Current.UserUpdated += (classId, students) => ids = students.ToList();

            // A swipe reveals the two buttons, each in its own AnimateGridButton, between the
            // swiped row and the next one.
            InOrder(app.Run("swipe 刘小雨", "show"), "Label \"刘小雨\"", "AnimateGridButton {AnimatableButtonEffect: touch}", Ring, "AnimateGridButton {AnimatableButtonEffect: touch}", Delete, "Label \"陈子涵\"");
            Assert.Contains("alert 提示: 您确定要从班级中移除该同学？删除后再次加入班级需要重新开卡 [确定] [取消]", app.Run("tap " + Delete));
            Assert.Contains("Label \"刘小雨\"", app.Run("answer 取消", "show"));

            // Confirming the removal takes the student off the page, the count, the server class
            // and the event list.
            var screen = app.Run("swipe 刘小雨", "tap " + Delete, "answer 确定", "show");
            Assert.DoesNotContain("刘小雨", screen);
            InOrder(screen, "Label \"1\"", "Label \"名学生\"", "Label \"陈子涵\"");
            // The server keeps student ids as ints, while the event carries them as strings.
            Assert.Equal(new[] { 2002 }, app.Server.State.Class(101).Students);
            Assert.Equal(new[] { "2002" }, ids);

            // Back on the shelf, the class label and its student count reflect the removal.
            InOrder(app.Run("tap t_fanhui.png", "show"), "page ClassShowPage", "Label [ClassLabel] \"三年级一班\"", "Label \"1名学生\"");
        }

        [Fact]
        public void RingingAParentTakesTheHintAwayUntilTomorrow()
        {
            using var app = OpenClass();
            var screen = app.Run("swipe 陈子涵", "tap " + Ring, "show");

            Assert.DoesNotContain("alert", screen);
            InOrder(screen, "Label \"刘小雨\"", "Label \"可叮\"", "Label \"陈子涵\"", "Label \"42\"", "CachedImage addStudent.png");
            // Splitting on the hint text and skipping the first part leaves one part per
            // occurrence, so exactly one hint remains on the page.
            Assert.Single(screen.Split("可叮").Skip(1));
            Assert.True(app.Server.State.Class(101).Hinted.ContainsKey(2002));
            screen = app.Run("swipe 陈子涵", "show");
            // Swiping the rung student again shows the delete button but no ring button, because
            // the hint is gone.
            Assert.Contains(Delete, screen);
            Assert.DoesNotContain(Ring, screen);

            // Two taps before the first one's work runs send one reminder.
            var vm = (TheClassPageViewModel)Application.Current.MainPage.Navigation.NavigationStack.Last().BindingContext;
            var student = vm.StudentList.Single(s => s.Id == "2001");
            // Both calls run in one UI-thread action, so the second starts before the first one's
            // work has run; the test expects no alert and one recorded hint.
            app.Device.Run(() => { vm.RingCommand.Execute(student); vm.RingCommand.Execute(student); });
            Assert.DoesNotContain("alert", app.Run("show"));
            Assert.True(app.Server.State.Class(101).Hinted.ContainsKey(2001));
        }

        [Fact]
        public void DeletingTheClassAsksTheDean()
        {
            using var app = OpenClass();
            var screen = app.Run("tap _menu", "tap 删", "show");
            InOrder(screen, "popup DeleteClassConfirm", "Label \"删除班级后学生再次进班需要重新开卡，继续删除吗? \"", "Label \"取消\"", "Label \"确认\"");
            Assert.DoesNotContain("popup", app.Run("tap 取消", "show"));
            // Cancelling sends nothing: the count stays at the one request the server already
            // held.
            Assert.Equal(1, Pending(app));

            Assert.Contains("alert 提示: 班级删除申请提交成功，等待教务长处理 [确定]", app.Run("tap _menu", "tap 删", "tap 确认"));
            // Confirming adds exactly one pending request.
            Assert.Equal(2, Pending(app));
            Assert.Contains(app.Server.State.Requests, r => r.ClassId == 101 && r.OpCode == 3 && r.Status == RequestStatus.Pending);
            Assert.Contains("page TheClassPage", app.Run("answer 确定", "show"));
            // A second delete request for the same class is refused while one is still pending.
            Assert.Contains("alert 错误: 该班级已有申请正在等待教务长处理 [确定]", app.Run("tap _menu", "tap 删", "tap 确认"));
        }

        [Fact]
        public void UpgradingTheClassGoesBackToTheShelfWithTheClassSelected()
        {
            using var app = OpenClass();
            Assert.Contains("Label \"是否确认升级该班级? \"", app.Run("tap _menu", "tap 升", "show"));
            Assert.Contains("alert 提示: 班级升级成功 [确定]", app.Run("tap 确认"));

            Assert.Contains("page ClassShowPage", app.Run("answer 确定", "show"));
            // The upgrade moves the class to course 2 on the server.
            Assert.Equal(2, app.Server.State.Class(101).CourseId);
            // After the upgrade only the shelf is left on the navigation stack, and its Pos points
            // at the upgraded class.
            var shelf = (ClassShowPageViewModel)Application.Current.MainPage.Navigation.NavigationStack[0].BindingContext;
            Assert.Equal(101, shelf.ClassList[shelf.Pos].Id);
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
        }

        [Fact]
        public void RenamingChecksTheNameAndShowsItOnThePageAndTheShelf()
        {
            using var app = OpenClass();
            Assert.Contains("NoBorderEntry [NameEntry] \"三年级一班\"", app.Run("tap _menu", "tap 名", "show"));
            // The text after "NameEntry " is what gets typed, here nothing, so saving shows the
            // empty-name error.
            Assert.Contains("alert 错误: 名称不能为空 [确定]", app.Run("type NameEntry ", "tap baocun.png"));

            // The new name is typed with a space before and after it; the page and the server both
            // end up with "一班新名", without those spaces.
            Assert.Contains("alert 提示: 修改班级名成功 [确定]", app.Run("answer 确定", "type NameEntry  一班新名 ", "tap baocun.png"));
            var screen = app.Run("answer 确定", "show");
            Assert.DoesNotContain("popup", screen);
            // The page header shows the new name before the course label.
            InOrder(screen, "Grid [_menuContainer]", "Label \"一班新名\"", "Label \"Sailing-1\"");
            Assert.Equal("一班新名", app.Server.State.Class(101).Name);
            Assert.Contains("Label [ClassLabel] \"一班新名\"", app.Run("tap t_fanhui.png", "show"));
        }

        [Fact]
        public void HandingOverNeedsATappedTeacherAndAsksTheDean()
        {
            using var app = OpenClass();
            var screen = app.Run("tap _menu", "tap 转", "show");
            InOrder(screen, "popup TransferClass", "Label \"转让班级\"", "Label \"张明华\"", "Label \"陈静\"", "Label \"确认转让\"");
            // Only the dump after the popup line is searched: the logged-in teacher's name is not
            // offered as a target.
            Assert.DoesNotContain("李晓燕", screen.Substring(screen.IndexOf("popup TransferClass", StringComparison.Ordinal)));

            Assert.Contains("alert 提示: 请选择要转让的老师 [确定]", app.Run("tap 确认转让"));
            // Tapping the same teacher twice deselects them, so confirming still asks for a
            // choice.
            Assert.Contains("alert 提示: 请选择要转让的老师 [确定]", app.Run("answer 确定", "tap 陈静", "tap 陈静", "tap 确认转让"));
            // A second tapped teacher replaces the first, and the confirmation names the last one
            // tapped.
            Assert.Contains("alert 提示: 确认要将本班级转让给陈静老师吗？ [确定] [取消]", app.Run("answer 确定", "tap 张明华", "tap 陈静", "tap 确认转让"));
            Assert.Contains("alert 提示: 班级转让申请提交成功，等待教务长处理 [确定]", app.Run("answer 确定"));

            Assert.DoesNotContain("popup", app.Run("answer 确定", "show"));
            // The request carries the chosen teacher's id, 1004, and stays pending.
            Assert.Contains(app.Server.State.Requests, r => r.ClassId == 101 && r.OpCode == 2 && r.ToId == 1004 && r.Status == RequestStatus.Pending);
        }

        [Fact]
        public void ConfirmationDialogTextsFollowTheTopicType()
        {
            // For each TopicType: the content text, the confirm text and the back image name.
            var expected = new Dictionary<TopicType, (string, string, string)>
            {
                [TopicType.DeleteTopic] = ("删除班级后学生再次进班需要重新开卡，继续删除吗? ", "确认", "editSchoolNameBack.png"),
                [TopicType.DoHomeworkTopic] = ("做完单元习题才能布置作业，现在需要做习题吗? ", "做题", "back0.png"),
                [TopicType.UpdateResourceTopic] = ("请先更新本单元，才能正常使用哦! ", "更新", "back0.png"),
                [TopicType.UpdateTopic] = ("是否确认升级该班级? ", "确认", "editSchoolNameBack.png"),
            };
            foreach (var (type, texts) in expected)
            {
                var vm = new DeleteClassConfirmViewModel();
                // Init takes the enum value as an int.
                vm.Init((int)type);
                Assert.Equal(texts, (vm.ContentText, vm.ConfirmText, vm.BackName));
            }
        }
    }
}
