// Stand-in for Xamarin.Forms resources and styling: ResourceDictionary, Style, Setter, Trigger, DataTrigger, Behavior.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        public ICollection<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();
        /// <summary>
        /// Setting Source here only stores the Uri. In Xamarin.Forms, setting it loads the resource
        /// dictionary that the Uri names.
        /// </summary>
        public Uri Source { get; set; }
        public void Add(string key, object value) => _inner.Add(key, value);
        public void Add(Style implicitStyle) => _inner[implicitStyle.TargetType.FullName] = implicitStyle;
        public void Add(ResourceDictionary mergedResourceDictionary) => MergedDictionaries.Add(mergedResourceDictionary);
        public bool TryGetValue(string key, out object value)
        {
            if (_inner.TryGetValue(key, out value)) return true;
            foreach (var m in MergedDictionaries) if (m.TryGetValue(key, out value)) return true;
            return false;
        }
        public object this[string index]
        {
            get => TryGetValue(index, out var v) ? v : throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            set => _inner[index] = value;
        }
        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) => _inner.Remove(key);
        public void Clear() => _inner.Clear();
        public int Count => _inner.Count;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        bool ICollection<KeyValuePair<string, object>>.IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => _inner.Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [ContentProperty("Value")]
    public sealed partial class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }
        internal object ValueFor(BindableProperty p) => ValueConverter.Convert(Value, p.ReturnType);
    }

    [ContentProperty("Setters")]
    public sealed partial class Style
    {
        readonly List<BindableObject> _targets = new List<BindableObject>();
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        public Style BasedOn { get; set; }
        /// <summary>
        /// Apply and Unapply follow only BasedOn, so a style set here is never used as a base. In
        /// Xamarin.Forms, BaseResourceKey names a dynamic resource that supplies the base style.
        /// ApplyToDerivedTypes, CanCascade and Class are also stored but never read by this stub.
        /// </summary>
        public string BaseResourceKey { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }
        public string Class { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        IEnumerable<Style> Chain()
        {
            var list = new List<Style>();
            for (var s = this; s != null; s = s.BasedOn) list.Insert(0, s);
            return list;
        }

        internal void Apply(BindableObject target)
        {
            foreach (var s in Chain())
            {
                foreach (var setter in s.Setters)
                    if (setter.Value is BindingBase b) target.SetBinding(setter.Property, b is Binding bb ? bb.Clone() : b);
                    else target.SetStyleValue(setter.Property, setter.ValueFor(setter.Property), true);
                foreach (var t in s.Triggers) t.AttachTo(target);
                foreach (var b in s.Behaviors) b.AttachTo(target);
            }
            _targets.Add(target);
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var s in Chain())
            {
                foreach (var setter in s.Setters)
                    if (setter.Value is BindingBase) target.RemoveBinding(setter.Property);
                    else target.SetStyleValue(setter.Property, null, false);
                foreach (var t in s.Triggers) t.DetachFrom(target);
                foreach (var b in s.Behaviors) b.DetachFrom(target);
            }
            _targets.Remove(target);
        }
    }

    public abstract partial class TriggerBase
    {
        protected TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; }
        /// <summary>
        /// This stub never sets IsSealed to true, so Setters can still be changed after the trigger
        /// is attached. In Xamarin.Forms a trigger becomes sealed once it is attached, and later
        /// changes to it throw.
        /// </summary>
        public bool IsSealed { get; private set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        readonly Dictionary<BindableObject, bool> _active = new Dictionary<BindableObject, bool>();

        internal abstract void AttachTo(BindableObject target);
        internal abstract void DetachFrom(BindableObject target);

        internal void SetActive(BindableObject target, bool active)
        {
            _active.TryGetValue(target, out var was);
            if (was == active) return;
            _active[target] = active;
            foreach (var s in Setters)
                target.SetTriggerValue(s.Property, s, active ? s.ValueFor(s.Property) : null, active);
        }

        internal void Forget(BindableObject target)
        {
            SetActive(target, false);
            _active.Remove(target);
        }

        internal static bool EqualsToValue(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null || expected == null) return false;
            var v = expected;
            return ValueConverter.TryConvert(ref v, actual.GetType()) && Equals(actual, v);
        }
    }

    [ContentProperty("Setters")]
    public sealed partial class Trigger : TriggerBase
    {
        readonly Dictionary<BindableObject, System.ComponentModel.PropertyChangedEventHandler> _handlers = new Dictionary<BindableObject, System.ComponentModel.PropertyChangedEventHandler>();
        public Trigger(Type targetType) : base(targetType) { }
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal override void AttachTo(BindableObject target)
        {
            System.ComponentModel.PropertyChangedEventHandler h = (s, e) =>
            {
                if (e.PropertyName == Property.PropertyName) SetActive(target, EqualsToValue(target.GetValue(Property), Value));
            };
            _handlers[target] = h;
            target.PropertyChanged += h;
            SetActive(target, EqualsToValue(target.GetValue(Property), Value));
        }

        internal override void DetachFrom(BindableObject target)
        {
            if (_handlers.Remove(target, out var h)) target.PropertyChanged -= h;
            Forget(target);
        }
    }

    [ContentProperty("Setters")]
    public sealed partial class DataTrigger : TriggerBase
    {
        sealed class Probe : BindableObject
        {
            public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(Probe), null,
                propertyChanged: (b, o, n) => ((Probe)b).Changed?.Invoke(n));
            public Action<object> Changed;
        }

        readonly Dictionary<BindableObject, (Probe, EventHandler)> _probes = new Dictionary<BindableObject, (Probe, EventHandler)>();
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }

        internal override void AttachTo(BindableObject target)
        {
            var probe = new Probe { BindingContext = target.BindingContext };
            probe.Changed = v => SetActive(target, EqualsToValue(v, Value));
            EventHandler h = (s, e) => probe.BindingContext = target.BindingContext;
            target.BindingContextChanged += h;
            _probes[target] = (probe, h);
            var b = ((Binding)Binding).Clone();
            b.Mode = BindingMode.OneWay;
            probe.SetBinding(Probe.ValueProperty, b);
            SetActive(target, EqualsToValue(probe.GetValue(Probe.ValueProperty), Value));
        }

        internal override void DetachFrom(BindableObject target)
        {
            if (_probes.Remove(target, out var p))
            {
                target.BindingContextChanged -= p.Item2;
                p.Item1.RemoveBinding(Probe.ValueProperty);
            }
            Forget(target);
        }
    }

    public abstract partial class Behavior : BindableObject
    {
        protected Behavior() : this(typeof(BindableObject)) { }
        internal Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        internal void AttachTo(BindableObject bindable)
        {
            if (!AssociatedType.IsInstanceOfType(bindable)) throw new InvalidOperationException("bindable not an instance of AssociatedType");
            OnAttachedTo(bindable);
        }
        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract partial class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    // A list whose items are attached to / detached from one owner (Behaviors, Triggers).
    sealed class AttachedCollection<T> : ObservableCollection<T>
    {
        readonly BindableObject _owner;
        readonly Action<T, BindableObject> _attach, _detach;
        List<T> _current = new List<T>();
        public AttachedCollection(BindableObject owner, Action<T, BindableObject> attach, Action<T, BindableObject> detach)
        {
            _owner = owner; _attach = attach; _detach = detach;
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            foreach (var x in _current) if (!Contains(x)) _detach(x, _owner);
            foreach (var x in this) if (!_current.Contains(x)) _attach(x, _owner);
            _current = new List<T>(this);
            base.OnCollectionChanged(e);
        }
    }
}
