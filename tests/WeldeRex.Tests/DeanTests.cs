/*
 * Drives the teacher app through a scripted AppSession to check the dean's team-management screens
 * against the test server. Each test logs in through Overview and sends text commands through Run
 * (tap, type, swipe, answer, show, wait). It then asserts on the printed screen dump, on
 * ServerState, on the local message database or on the GlobalData badge counters. Order on screen
 * is checked by comparing text offsets with At. Popup labels are reached by walking the logical
 * tree from the top of the popup stack. The "app" collection makes xUnit run these tests one at a
 * time with the other members of that collection, because they share static state such as
 * GlobalData, DbHelper.DB and PopupNavigation.
 */
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Services;
using WeldeRex.Server;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xunit;

namespace WeldeRex.Tests
{
    // Issue 10: the dean's overview, class view, moving a student, the team, the teachers and the 教务信息 messages.
    [Collection("app")]
    public class DeanTests
    {
        /// <summary>
        /// Commands that tap the swipe-revealed action buttons by their glyph text: Transfer is
        /// used on a student row and Delete on a teacher row.
        /// </summary>
        const string Transfer = "tap \uE748", Delete = "tap \uE74D";

        // Logs the dean in and opens the overview from the shelf's 教务 button.
        static AppSession Overview(System.Action<ServerState> before = null)
        {
            // The optional before callback goes on to LogIn, so a test can change ServerState
            // before the dean's session starts, as the delete-request test does.
            var app = AppSession.LogIn("13800000001", before);
            app.Run("tap jiaowuguanli.png");
            return app;
        }

        /// <summary>
        /// Ordinal offset of the text in the dump. Order checks compare two offsets, but an absent
        /// text gives -1, which counts as earlier than any present one.
        /// </summary>
        static int At(string screen, string text) => screen.IndexOf(text, System.StringComparison.Ordinal);

        /// <summary>
        /// Pre-order, depth-first walk that recurses through LogicalChildren, so nested layouts
        /// inside a popup are searched too.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        /// <summary>
        /// Looks only in the top-most popup and needs an exact Text match; First throws when no
        /// label matches, so a missing title fails the test instead of returning null.
        /// </summary>
        static Label Title(string text) => All(PopupNavigation.Instance.PopupStack.Last()).OfType<Label>().First(l => l.Text == text);

        [Fact]
        public void OverviewShowsTheTeamAndEachTeachersClasses()
        {
            using var app = Overview();
            var screen = app.Run("show");

            Assert.Contains("page ClassesListPage", screen);
            Assert.Contains("Label \"一中教务组\"", screen);
            Assert.Contains("Label \"(教务长)张明华\"", screen);
            // Offsets show that the dean's header comes before its class, and that class comes
            // before the next teacher's header, so classes are grouped under their own teacher.
            Assert.True(At(screen, "(教务长)张明华") < At(screen, "五年级一班") && At(screen, "五年级一班") < At(screen, "李晓燕"));
            Assert.True(At(screen, "三年级一班") < At(screen, "三年级二班") && At(screen, "三年级二班") < At(screen, "陈静"));
            Assert.Contains("Label \"该老师没有班级\"", screen);
            // Splitting on the student-count caption gives one more piece than there are captions,
            // so three class rows give four pieces, minus one is 3.
            Assert.Equal(3, screen.Split("名学生").Length - 1);
            // A teacher who is not yet in the team must not appear;
            // AddATeacherBySearchingTheirPhone adds that same teacher later.
            Assert.DoesNotContain("王建国", screen);
            Assert.DoesNotContain("error:", screen);
        }

        [Fact]
        public void GroupsExpandAndCollapse()
        {
            using var app = Overview();
            // Tapping a teacher header toggles only that group: its classes disappear and the
            // expand icon shows, while the dean's group stays open.
            var collapsed = app.Run("tap 李晓燕", "show");
            Assert.DoesNotContain("三年级一班", collapsed);
            Assert.Contains("btnListShow.png", collapsed);
            Assert.Contains("五年级一班", collapsed);

            var expanded = app.Run("tap 李晓燕", "show");
            Assert.Contains("三年级一班", expanded);
            Assert.Contains("三年级二班", expanded);
        }

