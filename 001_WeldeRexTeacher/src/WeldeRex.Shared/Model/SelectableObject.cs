/*
 * Gives derived types two bindable flags, IsSelected and IsAdd, that stay out of their JSON. Each
 * setter skips unchanged values and otherwise raises PropertyChanged twice, for the model name and
 * then the inner name.
 */
using System;
using System.ComponentModel;
using WeldeRex.Shared.Model.DB;
using WeldeRex.Shared.Service;
using Newtonsoft.Json;

namespace WeldeRex.Shared.Model
{

    public class SelectableObject : INotifyPropertyChanged
    {
        private bool isSelected, isAdd;

        /// <summary>
        /// JsonIgnore keeps this UI state out of JSON that is built from a derived object.
        /// </summary>
        [JsonIgnore]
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

        [JsonIgnore]
        public bool IsAdd
        {
            get => isAdd;
            set
            {
                if (isAdd == value)
                    return;
                isAdd = value;
                OnPropertyChanged(nameof(IsAdd).GetModelPropertyChangedEvent());
                OnPropertyChanged(nameof(IsAdd).GetInnerPropertyChangedEvent());
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derived classes can call this to raise changes for their own properties.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
