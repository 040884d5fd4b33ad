/*
 * Backs a popup for moving one student into another class. Init expects an object[] holding the
 * current ClassDetail at index 0 and the student id at index 1, then loads
 * "class"/"dean_class_list" for that class. LoadDataInfo groups the returned rows by teacher and
 * flattens them into TeacherList entries, excluding the current class. TransferCommand receives
 * the chosen class id as its command parameter, confirms using the name found in ExpandedItems,
 * posts "class"/"student_transfer", and on success closes the popup with true.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WeldeRex.Teacher
{
	public class TransferStudentPageViewModel : FreshBasePageModel
	{
		private bool _isLoading;
		public bool IsLoading
		{
			get => _isLoading;
			set
			{
				if (_isLoading == value) return;
				_isLoading = value;
				RaisePropertyChanged(nameof(IsLoading));
			}
		}
		private List<TeacherList> _expandedItems;
		public List<TeacherList> ExpandedItems
		{
			get => _expandedItems;

			set
			{
				// This compares references, so assigning the same list instance raises no change.
				if (_expandedItems == value)
				{
					return;
				}

				_expandedItems = value;
				RaisePropertyChanged(nameof(ExpandedItems));
			}
		}
		#region 构造
		public TransferStudentPageViewModel()
		{

		}
		#endregion

		private ClassDetail _classInfo;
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
		/// <summary>
		/// 学生Id
		/// </summary>
		string _studentId = string.Empty;
		/// <summary>
		/// 要转入的班级Id
		/// </summary>
		int _selectedClassId;

		#region 初始化
		public override void Init(object initData)
		{
			base.Init(initData);
			object[] param = (object[])initData;
			_studentId = param[1].ToString();
			var classDetail = (param[0] as ClassDetail);
			ClassInfo = classDetail;
			// The current class id is used both to request the list and to exclude that class from
			// it.
			LoadDataInfo(Convert.ToInt32(classDetail.Id));
		}
		#endregion

		#region 绑定事件
		/// <summary>
		/// 转班
		/// </summary>
		public ICommand TransferCommand
		{
			get
			{
				return new FreshAwaitCommand(async (item, tcs) =>
				{
					// The command parameter must be a boxed int. A value of 0 or less means no
					// class has been chosen yet.
					_selectedClassId = (int)(item);
					if (_selectedClassId <= 0)
					{
						await CoreMethods.DisplayAlert("提示", "请先选择要转入的班级", "确定");
					}
					else
					{
						// The chosen id is looked up in the loaded entries only to show that
						// class's name in the confirmation.
						var selectClass = ExpandedItems.Find(s => s.Id == _selectedClassId);
						if (!await CoreMethods.DisplayAlert("提示", $"确定要将该学生转入{selectClass.ClassName}班级？", "确定", "取消"))
						{
							tcs.SetResult(true);
							return;
						}

						var result = await RestService.SendRequest(
							new Dictionary<string, string>
							{
								{"cid",_selectedClassId.ToString() },
								{ "sid",_studentId },
							},
							"class",
							"student_transfer");

						if (result.Code == RequestResultCode.Success)
						{
							await CoreMethods.DisplayAlert("提示", "转入班级成功", "确定");
							// Closing the popup with true hands that value back to the page that
							// opened it.
							await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(true, true);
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

		/// <summary>
		/// 关闭弹层页面
		/// </summary>
		public ICommand ClosedCommand
		{
			get { return new FreshAwaitCommand(async (item, tcs) =>
			{
				await (CoreMethods as PopupablePageModelCoreMethods).PopPopupPageModel(null, true);
				tcs.SetResult(true);
			}); }
		}
		#endregion

		#region 获取班级列表
		/// <summary>
		/// 加载数据
		/// </summary>
		public async void LoadDataInfo(int currentClass)
		{
			IsLoading = true;

			// The old entries are cleared before the request, so the previous results disappear
			// while loading.
			ExpandedItems?.Clear();

			// The request is blocked on with .Result inside Task.Run, so only a thread-pool thread
			// waits. The error alert is therefore posted back to the main thread.
			var items = await Task.Run(() =>
			{
				var result = RestService.SendRequest(
					new Dictionary<string, string>
					{
						{
						"cid",currentClass.ToString()
					}
					},
					"class",
					"dean_class_list").Result;

				if (result.Code == RequestResultCode.Success)
				{
					// Template for DeserializeAnonymousType. The int fields are nullable, so
					// missing or null JSON values deserialize as null rather than failing.
					var classListTemplate = new[] { new { id = (int?)null, name = string.Empty, username = string.Empty, points = (int?)null, course_id = (int?)null, class_id = (int?)null, class_name = string.Empty, course_name = string.Empty, head_url = string.Empty, teacher_id = string.Empty } }.ToList();
					var classList = JsonConvert.DeserializeAnonymousType(result.Data.ToString(), classListTemplate);

					// A null payload returns null, which later triggers the "no matching classes"
					// alert.
					if (classList == null)
						return null;

					var teacherList = new List<TeacherList>();
					// Rows are grouped by teacher_id, and one SimpleTeacherInfo is created per
					// teacher from that teacher's first non-current row, then shared by all of
					// that teacher's entries. For example, with the current class 5 and rows (t1,
					// 5), (t1, 8) and (t2, 9), the result is two entries: class 8 for t1 and class
					// 9 for t2.
					foreach (var teacherGroup in classList.GroupBy(m => m.teacher_id).ToList())
					{
						SimpleTeacherInfo simpleTeacher = null;
						foreach (var classItem in teacherGroup)
						{
							if (classItem.id != currentClass)
							{
								if (simpleTeacher == null)
								{
									simpleTeacher = new SimpleTeacherInfo
									{
										Id = classItem.teacher_id,
										Name = classItem.name,
										UserName = classItem.username,
										HeadImage = string.IsNullOrEmpty(classItem.head_url) ? "ding_head.png" : classItem.head_url,
									};
								}
								// A null id or null points becomes 0.
								teacherList.Add(new TeacherList()
								{
									Id = classItem.id.HasValue ? classItem.id.Value : 0,
									TeacherInformation = simpleTeacher,
									ClassName = classItem.class_name,
									CurrentBook = classItem.course_name,
									Points = classItem.points.HasValue ? classItem.points.Value : 0,
									CourseId = classItem.course_id,
									IsNoClass = teacherGroup.Count() == 1 && string.IsNullOrEmpty(classItem.class_name),
								});
							}
						}
					}
					return teacherList;
				}
				else
				{
					Device.BeginInvokeOnMainThread(async () =>
					{
						await CoreMethods.DisplayAlert("错误", result.Data.ToString(), "确定");
					});
					return null;
				}
			});

			ExpandedItems = items;
			// A null result or an empty list shows a notice. IsLoading is cleared only after that
			// alert is dismissed.
			if (ExpandedItems == null || ExpandedItems.Count == 0)
			{
				await CoreMethods.DisplayAlert("提示", "没有符合条件的班级", "确定");
			}
			IsLoading = false;
		}
		#endregion
	}
}
