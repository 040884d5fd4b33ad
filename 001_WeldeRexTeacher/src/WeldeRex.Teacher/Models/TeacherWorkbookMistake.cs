/*
 * Bindable workbook-mistake record for SQLite-net. ExerciseState and IsSelected are marked Ignore,
 * so they never map to table columns and exist only in memory. Setters skip unchanged values and
 * otherwise raise PropertyChanged with both cached args.
 */
using System;
using System.ComponentModel;
using WeldeRex.Shared.Control;
using SQLite;

namespace WeldeRex.Teacher
{
    public class TeacherWorkbookMistake : INotifyPropertyChanged
    {
        #region ExerciseState
        /// <summary>
        /// Defaults to assignable on every new instance, including rows loaded from the database,
        /// because the column is not stored.
        /// </summary>
        private ExerciseStateType _exerciseState = ExerciseStateType.assignable;

        [Ignore]
        public ExerciseStateType ExerciseState
        {
            get { return _exerciseState; }
            set
            {
                if (_exerciseState == value)
                    return;

                _exerciseState = value;
                OnPropertyChanged(ModelEventArgsCache.ExerciseState);
                OnPropertyChanged(ViewModelEventArgsCache.ExerciseState);

            }
        }
        #endregion
        #region IsSelected
        private bool _isSelected;
        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged(ModelEventArgsCache.IsSelected);
                OnPropertyChanged(ViewModelEventArgsCache.IsSelected);
            }
        }
        #endregion

        #region Notify

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copied to a local so that a concurrent unsubscribe cannot null it between the check
            // and the call.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }
        #endregion
    }
}
