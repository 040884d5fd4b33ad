/*
 * Drives the add-student popup and a student's unit pages on a class, opened through OpenClass,
 * which the static using brings in from ClassPageTests along with InOrder. Tests cover phone
 * search, adding a student who can join at once, activating a card by number and password or by a
 * scanned barcode, the QR scanner popup, the unit list, the unit stars, and the unit template
 * selector called directly. Assertions read the screen text in order and check the fake server's
 * classes, cards and students.
 */
using System.Linq;
using Rg.Plugins.Popup.Services;
using WeldeRex.Teacher;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xunit;
using static WeldeRex.Tests.ClassPageTests;

namespace WeldeRex.Tests
{
    // Issue 9: adding a student (search, card activation, scanning) and a student's sailing units and unit stars.
    [Collection("app")]
    public class StudentTests
    {
        /// <summary>
        /// Ends with a space so that the number appended to it becomes the text typed into the
        /// entry with this placeholder.
        /// </summary>
        const string Phone = "type 请输入学生手机号 ";

        // The add popup on 三年级一班 (course 1). 吴思远 may join course 1 at once; 郑可欣 needs a card.
        static AppSession OpenAddPopup()
        {
            // The session is returned undisposed; each caller owns it and disposes it with using.
            var app = OpenClass();
            app.Run("tap addStudent.png");
            return app;
        }

        [Fact]
        public void SearchingAndAddingAStudentWhoMayJoinAtOnce()
        {
            using var app = OpenAddPopup();
            // InOrder requires these items to appear in this order in the screen text, not just
            // somewhere in it.
            InOrder(app.Run(Phone + "13900000006", "tap search.png", "show"),
                "popup AddStudentPage", "Label \"添加学生\"", "CachedImage ding_head.png", "Label \"电话：13900000006\"", "Label \"姓名：吴思远\"", "Label \"添加\"");

            Assert.Contains("alert: 学生添加成功！ [确定]", app.Run("tap 添加"));
            var screen = app.Run("answer 确定", "show");
            Assert.Contains("CustomEntry placeholder=\"请输入学生手机号\"", screen);
            // After a successful add the search form resets: the entry stays and the found
            // student's name is gone.
            Assert.DoesNotContain("姓名：", screen);
            // The server's class 101 now lists student 2006.
            Assert.Contains(2006, app.Server.State.Class(101).Students);

            screen = app.Run("tap winClose.png", "show");
            Assert.DoesNotContain("popup", screen);
            // Closing the popup refreshes the class page: the count becomes 3 and the new student
            // is listed after the two existing ones.
            InOrder(screen, "Label \"3\"", "Label \"名学生\"", "Label \"刘小雨\"", "Label \"陈子涵\"", "Label \"吴思远\"", "addStudent.png");
        }

        [Fact]
        public void PhoneIsCheckedAndAnUnknownStudentIsReported()
        {
            using var app = OpenAddPopup();
            // A blank phone gives no output at all, so search does nothing; the ten-digit number
            // below gets the format error instead.
            Assert.Equal("", app.Run(Phone + " ", "tap search.png"));
            Assert.Contains("alert 错误: 请输入正确的手机号！ [确定]", app.Run(Phone + "1390000000", "tap search.png"));
            // A well-formed number that matches no one gets a not-found alert rather than an
            // error.
            Assert.Contains("alert: 搜索的学生不存在 [确定]", app.Run("answer 确定", Phone + "13900000099", "tap search.png"));

            // An extra space before the number still finds the student.
            Assert.Contains("Label \"姓名：吴思远\"", app.Run("answer 确定", Phone + " 13900000006", "tap search.png", "show"));
            // Editing the phone into an invalid number clears the name shown from the last search.
            Assert.DoesNotContain("姓名：", app.Run(Phone + "1390000000", "show"));
        }