        [Fact]
        public void SearchByNameOrAccountFiltersTheGroups()
        {
            using var app = Overview();
            // Typing alone filters without tapping search, and a partial name is enough to keep
            // that teacher's group and drop the others.
            var byName = app.Run("type _entry 晓燕", "show");
            Assert.Contains("三年级一班", byName);
            Assert.DoesNotContain("五年级一班", byName);
            Assert.DoesNotContain("陈静", byName);

            // A full account number matches a teacher whose group is empty, so the empty-group
            // text is shown even though no class rows are.
            var byAccount = app.Run("type _entry 13800000004", "tap search.png", "show");
            Assert.Contains("该老师没有班级", byAccount);
            Assert.DoesNotContain("李晓燕", byAccount);

            // A prefix shared by the account numbers leaves no group at all, so account matching
            // needs the whole number while names match by part.
            var part = app.Run("type _entry 1380000000", "show");
            Assert.DoesNotContain("名学生", part);
            Assert.DoesNotContain("该老师没有班级", part);

            // Clearing the entry brings back all three class rows.
            Assert.Equal(3, app.Run("type _entry ", "show").Split("名学生").Length - 1);
        }

        [Fact]
        public void ClassRowOpensTheReadOnlyClassView()
        {
            using var app = Overview();
            // The #2 and #1 suffixes pick class arrows by position: the second opens a class with
            // students and the first opens an empty one.
            var screen = app.Run("tap greenRigthArrow.png#2", "show");

            Assert.Contains("page DetailedClassPage", screen);
            Assert.Contains("Label \"一中教务组\"", screen);
            Assert.Contains("Label \"三年级一班\"", screen);
            Assert.Contains("Label \"Sailing-1\"", screen);
            Assert.True(At(screen, "刘小雨") < At(screen, "陈子涵"));
            Assert.Contains("Label \"56\"", screen);
            // The dean's class view is read-only, so the add-student button must be absent.
            Assert.DoesNotContain("addStudent.png", screen);
            Assert.DoesNotContain("该班级没有学生哟~", screen);

            Assert.Contains("page ClassesListPage", app.Run("tap t_fanhui.png", "show"));
            Assert.Contains("Label \"该班级没有学生哟~\"", app.Run("tap greenRigthArrow.png#1", "show"));
        }

        [Fact]
        public void SwipeAStudentAndMoveThemIntoAnotherClass()
        {
            using var app = Overview();
            app.Run("tap greenRigthArrow.png#2", "swipe 刘小雨");
            // After the swipe, the delete glyph is not present, so a student row offers only the
            // transfer action.
            Assert.DoesNotContain("\uE74D", app.Run("show"));
            var popup = app.Run(Transfer, "show");
            Assert.Contains("popup TransferStudentPage", popup);
            Assert.Contains("Label \"选择转入班级\"", popup);
            // A space is appended to the dump so the pattern can require a space after the closing
            // quote even if the label is the last thing printed.
            Assert.Contains("Label \"三年级二班\" ", popup + " ");
            // Only the text after the popup header is checked, because the class page behind the
            // popup still prints the source class name; the source class must not be offered as a
            // target.
            Assert.DoesNotContain("Label \"三年级一班\"", popup.Substring(At(popup, "popup TransferStudentPage")));
            // The search matches class names, and the next command shows it also matches a
            // teacher's name, which brings the target class back.
            var search = app.Run("type _entry 五年级", "show");
            Assert.Contains("五年级一班", search);
            Assert.DoesNotContain("三年级二班", search);
            app.Run("type _entry 李晓燕");

            Assert.Contains("alert 提示: 确定要将该学生转入三年级二班班级？ [确定] [取消]", app.Run("tap 三年级二班"));
            app.Run("answer 取消");
            // Cancelling the confirmation leaves the student in the source class on the server.
            Assert.Contains(2001, app.Server.State.Class(101).Students);

            // The move is rejected when the student lacks the course of the target class, and
            // after the error the transfer popup stays open for another try.
            Assert.Contains("alert 错误: 该学生未开通Sailing-2课程，请先开卡", app.Run("tap 三年级二班", "answer 确定"));
            Assert.Contains("popup TransferStudentPage", app.Run("answer 确定", "show"));

            // Granting the course directly in server state lets the same tap succeed on the retry.
            app.Server.State.Student(2001).Courses.Add(2);
            app.Run("tap 三年级二班");
            Assert.Contains("alert 提示: 转入班级成功", app.Run("answer 确定"));
            var screen = app.Run("answer 确定", "show");
            Assert.DoesNotContain("popup", screen);
            Assert.DoesNotContain("刘小雨", screen);
            Assert.Contains("陈子涵", screen);
            Assert.Equal(new[] { 2002 }, app.Server.State.Class(101).Students);
            Assert.Contains(2001, app.Server.State.Class(102).Students);

            var overview = app.Run("tap t_fanhui.png", "show");
            // The text between the two class names holds the first class's count, now 1, and the
            // text after the second class name holds its count, now 3.
            Assert.Contains("Label \"1\"", overview.Substring(At(overview, "三年级一班"), At(overview, "三年级二班") - At(overview, "三年级一班")));
            Assert.Contains("Label \"3\"", overview.Substring(At(overview, "三年级二班")));
        }

