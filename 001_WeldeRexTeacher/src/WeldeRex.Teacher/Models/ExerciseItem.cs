/*
 * Bindable exercise entry holding a set id (TitleID), an exercise id, an icon URL, a title, an
 * assignment state, a selection flag and an index. Every setter returns early when the value is
 * unchanged. Otherwise it stores the value and raises PropertyChanged with the matching args from
 * ModelEventArgsCache and then ViewModelEventArgsCache, so a list bound to these items refreshes
 * only on real changes. No property depends on another, so the setters can run in any order.
 */
using WeldeRex.Shared.Control;
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace WeldeRex.Teacher
{
	/// <summary>
	/// Exercise item.
	/// </summary>
	public class ExerciseItem : INotifyPropertyChanged
	{
        #region TitleID

        private int _titleId;

        /// <summary>
        /// 习题集ID
        /// </summary>
        /// <value>The title identifier.</value>
        public int TitleID
        {
            get { return _titleId; }
            set
            {
                if (_titleId == value)
                    return;

                _titleId = value;
                OnPropertyChanged(ModelEventArgsCache.TitleID);
                OnPropertyChanged(ViewModelEventArgsCache.TitleID);
            }
        }
        #endregion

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

		/// <summary>
		/// Starts null, unlike the title, so a view sees no icon URL until one is set.
		/// </summary>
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
				// Ordinal, case-sensitive compare; a URL that differs only by case counts as a
				// change.
				if (string.Equals(_exerciseIcon, value, StringComparison.Ordinal))
					return;

				_exerciseIcon = value;
				OnPropertyChanged(ModelEventArgsCache.ExerciseIcon);
				OnPropertyChanged(ViewModelEventArgsCache.ExerciseIcon);
			}
		}
		#endregion

		#region ExerciseTitle

		/// <summary>
		/// Non-empty Chinese placeholder meaning "exercise title", shown until a real title is
		/// assigned.
		/// </summary>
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

		/// <summary>
		/// New items start as assignable; setting the same state again raises nothing.
		/// </summary>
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

        #region IsSelected
        /// <summary>
        /// Selection and Index are view state carried on the model. Setting IsSelected to its
        /// current value raises no event.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// 选中状态
        /// </summary>
        /// <value>The is selected.</value>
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

        #region Index
        private int _index;
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index == value)
                    return;

                _index = value;
                OnPropertyChanged(ModelEventArgsCache.Index);
                OnPropertyChanged(ViewModelEventArgsCache.Index);
            }
        }
        #endregion

        #region Notify

        /// <summary>
        /// Puts NonSerialized on the event's backing delegate, so formatter-based serialization
        /// leaves subscribers out.
        /// </summary>
        [field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;
		protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			// The local copy keeps the null check and the call on the same delegate, even if a
			// handler unsubscribes at the same moment.
			var changed = PropertyChanged;
			if (changed != null)
			{
				changed(this, eventArgs);
			}
		}
		#endregion
	}
}
