/*
 * Shows one unit's per-module star results for a student. Init hands its payload to GetSatrtCount,
 * which reads the class id, unit number and student id by position. It then sends the teacher
 * "get_student_stars" and "open_unit" requests, one after the other. On a successful stars reply
 * it publishes the module list, sorted for display, through ModuleStars. ItemSize is computed once
 * from the screen width in the constructor.
 */
using FreshMvvm;
using WeldeRex.Shared;
using WeldeRex.Shared.Control;
using WeldeRex.Shared.Interface;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    public class UnitInformationPageViewModel : FreshBasePageModel, IBackToPre
    {
        double itemSize;
        public double ItemSize
        {
            get => itemSize;
            set
            {
                if (itemSize == value)
                    return;
                itemSize = value;
                RaisePropertyChanged("ItemSize");
            }
        }

        string unitNumber;
        public string UnitNumber
        {
            get => unitNumber;
            set
            {
                if (unitNumber == value)
                    return;
                unitNumber = value;
                RaisePropertyChanged("UnitNumber");
            }
        }

        List<ModuleStarsInfo> moduleStars;
        public List<ModuleStarsInfo> ModuleStars
        {
            get => moduleStars;
            set
            {
                if (Equals(moduleStars, value))
                    return;
                moduleStars = value;
                RaisePropertyChanged("ModuleStars");
            }
        }

        public UnitInformationPageViewModel()
        {
            // Worked example: for a ScreenWidth of 800, 800 / 80 = 10, times 62 = 620, divided by
            // 37 ≈ 16.76, times 6 ≈ 100.5.
            ItemSize = WeldeRexApp.ScreenWidth / 80.0 * 62.0 / 37.0 * 6.0;
        }

        public override void Init(object initData)
        {
            base.Init(initData);
            // A null payload skips loading, so ModuleStars stays null and UnitNumber stays unset.
            if (initData == null)
                return;

            GetSatrtCount(initData);
        }

        public async void GetSatrtCount<T>(T data)
        {
            // The payload must be a List<object> holding at least three entries in this order:
            // class id, unit number, student id. Each entry is read through ToString.
            var list = data as List<object>;

            string classId = list[0].ToString();
            UnitNumber = list[1].ToString();
            string studentId = list[2].ToString();

            var starsResult = await RestService.SendRequest(new Dictionary<string, string>
            {
                { "class_id", classId },
                { "unit_order", UnitNumber },
                { "student_id", studentId }
            }, "teacher", "get_student_stars");

            // This request is sent only after the stars request has completed, whatever that
            // request's result was.
            var openResult = await RestService.SendRequest(new Dictionary<string, string>
            {
                { "class_id", classId },
                { "unit_order", UnitNumber },
                { "student_id", studentId }
            }, "teacher", "open_unit");

            // Only the stars reply is checked. On failure ModuleStars keeps whatever value it had
            // before.
            if (starsResult.Code == RequestResultCode.Success)
            {
                var resultList = JsonConvert.DeserializeObject<List<ModuleStarsInfo>>(starsResult.Data.ToString());
                // Sorts higher is_exist values first and breaks ties by ascending id. The result
                // goes into a new list, so the setter sees a new reference and raises the change.
                ModuleStars = new List<ModuleStarsInfo>(resultList.OrderByDescending(x => x.is_exist).ThenBy(x => x.id));
            }
        }

        public void OnBack()
        {
        }

        public void Refresh()
        {
        }

        /// <summary>
        /// Each read of this property builds a new command. It pops this page with an empty string
        /// as return data, then completes tcs so the command can finish.
        /// </summary>
        public ICommand ClosedCommand => new AwaitCommand(async (args, tcs) =>
        {
            await CoreMethods.PopPageModel("");
            tcs.SetResult(true);
        });
    }
}
