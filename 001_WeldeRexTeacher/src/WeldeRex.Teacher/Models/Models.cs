/*
 * Defines the teacher app's bindable data: student, teacher, class-list and unit-open records, a
 * grouped collection of exercise items, attached properties for list views, and a cancellable
 * repeating timer. Each property setter compares the new value with the stored one, returning
 * early on a match, and otherwise stores it and raises PropertyChanged through a private helper
 * that takes two names. UI bindings therefore refresh only on real changes. Json.NET attributes
 * map several properties to snake_case server fields, while JsonIgnore keeps display-only or
 * client-side values out of JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WeldeRex.Shared.Utility;
using Xamarin.Forms;
using System.Windows.Input;
using WeldeRex.Teacher.Utility;
using WeldeRex.Teacher.Resources;
using WeldeRex.Teacher.CommControls.DataTemplate;
using WeldeRex.Teacher.Utility.Extensions;
using WeldeRex.Teacher.Page.Subject;
using FFImageLoading.Forms;
using XFShapeView;
using WeldeRex.Shared.Service;
using WeldeRex.Shared.Server;

namespace WeldeRex.Teacher {
	/// <summary>
	/// 学生信息
	/// </summary>
	[JsonObject(MemberSerialization.OptOut)]
	public class StudentInfo : Shared.Model.SelectableObject
	{
			/// <summary>
			/// Student string fields start as empty strings rather than null, so bound labels show
			/// blank text until data arrives. The ordinal comparison in each setter treats a value
			/// differing only in letter case as a change.
			/// </summary>
			private string _id = string.Empty;
		/// <summary>
		/// 学生Id
		/// </summary>
		public string Id
		{
			get { return _id; }
			set
			{
				if (string.Equals(_id, value, StringComparison.Ordinal))
					return;
				_id = value;

				this.OnPropertyChanged(nameof(Id), nameof(Id));
			}
		}
        /// <summary>
        /// 学生登录名
        /// </summary>
        private string _username = string.Empty;
        public string Username
        {
            get { return _username; }
            set
            {
                if (string.Equals(_username, value, StringComparison.Ordinal))
                    return;
                _username = value;
                this.OnPropertyChanged(nameof(Username), nameof(Username));
            }
        }

        /// <summary>
        /// 学生头像路径
        /// </summary>
        private string _headUrl = "ding_head.png";
		/// <summary>
		/// With NullValueHandling.Ignore, a null head_url in incoming JSON is skipped, so the
		/// default image name survives deserialization. Outgoing JSON omits the field when it is
		/// null.
		/// </summary>
		[JsonProperty("head_url", NullValueHandling = NullValueHandling.Ignore)]
		public string HeadImage
		{
			get { return _headUrl; }
			set
			{
				if (string.Equals(_headUrl, value, StringComparison.Ordinal))
					return;

				_headUrl = value;
				this.OnPropertyChanged(nameof(HeadImage), nameof(HeadImage));
			}
		}

		private string _post = string.Empty;
		/// <summary>
		/// 学生职位
		/// </summary>
		public string Post
		{
			get { return _post; }
			set
			{
				if (string.Equals(_post, value, StringComparison.Ordinal))
					return;

				_post = value;
				this.OnPropertyChanged(nameof(Post), nameof(Post));
			}
		}

		private string _name = string.Empty;
		/// <summary>
		/// 学生姓名
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal))
					return;
				_name = value;
				this.OnPropertyChanged(nameof(Name), nameof(Name));
			}

        }


		/// <summary>
		/// Under MemberSerialization.OptOut every public property is serialized unless marked
		/// JsonIgnore. Properties without JsonProperty, such as Name or Post, use their C# names,
		/// while Remark maps to student_remark.
		/// </summary>
		private string _remark = string.Empty;
		/// <summary>
		/// 学生备注
		/// </summary>
		[JsonProperty("student_remark")]
		public string Remark
		{
			get { return _remark; }
			set
			{
				if (string.Equals(_remark, value, StringComparison.Ordinal))
					return;
				_remark = value;
				this.OnPropertyChanged(nameof(Remark), nameof(Remark));
			}
		}

		private int _points;
		/// <summary>
		/// 积分
		/// </summary>
		public int Points
		{
			get { return _points; }
			set
			{
				if (_points == value)
					return;

				// PointsFormat has no setter of its own, so the Points setter raises its
				// notification here; bindings to the formatted text refresh whenever the raw
				// number changes.
				_points = value;
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
			}
		}

		[JsonIgnore]
		public string PointsFormat
		{
			get
			{
				// The "###,###" pattern prints nothing for zero because # placeholders drop
				// insignificant digits, so zero is returned as "0" explicitly. For example,
				// 1234567 becomes "1,234,567" with the current culture's group separator, and 42
				// becomes "42".
				if (Points == 0)
					return "0";

				return Points.ToString("###,###");
			}

		}

		private int _schoolId;
		/// <summary>
		/// 学生所属学校Id
		/// </summary>
		[JsonProperty("school_id")]
		public int SchoolId
		{
			get { return _schoolId; }
			set
			{
				if (_schoolId == value)
					return;

				_schoolId = value;
				this.OnPropertyChanged(nameof(SchoolId), nameof(SchoolId));
			}
		}

		private string _idNumber = string.Empty;
		/// <summary>
		/// 用户身份证
		/// </summary>
		[JsonProperty("id_number")]
		public string IdNumber
		{
			get { return _idNumber; }
			set
			{
				if (string.Equals(_idNumber, value, StringComparison.Ordinal))
					return;

				_idNumber = value;
				this.OnPropertyChanged(nameof(IdNumber), nameof(IdNumber));
			}
		}

		/// <summary>
		/// The server's hintable field is read and written through ServerBoolConvert rather than
		/// Json.NET's default bool handling.
		/// </summary>
		private bool _hintable;
		/// <summary>
		/// 允许使用提示
		/// </summary>
		[JsonProperty("hintable")]
		[JsonConverter(typeof(ServerBoolConvert))]
		public bool Hintable
		{
			get { return _hintable; }
			set
			{
				if (_hintable == value)
					return;

				_hintable = value;
				this.OnPropertyChanged(nameof(Hintable), nameof(Hintable));
			}
		}

		/// <summary>
		/// DingCount and HasMessage are JsonIgnore, so they hold client-side state only and are
		/// never filled from or written to JSON.
		/// </summary>
		private int _dingCount;
		/// <summary>
		/// 要玩的Ding数
		/// </summary>
		[JsonIgnore]
		public int DingCount
		{
			get { return _dingCount; }
			set
			{
				if (_dingCount == value)
					return;

				_dingCount = value;
				this.OnPropertyChanged(nameof(DingCount), nameof(DingCount));
			}
		}

		private bool _hasMessage;

		/// <summary>
		/// 是否有消息
		/// </summary>
		[JsonIgnore]
		public bool HasMessage
		{
			get { return _hasMessage; }
			set
			{
				if (_hasMessage == value)
					return;

				_hasMessage = value;
				this.OnPropertyChanged(nameof(HasMessage), nameof(HasMessage));
			}
		}

		/// <summary>
		/// Raises PropertyChanged for firstName and then secondName through the base class's
		/// OnPropertyChanged overload. Callers pass two different names when one change affects two
		/// bound properties.
		/// </summary>
		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}

	}

	/// <summary>
	/// 同一组练习题
	/// </summary>
	public class SubjectGroup : ObservableCollection<ExerciseItemBase>
	{
		/// <summary>
		/// A SubjectGroup is itself the list of exercise items in one group, with header data for
		/// grouped list display. SubjectGroupID and HeadString start as null, so assigning null to
		/// them raises no notification.
		/// </summary>
		private string _subjectGroupId;

		public string SubjectGroupID
		{
			get { return _subjectGroupId; }
			set
			{
				if (string.Equals(_subjectGroupId, value, StringComparison.Ordinal))
					return;
				_subjectGroupId = value;
				this.OnPropertyChanged(nameof(SubjectGroupID), nameof(SubjectGroupID));
			}
		}

		private string _headString;
		public string HeadString
		{
			get { return _headString; }
			set
			{
				if (string.Equals(_headString, value, StringComparison.Ordinal))
					return;

				_headString = value;
				this.OnPropertyChanged(nameof(HeadString), nameof(HeadString));
			}
		}

		/// <summary>
		/// This count is stored separately and is not derived from the collection's Count. Callers
		/// must keep it up to date themselves when items are added or removed.
		/// </summary>
		private int _subjectItemCount;
		/// <summary>
		/// 这一行的 SubjectItem 个数
		/// </summary>
		public int SubjectItemCount
		{
			get { return _subjectItemCount; }
			set
			{
				if (_subjectItemCount == value)
					return;
				_subjectItemCount = value;
				this.OnPropertyChanged(nameof(SubjectItemCount), nameof(SubjectItemCount));
			}
		}


		private bool _expanded;
		/// <summary>
		/// 是否展开
		/// </summary>
		public bool Expanded
		{
			get { return _expanded; }
			set
			{
				if (_expanded == value)
					return;

				_expanded = value;
				this.OnPropertyChanged(nameof(Expanded), nameof(Expanded));
			}
		}

		public SubjectGroup() { }

		/// <summary>
		/// Items are added afterwards through the collection API. The parameterless constructor
		/// leaves the id and header null and Expanded false, whereas this one defaults Expanded to
		/// true.
		/// </summary>
		public SubjectGroup(string id, string dateString, bool expanded = true)
		{
			this.SubjectGroupID = id;
			this.HeadString = dateString;
			this.Expanded = expanded;
		}

		/// <summary>
		/// Uses ObservableCollection's protected OnPropertyChanged, so these notifications arrive
		/// on the same PropertyChanged event that reports Count and indexer changes.
		/// </summary>
		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}
	}

	/// <summary>
	/// 简要的教师信息
	/// </summary>
	public class SimpleTeacherInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// Unlike StudentInfo and TeacherInfo, this class implements INotifyPropertyChanged itself
		/// and has no Json attributes, so its properties serialize under their C# names.
		/// </summary>
		private string _id = string.Empty;
		/// <summary>
		/// 老师的 Id
		/// </summary>
		public string Id
		{
			get { return _id; }
			set
			{
				if (string.Equals(_id, value, StringComparison.Ordinal))
					return;
				_id = value;
				this.OnPropertyChanged(nameof(Id), nameof(Id));
			}
		}

		/// <summary>
		/// 老师头像路径
		/// </summary> 
		private string _headImage = "ding_head.png";

		public string HeadImage
		{
			get { return _headImage; }
			set
			{
				if (string.Equals(_headImage, value, StringComparison.Ordinal))
					return;

				_headImage = value;
				this.OnPropertyChanged(nameof(HeadImage), nameof(HeadImage));
			}

		}

		private string _name = string.Empty;
		/// <summary>
		/// 老师的名字
		/// </summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (string.Equals(_name, value, StringComparison.Ordinal))
					return;
				_name = value;
				this.OnPropertyChanged(nameof(Name), nameof(Name));
			}
		}

		private int _newsCount;

		/// <summary>
		/// 最新留言条数
		/// </summary>
		public int NewsCount
		{
			get { return _newsCount; }
			set
			{
				if (_newsCount == value)
					return;
				_newsCount = value;
				this.OnPropertyChanged(nameof(NewsCount), nameof(NewsCount));
			}
		}

		private string _username = string.Empty;

		/// <summary>
		/// 老师登录名
		/// </summary> 
		public string UserName
		{
			get { return _username; }
			set
			{
				if (string.Equals(_username, value, StringComparison.Ordinal))
					return;
				_username = value;
				this.OnPropertyChanged(nameof(UserName), nameof(UserName));
			}
		}


		/// <summary>
		/// Keeps the event's handler list out of runtime serialization, so subscribers are not
		/// serialized along with the model.
		/// </summary>
		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot cause a null reference.
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, eventArgs);
		}

		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}
	}

	/// <summary>
	/// 用来封装班级列表上显示的教师信息和班级名字的类
	/// </summary> 
	public class TeacherList : INotifyPropertyChanged
	{
		private int _id = 0;
		public int Id
		{
			get { return _id; }
			set
			{
				if (_id == value)
					return;
				_id = value;
				this.OnPropertyChanged(nameof(Id), nameof(Id));
			}
		}

		/// <summary>
		/// Starts as null; bindings that reach into TeacherInformation get nothing until an
		/// instance is assigned.
		/// </summary>
		private SimpleTeacherInfo _teacherInformation = default(SimpleTeacherInfo);
		public SimpleTeacherInfo TeacherInformation
		{
			get { return _teacherInformation; }
			set
			{
				// SimpleTeacherInfo does not override Equals, so this compares references.
				// Assigning a different instance with identical values still raises a
				// notification, while editing the current instance's fields raises none here.
				if (object.Equals(_teacherInformation, value))
					return;
				_teacherInformation = value;
				this.OnPropertyChanged(nameof(TeacherInformation), nameof(TeacherInformation));
			}
		}

		private string _className = string.Empty;
		public string ClassName
		{
			get { return _className; }
			set
			{
				if (string.Equals(_className, value, StringComparison.Ordinal))
					return;
				_className = value;
				this.OnPropertyChanged(nameof(ClassName), nameof(ClassName));
			}
		}

		private string _currentBook = string.Empty;
		/// <summary>
		/// 班级列表使用
		/// </summary>
		public string CurrentBook
		{
			get { return _currentBook; }
			set
			{
				if (string.Equals(_currentBook, value, StringComparison.Ordinal))
					return;

				_currentBook = value;
				this.OnPropertyChanged(nameof(CurrentBook), nameof(CurrentBook));
			}
		}


		private int _points;
		/// <summary>
		/// 班级能分配出去的总积分
		/// </summary>
		public int Points
		{
			get { return _points; }
			set
			{
				if (_points == value)
					return;
				_points = value;
				// PointsFormat is notified first and then Points, so both the formatted and the
				// raw bindings refresh after one assignment.
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
			}
		}

		/// <summary>
		/// 积分显示格式
		/// </summary>
		[JsonIgnore]
		public string PointsFormat
		{
			get
			{
				// Zero is special-cased because "###,###" renders zero as an empty string; 5000
				// shows as "5,000".
				if (Points == 0)
					return "0";
				return Points.ToString("###,###");
			}
		}

		private int _studentCounts;
		/// <summary>
		/// 这个班级一共有多少学生
		/// </summary>
		public int StudentCounts
		{
			get { return _studentCounts; }
			set
			{
				if (_studentCounts == value)
					return;
				_studentCounts = value;
				this.OnPropertyChanged(nameof(StudentCounts), nameof(StudentCounts));
			}
		}

		private bool _isNoClass;
		/// <summary>
		/// 是否是没有区域的班级
		/// </summary>
		public bool IsNoClass
		{
			get { return _isNoClass; }
			set
			{
				if (_isNoClass == value)
					return;
				_isNoClass = value;
				this.OnPropertyChanged(nameof(IsNoClass), nameof(IsNoClass));
			}
		}


		/// <summary>
		/// Nullable so that "no course" stays distinct from 0. The lifted == treats two nulls as
		/// equal and null versus 0 as a change.
		/// </summary>
		private int? _courseId;
		/// <summary>
		/// 从服务器获取的CourseID
		/// </summary>
		public int? CourseId
		{
			get { return _courseId; }
			set
			{
				if (_courseId == value)
					return;
				_courseId = value;
				this.OnPropertyChanged(nameof(CourseId), nameof(CourseId));
			}
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, eventArgs);
		}

		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}
	}

	/// <summary>
	/// 教师信息
	/// </summary>
	[JsonObject(MemberSerialization.OptOut)]
	public class TeacherInfo : Shared.Model.SelectableObject
	{
		/// <summary>
		/// 老师的 Id
		/// </summary>
		private string _teacherId;
		/// <summary>
		/// The id, role, name, school name and id number start as null here, unlike Username and
		/// the student fields, which start as empty strings.
		/// </summary>
		public string Id
		{
			get { return _teacherId; }
			set
			{
				if (string.Equals(_teacherId, value, StringComparison.Ordinal))
					return;

				_teacherId = value;
				this.OnPropertyChanged(nameof(Id), nameof(Id));
			}
		}

		/// <summary>
		/// 老师登录名
		/// </summary>
		private string _username = string.Empty;

		public string Username
		{
			get { return _username; }
			set
			{

				if (string.Equals(_username, value, StringComparison.Ordinal))
					return;

				_username = value;

				this.OnPropertyChanged(nameof(Username), nameof(Username));
			}
		}


		/// <summary>
		/// 老师头像路径
		/// </summary> 
		private string _headImage = "ding_head.png";
		/// <summary>
		/// Null head_url values are skipped on read, so the built-in default image stays in place
		/// unless the server sends a real path.
		/// </summary>
		[JsonProperty("head_url", NullValueHandling = NullValueHandling.Ignore)]
		public string HeadImage
		{
			get { return _headImage; }
			set
			{
				if (string.Equals(_headImage, value, StringComparison.Ordinal))
					return;

				_headImage = value;
				this.OnPropertyChanged(nameof(HeadImage), nameof(HeadImage));
			}

		}

		/// <summary>
		/// 老师的职位
		/// </summary>
		private string _role;
		public string Role
		{
			get { return _role; }
			set
			{
				if (string.Equals(_role, value, StringComparison.Ordinal))
					return;

				_role = value;

				this.OnPropertyChanged(nameof(Role), nameof(Role));
			}
		}

		/// <summary>
		/// 老师的名字
		/// </summary>
		private string _teacherName;
		public string Name
		{
			get { return _teacherName; }
			set
			{
				if (string.Equals(_teacherName, value, StringComparison.Ordinal))
					return;
				_teacherName = value;
				this.OnPropertyChanged(nameof(Name), nameof(Name));
			}
		}


		/// <summary>
		/// 所在学校名称
		/// </summary>

		private string _schoolName;
		/// <summary>
		/// A null school_name is skipped both when reading and when writing JSON, keeping the
		/// previous value on read.
		/// </summary>
		[JsonProperty("school_name", NullValueHandling = NullValueHandling.Ignore)]
		public string SchoolName
		{
			get { return _schoolName; }
			set
			{
				if (string.Equals(_schoolName, value, StringComparison.Ordinal))
					return;

				_schoolName = value;
				this.OnPropertyChanged(nameof(SchoolName), nameof(SchoolName));
			}
		}

		/// <summary>
		/// 职工号
		/// </summary>

		private string _idNumber;

		[JsonProperty("id_number")]
		public string IdNumber
		{
			get { return _idNumber; }
			set
			{
				if (string.Equals(_idNumber, value, StringComparison.Ordinal))
					return;
				_idNumber = value;
				this.OnPropertyChanged(nameof(IdNumber), nameof(IdNumber));
			}
		}

		/// <summary>
		/// 教师的总积分
		/// </summary>
		private int _points;
		public int Points
		{
			get { return _points; }
			set
			{
				if (_points == value)
					return;
				_points = value;
				// Raising PointsFormat alongside Points lets the thousands-separated display
				// update, since PointsFormat is computed on each read.
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
				this.OnPropertyChanged(nameof(PointsFormat), nameof(Points));
			}
		}

		[JsonIgnore]
		public string PointsFormat
		{
			get
			{
				// "###,###" yields an empty string for zero, hence the explicit "0"; 1000 becomes
				// "1,000".
				if (Points == 0)
					return "0";

				return Points.ToString("###,###");
			}

		}

		/// <summary>
		/// Forwards each name to the base class's OnPropertyChanged, firstName before secondName.
		/// </summary>
		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}

	}

	/// <summary>
	/// 单元的开启状态,包括是否显示和是否是新的
	/// </summary>
	[JsonObject(MemberSerialization.OptOut)]
	public class UnitOpenInfo : INotifyPropertyChanged
	{
		/// <summary>
		/// 此单元在课本中的顺序
		/// </summary>
		private int _unitOrder;
		/// <summary>
		/// The property names already match the server's snake_case fields, so OptOut serialization
		/// needs no JsonProperty attributes.
		/// </summary>
		public int unit_order
		{
			get { return _unitOrder; }
			set
			{
				if (_unitOrder == value)
					return;
				_unitOrder = value;
				this.OnPropertyChanged(nameof(unit_order), nameof(unit_order));
			}
		}

		/// <summary>
		/// 1为教师可以访问和操作这个单元下的信息 或者 0为教师不可以操作
		/// </summary>
		private int _isShow;
		/// <summary>
		/// Stored as an int rather than a bool, so any number the server sends is kept as is;
		/// callers compare it with 1 or 0.
		/// </summary>
		public int is_show
		{
			get { return _isShow; }
			set
			{
				if (_isShow == value)
					return;
				_isShow = value;
				this.OnPropertyChanged(nameof(is_show), nameof(is_show));
			}
		}

		/// <summary>
		/// 1为新内容,0为旧内容
		/// </summary>
		private int _hasNew;
		public int has_new
		{
			get { return _hasNew; }
			set
			{
				if (_hasNew == value)
					return;
				_hasNew = value;
				this.OnPropertyChanged(nameof(has_new), nameof(has_new));
			}
		}

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, eventArgs);
		}

		private void OnPropertyChanged(string firstName, string secondName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(firstName));
			this.OnPropertyChanged(new PropertyChangedEventArgs(secondName));
		}
	}

	/// <summary>
	/// Declares attached bindable properties that any BindableObject can carry, so XAML can attach
	/// a menu list or a tap command to views such as list cells.
	/// </summary>
	public class AttachedProperties
	{
		/// <summary>
		/// The default is null, so GetItemMenuList returns null for a view that never had the
		/// property set.
		/// </summary>
		public static readonly BindableProperty ItemMenuListProperty =
BindableProperty.CreateAttached("ItemMenuList", typeof(IList<MenuItem>), typeof(AttachedProperties), null);

		/// <summary>
		/// The static Get and Set pairs follow the naming that XAML requires to resolve an attached
		/// property by name.
		/// </summary>
		public static IList<MenuItem> GetItemMenuList(BindableObject view)
		{
			return (IList<MenuItem>)view.GetValue(ItemMenuListProperty);
		}

		public static void SetItemMenuList(BindableObject view, IList<MenuItem> value)
		{
			view.SetValue(ItemMenuListProperty, value);
		}

		public static readonly BindableProperty ClassInfoTapCommandProperty =
BindableProperty.CreateAttached("ClassInfoTapCommand", typeof(ICommand), typeof(AttachedProperties), null);

		public static ICommand GetClassInfoTapCommand(BindableObject view)
		{
			return (ICommand)view.GetValue(ClassInfoTapCommandProperty);
		}

		public static void SetClassInfoTapCommand(BindableObject view, ICommand value)
		{
			view.SetValue(ClassInfoTapCommandProperty, value);
		}

	}

	/// <summary>
	/// Runs a callback repeatedly on a fixed interval until stopped. A CancellationTokenSource
	/// marks whether the scheduled loop should keep repeating.
	/// </summary>
	public class CustomTimer
	{
		private readonly TimeSpan timespan;
		private readonly Action callback;
		/// <summary>
		/// Not readonly because Stop replaces the source with a fresh one, which lets a later Start
		/// begin a new loop with a token that has not been cancelled.
		/// </summary>
		private System.Threading.CancellationTokenSource cancellation;

		public CustomTimer(TimeSpan timespan, Action callback)
		{
			this.timespan = timespan;
			this.callback = callback;
			this.cancellation = new System.Threading.CancellationTokenSource();
		}

		public void Start()
		{
			// Captured before scheduling so that this loop keeps checking its own source even
			// after Stop swaps the field for a new one.
			var cts = this.cancellation; // safe copy
			// Device.StartTimer repeats while the callback returns true. The first call comes
			// after one full interval, and returning false ends the loop at the next tick after
			// cancellation.
			Device.StartTimer(this.timespan, () =>
			{
				if (cts.IsCancellationRequested) return false;
				this.callback.Invoke();
				return true;
			});
		}

		public void Stop()
		{
			// Atomically swaps in a new source and cancels the old one. A timer started earlier
			// stops at its next tick, and the callback for a tick already running still completes.
			// Start can be called again afterwards.
			System.Threading.Interlocked.Exchange(ref this.cancellation, new System.Threading.CancellationTokenSource()).Cancel();
		}
	}
}
