/*
 * Drives the teacher's home screen of classes. When the device is online, the constructor loads
 * the class list, the teacher profile and the dean's id on a background thread, then refreshes the
 * dean-related badge counts. Pos indexes into ClassList, and each change of it or reload of the
 * list copies the chosen class into the static SelectedClass. Events from LoginInfo and GlobalData
 * re-run the load or replace a class's student ids in place. The commands push the profile, dean
 * chat or dean class list, class creation and single-class pages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	public class ClassShowPageViewModel : FreshBasePageModel, IBackToPre
	{
		/// <summary>
		/// Static, so the selection is shared by every instance of this page model; OnPosChanged is
		/// its only writer here.
		/// </summary>
		internal static MessageClassInfo SelectedClass { get; set; }
		private string _deanId = string.Empty;
		private string _deanName = string.Empty;
		/// <summary>
		/// Set when a non-dean teacher opens the dean chat through DeanCommand; OnBack reads it to
		/// clear that chat's badges once, then resets it.
		/// </summary>
		private bool _isChating;

		private List<MessageClassInfo> listClass;
		public List<MessageClassInfo> ClassList
		{
			get { return listClass; }
			set
			{
				if (Equals(listClass, value))
					return;
				listClass = value;
				RaisePropertyChanged(nameof(ClassList));
			}
		}

		private TeacherInfo teacher;
		public TeacherInfo Teacher
		{
			get { return teacher; }
			set
			{
				if (Equals(teacher, value))
					return;
				teacher = value;
				RaisePropertyChanged(nameof(Teacher));
			}
		}

		private int pos;
		public int Pos
		{
			get { return pos; }
			set
			{
				if (pos == value)
					return;
				pos = value;
				// OnPosChanged runs before the Pos notification, so SelectedClass already matches
				// when bindings react.
				OnPosChanged();
				RaisePropertyChanged(nameof(Pos));
			}
		}

		/// <summary>
		/// Computed, so it raises no change notice itself; LoadData raises it once IsDean and
		/// _deanId are settled.
		/// </summary>
		public bool HasJiaoWu => IsDean || !string.IsNullOrEmpty(_deanId);

		private bool isDean = false;
		public bool IsDean
		{
			get { return isDean; }
			set
			{
				if (isDean == value)
					return;
				isDean = value;
				RaisePropertyChanged(nameof(IsDean));
			}
		}

		private bool hasClass = false;
		public bool HasClass
		{
			get { return hasClass; }
			set
			{
				if (hasClass == value)
					return;
				hasClass = value;
				RaisePropertyChanged(nameof(HasClass));
			}
		}

		private bool hasSchool = true;
		public bool HasSchool
		{
			get { return hasSchool; }
			set
			{
				if (hasSchool == value)
					return;
				hasSchool = value;
				RaisePropertyChanged(nameof(HasSchool));
			}
		}

		private string textMsg = "加载中...";
		public string TextMessage
		{
			get { return textMsg; }
			set
			{
				if (string.Equals(textMsg, value, StringComparison.Ordinal))
					return;
				textMsg = value;
				RaisePropertyChanged(nameof(TextMessage));
			}
		}

		private bool loading = false;
		public bool IsLoading
		{
			get { return loading; }
			set
			{
				if (loading == value)
					return;
				loading = value;
				RaisePropertyChanged(nameof(IsLoading));
			}
		}

		public ClassShowPageViewModel()
		{
			// Offline, nothing loads and no handlers are attached, so TextMessage keeps its
			// initial text.
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				return;

			GlobalData.Init();
			LoadData();
			DependencyService.Get<IMessagingManager>().MessageObserver = new ServerMessageObserver();
			// Removing before adding leaves a single subscription even if this handler was already
			// attached.
			LoginInfo.Updated -= LoginInfo_Updated;
			LoginInfo.Updated += LoginInfo_Updated;
		}

		public async override void Init(object initData)
		{
			base.Init(initData);
		}

		public async void LoadData()
		{
			IsLoading = true;
			// The three loads run one after another on a thread-pool thread, each blocked on with
			// Wait. GetDeanId must follow LoadTeacherInfo because IsDean is only known after the
			// is_admin reply.
			await Task.Run(() => {
				LoadClassList().Wait();
				LoadTeacherInfo().Wait();
				if (!IsDean)
					GetDeanId().Wait();
			});
			RaisePropertyChanged(nameof(HasJiaoWu));
			CalculateTotalMessage();
			IsLoading = false;
		}

		public async void CalculateTotalMessage()
		{
			// Only deans get badge counts here; for other teachers the method does nothing.
			if (IsDean)
			{
				await Task.Run(() => {
					var teacherIdList = new List<string>();
					//获取老师列表
					var result = RestService.SendRequest(new Dictionary<string, string>() {
						{ "op" , "0" }
					}, "teacher", "man_team").Result;
					if (result.Code == RequestResultCode.Success)
					{
						var teamData = new { err = new { code = 0, message = string.Empty }, list = new List<TeacherInfo> { } };
						teamData = JsonConvert.DeserializeAnonymousType(result.Data.ToString(), teamData);
						if (teamData != null && teamData.list != null)
						{
							teacherIdList = teamData.list.Select(x => x.Id).ToList();
						}
					}

					//获取申请通知列表
					var requestListResult = RestService.SendRequest(new Dictionary<string, string>() {
						{ "op" , "0" }
					}, "class", "man_request").Result;
					// The number of pending requests becomes AdminRequestBadge; a failed or null
					// reply keeps the previous count.
					if (requestListResult.Code == RequestResultCode.Success)
					{
						var educationalNewsList = JsonConvert.DeserializeObject<List<EducationalNews>>(requestListResult.Data.ToString());
						if (educationalNewsList != null)
							GlobalData.Current.AdminRequestBadge = educationalNewsList.Count;
					}

					return teacherIdList;
				});

				// Runs after the background task, so it sees the new AdminRequestBadge.
				GlobalData.Current.UpdateJiaoWuBadge();
			}
		}

		public async Task LoadTeacherInfo(bool getRole = true)
		{
			// With getRole false, the is_admin call is skipped and IsDean and RoleType stay as
			// they are.
			if (getRole)
			{
				//是否为教务群群主
				var isAdmin = await RestService.SendRequest(null, "teacher", "is_admin");
				// A failed request, or any data other than "1", makes the teacher a general
				// teacher.
				IsDean = isAdmin.Code == RequestResultCode.Success && isAdmin.Data.ToString() == "1";
				LoginInfo.RoleType = IsDean ? RoleType.JiaoWuTeacher : RoleType.GeneralTeacher;
			}

			var result = RestService.SendRequest(new Dictionary<string, string>() {
				{ "ope" , "0" }
			}, "teacher", "info").Result;
			if (result.Code == RequestResultCode.Success)
			{
				Teacher = JsonConvert.DeserializeObject<TeacherInfo>(result.Data.ToString());
				GlobalData.Current.CurrentHeadImage = Teacher.HeadImage;
				GlobalData.Current.CurrentUserName = Teacher.Name;
				// The Id is taken from the login record, replacing whatever the info reply
				// carried.
				Teacher.Id = WeldeRexApp.LoginInfo.Id;
			}
			else
			{
				Teacher = new TeacherInfo();
				// The alert is sent to the main thread because this may run on the worker thread
				// started by LoadData.
				Device.BeginInvokeOnMainThread(async () => { await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定"); });
			}

			//如果没有学校，会提示在教务群加群
			if (Teacher.SchoolName == null || Teacher.SchoolName.Replace(" ", "").Equals(""))
			{
				// A null name or one made only of spaces counts as no school; tabs or other
				// whitespace do not.
				TextMessage = "目前还没加入教务群哟~";
			}
			// HasSchool follows the login's Actived flag, not the school name checked above.
			HasSchool = WeldeRexApp.LoginInfo.Actived;
		}

		public async Task LoadClassList(int selId = 0)
		{
			var result = await RestService.SendRequest(null, "teacher", "class_list");

			List<MessageClassInfo> classDetails = null;
			if (result.Code == RequestResultCode.Success)
			{
				// An empty payload, or one that deserializes to null, gives an empty list and no
				// student-id request.
				if (!string.IsNullOrEmpty(result.Data.ToString()))
					classDetails = JsonConvert.DeserializeObject<List<MessageClassInfo>>(result.Data.ToString());

				if (classDetails == null)
                    classDetails = new List<MessageClassInfo>();
                else
                {
                    // All class ids go in one request as a comma-separated cid value; for example,
                    // classes 3 and 7 give "3,7".
                    result = await RestService.SendRequest(new Dictionary<string, string>()
                    {
                        { "cid" , string.Join(",", classDetails.Select(x=>x.Id.ToString()))}
                    }, "class", "student_id");
                    if (result.Code == RequestResultCode.Success && !string.IsNullOrEmpty(result.Data.ToString()))
                    {
                        var studentArray = new[] { new { class_id = 0, student_id = string.Empty } }.ToList();
                        var classStudents = JsonConvert.DeserializeAnonymousType(result.Data.ToString(), studentArray);
                        foreach (var classStudent in classStudents)
                        {
                            // Each row adds one student to its class, so a class with three
                            // students gets three rows. Every returned class_id must exist in
                            // classDetails for First to succeed.
                            var classInfo = classDetails.First(x => x.Id == classStudent.class_id);
                            if (classInfo.StudentIdList == null)
                                classInfo.StudentIdList = new List<string>();
                            classInfo.StudentIdList.Add(classStudent.student_id);
                        }
                    }
                }
			}
			else
			{
                classDetails = new List<MessageClassInfo>();
				Device.BeginInvokeOnMainThread(async () => { await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定"); });
			}

			// The list is sorted ascending and then reversed, so ClassList ends up descending. For
			// example, (Ranking,Id) pairs (1,5),(2,3),(1,2) sort to (1,2),(1,5),(2,3) and end as
			// (2,3),(1,5),(1,2).
			classDetails = classDetails.OrderBy(x => x.Ranking).ThenBy(x => x.Id).ToList();

			// Pos is clamped into range: with 3 classes a Pos of 4 becomes 2, and an empty list
			// resets it to 0.
			var curPos = Pos;
			if (classDetails.Count == 0)
			{
				TextMessage = "目前还没有班级哦~";
				curPos = 0;
			}
			else if (Pos >= classDetails.Count)
				curPos = classDetails.Count - 1;

			classDetails.Reverse();
			ClassList = classDetails;

			// Removing then adding keeps one UserUpdated handler across reloads.
			GlobalData.Current.UserUpdated -= Current_UserUpdated;
			GlobalData.Current.UserUpdated += Current_UserUpdated;

			// A found selId overrides the clamped position; an id not in the list leaves it
			// unchanged.
			if (selId > 0)
			{
				var i = ClassList.FindIndex(x => x.Id == selId);
				if (i > -1)
					curPos = i;
			}

			Pos = curPos;
			// The Pos setter skips OnPosChanged when the value is unchanged, so this call
			// refreshes SelectedClass from the new list anyway.
			OnPosChanged();
		}
		public void AddClassList(ClassDetail classDetail)
		{
			// Adds to the existing list object, so no ClassList change notification is raised.
			ClassList.Add(classDetail as MessageClassInfo);
		}

		public void ChangeName(ClassDetail classDetail)
		{
			if (classDetail == null)
				return;
			ClassList.Where(u => u.Id == classDetail.Id).FirstOrDefault().ClassName = classDetail.ClassName;
		}

		public async override void ReverseInit(object returnedData)
		{
			base.ReverseInit(returnedData);
			if (returnedData is bool && !Convert.ToBoolean(returnedData))
				return;

			if (returnedData is HomeworkType)
			{
				return;
			}

			if (returnedData is ExerciseItem)
			{
				await Task.Delay(500);
				DependencyService.Get<IScreenOrientationManager>().ForcePortrait();
			}
		}

		public void OnPosChanged()
		{
			// With classes present, a non-negative Pos picks ClassList[Pos] and a negative one
			// clears the selection. With no classes, only HasClass changes, to true.
			if (ClassList.Count() > 0)
			{
				HasClass = false;
				if (Pos >= 0)
				{
					SelectedClass = ClassList[Pos];
				}
				else
				{
					SelectedClass = null;
				}
			}
			else
			{
				HasClass = true;
			}

		}

		MessageClassInfo GetCurrentItem()
		{
			return SelectedClass;
		}

		/// <summary>
		/// Any failure or empty reply leaves _deanId empty, which turns HasJiaoWu off for
		/// non-deans.
		/// </summary>
		Task GetDeanId()
		{
			return Task.Run(() =>
			{
				var result = RestService.SendRequest(null, "teacher", "dean_id").Result;
				if (result.Code == RequestResultCode.Success)
				{
					if (result.Data == null || string.IsNullOrEmpty(result.Data.ToString()))
					{
						_deanId = string.Empty;
					}
					else
					{
						var userTemplate = new { id = string.Empty, name = string.Empty };
						var user = JsonConvert.DeserializeAnonymousType(result.Data.ToString(), userTemplate);
						_deanId = user.id;
						_deanName = user.name;
					}
				}
				else
				{
					_deanId = string.Empty;
				}
			});
		}

		void Current_UserUpdated(int classId, IEnumerable<string> studentIds)
		{
			// Replaces the matching class's ids with a copy of studentIds; ids of classes not in
			// the list are ignored.
			var classInfo = ClassList.FirstOrDefault(x => x.Id == classId);
			if (classInfo != null)
				classInfo.StudentIdList = new List<string>(studentIds);
		}

		void LoginInfo_Updated()
		{
			LoadData();
		}

		public void OnBack()
		{
			// Badges are cleared only after a non-dean opened the dean chat and a dean id is
			// known.
			if (_isChating && !IsDean && !string.IsNullOrEmpty(_deanId))
			{
				GlobalData.Current.UpdateMessageBadgeCount(_deanId, 0);
				GlobalData.Current.JiaoWuBadge = 0;
				_isChating = false;
			}
		}

		public void Refresh()
		{
		}


		public ICommand UserInfoCommand
		{
			get
			{
				// Each read of a command property builds a new AwaitCommand; tcs.SetResult(true)
				// marks each run finished.
				return new AwaitCommand(async (obj, tcs) =>
				{
					if (Teacher != null)
						await CoreMethods.PushPageModel<UserInformationsPageViewModel>(Teacher);
					tcs.SetResult(true);
				});
			}
		}

		public ICommand DeanCommand
		{
			get
			{
				return new AwaitCommand(async (obj, tcs) =>
				{
					// Offline, the command completes without navigating.
					if (Connectivity.NetworkAccess != NetworkAccess.Internet)
					{
						tcs.SetResult(true);
						return;
					}
					if (!IsDean)
					{
						// Set before navigating so that OnBack clears the chat badges on return.
						_isChating = true;
						await CoreMethods.PushPageModel<ConversationPageViewModel>(_deanId);
						tcs.SetResult(true);
						return;
					}
					// Deans go to the class list page with their own profile instead of a chat.
					await CoreMethods.PushPageModel<ClassesListPageViewModel>(Teacher);
					tcs.SetResult(true);
				});
			}
		}

		public ICommand AddClassCommand
		{
			get
			{
				return new AwaitCommand(async (obj, tcs) =>
				{
					await CoreMethods.PushPageModel<TeacherCreateClassViewModel>(ClassList);
					tcs.SetResult(true);
				});
			}
		}

		public ICommand ToClassPageCommand
		{
			get
			{
				return new AwaitCommand(async (obj, tcs) =>
				{
					if (obj != null)
					{
						// The parameter must be a boxed int class id; null skips navigation.
						var id = (int)obj;
						await CoreMethods.PushPageModel<TheClassPageViewModel>(id);
					}
					tcs.SetResult(true);
				});
			}
		}

		public ICommand ReLoadClass
		{
			get
			{
				return new AwaitCommand(async (args, tcs) =>
				{
					// Reloads with selId 0, so the current Pos is only clamped.
					await LoadClassList();
					tcs.SetResult(true);
				});
			}
		}

		internal class Callback : IRequestCallback
		{
			public void OnException(string ex)
			{
			}

			public void OnFailed(int code)
			{
			}

			public void OnSuccess(object obj)
			{
			}

		}
	}
}
