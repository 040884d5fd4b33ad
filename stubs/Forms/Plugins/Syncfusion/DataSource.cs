// Stands in for Syncfusion.DataSource.Portable (Syncfusion.DataSource): DataSource with grouping, filtering and expandable groups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Syncfusion.DataSource
{
    public partial class GroupDescriptor
    {
        public string PropertyName { get; set; }
    }

    public partial class GroupResult : INotifyPropertyChanged
    {
        bool _isExpand = true;
        public event PropertyChangedEventHandler PropertyChanged;
        public object Key { get; internal set; }
        public IReadOnlyList<object> Items => ItemList;
        internal List<object> ItemList { get; } = new List<object>();

        public bool IsExpand
        {
            get => _isExpand;
            internal set
            {
                if (_isExpand == value) return;
                _isExpand = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpand)));
            }
        }
    }

    public partial class DataSource
    {
        IEnumerable _source;
        List<GroupResult> _groups = new List<GroupResult>();
        List<object> _display = new List<object>();

        public DataSource()
        {
            GroupDescriptors.CollectionChanged += (s, e) => Refresh();
        }

        public ObservableCollection<GroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<GroupDescriptor>();
        public Predicate<object> Filter { get; set; }
        public IReadOnlyList<GroupResult> Groups => _groups;
        public IReadOnlyList<object> DisplayItems => _display;
        internal event Action Changed;

        public IEnumerable Source
        {
            get => _source;
            set
            {
                if (_source is INotifyCollectionChanged old) old.CollectionChanged -= OnSourceChanged;
                _source = value;
                if (_source is INotifyCollectionChanged now) now.CollectionChanged += OnSourceChanged;
                Refresh();
            }
        }

        public void RefreshFilter() => Refresh();

        void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        internal void SetExpanded(GroupResult group, bool expand)
        {
            group.IsExpand = expand;
            Refresh();
        }

        void Refresh()
        {
            var records = _source == null ? new List<object>() : _source.Cast<object>().Where(o => Filter == null || Filter(o)).ToList();
            var groups = new List<GroupResult>();
            if (GroupDescriptors.Count > 0)
                foreach (var r in records)
                {
                    // Only the first GroupDescriptor is used here; Syncfusion's DataSource nests a
                    // further group level for each additional descriptor.
                    var key = ValueOf(r, GroupDescriptors[0].PropertyName);
                    var g = groups.Find(x => Equals(x.Key, key));
                    if (g == null)
                    {
                        g = new GroupResult { Key = key, IsExpand = _groups.Find(x => Equals(x.Key, key))?.IsExpand ?? true };
                        groups.Add(g);
                    }
                    g.ItemList.Add(r);
                }
            _groups = groups;
            _display = GroupDescriptors.Count == 0 ? records
                : groups.SelectMany(g => new object[] { g }.Concat(g.IsExpand ? g.ItemList : Enumerable.Empty<object>())).ToList();
            Changed?.Invoke();
        }

        static object ValueOf(object item, string path)
        {
            foreach (var part in (path ?? "").Split('.'))
                item = item?.GetType().GetProperty(part)?.GetValue(item);
            return item;
        }
    }
}
