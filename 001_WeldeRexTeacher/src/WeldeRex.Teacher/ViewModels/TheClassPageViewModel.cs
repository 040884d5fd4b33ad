/*
 * Backs the page for one class: it loads the class details and its students from the
 * "class"/"info" endpoint, using op 1 for details and op 2 for students. From there the user can
 * open a student, add a student, remove a student, remind a parent, or open the transfer, delete,
 * upgrade, rename and settings pages. Init takes either a bare class id, which makes the page
 * editable, or an id paired with an editable flag, and then starts both loads without awaiting
 * them. Values returned by pushed pages come back through ReverseInit, which picks a reload, a
 * rename, or a delete or upgrade request by the value's type. DeleteCommand and RingCommand share
 * one busy flag, and CanEdit gates both of them and the item tap.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Auth;
using WeldeRex.Shared.Data;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Syncfusion.SfRadialMenu.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class TheClassPageViewModel : FreshBasePageModel, IBackToPre
    {
        /// <summary>
        /// Set only in Init. The two load methods and the RaiseUserUpdated broadcast use it, while
        /// the remove, hint, delete and upgrade requests read ClassInfo.Id instead.
        /// </summary>
        int _classId;

        private bool _isDoCommand_data;
        /// <summary>
        /// Busy flag shared by DeleteCommand and RingCommand so only one of them runs at a time.
        /// Changing it also raises a change for RingCommand, so the view re-reads that property and
        /// receives a freshly built Command.
        /// </summary>
        private bool _isDoCommand
        {
            get { return _isDoCommand_data; }
            set
            {
                if (_isDoCommand_data == value) return;
                _isDoCommand_data = value;
                RaisePropertyChanged(nameof(RingCommand));
                RaisePropertyChanged(nameof(_isDoCommand));
            }
        }

        private bool _chatting = false;
        #region Bindable Properties

        ClassDetail _classInfo;
        public ClassDetail ClassInfo
        {
            get => _classInfo;
            set
            {
                if (Equals(_classInfo, value))
                    return;
                _classInfo = value;
                RaisePropertyChanged(nameof(ClassInfo));
            }
        }

        private ObservableCollection<StudentInfo> _studentList;
        public ObservableCollection<StudentInfo> StudentList
        {
            get => _studentList;
            set
            {
                if (Equals(_studentList, value))
                    return;
                _studentList = value;
                RaisePropertyChanged(nameof(StudentList));
            }
        }

        private bool _classMessage;
        public bool ClassMessage
        {
            get => _classMessage;
            set
            {
                if (_classMessage == value)
                    return;
                _classMessage = value;
                RaisePropertyChanged(nameof(ClassMessage));
            }
        }

        /// <summary>
        /// Defaults to true. Init overwrites it before either load starts, because both loads read
        /// it for the role parameter and the add tile.
        /// </summary>
        private bool _canEdit = true;
        public bool CanEdit
        {
            get => _canEdit;
            set
            {
                if (_canEdit == value)
                    return;
                _canEdit = value;
                RaisePropertyChanged(nameof(RingCommand));
                RaisePropertyChanged(nameof(CanEdit));
            }
        }
        #endregion

        #region 加载班级信息，学生列表
        /// <summary>
        /// Declared async void, so callers cannot await it or see its completion. The role field is
        /// a fixed "4" when the page is editable; otherwise it is the numeric value of
        /// LoginInfo.RoleType.
        /// </summary>
        public async void LoadClassInfo()
        {
            RequestResult result = await RestService.SendRequest(
                new Dictionary<string, string>
                {
                    {"op", "1" },
                    {"cid",  _classId.ToString()},
                    {"role",CanEdit? "4": ((int)LoginInfo.RoleType).ToString()},
                },
                "class",
                "info");

            if (result.Code == RequestResultCode.Success)
            {
                ClassInfo = JsonConvert.DeserializeObject<ClassDetail>(result.Data.ToString());
            }
            else
            {
                // On failure a placeholder holding only the id is kept, so later code that reads
                // ClassInfo.Id still finds an object.
                ClassInfo = new ClassDetail { Id = _classId };
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
            }
        }

        /// <summary>
        /// Uses the same endpoint and parameters as LoadClassInfo, except op "2", which returns a
        /// JSON array of students.
        /// </summary>
        public async void LoadStudentList(bool updateMessage=false)
        {
            RequestResult result = await RestService.SendRequest(
                new Dictionary<string, string>
                {
                    {"op", "2" },
                    {"cid",  _classId.ToString()},
                     {"role",CanEdit? "4": ((int)LoginInfo.RoleType).ToString()},
                },
                "class",
                "info");

            if (result.Code == RequestResultCode.Success)
            {
                var list = JsonConvert.DeserializeObject<List<StudentInfo>>(result.Data.ToString());
                // DeserializeObject returns null for a JSON "null" payload, so an empty list is
                // used instead.
                if(list == null) 
                {
                    list = new List<StudentInfo>();
                }

                // Orders by Points descending, then by Id. Id is a string, so ties compare as
                // text. For example, (Points 5, Id "7"), (9, "3") and (5, "2") come out in the
                // order "3", "2", "7".
                StudentList = new ObservableCollection<StudentInfo>(list.OrderByDescending(x=> x.Points).ThenBy(x=>x.Id));
                // When editable, a placeholder student with IsAdd set is appended last. Tapping it
                // opens the add-student page, and the remaining-ids broadcast in DeleteCommand
                // filters it out.
                if (CanEdit) 
                {
                    StudentList.Add(new StudentInfo
                    {
                        IsAdd =true
                    });
                }
            }
            else
            {
                // On failure the list is empty and gets no add tile, even when the page is
                // editable.
                StudentList = new ObservableCollection<StudentInfo>();
                await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// An int means an editable page. Any other value is expected to be a List&lt;object&gt;
        /// holding the class id at index 0 and the editable flag at index 1.
        /// </summary>
        public override void Init(object initData)
        {
            base.Init(initData);
            switch (initData)
            {
                case int i:
                    _classId = Convert.ToInt32(initData);
                    CanEdit = true;
                    break;
                default:
                    var param = initData as List<object>;
                    _classId = Convert.ToInt32(param[0]);
                    CanEdit = Convert.ToBoolean(param[1]);
                    break;
            }

            // Both loads start concurrently and neither is awaited, so the order in which
            // ClassInfo and StudentList get filled is not fixed.
            LoadClassInfo();
            LoadStudentList();
        }
        #endregion

        /// <summary>
        /// Handles what a pushed page returns. The action is chosen by the runtime type of
        /// returnedData, and types that are not listed are ignored.
        /// </summary>
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            switch (returnedData)
            {
                // True reloads the students and class details and asks App to refresh its class
                // list with 0. False does nothing.
                case bool flag:
                    var success = Convert.ToBoolean(returnedData);
                    if (success)
                    {
                        LoadStudentList(true);
                        LoadClassInfo();
                        ((Xamarin.Forms.Application.Current as App)).UpdateClassList(0);
                    }
                    break;
                // A returned ClassDetail only renames the current ClassInfo in place. A null or
                // empty name leaves it unchanged.
                case ClassDetail classDetail:
                    {
                        var newName = Convert.ToString(classDetail.ClassName);
                        if (!string.IsNullOrEmpty(newName))
                        {
                            this.ClassInfo.ClassName = newName;
                        }
                    }
                    break;
                // A TopicType value selects which request to send: DeleteTopic submits a class
                // deletion, and UpdateTopic submits a class upgrade.
                case TopicType type:
                    switch (type)
                    {
                        case TopicType.DeleteTopic:
                            {
                                var result = await RestService.SendRequest(
                                    new Dictionary<string, string>
                                    {
                                        {"cid",  ClassInfo.Id.ToString()},
                                    },
                                    "class",
                                    "delete");

                                if (result.Code == RequestResultCode.Success)
                                {
                                    // The delete request is only submitted for processing, so the
                                    // success alert appends the server's message instead of
                                    // leaving the page.
                                    await CoreMethods.DisplayAlert(
                                        "提示", "班级删除申请提交成功，等待教务长处理" + result.Data.ToString(), "确定");
                                }
                                else
                                {
                                    await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                                }
                            }
                            break;
                        case TopicType.UpdateTopic:
                            {
                                var result = await RestService.SendRequest(
                                    new Dictionary<string, string>
                                    {
                                        {"cid",  ClassInfo.Id.ToString()},
                                    },
                                    "class",
                                    "upgrade");

                                if (result.Code == RequestResultCode.Success)
                                {
                                    await CoreMethods.DisplayAlert("提示", "班级升级成功", "确定");
                                    // After an upgrade this page is popped, and the server data,
                                    // parsed as an int, is passed to UpdateClassList.
                                    await CoreMethods.PopPageModel(false, true, true);
                                    ((Xamarin.Forms.Application.Current as App)).UpdateClassList(Convert.ToInt32(result.Data.ToString()));
                                }
                                else
                                {
                                    await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                                }
                            }
                            break;
                    }
                    break;
                // Any string return value reloads only the student list.
                case string s:
                    {
                        LoadStudentList();
                    }
                    break;
            }
        }

        /// <summary>
        /// Only does something when _chatting is set. It then clears the flag and, if ClassInfo
        /// exists, raises a clear of user messages for the class's ImId.
        /// </summary>
        public void OnBack()
        {
            if (this._chatting)
            {
                this._chatting = false;
                if (ClassInfo != null)
                {
                    GlobalData.Current.RaiseUserMessageClear(ClassInfo.ImId.ToString());
                }
            }
        }
        public void Refresh()
        { }

        #region 绑定事件
        /// <summary>
        /// 返回
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                // The class list refresh is requested before the pop, and tcs completes only after
                // the pop finishes.
                return new AwaitCommand(async (item, tcs) =>
                {
                    ((Xamarin.Forms.Application.Current as App)).UpdateClassList(0);
                    await CoreMethods.PopPageModel(false, true, true); //刷新班级列表
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 班级设置
        /// </summary>
        public ICommand ManagerCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    if (ClassInfo != null)
                    {
                        // Passes the current ClassInfo to the settings page; a ClassDetail it
                        // returns is applied as a rename in ReverseInit.
                        await CoreMethods.PushPageModel<SetClassInfoPageViewModel>(ClassInfo);
                    }
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 进入个人成长信息
        /// </summary>
        public ICommand ItemTappedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    // If the arguments are not Syncfusion tap arguments, the cast yields null and
                    // the tap is ignored. Taps are also ignored while a delete or hint is running,
                    // or when the page is not editable.
                    var e = item as Syncfusion.ListView.XForms.ItemTappedEventArgs;
                    if (ClassInfo != null && e != null)
                    {
                        if(!this._isDoCommand && this.CanEdit)
                        {
                            var info = e.ItemData as StudentInfo;
                            if (info != null)
                            {
                                if (!info.IsAdd)
                                {
                                    // The student page receives a two-item list: the class at
                                    // index 0 and the student at index 1.
                                    var param = new List<Object> { ClassInfo, info };
                                    await CoreMethods.PushPageModel<StudentSailingPageViewModel>(param);
                                }
                                else
                                {
                                    await CoreMethods.PushPageModel<AddStudentPageViewModel>(ClassInfo);
                                }
                            }
                        }
                        
                    }
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 删除学生
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                // Removing a student requires confirmation. If the user cancels, or if info is
                // null, the busy flag is still reset at the end.
                return new Command<StudentInfo>(async (info) =>
                {
                    if (_isDoCommand || !this.CanEdit)
                        return;
                    _isDoCommand = true;
                    if (await CoreMethods.DisplayAlert("提示", "您确定要从班级中移除该同学？删除后再次加入班级需要重新开卡", "确定", "取消"))
                    {
                        if (info != null)
                        {
                            var result = await RestService.SendRequest(
                                new Dictionary<string, string>
                                {
                                    {"uid",info.Id},
                                    {"ope","0"},
                                    { "cid",ClassInfo.Id.ToString()},
                                },
                                "class",
                                "man_student");

                            if (result.Code == RequestResultCode.Success)
                            {
                                // On success the student is removed from the local list instead of
                                // reloading it. The class details are then refetched so
                                // class-level data reflects the removal.
                                StudentList.Remove(info);
                                GlobalData.Current.RaiseUserUpdated(
                                    _classId,
                                    from x in StudentList where !x.IsAdd select x.Id);
                                LoadClassInfo();
                            }
                            else
                            {
                                await CoreMethods.DisplayAlert("", result.Data.ToString(), "确定");
                            }
                        }
                    }
                    _isDoCommand = false;
                });
            }
        }

        /// <summary>
        /// 提醒家长按钮
        /// </summary>
        public ICommand RingCommand
        {
            get
            {
                // The busy flag is set synchronously before the work is posted to the main thread,
                // so a second tap arriving in between already returns early.
                return new Command<StudentInfo>((info) =>
                {
                    if (_isDoCommand || !this.CanEdit)
                        return;
                    _isDoCommand = true;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // A student who is not Hintable releases the flag and returns without
                        // sending any request.
                        if (!info.Hintable)
                        {
                            _isDoCommand = false;
                            return;
                        }

                        var result = await RestService.SendRequest(
                            new Dictionary<string, string>
                            {
                                {"uid",info.Id},
                                {  "cid",ClassInfo.Id.ToString()},
                            },
                            "class",
                            "hint_student");

                        if (result.Code == RequestResultCode.Success)
                        {
                            // Clearing Hintable makes later taps on the same student return early.
                            // The 500 ms delay keeps the busy flag set slightly longer.
                            info.Hintable = false;
                            await Task.Delay(500);
                        }
                        else
                        {
                            await CoreMethods.DisplayAlert("", result.Data.ToString(), "确定");
                        }
                            
                        _isDoCommand = false;
                    });
                });
            }
        }

        /// <summary>
        /// 转让班级
        /// </summary>
        public ICommand TransferClassCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    if (ClassInfo != null)
                    {
                        // Passes the int class id, which TransferClassViewModel.Init converts with
                        // Convert.ToInt32.
                        await CoreMethods.PushPageModel<TransferClassViewModel>(ClassInfo.Id);
                    }
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 删除班级
        /// </summary>
        public ICommand DeleteClassCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // Delete and upgrade push the same confirmation page and differ only in the
                    // TopicType value passed to it; ReverseInit acts on a TopicType that comes
                    // back.
                    await CoreMethods.PushPageModel<DeleteClassConfirmViewModel>(TopicType.DeleteTopic);
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 班级升级
        /// </summary>
        public ICommand UpgradeClassCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    await CoreMethods.PushPageModel<DeleteClassConfirmViewModel>(TopicType.UpdateTopic);
                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// 设置菜单
        /// </summary>
        public ICommand SettingCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    await CoreMethods.PushPageModel<SettingPageViewModel>(true);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand RenameClassCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    if (ClassInfo != null)
                    {
                        await CoreMethods.PushPageModel<SetClassInfoPageViewModel>(ClassInfo);
                    }
                    tcs.SetResult(true);
                });
            }
        }
        #endregion
    }
}
