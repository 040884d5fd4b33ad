/*
 * Bindable exercise entry for grouped lists, holding an id, an icon URL, a title, a state, a group
 * id and a date string, plus a command that hands selection back to its owner. The owner passes an
 * async callback to the constructor. SelectedItemCommand wraps that callback, so executing the
 * command awaits it with this item and the command parameter. Property setters skip unchanged
 * values and otherwise raise PropertyChanged with both the model and view-model cached args. Items
 * built with the parameterless constructor have no callback, so their command does nothing.
 */
using WeldeRex.Shared.Control;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
    /// <summary>
    /// Exercise item base.
    /// </summary>
    public class ExerciseItemBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the constructor and has no setter, so an item's selection target is fixed
        /// once the item is created.
        /// </summary>
        private Func<ExerciseItemBase, object, Task> selectedItemCallback;

        /// <summary>
        /// Leaves selectedItemCallback null, which makes SelectedItemCommand a no-op.
        /// </summary>
        public ExerciseItemBase() { }
        public ExerciseItemBase(Func<ExerciseItemBase, object, Task> selectedItemCallback)
        {
            this.selectedItemCallback = selectedItemCallback;
        }

        #region ID

        private int _id;

        /// <summary>
        /// 习题ID
        /// </summary>
        /// <value>The identifier.</value>
        public int ID
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(ModelEventArgsCache.ID);
                OnPropertyChanged(ViewModelEventArgsCache.ID);
            }
        }
        #endregion

        #region ExerciseIcon

        private string _exerciseIcon;
        
        /// <summary>
        /// 图标URL
        /// </summary>
        /// <value>The exercise icon.</value>
        public string ExerciseIcon
        {
            get { return _exerciseIcon; }
            set
            {
                if (string.Equals(_exerciseIcon, value, StringComparison.Ordinal))
                    return;

                _exerciseIcon = value;
                OnPropertyChanged(ModelEventArgsCache.ExerciseIcon);
                OnPropertyChanged(ViewModelEventArgsCache.ExerciseIcon);
            }
        }
        #endregion

        #region ExerciseTitle

        private string _exerciseTitle = "习题标题";

        /// <summary>
        /// 标题
        /// </summary>
        /// <value>The exercise title.</value>
        public string ExerciseTitle
        {
            get { return _exerciseTitle; }
            set
            {
                if (string.Equals(_exerciseTitle, value, StringComparison.Ordinal))
                    return;

                _exerciseTitle = value;
                OnPropertyChanged(ModelEventArgsCache.ExerciseTitle);
                OnPropertyChanged(ViewModelEventArgsCache.ExerciseTitle);
            }
        }
        #endregion

        #region ExerciseState

        private ExerciseStateType _exerciseState = ExerciseStateType.assignable;

        /// <summary>
        /// 状态  assignable 可布置     assigned 已布置   completed 已完成
        /// </summary>
        /// <value>The exercise state.</value>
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

        #region GroupID

        private string _groupID;

        /// <summary>
        /// Gets or sets the group identifier.
        /// </summary>
        /// <value>The group identifier.</value>
        public string GroupID
        {
            get { return _groupID; }
            set
            {
                if (string.Equals(_groupID, value, System.StringComparison.Ordinal))
                    return;

                _groupID = value;
                OnPropertyChanged(ModelEventArgsCache.GroupID);
                OnPropertyChanged(ViewModelEventArgsCache.GroupID);
            }
        }
        #endregion

        #region Date

        /// <summary>
        /// Stored as a plain string and compared ordinally, so two spellings of the same day count
        /// as different values.
        /// </summary>
        private string _date;
        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>The date.</value>
        public string Date
        {
            get { return _date; }
            set
            {
                if (string.Equals(_date, value, StringComparison.Ordinal))
                    return;

                _date = value;
                OnPropertyChanged(ModelEventArgsCache.Date);
                OnPropertyChanged(ViewModelEventArgsCache.Date);
            }
        }
        #endregion

        #region SelectedItemCommand

        /// <summary>
        /// Gets the selected item command.
        /// </summary>
        /// <value>The selected item command.</value>
        [System.Xml.Serialization.XmlIgnore]
        public ICommand SelectedItemCommand
        {
            // Each read builds a new Command, so a binding that reads it twice gets two instances;
            // all of them share this item's callback.
            get
            {
                // Command(Action<object>) gives a CanExecute that always returns true. Because the
                // lambda is async, Execute returns at the first await instead of waiting for the
                // callback to finish.
                return new Command(async (param) =>
                {
                    // Checked when the command runs, not when it is created. For example, an item
                    // made with new ExerciseItemBase() runs this lambda and returns without
                    // calling anything.
                    if (selectedItemCallback != null)
                        await selectedItemCallback(this, param);
                });
            }
        }
        #endregion

        #region Notify

        /// <summary>
        /// Keeps subscribers out of formatter-based serialization by marking the event's backing
        /// delegate NonSerialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // Copied first so that the delegate tested for null is the same one that is invoked.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }
        #endregion
    }
}
