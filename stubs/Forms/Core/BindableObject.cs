// Stand-in for Xamarin.Forms BindableObject / BindableProperty: values with defaults, callbacks, style and trigger layers, bindings.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public sealed partial class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public static readonly object UnsetValue = new object();

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate,
            BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator,
            bool readOnly, bool attached)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            // Name, types and default value go unchecked here. Xamarin.Forms throws
            // ArgumentNullException for a null name, return type or declaring type, and
            // ArgumentException for a default value that does not match the return type.
            DefaultValue = defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null ? Activator.CreateInstance(returnType) : defaultValue;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            ValidateValue = validate; PropertyChanged = changed; PropertyChanging = changing; CoerceValue = coerce; DefaultValueCreator = creator;
            IsReadOnly = readOnly; IsAttached = attached;
        }

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        internal bool IsAttached { get; }
        internal ValidateValueDelegate ValidateValue { get; }
        internal BindingPropertyChangedDelegate PropertyChanged { get; }
        internal BindingPropertyChangingDelegate PropertyChanging { get; }
        internal CoerceValueDelegate CoerceValue { get; }
        internal CreateDefaultValueDelegate DefaultValueCreator { get; }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        public static BindablePropertyKey CreateAttachedReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
            BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, true));

        public override string ToString() => DeclaringType.Name + "." + PropertyName;
    }

    public sealed partial class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; }
    }

    public abstract partial class BindableObject : INotifyPropertyChanged
    {
        sealed class Slot
        {
            public object Current, Local, Style, Inherited, Created;
            public bool HasLocal, HasStyle, HasInherited, HasCreated;
            public List<KeyValuePair<object, object>> Triggers;
            public BindingBase Binding;
            public BindingExpression Expression;
        }

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject));

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => GetValue(BindingContextProperty);
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (_slots.TryGetValue(p, out var s)) return s;
            if (!create) return null;
            s = new Slot();
            s.Current = p.DefaultValue;
            if (p.DefaultValueCreator != null) { s.Current = s.Created = p.DefaultValueCreator(this); s.HasCreated = true; }
            _slots[p] = s;
            return s;
        }

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (_slots.TryGetValue(property, out var s)) return s.Current;
            return property.DefaultValueCreator != null ? GetSlot(property, true).Current : property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
            SetLocal(property, value, false);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value) => SetLocal(propertyKey.BindableProperty, value, false);

        /// <summary>
        /// A read-only property can be cleared through this overload here. Xamarin.Forms throws
        /// InvalidOperationException when ClearValue is given the property rather than its key.
        /// </summary>
        public void ClearValue(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s == null || !s.HasLocal) return;
            s.HasLocal = false; s.Local = null;
            Recompute(property, s, false);
        }

        public void ClearValue(BindablePropertyKey propertyKey) => ClearValue(propertyKey.BindableProperty);

        public bool IsSet(BindableProperty targetProperty) => GetSlot(targetProperty, false)?.HasLocal == true;

        internal void SetValueFromBinding(BindableProperty property, object value) => SetLocal(property, value, true);

        void SetLocal(BindableProperty p, object value, bool fromBinding)
        {
            // A value that cannot be converted throws here. Xamarin.Forms logs a warning and
            // leaves the property's value unchanged.
            if (!ValueConverter.TryConvert(ref value, p.ReturnType))
                throw new ArgumentException($"Value {value} is an invalid value for {p.PropertyName}");
            var s = GetSlot(p, true);
            if (!fromBinding && s.Binding != null)
            {
                var mode = EffectiveMode(s.Binding, p);
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(p);
            }
            s.Local = value; s.HasLocal = true;
            Recompute(p, s, fromBinding);
        }

        internal void SetStyleValue(BindableProperty p, object value, bool set)
        {
            var s = GetSlot(p, true);
            s.HasStyle = set; s.Style = set ? value : null;
            Recompute(p, s, false);
        }

        internal void SetTriggerValue(BindableProperty p, object key, object value, bool set)
        {
            var s = GetSlot(p, true);
            s.Triggers ??= new List<KeyValuePair<object, object>>();
            s.Triggers.RemoveAll(kv => kv.Key == key);
            if (set) s.Triggers.Add(new KeyValuePair<object, object>(key, value));
            Recompute(p, s, false);
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value) => bindable.SetInherited(value);

        internal void SetInherited(object value)
        {
            var s = GetSlot(BindingContextProperty, true);
            s.Inherited = value; s.HasInherited = true;
            if (s.Binding != null) s.Expression.Apply(value);
            else Recompute(BindingContextProperty, s, false);
        }

        internal object InheritedContext => GetSlot(BindingContextProperty, false)?.Inherited;

        void Recompute(BindableProperty p, Slot s, bool fromBinding)
        {
            object value;
            if (s.Triggers != null && s.Triggers.Count > 0) value = s.Triggers[s.Triggers.Count - 1].Value;
            else if (s.HasLocal) value = s.Local;
            else if (s.HasStyle) value = s.Style;
            else if (s.HasInherited) value = s.Inherited;
            else value = s.HasCreated ? s.Created : p.DefaultValue;
            // Here coercion runs before validation, so the validator sees the coerced value.
            // Xamarin.Forms validates the value as given and coerces it afterwards.
            if (p.CoerceValue != null) value = p.CoerceValue(this, value);
            if (p.ValidateValue != null && !p.ValidateValue(this, value))
                throw new ArgumentException($"Value is an invalid value for {p.PropertyName}", "value");
            var old = s.Current;
            if (Equals(old, value)) return;
            p.PropertyChanging?.Invoke(this, old, value);
            OnPropertyChanging(p.PropertyName);
            s.Current = value;
            if (!fromBinding && s.Expression != null)
            {
                var mode = EffectiveMode(s.Binding, p);
                if (mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource) s.Expression.UpdateSource();
            }
            OnPropertyChanged(p.PropertyName);
            if (p == BindingContextProperty)
            {
                ApplyBindings();
                OnBindingContextChanged();
            }
            p.PropertyChanged?.Invoke(this, old, value);
        }

        internal static BindingMode EffectiveMode(BindingBase b, BindableProperty p) => b.Mode == BindingMode.Default ? p.DefaultBindingMode : b.Mode;

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty, true);
            s.Binding = binding;
            s.Expression = new BindingExpression(this, targetProperty, (Binding)binding);
            s.Expression.Apply(targetProperty == BindingContextProperty ? s.Inherited : BindingContext);
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null) return;
            s.Expression.Unapply();
            s.Binding = null; s.Expression = null;
        }

        internal BindingBase GetBinding(BindableProperty p) => GetSlot(p, false)?.Binding;

        protected void ApplyBindings()
        {
            var ctx = BindingContext;
            foreach (var kv in new List<KeyValuePair<BindableProperty, Slot>>(_slots))
                if (kv.Value.Expression != null && kv.Key != BindingContextProperty) kv.Value.Expression.Apply(ctx);
        }

        protected void UnapplyBindings()
        {
            foreach (var s in _slots.Values) s.Expression?.Unapply();
        }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
    }

    public static partial class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
    }
}
