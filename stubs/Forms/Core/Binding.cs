// Stand-in for Xamarin.Forms bindings: Binding, BindingBase, IValueConverter and the expression that tracks INotifyPropertyChanged both ways.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public partial interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract partial class BindingBase
    {
        /// <summary>
        /// Mode and the other settings here are plain auto-properties that can be changed at any
        /// time, whereas Xamarin.Forms throws InvalidOperationException when a binding's settings
        /// are changed after it has been applied.
        /// </summary>
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
    }

    public sealed partial class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public static readonly object DoNothing = new object();
        public Binding() { }
        /// <summary>
        /// Any path is accepted here, null or blank included, and a null path is later read as ".";
        /// the Xamarin.Forms constructor throws ArgumentNullException for a null path and
        /// ArgumentException for an empty or whitespace one.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }
        public string Path { get; set; } = SelfPath;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
        /// <summary>
        /// The copy carries over every setting except UpdateSourceEventName, which stays null,
        /// while Xamarin.Forms copies that name to the clone as well.
        /// </summary>
        internal Binding Clone() => new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source) { FallbackValue = FallbackValue, TargetNullValue = TargetNullValue };
    }

    sealed class BindingExpression
    {
        sealed class Part
        {
            public string Name; public string Index;
        }

        readonly BindableObject _target;
        readonly BindableProperty _property;
        readonly Binding _binding;
        readonly List<Part> _parts = new List<Part>();
        readonly List<(INotifyPropertyChanged, PropertyChangedEventHandler)> _subs = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        object _context;
        bool _applied, _updating;

        public BindingExpression(BindableObject target, BindableProperty property, Binding binding)
        {
            _target = target; _property = property; _binding = binding;
            foreach (var raw in (binding.Path ?? ".").Trim().Split('.'))
            {
                var seg = raw.Trim();
                if (seg.Length == 0) continue;
                var b = seg.IndexOf('[');
                if (b < 0) { _parts.Add(new Part { Name = seg }); continue; }
                if (b > 0) _parts.Add(new Part { Name = seg.Substring(0, b) });
                while (b >= 0)
                {
                    var e = seg.IndexOf(']', b);
                    _parts.Add(new Part { Index = seg.Substring(b + 1, e - b - 1) });
                    b = seg.IndexOf('[', e);
                }
            }
        }

        BindingMode Mode => BindableObject.EffectiveMode(_binding, _property);

        public void Apply(object context)
        {
            Unsubscribe();
            _context = _binding.Source ?? context;
            _applied = true;
            if (Mode == BindingMode.OneWayToSource) { UpdateSource(); Subscribe(out _, out _, out _); return; }
            Refresh();
        }

        public void Unapply() { Unsubscribe(); _applied = false; }

        void Refresh()
        {
            Unsubscribe();
            bool ok = Subscribe(out var value, out _, out _);
            if (Mode == BindingMode.OneTime) Unsubscribe();
            if (Mode == BindingMode.OneWayToSource) return;
            if (!ok) value = _binding.FallbackValue ?? _property.DefaultValueCreator?.Invoke(_target) ?? _property.DefaultValue;
            else
            {
                if (_binding.Converter != null)
                {
                    value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                    if (value == Binding.DoNothing) return;
                }
                if (_binding.StringFormat != null) value = string.Format(_binding.StringFormat, value);
                if (value == null && _binding.TargetNullValue != null) value = _binding.TargetNullValue;
            }
            if (!ValueConverter.TryConvert(ref value, _property.ReturnType)) return;
            _updating = true;
            try { _target.SetValueFromBinding(_property, value); }
            finally { _updating = false; }
        }

        bool Subscribe(out object value, out object owner, out Part last)
        {
            value = _context; owner = null; last = null;
            bool track = Mode != BindingMode.OneTime;
            if (_context == null) return false;
            for (int i = 0; i < _parts.Count; i++)
            {
                var part = _parts[i];
                if (value == null) return false;
                if (track && value is INotifyPropertyChanged npc)
                {
                    var name = part.Name ?? "Item";
                    PropertyChangedEventHandler h = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == name + "[]" ||
                            (part.Name == null && e.PropertyName == "Item[" + part.Index + "]")) OnSourceChanged();
                    };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (i == _parts.Count - 1) { owner = value; last = part; }
                if (!TryGet(value, part, out value)) return false;
            }
            return true;
        }

        void Unsubscribe()
        {
            foreach (var (o, h) in _subs) o.PropertyChanged -= h;
            _subs.Clear();
        }

        void OnSourceChanged()
        {
            if (!_applied || _updating) return;
            if (Mode == BindingMode.OneWayToSource) { Unsubscribe(); Subscribe(out _, out _, out _); return; }
            Refresh();
        }

        public void UpdateSource()
        {
            if (!_applied || _updating) return;
            Unsubscribe();
            Subscribe(out _, out var owner, out var last);
            if (Mode == BindingMode.OneTime) Unsubscribe();
            if (owner == null) return;
            var value = _target.GetValue(_property);
            var type = MemberType(owner, last);
            if (type == null) return;
            if (_binding.Converter != null)
            {
                value = _binding.Converter.ConvertBack(value, type, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == Binding.DoNothing) return;
            }
            if (!ValueConverter.TryConvert(ref value, type)) return;
            _updating = true;
            try { Set(owner, last, value); }
            finally { _updating = false; }
        }

        static PropertyInfo Prop(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static PropertyInfo Indexer(Type t, out object key, string index)
        {
            key = index;
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1) continue;
                object k = index;
                if (ValueConverter.TryConvert(ref k, ps[0].ParameterType)) { key = k; return p; }
            }
            return null;
        }

        static bool TryGet(object obj, Part part, out object value)
        {
            value = null;
            if (part.Name == null)
            {
                if (obj is IList list && int.TryParse(part.Index, out var i)) { if (i < 0 || i >= list.Count) return false; value = list[i]; return true; }
                var ip = Indexer(obj.GetType(), out var key, part.Index);
                if (ip == null) return false;
                try { value = ip.GetValue(obj, new[] { key }); return true; } catch (Exception) { return false; }
            }
            var p = Prop(obj.GetType(), part.Name);
            if (p == null || p.GetMethod == null) return false;
            value = p.GetValue(obj);
            return true;
        }

        static Type MemberType(object obj, Part part)
        {
            if (part.Name != null) return Prop(obj.GetType(), part.Name)?.PropertyType;
            if (obj is IList && int.TryParse(part.Index, out _)) return typeof(object);
            return Indexer(obj.GetType(), out _, part.Index)?.PropertyType;
        }

        static void Set(object obj, Part part, object value)
        {
            if (part.Name != null)
            {
                var p = Prop(obj.GetType(), part.Name);
                if (p?.SetMethod != null && p.SetMethod.IsPublic) p.SetValue(obj, value);
                return;
            }
            if (obj is IList list && int.TryParse(part.Index, out var i)) { list[i] = value; return; }
            var ip = Indexer(obj.GetType(), out var key, part.Index);
            if (ip?.SetMethod != null) ip.SetValue(obj, value, new[] { key });
        }
    }
}