        [Fact]
        public void AStudentWithoutTheCourseNeedsACard()
        {
            using var app = OpenAddPopup();
            // Student 2007 is not on course 1, so tapping 添加 shows the card form instead of an
            // alert.
            var screen = app.Run(Phone + "13900000007", "tap search.png", "tap 添加", "show");
            Assert.DoesNotContain("alert", screen);
            InOrder(screen, "Frame [CardInput]", "Label \"学生：郑可欣\"", "Label \"班级：三年级一班\"", "Label \"课程：Sailing-1\"", "placeholder=\"卡号\"", "placeholder=\"卡密\"",
                "Label \"确定开卡\"", "Label \"扫码开卡\"");
            // The scan frame stays hidden until a card has been activated.
            Assert.DoesNotContain("Frame [ScanStudent]", screen);

            // Empty card fields give an inline label, not an alert.
            Assert.Contains("Label \"请输入正确的卡号和卡密\"", app.Run("tap 确定开卡", "show"));
            // With no matching card on the server, the server's error comes back as an alert.
            Assert.Contains("alert 错误: 卡号或卡密错误 [确定]", app.Run("type 卡号 80001234", "type 卡密 654321", "tap 确定开卡"));

            // Registering the card for course 1 only after the failed attempt lets the same typed
            // values succeed on retry; UsedBy then records student 2007.
            var card = app.Server.State.AddCard("80001234", "654321", 1);
            Assert.Contains("alert: 学生添加成功！ [确定]", app.Run("answer 确定", "tap 确定开卡"));
            Assert.Equal(2007, card.UsedBy);
            Assert.Contains("Frame [ScanStudent]", app.Run("answer 确定", "show"));

            // The search form still works after an activation, and adding student 2006 succeeds.
            Assert.Contains("alert: 学生添加成功！ [确定]", app.Run(Phone + "13900000006", "tap search.png", "tap 添加"));
            // Going back shows the class page with four students.
            InOrder(app.Run("answer 确定", "back", "show"), "page TheClassPage", "Label \"4\"", "Label \"郑可欣\"");
        }

        [Fact]
        public void ScanningAStudentCodeSearchesThePhoneAndCloseGoesBackToThePopup()
        {
            using var app = OpenAddPopup();
            // The scanner opens as a second popup on top of the add popup.
            InOrder(app.Run("tap 扫一扫", "show"), "popup AddStudentPage", "popup CodeScanPage", "ZXingScannerView [zxing]", "Label \"请对准用户二维码进行扫描\"");

            // A scanned code is taken as a phone number: the scanner closes, the number fills the
            // entry and the search runs.
            var screen = app.Run("scan 13900000006", "show");
            Assert.DoesNotContain("CodeScanPage", screen);
            InOrder(screen, "popup AddStudentPage", "CustomEntry \"13900000006\"", "Label \"姓名：吴思远\"");

            // Counting the "popup " markers shows both popups open again.
            Assert.Equal(2, app.Run("tap 扫一扫", "show").Split("popup ").Length - 1);
            // The scan line is captured before closing so its bounds can still be read after its
            // page is gone.
            var scanLine = PopupNavigation.Instance.PopupStack.Last().FindByName<View>("_scanLine");
            screen = app.Run("tap close_circle.png", "show");
            Assert.DoesNotContain("CodeScanPage", screen);
            // Bounds taken right after closing must match those taken after a one-second wait.
            var stopped = AbsoluteLayout.GetLayoutBounds(scanLine);
            app.Run("wait 1");
            Assert.Equal(stopped, AbsoluteLayout.GetLayoutBounds(scanLine)); // the scan line's animation ended with the page
            Assert.Contains("popup AddStudentPage", screen);
            // Once the scanner is closed, a scan command finds no scanner on screen.
            Assert.Contains("no scanner on screen", app.Run("scan 13900000006"));
        }

