/*
 * Bindable goods entry of the kind BatchSubscribeItem keeps in its list, with an id, a code, a
 * name, a selection flag and a NoSubscribe flag. Each setter ignores an unchanged value. Otherwise
 * it stores the value and raises PropertyChanged with the matching args from ModelEventArgsCache
 * and ViewModelEventArgsCache. Selected and NoSubscribe are independent; neither setter changes
 * the other.
 */
using System;
using System.ComponentModel;

namespace WeldeRex.Teacher
{
    public class SubcribeGoodsItem : INotifyPropertyChanged
    {
        private int _goodsId;
        public int GoodsId
        {
            get { return _goodsId; }
            set
            {
                if (_goodsId == value)
                    return;

                _goodsId = value;
                OnPropertyChanged(ModelEventArgsCache.GoodsId);
                OnPropertyChanged(ViewModelEventArgsCache.GoodsId);
            }
        }

        /// <summary>
        /// Code and name start null, not empty. The ordinal compare treats null and empty as
        /// different, so assigning an empty string raises events.
        /// </summary>
        private string _goodsCode;
        public string GoodsCode
        {
            get { return _goodsCode; }
            set
            {
                if (string.Equals(_goodsCode, value, StringComparison.Ordinal))
                    return;

                _goodsCode = value;
                OnPropertyChanged(ModelEventArgsCache.GoodsCode);
                OnPropertyChanged(ViewModelEventArgsCache.GoodsCode);
            }
        }

        private string _goodsName;
        public string GoodsName
        {
            get { return _goodsName; }
            set
            {
                if (string.Equals(_goodsName, value, StringComparison.Ordinal))
                    return;

                _goodsName = value;
                OnPropertyChanged(ModelEventArgsCache.GoodsName);
                OnPropertyChanged(ViewModelEventArgsCache.GoodsName);
            }
        }

        private bool _selected;
        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value)
                    return;

                _selected = value;
                OnPropertyChanged(ModelEventArgsCache.Selected);
                OnPropertyChanged(ViewModelEventArgsCache.Selected);
            }
        }

        /// <summary>
        /// Defaults to true, so new items report NoSubscribe until a caller clears it. Setting true
        /// again raises nothing.
        /// </summary>
        private bool _noSubscribe = true;
        public bool NoSubscribe
        {
            get { return _noSubscribe; }
            set
            {
                if (_noSubscribe == value)
                    return;

                _noSubscribe = value;
                OnPropertyChanged(ModelEventArgsCache.NoSubscribe);
                OnPropertyChanged(ViewModelEventArgsCache.NoSubscribe);
            }
        }

        /// <summary>
        /// Unlike the other models here, this event carries no NonSerialized marker.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The local copy avoids a race where the last handler unsubscribes between the null
            // check and the call.
            var changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, eventArgs);
            }
        }

    }
}
