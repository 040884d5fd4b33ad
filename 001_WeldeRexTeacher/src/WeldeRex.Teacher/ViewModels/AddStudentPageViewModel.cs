/*
 * Drives a popup for adding a student to one class: Init takes the class and course from a
 * ClassDetail, the teacher finds a student by mobile number (typed or scanned), then saves. Saving
 * first asks the class service to add the student; if the server answers with anything other than
 * "0", the page switches to card mode (AddStudent false), where a card is activated either by
 * typed number and password or by a scanned card code, both through the student newrecharge call.
 * Scan pages report back through ReverseInit. _studentId, set only by a successful search, links
 * the search to every later request, and IsLoading keeps saves and typed-card activations from
 * overlapping.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class AddStudentPageViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Becomes true after any successful add and is never reset, so closing the popup reports
        /// whether at least one student was added while it was open.
        /// </summary>
        private bool _isAdd;
        /// <summary>
        /// Server id of the searched student; set only by a successful search and cleared by
        /// ClearData, it is sent as uid or sid in every add and activation request.
        /// </summary>
        private string _studentId = string.Empty; // ID
        private string _className = string.Empty; // 班级名称
        private string _courseName = string.Empty; // 课程名称
        private string _studentTelephone = string.Empty; // 电话
        private string _studentName = string.Empty; // 手机账户名称
        private string _headImage = string.Empty; // 头像
        private string _activeCard = string.Empty; // 卡号
        private string _activeCardPassword = string.Empty; // 卡密
        private string _activeCardValidateInfo = string.Empty; // 卡类型验证信息
        private bool _canSave = false; // 是否可用保存
        /// <summary>
        /// True shows the search-and-add view; false shows card entry, reached only when
        /// DoAddStudent gets a non-"0" answer and its flag allows it.
        /// </summary>
        private bool _addStudent = true; // 搜索还是开卡
        /// <summary>
        /// Both ids stay 0 unless Init receives a ClassDetail; they are sent as text, so a class id
        /// of 12 goes out as "12".
        /// </summary>
        private int _classId = 0;
        private int _courseId = 0;
        /// <summary>
        /// Guards SaveButtonClickedCommand and ActiveCardInputCommand against starting while a
        /// request is still in flight.
        /// </summary>
        private bool _isLoading;

        // 班级名称
        public string ClassName
        {
            get => _className;
            set
            {
                // Ordinal comparison skips the notification when the value is unchanged; every
                // setter in this class follows the same pattern.
                if (string.Equals(_className, value, StringComparison.Ordinal))
                {
                    return;
                }

                _className = value;
                RaisePropertyChanged(nameof(ClassName));
            }
        }

        // 课程名称
        public string CourseName
        {
            get => _courseName;
            set
            {
                if (string.Equals(_courseName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _courseName = value;
                RaisePropertyChanged(nameof(CourseName));
            }
        }

        // 学生号码
        public string StudentTelephone
        {
            get => _studentTelephone;
            set
            {
                if (string.Equals(_studentTelephone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentTelephone = value;
                // Also raises a change for UserNameChangedCommnand; since that property builds a
                // new Command on each read, a binding that re-reads it receives a fresh instance.
                RaisePropertyChanged(nameof(UserNameChangedCommnand));
                RaisePropertyChanged(nameof(StudentTelephone));
            }
        }

        // 手机账户名称
        public string StudentName
        {
            get => _studentName;
            set
            {
                if (string.Equals(_studentName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _studentName = value;
                RaisePropertyChanged(nameof(StudentName));
            }
        }

        // 头像
        public string HeadImage
        {
            get => _headImage;
            set
            {
                if (string.Equals(_headImage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _headImage = value;
                RaisePropertyChanged(nameof(HeadImage));
            }
        }

        // 卡号
        public string ActiveCard
        {
            get => _activeCard;
            set
            {
                if (string.Equals(_activeCard, value, StringComparison.Ordinal))
                {
                    return;
                }

                _activeCard = value;
                RaisePropertyChanged(nameof(ActiveCard));
            }
        }

        // 卡密
        public string ActiveCardPassword
        {
            get => _activeCardPassword;
            set
            {
                if (string.Equals(_activeCardPassword, value, StringComparison.Ordinal))
                {
                    return;
                }

                _activeCardPassword = value;
                RaisePropertyChanged(nameof(ActiveCardPassword));
            }
        }

        // 卡类型验证信息
        public string ActiveCardValidateInfo
        {
            get => _activeCardValidateInfo;
            set
            {
                if (string.Equals(_activeCardValidateInfo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _activeCardValidateInfo = value;
                RaisePropertyChanged(nameof(ActiveCardValidateInfo));
            }
        }

        // 是否可用保存
        public bool CanSave
        {
            get => _canSave;
            set
            {
                if (_canSave == value)
                {
                    return;
                }

                _canSave = value;
                RaisePropertyChanged(nameof(CanSave));
            }
        }

        // 搜索状态还是开卡状态
        public bool AddStudent
        {
            get => _addStudent;
            set
            {
                if (_addStudent == value)
                {
                    return;
                }

                _addStudent = value;
                RaisePropertyChanged(nameof(AddStudent));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                {
                    return;
                }

                _isLoading = value;
                // Raising for SaveButtonClickedCommand lets bindings re-read that command whenever
                // the loading state flips.
                RaisePropertyChanged(nameof(SaveButtonClickedCommand));
                RaisePropertyChanged(nameof(IsLoading));
            }
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // Only a ClassDetail sets up the class; any other init data leaves the ids at 0 and
            // the names empty.
            if (initData is ClassDetail classDetail)
            {
                _classId = classDetail.Id;
                _courseId = classDetail.CourseId;
                ClassName = classDetail.ClassName;
                // First throws when HomeworkCourseList has no course with this class's CourseId,
                // so that list must already contain it before the page opens.
                CourseName = HomeworkCourse.HomeworkCourseList.First(x => x.Id == _courseId).CourseName;
            }
        }

        // 清空数据，给下一次扫描用
        private void ClearData()
        {
            // Resets the found student and card inputs and disables saving, but leaves
            // StudentTelephone and AddStudent alone; callers that finish an add clear those
            // themselves.
            StudentName = string.Empty;
            _studentId = string.Empty;
            HeadImage = string.Empty;
            ActiveCard = string.Empty;
            ActiveCardPassword = string.Empty;
            ActiveCardValidateInfo = string.Empty;
            CanSave = false;
        }

        // 扫描界面退出后执行
        public override async void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);

            // 添加学生带回的数据
            if (returnedData is StudentInfo)
            {
                // A StudentInfo coming back from a child page closes this popup and passes that
                // object on as the popup result.
                await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(returnedData);
            }

            // 扫描带回的数据
            if (returnedData is CodeScanResult result)
            {
                var resultType = result.CodeType;
                switch (resultType)
                {
                    // 二维码扫描
                    case QRCodeType.UserAccount:
                        // A scanned account code is treated as a phone number and searched at
                        // once, exactly as if it had been typed.
                        StudentTelephone = result.CodeContent;
                        SearchCommand.Execute(null);
                        break;

                    // 卡号扫描
                    case QRCodeType.Card:
                        // Card scans need confirmation; the scanned content is sent as "code",
                        // whereas typed cards send "cid" and "cpw".
                        var confirmed = await CoreMethods.DisplayAlert("提示", "确定用该卡号为该同学开卡吗？", "开卡", "取消");
                        if (confirmed)
                        {
                            IsLoading = true;
                            var parameters = new Dictionary<string, string>
                            {
                                { "sid", _studentId },
                                { "code", result.CodeContent },
                                { "course", _courseId.ToString() },
                                { "class_id", _classId.ToString() }
                            };
                            var requestResult = await RestService.SendRequest(parameters, "student", "newrecharge");
                            if (requestResult.Code == RequestResultCode.Success)
                            {
                                // Success resets the page to an empty search view, ready for the
                                // next student, and marks that something was added.
                                await CoreMethods.DisplayAlert(string.Empty, "学生添加成功！", "确定");
                                ClearData();
                                StudentTelephone = string.Empty;
                                AddStudent = true;
                                _isAdd = true;
                                IsLoading = false;
                            }
                            else
                            {
                                // On failure the server's Data text is shown and the student stays
                                // selected, so another card can be tried.
                                await CoreMethods.DisplayAlert("错误", requestResult.Data.ToString(), "确定");
                                IsLoading = false;
                            }
                        }
                        break;
                }
            }
        }

        // 添加学生
        public async void DoAddStudent(bool showCardBoxWhenFailed = true)
        {
            // Asks the class service to add _studentId to _classId with ope "1". Success with Data
            // "0" means the student was added; any other Data on success means a card is needed,
            // and the page switches to card mode unless showCardBoxWhenFailed is false. A failed
            // request shows the server's Data text. IsLoading is cleared at the end on every path,
            // releasing the guard SaveButtonClickedCommand set before calling.
            var parameters = new Dictionary<string, string>
            {
                { "uid", _studentId },
                { "ope", "1" },
                { "cid", _classId.ToString() }
            };
            var requestResult = await RestService.SendRequest(parameters, "class", "man_student");
            if (requestResult.Code == RequestResultCode.Success)
            {
                if (requestResult.Data.ToString() == "0")
                {
                    await CoreMethods.DisplayAlert(string.Empty, "学生添加成功！", "确定");
                    ClearData();
                    StudentTelephone = string.Empty;
                    AddStudent = true;
                    _isAdd = true;
                }
                else
                {
                    // 需搜索指定卡
                    if (showCardBoxWhenFailed)
                    {
                        AddStudent = false;
                    }
                }
            }
            else
            {
                await CoreMethods.DisplayAlert(string.Empty, requestResult.Data.ToString(), "确定");
            }

            IsLoading = false;
        }

        // 打开扫描界面
        public ICommand ScanStudentCommand => new AwaitCommand(async (args, tcs) =>
        {
            // Opens the scanner for account codes; the scanned value comes back through
            // ReverseInit as a UserAccount result.
            await CoreMethods.PushPageModel<CodeScanPageViewModel>(QRCodeType.UserAccount);
            tcs.SetResult(true);
        });

        // 打开扫描界面
        public ICommand ScanCardCommand => new AwaitCommand(async (args, tcs) =>
        {
            // Opens the scanner for card codes; ReverseInit handles the result under the Card case
            // and asks for confirmation.
            await CoreMethods.PushPageModel<CodeScanPageViewModel>(QRCodeType.Card);
            tcs.SetResult(true);
        });

        // 输入卡号开卡
        public ICommand ActiveCardInputCommand => new AwaitCommand(async (obj, tcs) =>
        {
            // Ignored while another request is running; every exit path, including the early ones,
            // sets the tcs result.
            if (IsLoading)
            {
                tcs.SetResult(true);
                return;
            }

            // Both inputs are trimmed, so a card number of only spaces counts as empty and only
            // the validation hint is shown, with no request sent.
            var currentActiveCard = ActiveCard.Trim();
            var currentActiveCardPassword = ActiveCardPassword.Trim();

            if (string.IsNullOrEmpty(currentActiveCard) || string.IsNullOrEmpty(currentActiveCardPassword))
            {
                ActiveCardValidateInfo = "请输入正确的卡号和卡密";
                tcs.SetResult(true);
                return;
            }

            IsLoading = true;
            var parameters = new Dictionary<string, string>
            {
                { "sid", _studentId },
                { "course", _courseId.ToString() },
                { "cid", currentActiveCard },
                { "cpw", currentActiveCardPassword },
                { "class_id", _classId.ToString() }
            };

            // Same newrecharge call as a scanned card, but carrying the typed number and password.
            var requestResult = await RestService.SendRequest(parameters, "student", "newrecharge");
            if (requestResult.Code == RequestResultCode.Success)
            {
                await CoreMethods.DisplayAlert(string.Empty, "学生添加成功！", "确定");
                ClearData();
                StudentTelephone = string.Empty;
                AddStudent = true;
                _isAdd = true;
                IsLoading = false;
            }
            else
            {
                await CoreMethods.DisplayAlert("错误", requestResult.Data.ToString(), "确定");
                IsLoading = false;
            }

            tcs.SetResult(true);
        });

        // 关闭页面
        public ICommand ClosedCommand => new AwaitCommand(async (args, tcs) =>
        {
            // Returns _isAdd as the popup result, then forces a garbage collection before
            // completing.
            await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(_isAdd);
            GC.Collect();
            tcs.SetResult(true);
        });

        // 取消输入卡号验证
        public Command CancelActiveCardCommand => new Command(param =>
        {
            // Whatever the parameter, the command ends with the search view shown (AddStudent
            // true) and both the found student and the phone input cleared.
            AddStudent = Convert.ToBoolean(param);
            ClearData();
            StudentTelephone = string.Empty;
            AddStudent = true;
        });

        // 搜索学生
        public ICommand SearchCommand => new AwaitCommand(async (obj, tcs) =>
        {
            // Empty input ends silently; a number that fails the mobile check shows an alert and
            // sends no request.
            var telephone = StudentTelephone.Trim();
            if (string.IsNullOrEmpty(telephone))
            {
                tcs.SetResult(true);
                return;
            }

            if (!Common.CheckMobilephone(telephone))
            {
                await CoreMethods.DisplayAlert("错误", "请输入正确的手机号！", "确定");
                tcs.SetResult(true);
                return;
            }

            var parameters = new Dictionary<string, string>
            {
                { "account", telephone }
            };
            var requestResult = await RestService.SendRequest(parameters, "student", "search");

            if (requestResult.Code == RequestResultCode.Success)
            {
                // The anonymous object only supplies field names and types for
                // DeserializeAnonymousType; a null result, as for a JSON null reply, is treated as
                // no such student.
                var jsonInfo = new
                {
                    id = "",
                    name = "",
                    head_url = "",
                    tip = ""
                };

                jsonInfo = JsonConvert.DeserializeAnonymousType(requestResult.Data.ToString(), jsonInfo);
                if (jsonInfo == null)
                {
                    await CoreMethods.DisplayAlert(string.Empty, "搜索的学生不存在", "确定");
                    ClearData();
                    tcs.SetResult(true);
                    return;
                }

                // An empty head_url falls back to the bundled ding_head.png image.
                HeadImage = string.IsNullOrEmpty(jsonInfo.head_url) ? "ding_head.png" : jsonInfo.head_url;
                StudentName = jsonInfo.name;
                _studentId = jsonInfo.id;
                // Saving becomes possible only once a student id is known.
                CanSave = true;
            }
            else
            {
                await CoreMethods.DisplayAlert(string.Empty, requestResult.Data.ToString(), "确定");
                ClearData();
            }

            tcs.SetResult(true);
        });

        // 输入号码框内容变更
        public Command UserNameChangedCommnand => new Command(() =>
        {
            // Drops any student found earlier as soon as the box is empty or no longer a valid
            // mobile number, so CanSave turns false and the old id is not reused.
            var currentTelephone = StudentTelephone.Trim();

            // 内容为空或号码无效时，清空数据
            if (string.IsNullOrEmpty(currentTelephone) || !Common.CheckMobilephone(currentTelephone))
            {
                ClearData();
            }
        });

        // 添加学生
        public ICommand SaveButtonClickedCommand => new AwaitCommand((args, tcs) =>
        {
            // DoAddStudent is not awaited, so tcs completes at once; IsLoading, set here and
            // cleared at the end of DoAddStudent, is what blocks a second save meanwhile.
            if (!IsLoading)
            {
                IsLoading = true;
                DoAddStudent();
            }

            tcs.SetResult(true);
        });
    }
}
