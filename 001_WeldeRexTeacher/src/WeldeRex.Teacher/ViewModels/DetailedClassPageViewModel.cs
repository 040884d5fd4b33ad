/*
 * Shows one class and its students. It loads the class details and a points-ranked student list
 * from the "class/info" endpoint, and reacts to data handed back by pages it opened: temporary
 * accounts added, class delete or upgrade requested, or class renamed. Init sets the class id and
 * edit mode, which both loaders read to build their requests, so it must run before either load.
 * The two loaders are started without awaiting, so they run concurrently and each fills its own
 * bindable property. The _transfer flag is set when a child page reports success, and BackCommand
 * passes it back to the previous page.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// 班级详细信息页面的ViewModel
    /// </summary>
    public class DetailedClassPageViewModel : FreshMvvm.FreshBasePageModel, Shared.Interface.IBackToPre
    {
        #region 私有变量
        /// <summary>
        /// 指示是否可编辑
        /// </summary>
        private bool canEdit = true;
        /// <summary>
        /// 班级ID
        /// </summary>
        private int _classId;
        /// <summary>
        /// 是否在聊天界面
        /// </summary>
        private bool _chatting;
        /// <summary>
        /// 学生是否有转班
        /// </summary>
        private bool _transfer;
        /// <summary>
        /// 班级信息
        /// </summary>
        private ClassDetail classInfo;
        /// <summary>
        /// 班级信息
        /// </summary>
        public ClassDetail ClassInfo
        {
            get => classInfo;
            set
            {
                if (Equals(classInfo, value))
                    return;
                classInfo = value;
                RaisePropertyChanged(nameof(ClassInfo));
            }
        }
        /// <summary>
        /// 学生列表
        /// </summary>
        private ObservableCollection<StudentInfo> studentList;

        /// <summary>
        /// 学生列表
        /// </summary>
        public ObservableCollection<StudentInfo> StudentList
        {
            get => studentList;
            set
            {
                if (Equals(studentList, value))
                    return;
                studentList = value;
                RaisePropertyChanged(nameof(StudentList));
            }
        }
        /// <summary>
        /// 显示全校推送按钮
        /// </summary>
        private bool classMessage = false;
        /// <summary>
        /// 显示全校推送按钮
        /// </summary>
        public bool ClassMessage
        {
            get => classMessage;
            set
            {
                if (classMessage == value)
                    return;
                classMessage = value;
                RaisePropertyChanged(nameof(ClassMessage));
            }
        }
        /// <summary>
        /// 指示是否可编辑
        /// </summary>
        public bool CanEdit
        {
            get => canEdit;
            set
            {
                if (canEdit == value)
                    return;
                canEdit = value;
                RaisePropertyChanged(nameof(CanEdit));
            }
        }
        /// <summary>
        /// 班级总积分
        /// </summary>
        private int classPoint = 0;
        /// <summary>
        /// 班级总积分
        /// </summary>
        public int ClassPoint
        {
            get => classPoint;
            set
            {
                if (classPoint == value)
                    return;
                classPoint = value;
                RaisePropertyChanged(nameof(ClassPoint));
            }
        }

        private bool hasClass = false;
        /// <summary>
        /// 是否还有班级
        /// </summary>
        public bool HasClass
        {
            get => hasClass;
            set
            {
                if (hasClass == value)
                    return;
                hasClass = value;
                RaisePropertyChanged(nameof(HasClass));
            }
        }
        #endregion

        /// <summary>
        /// 加载班级信息
        /// </summary>
        public async void LoadClassInfo()
        {
            //获取班级信息
            RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
            {
                { "op", "1" },
                { "cid", _classId.ToString() },
                { "role", CanEdit ? "4" : ((int)LoginInfo.RoleType).ToString() }
            }, "class", "info", false);
            // Both loaders send role "4" in edit mode and the logged-in user's role number
            // otherwise, with op 1 selecting class details and op 2 the student list. On failure a
            // ClassDetail carrying only the id is assigned, so later code that reads ClassInfo.Id,
            // such as the delete and upgrade requests, still has a non-null object.
            if (rr.Code == RequestResultCode.Success)
            {
                //解析班级信息
                ClassInfo = JsonConvert.DeserializeObject<ClassDetail>(rr.Data.ToString());
            }

            else
            {
                ClassInfo = new ClassDetail { Id = _classId };
                //错误信息
                await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
            }
        }

        /// <summary>
        /// 加载学生列表
        /// </summary>
        public async void LoadStudentList(bool updateMessage = false)
        {
            //获取学生列表
            RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
            {
                { "op", "2" },
                { "cid", _classId.ToString() },
                { "role", CanEdit ? "4" : ((int)LoginInfo.RoleType).ToString() }
            }, "class", "info", false);
            if (rr.Code == RequestResultCode.Success)
            {
                //解析学生列表
                List<StudentInfo> list = JsonConvert.DeserializeObject<List<StudentInfo>>(rr.Data.ToString());
                // A null or empty result becomes an empty list, and HasClass is set to true in
                // that case only; a non-empty result leaves HasClass unchanged.
                if (list == null || list.Count == 0)
                {
                    list = new List<StudentInfo>();
                    HasClass = true;
                }
                // Students are ranked by points, highest first, with ties broken by ascending Id;
                // e.g. points 5, 8, 5 for Ids 3, 1, 2 give the order Id 1 (8), Id 2 (5), Id 3 (5).
                StudentList = new ObservableCollection<StudentInfo>(list.OrderByDescending(x => x.Points).ThenBy(x => x.Id));
                // The total is taken before the add-student placeholder is appended, so the
                // placeholder never counts; in the example above ClassPoint is 18.
                ClassPoint = StudentList.Sum(s => s.Points);
                if (CanEdit)
                {
                    // In edit mode the last item is a placeholder marked IsAdd rather than a real
                    // student, so code that reads StudentList must allow for it.
                    StudentList.Add(new StudentInfo { IsAdd = true });//添加学生按钮
                }
            }

            else
            {
                // On failure the list is replaced by an empty collection while ClassPoint keeps
                // its previous value.
                StudentList = new ObservableCollection<StudentInfo>();
                //错误信息
                await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
            }
        }

        #region 重写的方法
        /// <summary>
        /// [自动初始化]
        /// </summary>
        /// <param name="initData">Init data.</param>
        public override void Init(object initData)
        {
            base.Init(initData);

            // A bare int is the class id and turns edit mode on. Anything else is expected to be a
            // List<object> holding the id at index 0 and the edit flag at index 1; another type
            // makes the as-cast give null, so the index access throws.
            if (initData is int)
            {
                _classId = Convert.ToInt32(initData);
                CanEdit = true;
            }
            else
            {
                //其他
                List<object> initArgs = initData as List<object>;
                _classId = Convert.ToInt32(initArgs[0]);
                CanEdit = Convert.ToBoolean(initArgs[1]);
            }
            //加载班级信息
            LoadClassInfo();
            //加载学生列表
            LoadStudentList();
        }

        /// <summary>
        /// 返回到该ViewModel，反传参数
        /// </summary>
        /// <returns>The init.</returns>
        /// <param name="returnedData">Returned data.</param>
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            // Data from a closed child page is dispatched by type: a bool reports whether
            // temporary accounts were added, a TopicType asks to delete or upgrade the class, and
            // anything else is taken as a new class name.
            if (returnedData is bool)
            {
                if (Convert.ToBoolean(returnedData))
                {//添加零时账号成功
                    // The student list is reloaded and the app's class list is refreshed with 0.
                    // _transfer is recorded so that BackCommand later passes true to the previous
                    // page.
                    LoadStudentList(true);
                    //重新加载老师主界面
                    (Application.Current as App).UpdateClassList(0);
                    _transfer = true;
                }
            }
            else if (returnedData is TopicType)
            {
                TopicType reType = (TopicType)returnedData;
                if (reType == TopicType.DeleteTopic)
                {
                    // Deletion is only requested here: the success alert says the request awaits
                    // the dean's handling and appends the response data, and the page stays open.
                    RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        { "cid", ClassInfo.Id.ToString() },
                    }, "class", "delete", false);
                    if (rr.Code == RequestResultCode.Success)
                    {
                        await CoreMethods.DisplayAlert("提示", "班级删除申请提交成功，等待教务长处理" + rr.Data, "确定");
                    }

                    else
                    {
                        await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
                    }
                }
                else if (reType == TopicType.UpdateTopic)
                {
                    // On a successful upgrade the page is popped first. The app's class list is
                    // then refreshed with the integer parsed from the response data, which must
                    // therefore be numeric.
                    RequestResult rr = await RestService.SendRequest(new Dictionary<string, string>
                    {
                        { "cid", ClassInfo.Id.ToString() },
                    }, "class", "upgrade", false);
                    if (rr.Code == RequestResultCode.Success)
                    {
                        await CoreMethods.DisplayAlert("提示", "班级升级成功", "确定");
                        await CoreMethods.PopPageModel(null, true);
                        (Application.Current as App).UpdateClassList(Convert.ToInt32(rr.Data.ToString()));
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("错误", rr.Data.ToString(), "确定");
                    }
                }
            }
            else
            {
                // A null or empty conversion is ignored, so only a non-empty string renames the
                // class.
                string name = Convert.ToString(returnedData);
                if (!string.IsNullOrEmpty(name))
                    ClassInfo.ClassName = name;
            }
        }
        #endregion

        #region mvvm
        /// <summary>
        /// 返回键
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {//返回键
                    // Passes _transfer back; it is false unless a bool true came back from a child
                    // page.
                    await CoreMethods.PopPageModel((object)_transfer, true);
                    // Completing tcs tells the AwaitCommand that the action has finished.
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// 返回按键
        /// </summary>
        public void OnBack()
        {
            // Leaving the page clears the unread marker for the class's IM id only when _chatting
            // is set. The null check covers a class whose details have not loaded yet.
            if (_chatting)
            {
                //聊天页面消失清除红点按钮
                _chatting = false;
                if (ClassInfo != null)
                {
                    Shared.GlobalData.GlobalData.Current.RaiseUserMessageClear(ClassInfo.ImId.ToString());
                }
            }
        }

        /// <summary>
        /// 编辑学生模式
        /// </summary>
        public ICommand StudentTransferCommand
        {
            get
            {
                return new FreshAwaitCommand(async (obj, tcs) =>
                {
                    // The transfer page opens only when the page is not in edit mode. It receives
                    // the class details and the command parameter as an object array, and the task
                    // completes in either case.
                    if (!CanEdit)
                    {
                        await CoreMethods.PushPageModel<TransferStudentPageViewModel>(new object[] { ClassInfo, obj }, true);
                    }

                    tcs.SetResult(true);
                });
            }
        }
        #endregion
    }
}