        [Fact]
        public void RenameTheTeam()
        {
            using var app = Overview();
            var team = app.Run("tap addTeacher.png", "show");
            Assert.Contains("page TeacherListPage", team);
            // The team list puts the dean first and then the teachers in the same order as the
            // overview, with the add-teacher button shown.
            Assert.True(At(team, "张明华") < At(team, "李晓燕") && At(team, "李晓燕") < At(team, "陈静"));
            Assert.Contains("addStudent.png", team);

            Assert.Contains("CustomEntry [NameEntry] \"一中教务组\"", app.Run("tap bianji.png", "show"));
            // The command passes a blank value, which is rejected like an empty name.
            Assert.Contains("alert 错误: 名称不能为空", app.Run("type NameEntry  ", "tap 保存修改"));
            // After a valid save the popup closes, the page shows the new name and the server's
            // team record holds it.
            var renamed = app.Run("answer 确定", "type NameEntry 实验教务组", "tap 保存修改", "show");
            Assert.DoesNotContain("popup", renamed);
            Assert.Contains("Label \"实验教务组\"", renamed);
            Assert.Equal("实验教务组", app.Server.State.Team(1).Name);

            // Going back shows the new name on the overview too.
            Assert.Contains("Label \"实验教务组\"", app.Run("back", "show"));
        }

        [Fact]
        public void AddATeacherBySearchingTheirPhone()
        {
            using var app = Overview();
            Assert.Contains("popup AddTeacherPage", app.Run("tap addTeacher.png", "tap addStudent.png", "show"));
            // An invalid number is rejected while typing, without tapping 添加.
            Assert.Contains("alert: 请输入正确的手机号！", app.Run("type 请输入老师手机号 12345"));
            // Adding an existing member is refused.
            Assert.Contains("alert: 该老师已在本教务组", app.Run("answer 确定", "type 请输入老师手机号 13800000002", "tap 添加"));

            // The lookup runs as the number is typed: the registered number finds a teacher, then
            // the unregistered one raises the not-found alert.
            Assert.Contains("alert: 该老师不存在", app.Run("answer 确定", "type 请输入老师手机号 13800000003", "type 请输入老师手机号 13912345678"));
            // The failed lookup clears the teacher found before, so the earlier name is no longer
            // shown.
            Assert.DoesNotContain("王建国", app.Run("answer 确定", "show"));
            var found = app.Run("type 请输入老师手机号 13800000003", "show");
            Assert.Contains("Label \"姓名：王建国\"", found);
            Assert.Contains("alert: 老师添加成功！", app.Run("tap 添加"));
            // Adding sets the teacher's TeamId on the server to the dean's team.
            Assert.Equal(1, app.Server.State.Teacher(1003).TeamId);

            // Closing the popup returns to the team list, which now shows the new member, and the
            // overview lists them as well.
            var list = app.Run("answer 确定", "tap winClose.png", "show");
            Assert.Contains("page TeacherListPage", list);
            Assert.DoesNotContain("popup", list);
            Assert.Contains("王建国", list);
            Assert.Contains("王建国", app.Run("tap t_fanhui.png", "show"));
        }

