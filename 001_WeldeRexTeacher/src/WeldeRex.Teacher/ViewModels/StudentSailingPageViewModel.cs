/*
 * Shows the units opened for one student in one class, and lets the teacher open the details of a
 * unit. Init takes the class and the student from a two-item list and starts LoadUnitInfo, which
 * asks the server for the student's opened units; ReverseInit reloads the same list whenever a
 * page pushed from here returns. While loading, the code records in _isNew whether any unit
 * carries has_new equal to 1. ClosedCommand reads that flag to choose what to hand back to the
 * previous page. Tapping a unit that has been shown pushes the unit information page with the
 * class id, the unit order and the student id.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Model;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using ItemTappedEventArgs = Syncfusion.ListView.XForms.ItemTappedEventArgs;

namespace WeldeRex.Teacher
{
    public class StudentSailingPageViewModel : FreshBasePageModel, IBackToPre
    {
        /// <summary>
        /// Set to true once any loaded unit has has_new == 1, and never reset in this class. When
        /// true, ClosedCommand pops with an empty string instead of null, so the previous page
        /// receives a non-null returned value.
        /// </summary>
        bool _isNew;

        StudentInfo student;

        /// <summary>
        /// 学生
        /// </summary>
        public StudentInfo Student
        {
            get { return student; }
            set
            {
                if (Equals(student, value))
                    return;
                student = value;
                RaisePropertyChanged();
            }
        }

        ClassDetail classInfo;

        /// <summary>
        /// 班级
        /// </summary>
        public ClassDetail ClassInfo
        {
            get { return classInfo; }
            set
            {
                if (Equals(classInfo, value))
                    return;
                classInfo = value;
                RaisePropertyChanged();
            }
        }

        double _SFHeight;

        /// <summary>
        /// 帆船学习证书列表容器高度
        /// </summary>
        public double SFHeight
        {
            get { return _SFHeight; }
            set
            {
                if (_SFHeight == value)
                    return;
                _SFHeight = value;
                RaisePropertyChanged();
            }
        }

        double _SFWeight;

        /// <summary>
        /// 帆船学习证书列表容器宽度
        /// </summary>
        public double SFWeight
        {
            get
            {
                return _SFWeight;
            }
            set
            {
                if (_SFWeight == value)
                    return;
                _SFWeight = value;
                RaisePropertyChanged();
            }
        }

        double _SFItemSize;

        /// <summary>
        /// 帆船学习证书列表项宽/高度
        /// </summary>
        public double SFItemSize
        {
            get
            {
                return _SFItemSize;
            }
            set
            {
                if (_SFItemSize == value)
                    return;
                _SFItemSize = value;
                RaisePropertyChanged();
            }
        }

        ObservableCollection<UnitOpenInfo> _UnitInfoList;

        /// <summary>
        /// 开放的单元列表
        /// </summary>
        public ObservableCollection<UnitOpenInfo> UnitInfoList
        {
            get { return _UnitInfoList; }
            set
            {
                if (Equals(_UnitInfoList, value))
                    return;
                _UnitInfoList = value;
                RaisePropertyChanged();
            }
        }

        public StudentSailingPageViewModel()
        {
            // The list area takes 67/110 of the screen height, minus 58 and the bottom safe
            // margin. For example, a screen height of 770 gives 770 / 110 * 67 = 469, then 469 -
            // 58 = 411, then 411 - 34 = 377 with a safe margin of 34.
            SFHeight = WeldeRexApp.ScreenHeight / 110.0 * 67 - 58 - WeldeRexApp.SafeBottomMargin;
            SFWeight = WeldeRexApp.ScreenWidth;
            // Each item is a quarter of the list height, so 377 gives 94.25, and four items fill
            // the height exactly.
            SFItemSize = SFHeight / 4;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            if (initData != null)
            {
                // Expects the ClassDetail at index 0 and the StudentInfo at index 1; the as casts
                // give null when an item has another type.
                var data = initData as List<object>;

                ClassInfo = data[0] as ClassDetail;
                Student = data[1] as StudentInfo;

                LoadUnitInfo();
            }
        }

        /// <summary>
        /// Reloads every time control comes back from a pushed page, whatever data is returned, so
        /// has_new and is_show reflect what was done on that page.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            base.ReverseInit(returnedData);
            LoadUnitInfo();
        }

        /// <summary>
        /// Declared async void, so callers do not wait for it; the view picks up the result through
        /// the UnitInfoList property change. A non-success result leaves the current list as it
        /// was.
        /// </summary>
        private async void LoadUnitInfo()
        {
            var request = await RestService.SendRequest(new Dictionary<string, string>
                {
                    {"class_id",ClassInfo.Id.ToString() },
                    {"student_id",Student.Id.ToString() }
                }, "teacher", "get_student_opened_unit");

            if (request.Code == RequestResultCode.Success)
            {
                var data = JsonConvert.DeserializeObject<List<UnitOpenInfo>>(request.Data.ToString());
                // A JSON body of "null" deserializes to null and is turned into an empty list, so
                // the view binds to an empty collection.
                if (data == null)
                    data = new List<UnitOpenInfo>();

                // The scan stops at the first unit with has_new == 1, because one such unit is
                // enough to set the flag.
                foreach (var item in data)
                {
                    if (item.has_new == 1)
                    {
                        _isNew = true;
                        break;
                    }
                }

                // Assigning a new collection, instead of refilling the old one, makes the setter
                // raise PropertyChanged so the bound list rebinds.
                UnitInfoList = new ObservableCollection<UnitOpenInfo>(data);
            }
        }

        public void OnBack()
        {

        }

        public void Refresh()
        {

        }

        public ICommand ClosedCommand
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    if (_isNew)
                        await CoreMethods.PopPageModel("", true, true);
                    else
                        await CoreMethods.PopPageModel(null, true, true);
                    tcs.SetResult(true);
                });
            }
        }

        public ICommand OpenUnitTapped
        {
            get
            {
                return new AwaitCommand(async (item, tcs) =>
                {
                    ItemTappedEventArgs args = item as ItemTappedEventArgs;

                    // A tap that has no event args, or that comes before ClassInfo and Student are
                    // set, does nothing but still completes tcs.
                    if (args != null && ClassInfo != null && Student != null)
                    {
                        var model = args.ItemData as UnitOpenInfo;

                        if (model == null)
                        {
                            await CoreMethods.DisplayAlert("错误", "", "确定");
                        }
                        else if (model.is_show == 0)
                        {
                            await CoreMethods.DisplayAlert("提示", "此单元还未学习", "确定");
                        }
                        else
                        {
                            // The values are passed in this order: class id, unit_order, student
                            // id.
                            var datas = new List<object>() { ClassInfo.Id, model.unit_order, Student.Id };

                            await CoreMethods.PushPageModel<UnitInformationPageViewModel>(datas, true);
                        }
                    }

                    tcs.SetResult(true);
                });
            }
        }
    }
}
