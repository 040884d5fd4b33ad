/*
 * Loads a team's name and its teachers' classes from the REST service and exposes them as a flat
 * list for binding. Init stores an optional TeacherInfo and starts LoadDataInfo. LoadDataInfo runs
 * two requests in sequence on a worker task: first the team (SchoolName, TeamId), then the class
 * rows. It groups the rows by teacher into TeacherList entries. IsLoading is true for the whole
 * load, and a failed request shows an alert and leaves ExpandedItems null. ReverseInit either
 * takes a new school name or reloads, and the commands push detail pages or pop this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class ClassesListPageViewModel : FreshBasePageModel
    {
        private int _teamId;

        private bool _isLoading;

        private string _schoolName;

        private List<TeacherList> _expandedItems;

        private TeacherInfo _teacher;
        private string _preID;

        public int TeamId
        {
            get
            {
                return _teamId;
            }
            set
            {
                // Each setter raises a change only when the value differs, so assigning the same
                // value twice notifies once.
                if (_teamId != value)
                {
                    _teamId = value;
                    RaisePropertyChanged(nameof(TeamId));
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    RaisePropertyChanged(nameof(IsLoading));
                }
            }
        }

        public string SchoolName
        {
            get
            {
                return _schoolName;
            }
            set
            {
                // The comparison is ordinal, so a change of letter case alone still counts as new.
                if (!string.Equals(_schoolName, value, StringComparison.Ordinal))
                {
                    _schoolName = value;
                    RaisePropertyChanged(nameof(SchoolName));
                }
            }
        }

        public List<TeacherList> ExpandedItems
        {
            get
            {
                return _expandedItems;
            }
            set
            {
                // Lists are compared by reference, so adding to or clearing the same list in place
                // raises no change notification.
                if (!Equals(_expandedItems, value))
                {
                    _expandedItems = value;
                    RaisePropertyChanged(nameof(ExpandedItems));
                }
            }
        }

        public TeacherInfo Teacher
        {
            get
            {
                return _teacher;
            }
            set
            {
                if (!Equals(_teacher, value))
                {
                    _teacher = value;
                    RaisePropertyChanged(nameof(Teacher));
                }
            }
        }

        public ClassesListPageViewModel()
        {
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData != null)
            {
                // The as cast sets Teacher to null for any argument that is not a TeacherInfo.
                Teacher = initData as TeacherInfo;
            }

            // LoadDataInfo is async void and not awaited, so Init returns before any data has
            // arrived.
            LoadDataInfo();
        }

        public async void LoadDataInfo()
        {
            IsLoading = true;
            // This empties the currently bound list in place first. Because the setter compares
            // references, the clear itself raises no ExpandedItems change.
            ExpandedItems?.Clear();
            // Task.Run keeps the blocking .Result calls below off the UI thread. The list the task
            // returns is assigned after the await.
            ExpandedItems = await Task.Run(() =>
            {
                RequestResult dataResult;

                // Blocks the worker thread until the team request finishes. Op "2" is the only
                // parameter sent.
                dataResult = RestService.SendRequest(new Dictionary<string, string>()
                {
                    { "op", "2" }
                },
                                                        "teacher", "man_team", false).Result;

                if (dataResult.Code == RequestResultCode.Success)
                {
                    // The anonymous template only gives DeserializeAnonymousType the shape to
                    // fill, and only id and team_name are read from it.
                    var team = new
                    {
                        id = 0,
                        team_name = string.Empty,
                    };

                    team = JsonConvert.DeserializeAnonymousType(dataResult.Data.ToString(), team);

                    // These setters run on the worker thread, so their change notifications are
                    // raised there as well.
                    SchoolName = team.team_name.ToString();
                    TeamId = team.id;
                }
                else
                {
                    // The alert is marshalled to the main thread and shows the server's Data text
                    // as its message.
                    Device.BeginInvokeOnMainThread(async () => await CoreMethods.DisplayAlert("错误", dataResult.Data.ToString(), "确定"));

                    // Returning null here skips the class request, and ExpandedItems ends up null.
                    return null;
                }

                dataResult = RestService.SendRequest(new Dictionary<string, string>()
                {
                    {"return_type","1" }
                }, "class", "dean_class_list", false).Result;


                if (dataResult.Code == RequestResultCode.Success)
                {
                    // Wrapping one sample object in an array and calling ToList gives a List of
                    // the anonymous type. The deserializer can then produce a whole list of that
                    // type, replacing the sample element.
                    var teacherClasses = new[]
                    {
                        new
                        {
                            // The numeric fields are nullable, so missing JSON values become null;
                            // they are turned into 0 when the entries are built.
                            id = default(int?),
                            name = string.Empty,
                            username = string.Empty,
                            points=default(int?),
                            teacher_id = default(int?),
                            course_id = default(int?),
                            class_name=string.Empty,
                            course_name=string.Empty,
                            head_url=string.Empty,
                            course_url=string.Empty,
                            student_num =default(int?),
                        }
                    }.ToList();

                    teacherClasses = JsonConvert.DeserializeAnonymousType(dataResult.Data.ToString(), teacherClasses);

                    if (teacherClasses == null)
                    {
                        return null;
                    }

                    var result = new List<TeacherList>();

                    // Rows are grouped by teacher_id, and all rows with a null teacher_id fall
                    // into one group. For example, rows with teacher_id 5, 5 and 7 give two groups
                    // and three TeacherList entries.
                    foreach (var teacherGroup in teacherClasses.GroupBy(a => a.teacher_id).ToList())
                    {
                        SimpleTeacherInfo teacherInfo = null;

                        foreach (var item in teacherGroup)
                        {
                            // Only the first row of a group builds the SimpleTeacherInfo. Every
                            // entry in that group shares this one object, so a later change to it
                            // shows in all of them.
                            if (teacherInfo == null)
                            {
                                teacherInfo = new SimpleTeacherInfo
                                {
                                    Id = item.teacher_id?.ToString(),
                                    Name = item.name,
                                    UserName = item.username,
                                    HeadImage = string.IsNullOrEmpty(item.head_url) ? "ding_head.png" : item.head_url
                                };
                            }

                            // IsNoClass is true only for a group with exactly one row whose
                            // class_name is empty. A teacher with two rows is never marked, even
                            // if a class name is empty.
                            var teacherClass = new TeacherList
                            {
                                Id = item.id ?? 0,
                                TeacherInformation = teacherInfo,
                                ClassName = item.class_name,
                                CurrentBook = item.course_name,
                                Points = item.points ?? 0,
                                CourseId = item.course_id,
                                IsNoClass = teacherGroup.Count() == 1 && string.IsNullOrEmpty(item.class_name),
                                StudentCounts = item.student_num ?? 0
                            };

                            // Because the teacher info is shared, the prefix is added on the first
                            // matching row. Once the Name carries the prefix, the Name check fails
                            // for later rows, so the prefix is never doubled.
                            if (Teacher.Id == teacherClass.TeacherInformation.Id && Teacher.Name == teacherClass.TeacherInformation.Name)
                            {

                                teacherClass.TeacherInformation.Name = "(教务长)" + teacherClass.TeacherInformation.Name;
                            }

                            result.Add(teacherClass);
                        }
                    }

                    return result;
                }
                else
                {
                    Device.BeginInvokeOnMainThread(async () => await CoreMethods.DisplayAlert("错误", dataResult.Data.ToString(), "确定"));
                }

                return null;
            });

            // This runs after the task finishes, whether the load succeeded or failed.
            IsLoading = false;
        }

        /// <summary>
        /// Reverses the init.
        /// </summary>
        /// <param name="returnedData">Returned data.</param>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            // A returned string replaces SchoolName without reloading. A returned true reloads
            // everything. False and any other value are ignored.
            if (returnedData is string)
            {
                SchoolName = returnedData.ToString();
            }
            else if (returnedData is bool && Convert.ToBoolean(returnedData))
            {
                LoadDataInfo();
            }
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Each read of these properties creates a new AwaitCommand. Each handler completes the tcs
        /// it is given so the command is marked finished.
        /// </summary>
        public System.Windows.Input.ICommand ClassSelectedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    if (item is TeacherList)
                    {
                        var teacherList = item as TeacherList;

                        // The detail page receives the class Id and false as a two-item list for
                        // its init data.
                        var param = new List<object>() { teacherList.Id, false };

                        await CoreMethods.PushPageModel<DetailedClassPageViewModel>(param);
                    }

                    // This runs even when the item is not a TeacherList, so the command always
                    // completes.
                    tcs.SetResult(true);
                });
            }
        }

        public System.Windows.Input.ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    await CoreMethods.PopPageModel(false, true);
                    tcs.SetResult(true);
                });
            }
        }

        public System.Windows.Input.ICommand EducationalNewsCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    // This page is pushed with no init data. Whatever it hands back on pop reaches
                    // ReverseInit above.
                    await CoreMethods.PushPageModel<EducationalInformationViewModel>();
                    tcs.SetResult(true);
                });
            }
        }

        public System.Windows.Input.ICommand AddTeacherCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    // This page is also opened without init data, so a returned true from it
                    // triggers a full reload through ReverseInit.
                    await CoreMethods.PushPageModel<TeacherListPageViewModel>();
                    tcs.SetResult(true);
                });
            }
        }
    }
}