        [Fact]
        public void RemoveATeacherAndTheirClassesBecomeTheDeans()
        {
            using var app = Overview();
            app.Run("tap addTeacher.png");
            // The add-teacher row cannot be swiped, so it has no delete action.
            Assert.Contains("not swiped", app.Run("swipe addStudent.png"));
            Assert.Contains("alert 提示: 您确定要从本教务组移除该老师？（该老师所管理班级将会自动转入您名下） [确定] [取消]",
                app.Run("swipe 李晓燕", Delete));
            app.Run("answer 取消");
            // Cancelling keeps the teacher in the team.
            Assert.Equal(1, app.Server.State.Teacher(1002).TeamId);

            var list = app.Run("swipe 李晓燕", Delete, "answer 确定", "show");
            Assert.DoesNotContain("李晓燕", list);
            // Confirming clears the teacher's TeamId and moves both of that teacher's classes to
            // the dean's account.
            Assert.Null(app.Server.State.Teacher(1002).TeamId);
            Assert.All(new[] { 101, 102 }, id => Assert.Equal(1001, app.Server.State.Class(id).TeacherId));

            var overview = app.Run("tap t_fanhui.png", "show");
            Assert.DoesNotContain("李晓燕", overview);
            // On the overview the moved classes now sit under the dean's header, before the next
            // teacher.
            Assert.True(At(overview, "(教务长)张明华") < At(overview, "三年级一班") && At(overview, "三年级二班") < At(overview, "陈静"));
        }

        [Fact]
        public void MessagesListRequestsAndServerMessagesUnreadInBold()
        {
            using var app = Overview();
            var screen = app.Run("tap educationalNews.png", "show");
            Assert.Contains("popup EducationalInformation", screen);
            Assert.Contains("Label \"李晓燕请求将三年级二班班级转让给陈静\"", screen);
            Assert.Contains("Label \"系统通知\"", screen);
            // An unread server message has a bold title, and one copy of it is stored in the local
            // database.
            Assert.Equal(FontAttributes.Bold, Title("系统通知").FontAttributes);
            Assert.Single(DbHelper.DB.GetUserMessage().Result);

            var detail = app.Run("tap 系统通知", "show");
            Assert.Contains("Label \"系统\"", detail);
            Assert.Contains("新学期课程已更新，请及时查看班级学习情况。", detail);
            // A server message shows a delete action and no approve or refuse buttons.
            Assert.Contains("删除消息", detail);
            Assert.DoesNotContain("yes.png", detail);

            app.Run("tap blueLeft.png");
            // Going back from the detail marks the message as read, both in the title font and in
            // the local record.
            Assert.Equal(FontAttributes.None, Title("系统通知").FontAttributes);
            Assert.True(DbHelper.DB.GetUserMessage().Result.Single().IsRead);

            // A request shows approve and refuse buttons instead of delete.
            var request = app.Run("tap 李晓燕请求将三年级二班班级转让给陈静", "show");
            Assert.Contains("yes.png", request);
            Assert.Contains("no.png", request);
            Assert.DoesNotContain("删除消息", request);
        }

        [Fact]
        public void ApproveADeleteRequestRemovesTheClassEverywhere()
        {
            using var app = Overview(s =>
            {
                s.Requests.Add(new AdminRequest { Id = 2, OpCode = 3, TeacherId = 1002, TeamId = 1, ClassId = 101, ClassName = "三年级一班", SendTime = ServerState.Now, Status = RequestStatus.Pending });
                // Seeds a second request and its notification before login, so the list loaded on
                // opening already holds the request that the poll also reports.
                s.Notify(1001, "ClassAdmin", "2"); // sent while the dean was logged out: the list below already holds it
            });
            app.Run("tap educationalNews.png", "wait 5");
            // Both pending requests plus the one unread message give 3.
            Assert.Equal(3, GlobalData.Current.AdminRequestBadge);
            // Single checks that the request loaded at open and the same request delivered by the
            // poll produce one row, not two.
            Assert.Single(app.Run("show").Split('\n'), l => l.Contains("李晓燕请求将三年级一班班级删除"));

            var after = app.Run("tap 李晓燕请求将三年级一班班级删除", "tap yes.png", "show");
            Assert.DoesNotContain("三年级一班", after.Substring(At(after, "popup EducationalInformation")));
            // Approving deletes the class on the server, marks the request Done and lowers the
            // badge by one.
            Assert.Null(app.Server.State.Class(101));
            Assert.Equal(RequestStatus.Done, app.Server.State.Requests.Single(r => r.Id == 2).Status);
            Assert.Equal(2, GlobalData.Current.AdminRequestBadge);

            var overview = app.Run("tap winClose.png", "show");
            Assert.DoesNotContain("popup", overview);
            Assert.DoesNotContain("三年级一班", overview);

            // A second app instance logs in as the requesting teacher to check that the deleted
            // class is also gone from their shelf.
            using var requester = Program.Launch();
            requester.Execute("show");
            // Each command goes through Execute and the outputs are joined into one dump.
            var shelf = string.Join("\n", new[] { @"type 输入您的账号\手机号 13800000002", "type 输入您的密码 123456", "tap dl1.png", "show" }.Select(requester.Execute));
            Assert.Contains("page ClassShowPage", shelf);
            Assert.Contains("三年级二班", shelf);
            Assert.DoesNotContain("三年级一班", shelf);
        }

