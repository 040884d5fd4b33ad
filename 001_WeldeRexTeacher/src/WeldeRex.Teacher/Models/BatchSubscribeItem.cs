/*
 * Bindable record for one student in a batch subscription: student id, head image, name, a goods
 * count and a list of goods items. Each setter skips the write when the value is unchanged.
 * Otherwise it stores the value and raises PropertyChanged twice, once with the
 * ModelEventArgsCache args and once with the ViewModelEventArgsCache args, so listeners keyed on
 * either cache see the change.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace WeldeRex.Teacher
{
    public class BatchSubscribeItem : INotifyPropertyChanged
    {
        #region List
        private List<SubcribeGoodsItem> _goodsList;
        public List<SubcribeGoodsItem> GoodsList
        {
            get { return _goodsList; }
            set
            {
                // List<T> does not override Equals, so this is a reference check: assigning the
                // same list instance is ignored, and adding or removing items inside the list
                // raises nothing.
                if (Equals(_goodsList, value))
                    return;

                _goodsList = value;
                OnPropertyChanged(ModelEventArgsCache.GoodsList);
                OnPropertyChanged(ViewModelEventArgsCache.GoodsList);
            }
        }
        #endregion

        private string _studentId = string.Empty;
        public string StudentId
        {
            get { return _studentId; }
            set
            {
                // Ordinal compare is case-sensitive. Two nulls count as equal, but null does not
                // equal the initial empty string, so setting null raises change events.
                if (string.Equals(_studentId, value, StringComparison.Ordinal))
                    return;

                _studentId = value;
                OnPropertyChanged(ModelEventArgsCache.StudentId);
                OnPropertyChanged(ViewModelEventArgsCache.StudentId);
            }
        }

        private string _headImage = string.Empty;
        public string HeadImage
        {
            get { return _headImage; }
            set
            {
                if (string.Equals(_headImage, value, StringComparison.Ordinal))
                    return;

                _headImage = value;
                OnPropertyChanged(ModelEventArgsCache.HeadImage);
                OnPropertyChanged(ViewModelEventArgsCache.HeadImage);
            }
        }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnPropertyChanged(ModelEventArgsCache.Name);
                OnPropertyChanged(ViewModelEventArgsCache.Name);
            }
        }

        private int _goodsCount;
        /// <summary>
        /// Set independently of GoodsList; neither setter updates the other.
        /// </summary>
        public int GoodsCount
        {
            get { return _goodsCount; }
            set
            {
                if (_goodsCount == value)
                    return;

                _goodsCount = value;
                OnPropertyChanged(ModelEventArgsCache.GoodsCount);
                OnPropertyChanged(ViewModelEventArgsCache.GoodsCount);
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }

    }
}
