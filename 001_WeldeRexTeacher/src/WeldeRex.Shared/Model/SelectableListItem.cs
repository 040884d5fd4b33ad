/*
 * A bindable list entry with an id, display text and three flags. Each setter returns early on an
 * unchanged value; otherwise it stores the value and raises PropertyChanged twice, with args built
 * from the property name by GetModelPropertyChangedEvent and then GetInnerPropertyChangedEvent.
 */
using System;
using System.ComponentModel;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;

namespace WeldeRex.Shared.Model
{

    public class SelectableListItem : INotifyPropertyChanged
    {
        private int id;
        private string content;
        private bool isSelected;
        private bool isChecked;
        private bool uncertain;

        public int Id
        {
            get => id;
            set
            {
                if (id == value)
                    return;
                id = value;
                OnPropertyChanged(nameof(Id).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Id).GetInnerPropertyChangedEvent());
            }
        }

        public string Content
        {
            get => content;
            set
            {
                // Uses an ordinal, case-sensitive comparison; null to null raises nothing.
                if (string.Equals(content, value, StringComparison.Ordinal))
                    return;
                content = value;
                OnPropertyChanged(nameof(Content).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Content).GetInnerPropertyChangedEvent());
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(IsSelected).GetInnerPropertyChangedEvent());
            }
        }

        /// <summary>
        /// The public name is Checked while the field is isChecked, so the events carry the name
        /// Checked.
        /// </summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                OnPropertyChanged(nameof(Checked).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Checked).GetInnerPropertyChangedEvent());
            }
        }

        /// <summary>
        /// A third flag that is independent of Checked; setting one never changes the other.
        /// </summary>
        public bool Uncertain
        {
            get => uncertain;
            set
            {
                if (uncertain == value)
                    return;
                uncertain = value;
                OnPropertyChanged(nameof(Uncertain).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(Uncertain).GetInnerPropertyChangedEvent());
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