        [Fact]
        public void RefuseARequestChangesNothing()
        {
            using var app = Overview();
            var after = app.Run("tap educationalNews.png", "tap 李晓燕请求将三年级二班班级转让给陈静", "tap no.png", "show");
            // No request text is left in the list after refusing, the request is Refused and the
            // class keeps its owner.
            Assert.DoesNotContain("请求将", after);
            Assert.Equal(RequestStatus.Refused, app.Server.State.Requests.Single().Status);
            Assert.Equal(1002, app.Server.State.Class(102).TeacherId);
            Assert.Contains("三年级二班", app.Run("tap winClose.png", "show"));
        }

        [Fact]
        public void ADecidedRequestIsRefusedByTheServer()
        {
            using var app = Overview();
            app.Run("tap educationalNews.png", "tap 李晓燕请求将三年级二班班级转让给陈静");
            // The request is decided on the server while its detail is open, so the approval that
            // follows must be refused.
            app.Server.State.Requests.Single().Status = RequestStatus.Refused;
            Assert.Contains("alert 错误: 该申请不存在或已处理", app.Run("tap yes.png"));
            // After the error the request is still listed, because nothing changed it on the app
            // side.
            Assert.Contains("李晓燕请求将三年级二班班级转让给陈静", app.Run("answer 确定", "tap blueLeft.png", "show"));
        }

        [Fact]
        public void DeleteAServerMessageAlsoFromTheLocalDatabase()
        {
            using var app = Overview();
            var after = app.Run("tap educationalNews.png", "tap 系统通知", "tap 删除消息", "show");
            Assert.DoesNotContain("系统通知", after);
            Assert.Contains("请求将", after);
            // Deleting a server message removes it from the list and from the local database,
            // while the request stays listed.
            Assert.Empty(DbHelper.DB.GetUserMessage().Result);
        }

        [Fact]
        public void BadgeCountsRequestsAndUnreadMessages()
        {
            using var app = Overview();
            // After login both badges count only the pending request, and opening the message list
            // adds the unread server message.
            Assert.Equal(1, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);

            app.Run("tap educationalNews.png");
            Assert.Equal(2, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(2, GlobalData.Current.JiaoWuBadge);

            // Opening the same message twice lowers the count only once, because it is already
            // read on the second visit.
            app.Run("tap 系统通知", "tap blueLeft.png", "tap 系统通知", "tap blueLeft.png");
            Assert.Equal(1, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);

            // Approving the last pending request brings both badges to zero.
            app.Run("tap 李晓燕请求将三年级二班班级转让给陈静", "tap yes.png");
            Assert.Equal(0, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(0, GlobalData.Current.JiaoWuBadge);

            var state = app.Server.State;
            // A new request announced through Notify reaches the open list after a poll and raises
            // both badges to 1.
            state.Requests.Add(new AdminRequest { Id = 2, OpCode = 3, TeacherId = 1002, TeamId = 1, ClassId = 101, ClassName = "三年级一班", SendTime = ServerState.Now });
            state.Notify(1001, "ClassAdmin", "2");
            Assert.Contains("Label \"李晓燕请求将三年级一班班级删除\"", app.Run("wait 5", "show"));
            Assert.Equal(1, GlobalData.Current.AdminRequestBadge);
            Assert.Equal(1, GlobalData.Current.JiaoWuBadge);

            // Refusing it clears the badge, and no CircleBadge is printed after going back.
            app.Run("tap 李晓燕请求将三年级一班班级删除", "tap no.png");
            Assert.Equal(0, GlobalData.Current.JiaoWuBadge);
            Assert.DoesNotContain("CircleBadge", app.Run("back", "show"));
        }
    }
}
