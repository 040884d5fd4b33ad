/*
 * Popup that creates a class for a chosen course. The constructor fills the book type list with a
 * single entry and the numbering with "1" to "6", then selects type 0. SaveCommand trims and
 * checks the name, then joins the chosen type and number into a course name and finds that
 * course's id in HomeworkCourse.HomeworkCourseList. After the user confirms, it posts class/edit.
 * On success it refreshes the app's class list and closes the popup, returning the new class id to
 * the page that opened it.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Dao;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Range;
using WeldeRex.Shared.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Syncfusion.DataSource;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class TeacherCreateClassViewModel : FreshBasePageModel
    {
        public static Dictionary<int, List<string>> _bookTypeCollection;

        List<string> _BookTypeList;

        /// <summary>
        /// 教材类别
        /// </summary>
        public List<string> BookTypeList
        {
            get { return _BookTypeList; }
            set
            {
                if (Equals(_BookTypeList, value))
                    return;
                _BookTypeList = value;
                RaisePropertyChanged();
            }
        }

        string className = "";

        /// <summary>
        /// 班级名称
        /// </summary>
        public string ClassName
        {
            get { return className; }
            set
            {
                if (string.Equals(className, value, StringComparison.Ordinal))
                    return;
                className = value;
                RaisePropertyChanged();
            }
        }

        List<MessageClassInfo> _ListOfClass;

        /// <summary>
        /// 班级列表
        /// </summary>
        public List<MessageClassInfo> ListOfClass
        {
            get { return _ListOfClass; }
            set
            {
                if (Equals(_ListOfClass, value))
                    return;
                _ListOfClass = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts at -1, meaning nothing is selected; LoadData sets it to 0 during construction,
        /// before any binding reads it.
        /// </summary>
        int _SelectedIndex = -1;

        /// <summary>
        /// 选中index
        /// </summary>
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set
            {
                if (_SelectedIndex == value)
                    return;
                _SelectedIndex = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Index into BookNumbering, not the number itself; the default 0 selects "1".
        /// </summary>
        int _BookSelected;

        /// <summary>
        /// 教材编号
        /// </summary>
        public int BookSelected
        {
            get
            {
                return _BookSelected;
            }
            set
            {
                if (_BookSelected == value)
                    return;
                _BookSelected = value;
                RaisePropertyChanged();
            }
        }

        List<string> bookNumbering;

        /// <summary>
        /// 教材编号
        /// </summary>
        public List<string> BookNumbering
        {
            get { return bookNumbering; }
            set
            {
                if (Equals(bookNumbering, value))
                    return;
                bookNumbering = value;
                RaisePropertyChanged();
            }
        }

        int _CourseID;

        /// <summary>
        /// 课程Id
        /// </summary>
        public int CourseID
        {
            get
            {
                return _CourseID;
            }
            set
            {
                if (_CourseID == value)
                    return;

                _CourseID = value;
                RaisePropertyChanged();
            }
        }

        public TeacherCreateClassViewModel()
        {
            LoadData();
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData == null)
                return;

            // Any initData that is not a List<MessageClassInfo> leaves ListOfClass null.
            ListOfClass = initData as List<MessageClassInfo>;
        }

        private void LoadData()
        {
            BookTypeList = new List<string> { "Sailing" };

            BookNumbering = new List<string> { "1", "2", "3", "4", "5", "6" };
            SelectedIndex = 0;
        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    await ((CoreMethods as PopupablePageModelCoreMethods)).PopPopupPageModel();
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    // The trimmed name is written back, so the entry field shows the value that
                    // will be saved.
                    ClassName = ClassName.Trim();
                    // A non-null return is treated as the error text; after the alert the command
                    // completes and returns early, before any course lookup or request.
                    string tips = Common.CheckClassName(ClassName, 10);
                    if (tips != null)
                    {
                        await CoreMethods.DisplayAlert("错误", tips, "确定");
                        tcs.SetResult(true);
                        return;
                    }

                    // The course name is built from the two pickers; for example, SelectedIndex 0
                    // and BookSelected 2 give "Sailing-3".
                    string courseName = BookTypeList[SelectedIndex] + "-" + BookNumbering[BookSelected];

                    // Takes the id of the first course whose CourseName exactly equals the built
                    // name.
                    CourseID = HomeworkCourse.HomeworkCourseList.Where(u => u.CourseName == courseName).FirstOrDefault().Id;

                    // The request is sent only when the user confirms; on cancel the command just
                    // completes.
                    if (await CoreMethods.DisplayAlert("", $"确定要创建课程为【{courseName}】的班级【{ClassName}】吗？", "确定", "取消"))
                    {
                        // Sends ope "0" with the class name and the course id.
                        var request = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        {"ope", "0" },
                        {"name", ClassName },
                        {"cid", CourseID.ToString() }
                    }, "class", "edit");

                        if (request.Code == RequestResultCode.Success)
                        {
                            ((Application.Current as App)).UpdateClassList(Convert.ToInt32(request.Data));

                            // request.Data converted to an int is the new class id; it goes both
                            // to UpdateClassList and back to the page that opened the popup.
                            await ((CoreMethods as PopupablePageModelCoreMethods)).PopPopupPageModel(Convert.ToInt32(request.Data));
                        }
                        else
                        {
                            // The popup stays open on a server error, so the user can change the
                            // name and try again.
                            await CoreMethods.DisplayAlert("错误", request.Data.ToString(), "确定");
                        }
                    }

                    tcs.SetResult(true);
                });
            }
        }
    }
}