        [Fact]
        public void ScanningACardBarcodeAsksThenActivates()
        {
            using var app = OpenAddPopup();
            // The card frame's scan button opens a barcode scanner with its own hint text.
            Assert.Contains("Label \"请正向对准充值卡条形码进行扫描\"", app.Run(Phone + "13900000007", "tap search.png", "tap 添加", "tap 扫码开卡", "show"));
            var scanPage = PopupNavigation.Instance.PopupStack.Last();

            // The scan gives a barcode format and value; a confirmation is asked before any
            // activation, and the _hitPoint marker becomes visible.
            Assert.Contains("alert 提示: 确定用该卡号为该同学开卡吗？ [开卡] [取消]", app.Run("scan CODE_128 CARD0001"));
            Assert.True(scanPage.FindByName<Ellipse>("_hitPoint").IsVisible);
            // Confirming an unregistered code gives an invalid-card error.
            Assert.Contains("alert 错误: 无效的卡 [确定]", app.Run("answer 开卡"));

            // The card is registered by barcode alone, with an empty number and password, and
            // scanning it then activates the card and adds the student.
            app.Server.State.AddCard("", "", 1, "CARD0002");
            Assert.Contains("alert: 学生添加成功！ [确定]", app.Run("answer 确定", "tap 扫码开卡", "scan CODE_128 CARD0002", "answer 开卡"));
            Assert.Contains(2007, app.Server.State.Class(101).Students);
        }

        [Fact]
        public void SailingListsTheUnitsAndOpensOnlyStudiedOnes()
        {
            using var app = OpenClass();
            var screen = app.Run("tap 刘小雨", "show");
            // The list shows every unit of the course; unit 2's image is ux2.png until it is
            // viewed, as the next test shows.
            InOrder(screen, "page StudentSailingPage", "Label \"刘小雨\"", "Label \"Sailing-1\"", "CachedImage u1.png", "CachedImage ux2.png", "CachedImage u3.png", "CachedImage u16.png");
            Assert.DoesNotContain("(missing)", screen);

            // A unit that has not been studied only raises an alert.
            Assert.Contains("alert 提示: 此单元还未学习 [确定]", app.Run("tap u3.png"));
            // A studied unit opens as a modal page titled with its order.
            InOrder(app.Run("answer 确定", "tap u1.png", "show"), "modal UnitInformationPage", "Label \"Unit 1\"");
            Assert.Contains("page StudentSailingPage", app.Run("back", "show"));
            Assert.Contains("page TheClassPage", app.Run("tap t_fanhuihei.png", "show"));
        }

        [Fact]
        public void UnitStarsListTheModulesAndBackClearsNew()
        {
            using var app = OpenClass();
            var screen = app.Run("tap 刘小雨", "tap ux2.png", "show");
            // Modules are listed in this order with their star images; the last one uses the gray
            // frame.
            InOrder(screen, "modal UnitInformationPage", "Label \"Unit 2\"",
                "mokuaikuang.png", "Label \"电子书\"", "xx2.png", "Label \"情景剧\"", "xx1.png", "Label \"口语动画\"", "xx0.png", "Label \"球球乐园\"", "xx3.png",
                "Label \"单词\"", "xx2.png", "mokuaikuang_gray.png", "Label \"真人秀\"");
            Assert.DoesNotContain("(missing)", screen);
            // Opening unit 2 clears HasNew for student 2001 on the server.
            Assert.False(app.Server.State.Student(2001).Units.Single(u => u.Order == 2).HasNew);

            screen = app.Run("tap t_fanhuihei.png", "show");
            Assert.Contains("page StudentSailingPage", screen);
            Assert.Contains("CachedImage u2.png", screen);
            // Back reloads the list, so unit 2 now uses u2.png instead of ux2.png.
            Assert.DoesNotContain("ux2.png", screen);
        }

        [Fact]
        public void UnitTemplatesFollowNewAndShown()
        {
            // Three distinct DataTemplate instances let Assert.Same tell which one was chosen; the
            // container argument is passed as null.
            var selector = new ClassListItemTemplateSelectors { UnReadTemplate = new DataTemplate(), ReadTemplate = new DataTemplate(), NewTemplate = new DataTemplate() };
            // has_new selects the new template even though is_show is also set.
            Assert.Same(selector.NewTemplate, selector.SelectTemplate(new UnitOpenInfo { unit_order = 2, is_show = 1, has_new = 1 }, null));
            Assert.Same(selector.ReadTemplate, selector.SelectTemplate(new UnitOpenInfo { unit_order = 1, is_show = 1 }, null));
            // With neither flag set, the unread template is chosen.
            Assert.Same(selector.UnReadTemplate, selector.SelectTemplate(new UnitOpenInfo { unit_order = 3 }, null));
        }
    }
}
