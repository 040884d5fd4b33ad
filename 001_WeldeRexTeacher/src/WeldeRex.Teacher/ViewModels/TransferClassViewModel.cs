/*
 * Backs a popup where the user picks a teacher and submits a class transfer to them. Init stores
 * the class id and starts loading the "teacher"/"team_teacher_list" endpoint. ItemTappedCommand
 * keeps at most one teacher selected and tracks that teacher in LastTappedTeacher. TransferCommand
 * confirms the choice and posts "class"/"transfer" with the class id and the chosen teacher's Id.
 * ClosedCommand empties the state and pops the popup.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Data;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using Syncfusion.DataSource.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class TransferClassViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Set in Init and sent as "cid" with the transfer request.
        /// </summary>
        int _classId;

        #region Bindable Properties
        private ObservableCollection<TeacherInfo> _teacherItems;
        public ObservableCollection<TeacherInfo> TeacherItems
        {
            get => _teacherItems;
            set
            {
                if (Equals(_teacherItems, value))
                    return;
                _teacherItems = value;
                // Replacing the list also raises a change for ItemTappedCommand, so the view
                // re-reads it and gets a new Command.
                RaisePropertyChanged(nameof(ItemTappedCommand));
                RaisePropertyChanged(nameof(TeacherItems));
            }
        }

        private TeacherInfo _lastTappedTeacher;
        public TeacherInfo LastTappedTeacher
        {
            get => _lastTappedTeacher;
            set
            {
                if (Equals(_lastTappedTeacher, value))
                    return;
                _lastTappedTeacher = value;
                RaisePropertyChanged(nameof(LastTappedTeacher));
            }
        }
        #endregion
        #region 构造
        public TransferClassViewModel()
        {
            // Starts as an empty collection, so the tap loop has something to iterate before the
            // load completes.
            TeacherItems = new ObservableCollection<TeacherInfo>();
            
        }
        #endregion
        #region 初始化
        public override void Init(object initData)
        {
            base.Init(initData);
            _classId = Convert.ToInt32(initData);
            LoadTeacherList();
        }
        #endregion

        #region 绑定事件
        private async void LoadTeacherList()
        {
            // No parameters are sent, so the class id plays no part in which teachers are listed.
            var result = await RestService.SendRequest(
                null,
                "teacher",
                "team_teacher_list");

            if (result.Code == RequestResultCode.Success)
            {
                var list = JsonConvert.DeserializeObject<ObservableCollection<TeacherInfo>>(result.Data.ToString());
                if (list == null)
                {
                    list = new ObservableCollection<TeacherInfo>();
                }
                // Ordered by Points descending, then by Id, matching the student ordering on the
                // class page.
                TeacherItems = new ObservableCollection<TeacherInfo>(list.OrderByDescending(x => x.Points).ThenBy(x => x.Id));
            }
            else
            {
                // On failure the list is set to empty before the alert is shown.
                TeacherItems = new ObservableCollection<TeacherInfo>();
                await CoreMethods.DisplayAlert("错误", "获取学生列表出错:" + result.Data.ToString(), "确定");
            }
        }

        /// <summary>
        /// 发送转让请求
        /// </summary>
        public ICommand TransferCommand
        {
            get
            {
                return new AwaitCommand(async (args, tcs) =>
                {
                    // Without a selected teacher, the user is prompted and the command completes
                    // without sending anything.
                    if (LastTappedTeacher == null) {
                        await CoreMethods.DisplayAlert("提示", "请选择要转让的老师", "确定");
                        tcs.SetResult(true);
                        return;
                    }
                    if(!await CoreMethods.DisplayAlert("提示", $"确认要将本班级转让给{LastTappedTeacher.Name}老师吗？", "确定", "取消"))
                    {
                        tcs.SetResult(true);
                        return;
                    }
                    var result = await RestService.SendRequest(
                        new Dictionary<string, string>
                        {
                            {"cid", _classId.ToString()},
                            {"to", LastTappedTeacher.Id},
                        },
                        "class",
                        "transfer");

                    if (result.Code == RequestResultCode.Success)
                    {
                        await CoreMethods.DisplayAlert(
                            "提示", "班级转让申请提交成功，等待教务长处理" + result.Data.ToString(), "确定");
                        // On success the popup closes with a null result. On failure it stays open
                        // so another teacher can be chosen.
                        await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null, true);
                    }
                    else
                    {
                        await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                    }
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand ClosedCommand
        {
            get { return new AwaitCommand(async (args, tcs) =>
            {
                // Clears and releases the list and the selection before popping, then calls
                // GC.Collect after the pop.
                TeacherItems.Clear();
                TeacherItems = null;
                LastTappedTeacher = null;
                await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null,true);
                GC.Collect();
                tcs.SetResult(true);
            }); }
        }

        public ICommand ItemTappedCommand
        {
            get
            {
                return new Command(args => {
                    var teacher = ((args as Syncfusion.ListView.XForms.ItemTappedEventArgs).ItemData) as TeacherInfo;
                    if(teacher == null)
                    {
                        return;
                    }
                    // Tapping the selected teacher deselects it. Tapping another teacher clears
                    // every flag first. For example, with A selected, tapping B leaves only B
                    // selected and sets LastTappedTeacher to B; tapping B again leaves nothing
                    // selected.
                    if (teacher.IsSelected)
                    {
                        LastTappedTeacher = null;
                        teacher.IsSelected = false;
                    }
                    else
                    {
                        foreach (var item in TeacherItems)
                        {
                            item.IsSelected = false;
                        }
                        teacher.IsSelected = true;
                        LastTappedTeacher = teacher;
                    }
                });
            }
        }
        #endregion
    }
}
