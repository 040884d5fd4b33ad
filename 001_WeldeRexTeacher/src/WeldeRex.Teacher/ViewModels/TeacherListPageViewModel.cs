/*
 * Lists the teachers of the current user's team and lets that user add teachers, remove teachers
 * and rename the school. LoadDataInfo fetches the team from teacher/man_team on a worker thread,
 * sets TeamId and SchoolName, sorts the teachers, and appends a placeholder entry whose IsAdd
 * marks it as the add item. Tapping that entry pushes the add-teacher page, and SettingCommand
 * pushes the school name editor. What those pages return arrives in ReverseInit, where a string
 * replaces the school name and true reloads the list. Renames, reloads and removals all set
 * _isChanged, which ClosedCommand returns to the previous page.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Service;
using WeldeRex.Teacher.Interfaces;
using Newtonsoft.Json;
using Syncfusion.ListView.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace WeldeRex.Teacher
{
    public class TeacherListPageViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Becomes true after a rename, a reload on return, or a successful removal, and is never
        /// reset; the previous page receives it as a bool when this page closes.
        /// </summary>
        bool _isChanged = false;

        int _TeamId;

        /// <summary>
        /// 团队Id
        /// </summary>
        public int TeamId
        {
            get
            {
                return _TeamId;
            }
            set
            {
                if (_TeamId == value)
                    return;
                _TeamId = value;
                RaisePropertyChanged();
            }
        }

        bool _IsLoading;

        /// <summary>
        /// 是否加载中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _IsLoading;
            }
            set
            {
                if (_IsLoading == value)
                    return;
                _IsLoading = value;
                RaisePropertyChanged();
            }
        }


        string _SchoolName;

        /// <summary>
        /// 学校名称
        /// </summary>
        public string SchoolName
        {
            get { return _SchoolName; }
            set
            {
                if (string.Equals(_SchoolName, value, StringComparison.Ordinal))
                    return;
                _SchoolName = value;
                RaisePropertyChanged();
            }
        }

        TeacherInfo _LastTappedTeacher;

        /// <summary>
        /// 最近一个被选中的老师
        /// </summary>
        public TeacherInfo LastTappedTeacher
        {
            get { return _LastTappedTeacher; }
            set
            {
                if (Equals(_LastTappedTeacher, value))
                    return;
                _LastTappedTeacher = value;
                RaisePropertyChanged();
            }
        }

        List<TeacherInfo> _TeacherInfos;

        /// <summary>
        /// 老师信息
        /// </summary>
        public List<TeacherInfo> TeacherInfos
        {
            get { return _TeacherInfos; }
            set
            {
                if (Equals(_TeacherInfos, value))
                    return;
                _TeacherInfos = value;
                RaisePropertyChanged();
            }
        }

        public TeacherListPageViewModel()
        {
            LoadDataInfo();
        }

        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            // A returned string is taken as the new school name and is applied without asking the
            // server again.
            if (returnedData is string)
            {
                SchoolName = returnedData.ToString();
                _isChanged = true;
            }
            else if (returnedData is bool && Convert.ToBoolean(returnedData))
            {
                LoadDataInfo();
                _isChanged = true;
            }
        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    await CoreMethods.PopPageModel(_isChanged, true, true);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand SettingCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    // The current name is passed in so the editor can start from it.
                    await CoreMethods.PushPageModel<EditSchoolNamePageViewModel>(SchoolName, true);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand ItemTappedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    ItemTappedEventArgs args = item as ItemTappedEventArgs;

                    if (args != null)
                    {
                        var teacher = args.ItemData as TeacherInfo;
                        if (teacher != null)
                        {
                            // Taps on ordinary teacher rows do nothing here; only the placeholder
                            // entry opens the add page.
                            if (teacher.IsAdd)
                            {
                                await CoreMethods.PushPageModel<AddTeacherPageViewModel>();
                            }
                        }
                    }

                    tcs.SetResult(true);
                });
            }
        }

        /// <summary>
        /// Declared async void, so callers such as the constructor and DeleteCommand continue
        /// before the data arrives; IsLoading is true for the whole load.
        /// </summary>
        public async void LoadDataInfo()
        {
            IsLoading = true;
            // The old list is emptied first, so the view shows no rows until the new list is
            // assigned.
            TeacherInfos?.Clear();

            TeacherInfos = await Task.Run(() =>
            {
                List<TeacherInfo> teacherInfos = null;
                // .Result blocks the worker thread started by Task.Run, not the UI thread.
                var result = RestService.SendRequest(new Dictionary<string, string>
             {
                 {"op","0" },
             }, "teacher", "man_team").Result;

                if (result.Code == RequestResultCode.Success)
                {
                    // Template for DeserializeAnonymousType: it gives the expected shape, a team
                    // object with id and team_name plus a list of teachers.
                    var teacherTeam = new
                    {
                        team = new { id = 0, team_name = string.Empty },
                        list = new ObservableCollection<TeacherInfo>()
                    };

                    teacherTeam = JsonConvert.DeserializeAnonymousType(result.Data.ToString(), teacherTeam);

                    // A JSON body of "null" yields null, which leads to an empty list with only
                    // the placeholder.
                    if (teacherTeam == null)
                        teacherInfos = new List<TeacherInfo>();
                    else
                    {
                        TeamId = teacherTeam.team.id;
                        SchoolName = teacherTeam.team.team_name;
                        // Sorted by Points descending, then Id ascending; for example, (points 5,
                        // id 3), (points 9, id 2) and (points 5, id 1) end up in the order id 2,
                        // id 1, id 3.
                        teacherInfos = new List<TeacherInfo>(
                            teacherTeam.list
                            .OrderByDescending(x => x.Points)
                            .ThenBy(x => x.Id));
                    }
                }
                else
                {
                    teacherInfos = new List<TeacherInfo>();
                    // This code runs on a worker thread, so the alert is dispatched to the main
                    // thread and is not awaited by the load.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                    });
                }

                // The placeholder is appended on success and failure alike, so the list always
                // ends with the add entry; if nothing loads, it is the only row.
                teacherInfos.Add(new TeacherInfo() { IsAdd = true });

                return teacherInfos;
            });

            IsLoading = false;
        }

        public ICommand DeleteCommand
        {
            get
            {
                return new AwaitCommand(async (obj, tcs) =>
                {
                    // The command parameter is expected to be the teacher row; the confirm dialog
                    // is shown even when it is not a TeacherInfo, but then no request is sent.
                    TeacherInfo info = obj as TeacherInfo;
                    // The dialog states that the removed teacher's classes move to the current
                    // user.
                    var confirmed = await CoreMethods.DisplayAlert("提示", "您确定要从本教务组移除该老师？（该老师所管理班级将会自动转入您名下）", "确定", "取消");
                    if (confirmed && info != null)
                    {
                        var result = await RestService.SendRequest(new Dictionary<string, string>
                        {
                            { "tid", info.Id }
                        }, "teacher", "remove");

                        if (result.Code == RequestResultCode.Success)
                        {
                            _isChanged = true;
                            // The reload is not awaited, so UpdateClassList runs while the team
                            // list is still loading.
                            LoadDataInfo();
                            ((Application.Current as App)).UpdateClassList();
                        }
                        else
                        {
                            await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
                        }
                    }

                    tcs.SetResult(true);
                });
            }
        }
    }
}
