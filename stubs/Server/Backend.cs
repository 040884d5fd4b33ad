// Stand-in for the backend's, the messaging server's and the SMS gateway's actions: POST /{module}/{action} answers {"code", "data"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WeldeRex.Server
{
    public static class ResultCode
    {
        public const int Success = 0;
        public const int Failure = 1;
        public const int TokenInvalid = 2;
    }

    sealed class Refusal : Exception
    {
        public Refusal(string message) : base(message) { }
    }

    sealed class Backend
    {
        static readonly HashSet<string> _open = new HashSet<string> { "account/login", "account/send_msg", "account/check_msg", "account/reset_password",
            "account/check_register", "account/add_admin", "account/exception", "common/start_app_param" };
        static readonly string[] _imageTypes = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };
        readonly ServerState S;
        readonly Dictionary<string, Func<object>> _actions;
        readonly Random _random = new Random();
        HttpRequest _request;
        IFormCollection _form;
        string _token;
        Teacher Me;

        public Backend(ServerState state)
        {
            S = state;
            _actions = new Dictionary<string, Func<object>>
            {
                ["account/login"] = Login, ["account/send_msg"] = SendMsg, ["account/check_msg"] = CheckMsg, ["account/reset_password"] = ResetPassword,
                ["account/check_register"] = CheckRegister, ["account/add_admin"] = AddAdmin, ["account/exception"] = ExceptionReport,
                ["common/start_app_param"] = StartAppParam, ["common/feedback"] = Feedback, ["common/set_head"] = SetHead,
                ["common/modify_password"] = ModifyPassword, ["common/logout"] = Logout, ["common/delete_account"] = DeleteAccount, ["common/message"] = Message,
                ["teacher/info"] = TeacherInfoAction, ["teacher/is_admin"] = () => S.IsDean(Me) ? "1" : "0", ["teacher/class_list"] = ClassList,
                ["teacher/dean_id"] = DeanId, ["teacher/man_team"] = ManTeam, ["teacher/team_teacher_list"] = TeamTeacherList, ["teacher/search"] = SearchTeacher,
                ["teacher/add"] = AddTeacher, ["teacher/remove"] = RemoveTeacher, ["teacher/get_student_opened_unit"] = OpenedUnits,
                ["teacher/get_student_stars"] = Stars, ["teacher/open_unit"] = OpenUnit,
                ["class/info"] = ClassInfo, ["class/student_id"] = StudentIds, ["class/dean_class_list"] = DeanClassList, ["class/delete"] = DeleteClass,
                ["class/upgrade"] = Upgrade, ["class/man_student"] = ManStudent, ["class/hint_student"] = HintStudent, ["class/edit"] = EditClass,
                ["class/man_request"] = ManRequest, ["class/transfer"] = TransferClass, ["class/student_transfer"] = StudentTransfer,
                ["student/search"] = SearchStudent, ["student/newrecharge"] = NewRecharge,
                ["im/login"] = ImLogin, ["im/logout"] = () => { Me.ImOnline = false; return ""; }, ["im/avatar"] = ImAvatar, ["im/name"] = ImName,
                ["im/push"] = ImPush, ["im/poll"] = ImPoll,
            };
        }

        public string Handle(HttpRequest request, IFormCollection form, string key)
        {
            int code = ResultCode.Success;
            object data;
            lock (S.Sync)
            {
                _request = request;
                _form = form;
                _token = request.Headers["X-Token"].ToString();
                Me = S.Sessions.TryGetValue(_token, out var id) ? S.Teacher(id) : null;
                try
                {
                    if (!_actions.TryGetValue(key, out var action))
                        throw new Refusal("未知的接口");
                    if (Me == null && !_open.Contains(key))
                        (code, data) = (ResultCode.TokenInvalid, "登录已失效，请重新登录");
                    else
                        data = action();
                }
                catch (Refusal r)
                {
                    (code, data) = (ResultCode.Failure, r.Message);
                }
            }
            return JsonConvert.SerializeObject(new { code, data });
        }

        string Arg(string key) => _form != null && _form.TryGetValue(key, out var v) ? v.ToString().Trim() : null;

        string Need(string key, string message = "参数错误")
        {
            var v = Arg(key);
            return string.IsNullOrEmpty(v) ? throw new Refusal(message) : v;
        }

        int Int(string key) => int.TryParse(Arg(key), out var n) ? n : throw new Refusal("参数错误");

        static string Null(string s) => string.IsNullOrEmpty(s) ? null : s;

        string Phone()
        {
            var phone = Arg("account") ?? "";
            return Regex.IsMatch(phone, @"^1\d{10}$") ? phone : throw new Refusal("手机号格式不正确");
        }

        #region account
        object Login()
        {
            var t = S.FindTeacher(Need("account", "请输入账号")) ?? throw new Refusal("该账号不存在");
            if (ServerState.Md5(Arg("password")) != t.PasswordMd5)
                throw new Refusal("密码错误");
            var token = Guid.NewGuid().ToString("N");
            S.Sessions[token] = t.Id;
            return new { id = t.Id.ToString(), account = t.Phone, name = t.Name, actived = t.Actived, token };
        }

        object SendMsg()
        {
            var phone = Phone();
            var code = _random.Next(0, 1000000).ToString("D6");
            S.Sms[phone] = new SmsCode { Code = code, Expires = DateTime.UtcNow + S.SmsLifetime };
            Console.WriteLine($"SMS to {phone}: {code}");
            return "";
        }

        object CheckMsg()
        {
            var phone = Phone();
            var code = Need("code", "请输入验证码");
            if (!S.Sms.TryGetValue(phone, out var sms) || sms.Used)
                throw new Refusal("请先获取验证码");
            if (DateTime.UtcNow > sms.Expires)
                throw new Refusal("验证码已过期，请重新获取");
            if (sms.Code != code)
                throw new Refusal("验证码错误");
            sms.Used = true;
            sms.VerifiedUntil = DateTime.UtcNow.AddMinutes(30);
            return "";
        }

        void UseVerified(string phone)
        {
            if (!S.Sms.TryGetValue(phone, out var sms) || !(sms.VerifiedUntil > DateTime.UtcNow))
                throw new Refusal("请先验证手机号");
            sms.VerifiedUntil = null;
        }

        object ResetPassword()
        {
            var phone = Phone();
            var password = Need("password", "密码不能为空");
            var t = S.FindTeacher(phone) ?? throw new Refusal("该手机号未注册");
            UseVerified(phone);
            t.PasswordMd5 = ServerState.Md5(password);
            return "";
        }

        object CheckRegister() => S.FindTeacher(Phone()) != null ? throw new Refusal("该手机号已注册") : "";

        object AddAdmin()
        {
            var phone = Phone();
            if (S.FindTeacher(phone) != null)
                throw new Refusal("该手机号已注册");
            var name = Need("name", "用户名不能为空");
            var password = Need("password", "密码不能为空");
            UseVerified(phone);
            var t = new Teacher { Id = S.NextId(S.Teachers, x => x.Id, 1001), Phone = phone, Name = name, PasswordMd5 = ServerState.Md5(password) };
            S.Teachers.Add(t);
            return t.Id.ToString();
        }

        object ExceptionReport()
        {
            S.Exceptions.Add(_form?.ToDictionary(x => x.Key, x => x.Value.ToString()) ?? new Dictionary<string, string>());
            return "";
        }
        #endregion

        #region common
        object StartAppParam()
        {
            if (Arg("app") != "com.only.reot.teacher")
                throw new Refusal("未知的应用");
            var token = Guid.NewGuid().ToString("N");
            S.LaunchTokens[token] = Me?.Id ?? 0;
            return token;
        }

        object Feedback()
        {
            JObject info;
            try
            {
                info = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Need("data", "反馈内容不能为空"))));
            }
            catch (FormatException)
            {
                throw new Refusal("反馈内容格式错误");
            }
            catch (JsonException)
            {
                throw new Refusal("反馈内容格式错误");
            }
            if (string.IsNullOrWhiteSpace((string)info["remarks"]))
                throw new Refusal("反馈意见不能为空");
            var id = S.Feedbacks.Count + 1;
            var entry = info.Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
            entry["user_id"] = Me.Id.ToString();
            foreach (var file in _form.Files)
                entry[file.Name] = Store(file, $"feedback{id}_");
            S.Feedbacks.Add(entry);
            return id;
        }

        string Store(IFormFile file, string prefix)
        {
            var ext = Path.GetExtension(file.FileName ?? "").ToLowerInvariant();
            var name = prefix + Guid.NewGuid().ToString("N") + ext;
            using var ms = new MemoryStream();
            file.CopyTo(ms);
            S.Files[name] = new StoredFile { ContentType = _imageTypes.Contains(ext) || string.IsNullOrEmpty(file.ContentType) ? Mime(ext) : file.ContentType, Bytes = ms.ToArray() };
            return $"{_request.Scheme}://{_request.Host}/files/{name}";
        }

        public static string Mime(string ext) => ext switch
        {
            ".png" => "image/png", ".jpg" or ".jpeg" => "image/jpeg", ".gif" => "image/gif", ".bmp" => "image/bmp", ".webp" => "image/webp",
            _ => "application/octet-stream"
        };

        object SetHead()
        {
            Me.HeadUrl = Need("head", "头像地址不能为空");
            return "";
        }

        object ModifyPassword()
        {
            if (ServerState.Md5(Arg("old")) != Me.PasswordMd5)
                throw new Refusal("原密码错误");
            Me.PasswordMd5 = ServerState.Md5(Need("new", "新密码不能为空"));
            return "";
        }

        object Logout()
        {
            S.Sessions.Remove(_token);
            Me.ImOnline = false;
            return "";
        }

        object DeleteAccount()
        {
            var team = S.TeamOf(Me);
            if (team != null && team.DeanId == Me.Id)
            {
                foreach (var t in S.Members(team).ToList())
                    t.TeamId = null;
                S.Teams.Remove(team);
                S.Requests.Where(r => r.TeamId == team.Id && r.Status == RequestStatus.Pending).ToList().ForEach(r => r.Status = RequestStatus.Refused);
            }
            foreach (var c in S.ClassesOf(Me.Id).ToList())
                RemoveClass(c);
            S.Requests.Where(r => (r.TeacherId == Me.Id || r.ToId == Me.Id) && r.Status == RequestStatus.Pending).ToList().ForEach(r => r.Status = RequestStatus.Refused);
            foreach (var token in S.Sessions.Where(x => x.Value == Me.Id).Select(x => x.Key).ToList())
                S.Sessions.Remove(token);
            S.Messages.RemoveAll(m => m.ToUser == Me.Id);
            S.Pending.Remove(Me.Id);
            S.Teachers.Remove(Me);
            return "";
        }

        object Message()
        {
            var id = Arg("id");
            return S.Messages.Where(m => m.ToUser == Me.Id && (string.IsNullOrEmpty(id) || m.Id.ToString() == id)).OrderBy(m => m.Id)
                .Select(m => new { id = m.Id, title = m.Title, content = m.Content, from_user = m.FromUser, to_user = m.ToUser.ToString(), send_time = m.SendTime,
                    is_read = m.IsRead, type = m.Type, attach_data = m.AttachData }).ToList();
        }
        #endregion

        #region teacher
        object TeacherInfo(Teacher t) => new
        {
            id = t.Id.ToString(), username = t.Phone, head_url = Null(t.HeadUrl), role = S.IsDean(t) ? "教务长" : "老师", name = t.Name,
            school_name = S.TeamOf(t)?.Name, id_number = t.IdNumber, points = t.Points
        };

        object TeacherInfoAction()
        {
            switch (Arg("ope"))
            {
                case "0":
                    return TeacherInfo(Me);
                case "1":
                    Me.Name = Need("name", "姓名不能为空");
                    return "";
                default:
                    throw new Refusal("参数错误");
            }
        }

        object ClassDetail(SchoolClass c, int ranking = 0) => new
        {
            id = c.Id, class_name = c.Name, school_name = S.TeamOf(S.Teacher(c.TeacherId))?.Name ?? "", course_name = ServerState.CourseNames[c.CourseId],
            course_id = c.CourseId, student_num = c.Students.Count, im_id = "class_" + c.Id, teacher_id = c.TeacherId, points = S.ClassPoints(c), ranking
        };

        object ClassList()
        {
            var own = S.ClassesOf(Me.Id).ToList();
            var ranked = own.OrderByDescending(S.ClassPoints).ToList();
            return own.Select(c => ClassDetail(c, ranked.IndexOf(c) + 1)).ToList();
        }

        object DeanId()
        {
            var team = S.TeamOf(Me);
            if (team == null)
                return "";
            var dean = S.Teacher(team.DeanId);
            return new { id = dean.Id.ToString(), name = dean.Name };
        }

        Team MyTeam() => S.TeamOf(Me) ?? throw new Refusal("您还没有加入教务群");

        Team DeanTeam()
        {
            var team = MyTeam();
            return team.DeanId == Me.Id ? team : throw new Refusal("只有教务长可以管理教务组");
        }

        object ManTeam()
        {
            switch (Arg("op"))
            {
                case "0":
                    var team = MyTeam();
                    return new { team = new { id = team.Id, team_name = team.Name }, list = S.Members(team).Select(TeacherInfo).ToList() };
                case "1":
                    DeanTeam().Name = Need("name", "教务组名称不能为空");
                    return "";
                case "2":
                    team = MyTeam();
                    return new { id = team.Id, team_name = team.Name };
                default:
                    throw new Refusal("参数错误");
            }
        }

        object TeamTeacherList() => S.Members(S.TeamOf(Me)).Where(t => t.Id != Me.Id).Select(TeacherInfo).ToList();

        object SearchTeacher()
        {
            var t = S.FindTeacher(Arg("account"));
            if (t == null)
                throw new Refusal("该老师不存在");
            var team = S.TeamOf(t);
            return new { id = t.Id.ToString(), name = t.Name, head_url = t.HeadUrl, tip = team == null ? "" : "已加入" + team.Name };
        }

        object AddTeacher()
        {
            var team = DeanTeam();
            var t = S.Teacher(Int("tid")) ?? throw new Refusal("该老师不存在");
            if (t.TeamId == team.Id)
                throw new Refusal("该老师已在本教务组");
            if (t.TeamId != null)
                throw new Refusal("该老师已加入其他教务组");
            t.TeamId = team.Id;
            return "";
        }

        object RemoveTeacher()
        {
            var team = DeanTeam();
            var t = S.Teacher(Int("tid"));
            if (t == null || t.TeamId != team.Id)
                throw new Refusal("该老师不在本教务组");
            if (t.Id == Me.Id)
                throw new Refusal("不能移除自己");
            foreach (var c in S.ClassesOf(t.Id).ToList())
                c.TeacherId = Me.Id;
            t.TeamId = null;
            S.Requests.Where(r => (r.TeacherId == t.Id || r.ToId == t.Id) && r.Status == RequestStatus.Pending).ToList().ForEach(r => r.Status = RequestStatus.Refused);
            return "";
        }

        (SchoolClass, Student, UnitState) Unit(bool withOrder)
        {
            var c = Editable(Int("class_id"));
            var st = InClass(c, Int("student_id"));
            var order = withOrder ? Int("unit_order") : 0;
            return (c, st, st.Units.FirstOrDefault(u => u.Course == c.CourseId && u.Order == order));
        }

        object OpenedUnits()
        {
            var (c, st, _) = Unit(false);
            return Enumerable.Range(1, ServerState.UnitsPerCourse).Select(n =>
            {
                var u = st.Units.FirstOrDefault(x => x.Course == c.CourseId && x.Order == n);
                return new { unit_order = n, is_show = u == null ? 0 : 1, has_new = u?.HasNew == true ? 1 : 0 };
            }).ToList();
        }

        object Stars()
        {
            var (_, _, u) = Unit(true);
            return ServerState.Modules.Select((name, i) => new
            {
                id = i + 1, module_name = name, stars = u != null && u.Stars.TryGetValue(name, out var n) ? n : 0, is_exist = u?.Stars.ContainsKey(name) == true ? 1 : 0
            }).ToList();
        }

        object OpenUnit()
        {
            var (_, _, u) = Unit(true);
            (u ?? throw new Refusal("此单元还未学习")).HasNew = false;
            return "";
        }
        #endregion

        #region class
        bool CanEdit(SchoolClass c)
        {
            if (c.TeacherId == Me.Id)
                return true;
            var team = S.TeamOf(S.Teacher(c.TeacherId));
            return team != null && team.DeanId == Me.Id;
        }

        SchoolClass Editable(int id)
        {
            var c = S.Class(id) ?? throw new Refusal("班级不存在");
            return CanEdit(c) ? c : throw new Refusal("您无权管理该班级");
        }

        Student InClass(SchoolClass c, int studentId) => c.Students.Contains(studentId) ? S.Student(studentId) : throw new Refusal("该学生不在本班级中");

        bool HintedToday(SchoolClass c, int studentId) => c.Hinted.TryGetValue(studentId, out var d) && d.Date == DateTime.Now.Date;

        object ClassInfo()
        {
            var c = Editable(Int("cid"));
            switch (Arg("op"))
            {
                case "1":
                    return ClassDetail(c, 0);
                case "2":
                    return c.Students.Select(S.Student).Select(st => new
                    {
                        id = st.Id.ToString(), username = st.Phone, head_url = Null(st.HeadUrl), post = st.Post, name = st.Name, student_remark = st.Remark ?? st.Name,
                        points = st.Points, school_id = st.SchoolId, id_number = st.IdNumber, hintable = HintedToday(c, st.Id) ? 0 : 1
                    }).ToList();
                default:
                    throw new Refusal("参数错误");
            }
        }

        object StudentIds() => (Arg("cid") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries)
            .Select(x => int.TryParse(x, out var id) ? S.Class(id) : null).Where(c => c != null && CanEdit(c))
            .SelectMany(c => c.Students.Select(st => new { class_id = c.Id, student_id = st.ToString() })).ToList();

        object Row(Teacher t, SchoolClass c) => new
        {
            id = c?.Id, name = t.Name, username = t.Phone, points = c == null ? (int?)null : S.ClassPoints(c), teacher_id = t.Id, course_id = c?.CourseId, class_id = c?.Id,
            class_name = c?.Name ?? "", course_name = c == null ? "" : ServerState.CourseNames[c.CourseId], head_url = t.HeadUrl, course_url = "", student_num = c?.Students.Count ?? 0
        };

        object DeanClassList()
        {
            if (Arg("return_type") == "1")
                return S.Members(DeanTeam()).SelectMany(t =>
                {
                    var own = S.ClassesOf(t.Id).ToList();
                    return own.Count == 0 ? new[] { Row(t, null) } : own.Select(c => Row(t, c));
                }).ToList();
            var team = S.TeamOf(Me);
            var teachers = team == null ? new List<Teacher> { Me } : S.Members(team).ToList();
            return teachers.SelectMany(t => S.ClassesOf(t.Id).Select(c => Row(t, c))).ToList();
        }

        AdminRequest FileRequest(int opCode, int? toId)
        {
            var c = S.Class(Int("cid")) ?? throw new Refusal("班级不存在");
            if (c.TeacherId != Me.Id)
                throw new Refusal(opCode == 3 ? "只能删除自己的班级" : "只能转让自己的班级");
            var team = S.TeamOf(Me) ?? throw new Refusal("您还没有加入教务群，无法提交申请");
            if (S.Requests.Any(r => r.ClassId == c.Id && r.Status == RequestStatus.Pending))
                throw new Refusal("该班级已有申请正在等待教务长处理");
            var request = new AdminRequest
            {
                Id = S.NextId(S.Requests, r => r.Id, 1), OpCode = opCode, TeacherId = Me.Id, TeamId = team.Id, ClassId = c.Id, ClassName = c.Name, ToId = toId, SendTime = ServerState.Now
            };
            S.Requests.Add(request);
            S.Notify(team.DeanId, "ClassAdmin", request.Id.ToString());
            return request;
        }

        object DeleteClass()
        {
            FileRequest(3, null);
            return "";
        }

        object TransferClass()
        {
            var to = S.Teacher(Int("to"));
            if (to == null || to.Id == Me.Id || to.TeamId == null || to.TeamId != Me.TeamId)
                throw new Refusal("只能转让给本教务组的其他老师");
            FileRequest(2, to.Id);
            return "";
        }

        void RemoveClass(SchoolClass c)
        {
            S.Classes.Remove(c);
            foreach (var st in c.Students.Select(S.Student))
                if (!S.Classes.Any(x => x.CourseId == c.CourseId && x.Students.Contains(st.Id)))
                    st.Courses.Remove(c.CourseId);
            S.Requests.Where(r => r.ClassId == c.Id && r.Status == RequestStatus.Pending).ToList().ForEach(r => r.Status = RequestStatus.Refused);
        }

        object Upgrade()
        {
            var c = Editable(Int("cid"));
            if (c.CourseId >= ServerState.CourseNames.Length - 1)
                throw new Refusal("该班级已经是最高级别，无法升级");
            c.CourseId++;
            foreach (var st in c.Students.Select(S.Student).Where(st => !st.Courses.Contains(c.CourseId)))
                st.Courses.Add(c.CourseId);
            return c.Id;
        }

        object ManStudent()
        {
            var c = Editable(Int("cid"));
            var uid = Int("uid");
            switch (Arg("ope"))
            {
                case "0":
                    InClass(c, uid);
                    c.Students.Remove(uid);
                    c.Hinted.Remove(uid);
                    return "";
                case "1":
                    var st = S.Student(uid) ?? throw new Refusal("该学生不存在");
                    if (c.Students.Contains(uid))
                        throw new Refusal("该学生已在本班级中");
                    if (!st.Courses.Contains(c.CourseId))
                        return "1";
                    c.Students.Add(uid);
                    return "0";
                default:
                    throw new Refusal("参数错误");
            }
        }

        object HintStudent()
        {
            var c = Editable(Int("cid"));
            var st = InClass(c, Int("uid"));
            if (HintedToday(c, st.Id))
                throw new Refusal("今天已经提醒过该学生家长了");
            c.Hinted[st.Id] = DateTime.Now;
            return "";
        }

        object EditClass()
        {
            var name = Need("name", "班级名称不能为空");
            switch (Arg("ope"))
            {
                case "0":
                    if (!Me.Actived)
                        throw new Refusal("账号未激活，无法创建班级");
                    var course = Int("cid");
                    if (course < 1 || course >= ServerState.CourseNames.Length)
                        throw new Refusal("课程不存在");
                    if (S.ClassesOf(Me.Id).Any(x => x.Name == name))
                        throw new Refusal("已存在同名班级");
                    var created = new SchoolClass { Id = S.NextId(S.Classes, x => x.Id, 101), Name = name, CourseId = course, TeacherId = Me.Id };
                    S.Classes.Add(created);
                    return created.Id;
                case "1":
                    var c = Editable(Int("id"));
                    if (S.ClassesOf(c.TeacherId).Any(x => x != c && x.Name == name))
                        throw new Refusal("已存在同名班级");
                    c.Name = name;
                    return "";
                default:
                    throw new Refusal("参数错误");
            }
        }

        object ManRequest()
        {
            var team = S.TeamOf(Me);
            var dean = team != null && team.DeanId == Me.Id;
            switch (Arg("op"))
            {
                case "0":
                    if (!dean)
                        return new List<object>();
                    var id = Arg("id");
                    return S.Requests.Where(r => r.TeamId == team.Id && r.Status == RequestStatus.Pending && (string.IsNullOrEmpty(id) || r.Id.ToString() == id))
                        .OrderByDescending(r => r.SendTime).Select(r => new
                        {
                            id = r.Id, teacher_name = S.Teacher(r.TeacherId)?.Name ?? "", class_name = S.Class(r.ClassId)?.Name ?? r.ClassName,
                            to_name = r.ToId == null ? "" : S.Teacher(r.ToId.Value)?.Name ?? "", send_time = r.SendTime, op_code = r.OpCode
                        }).ToList();
                case "1":
                    if (!dean)
                        throw new Refusal("只有教务长可以处理申请");
                    var request = S.Requests.FirstOrDefault(r => r.Id.ToString() == Arg("id") && r.TeamId == team.Id && r.Status == RequestStatus.Pending)
                        ?? throw new Refusal("该申请不存在或已处理");
                    var flag = Arg("flag");
                    if (flag == "1")
                    {
                        var c = S.Class(request.ClassId);
                        if (c == null)
                        {
                            request.Status = RequestStatus.Refused;
                            throw new Refusal("该班级已不存在");
                        }
                        if (request.OpCode == 2)
                        {
                            var to = S.Teacher(request.ToId ?? 0);
                            if (to == null || to.TeamId != team.Id)
                                throw new Refusal("接收老师已不在本教务组");
                            c.TeacherId = to.Id;
                            S.Notify(to.Id, "ClassAdminResult", request.Id.ToString());
                        }
                        else
                            RemoveClass(c);
                        request.Status = RequestStatus.Done;
                    }
                    else if (flag == "2")
                        request.Status = RequestStatus.Refused;
                    else
                        throw new Refusal("参数错误");
                    S.Notify(request.TeacherId, "ClassAdminResult", request.Id.ToString());
                    return "";
                default:
                    throw new Refusal("参数错误");
            }
        }

        object StudentTransfer()
        {
            var target = S.Class(Int("cid")) ?? throw new Refusal("班级不存在");
            var owner = S.Teacher(target.TeacherId);
            if (owner.Id != Me.Id && (Me.TeamId == null || owner.TeamId != Me.TeamId))
                throw new Refusal("只能转入本教务组的班级");
            var st = S.Student(Int("sid")) ?? throw new Refusal("该学生不存在");
            if (target.Students.Contains(st.Id))
                throw new Refusal("该学生已在该班级中");
            var sources = S.Classes.Where(c => c != target && c.Students.Contains(st.Id) && CanEdit(c)).ToList();
            if (sources.Count == 0)
                throw new Refusal("该学生不在您管理的班级中");
            if (!st.Courses.Contains(target.CourseId))
                throw new Refusal($"该学生未开通{ServerState.CourseNames[target.CourseId]}课程，请先开卡");
            sources.ForEach(c => c.Students.Remove(st.Id));
            target.Students.Add(st.Id);
            return "";
        }
        #endregion

        #region student
        object SearchStudent()
        {
            var st = S.FindStudent(Arg("account"));
            if (st == null)
                return "";
            return new { id = st.Id.ToString(), name = st.Name, head_url = st.HeadUrl, tip = string.Join(",", st.Courses.Select(c => ServerState.CourseNames[c])) };
        }

        object NewRecharge()
        {
            var st = S.Student(Int("sid")) ?? throw new Refusal("该学生不存在");
            var c = Editable(Int("class_id"));
            var course = Int("course");
            var code = Arg("code");
            var card = !string.IsNullOrEmpty(code) ? S.Cards.FirstOrDefault(x => x.Code == code)
                : S.Cards.FirstOrDefault(x => x.Number == Need("cid", "请输入卡号") && x.Password == Need("cpw", "请输入卡密"));
            if (card == null)
                throw new Refusal(string.IsNullOrEmpty(code) ? "卡号或卡密错误" : "无效的卡");
            if (card.UsedBy != null)
                throw new Refusal("该卡已被使用");
            if (card.Course != 0 && card.Course != course)
                throw new Refusal("该卡不能用于此课程");
            card.UsedBy = st.Id;
            if (!st.Courses.Contains(course))
                st.Courses.Add(course);
            if (!c.Students.Contains(st.Id))
                c.Students.Add(st.Id);
            return "";
        }
        #endregion

        #region im
        object ImLogin()
        {
            Me.ImOnline = true;
            S.Pending.Remove(Me.Id); // notifications are queued from the IM login on
            return new { id = Me.Id.ToString(), name = Me.ImName ?? Me.Name, avatar = Me.HeadUrl };
        }

        object ImAvatar()
        {
            var file = _form?.Files.FirstOrDefault() ?? throw new Refusal("请选择图片");
            if (!(file.ContentType ?? "").StartsWith("image/") && !_imageTypes.Contains(Path.GetExtension(file.FileName ?? "").ToLowerInvariant()))
                throw new Refusal("只能上传图片");
            return Store(file, "avatar" + Me.Id + "_");
        }

        object ImName()
        {
            Me.ImName = Need("name", "昵称不能为空");
            return "";
        }

        object ImPush()
        {
            Me.Push = Arg("enable") switch { "1" or "true" or "True" => true, "0" or "false" or "False" => false, _ => throw new Refusal("参数错误") };
            return "";
        }

        object ImPoll()
        {
            if (!Me.ImOnline)
                throw new Refusal("IM未登录");
            var list = S.NotificationsOf(Me.Id);
            S.Pending.Remove(Me.Id);
            return list;
        }
        #endregion
    }
}
