// Stand-in for Xamarin.Forms type conversion: TypeConverter/TypeConverterAttribute and the string/implicit conversions XAML and bindings use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public abstract partial class TypeConverter
    {
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed partial class TypeConverterAttribute : Attribute
    {
        public TypeConverterAttribute(Type type) { ConverterTypeName = type.AssemblyQualifiedName; ConverterType = type; }
        public TypeConverterAttribute(string typeName) { ConverterTypeName = typeName; ConverterType = Type.GetType(typeName); }
        public string ConverterTypeName { get; }
        internal Type ConverterType { get; }
    }

    public partial class FontSizeConverter : TypeConverter
    {
        /// <summary>
        /// An unparsable value ends in a FormatException thrown by the double parser in
        /// ValueConverter.FromString; Xamarin.Forms' FontSizeConverter throws
        /// InvalidOperationException for a value it cannot convert.
        /// </summary>
        public override object ConvertFromInvariantString(string value) => Internals.ValueConverter.FromString(value, typeof(double));
    }

    public partial class ColorTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Color.Parse(value);
    }

    public partial class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => Thickness.Parse(value);
    }

    public partial class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value) => (ImageSource)value;
    }
}

namespace Xamarin.Forms.Internals
{
    public static partial class ValueConverter
    {
        // Extra string converters other stand-ins may add: target type -> parser.
        public static readonly Dictionary<Type, Func<string, object>> StringConverters = new Dictionary<Type, Func<string, object>>();

        public static bool TryConvert(ref object value, Type type)
        {
            if (type == null || type == typeof(object)) return true;
            if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            if (type.IsInstanceOfType(value)) return true;
            var under = Nullable.GetUnderlyingType(type) ?? type;
            if (under.IsInstanceOfType(value)) return true;
            try
            {
                if (value is string s) { value = FromString(s, under); return true; }
                if (under == typeof(string)) { value = value.ToString(); return true; }
                var op = Implicit(value.GetType(), under);
                if (op != null) { value = op.Invoke(null, new[] { value }); return true; }
                if (under.IsEnum) { value = Enum.ToObject(under, value); return true; }
                if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(under)) { value = System.Convert.ChangeType(value, under, CultureInfo.InvariantCulture); return true; }
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { }
            return false;
        }

        public static object Convert(object value, Type type)
        {
            if (!TryConvert(ref value, type)) throw new InvalidCastException($"Cannot convert \"{value}\" to {type}");
            return value;
        }

        static MethodInfo Implicit(Type from, Type to)
        {
            foreach (var t in new[] { to, from })
                for (var tt = t; tt != null; tt = tt.BaseType)
                    foreach (var m in tt.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                        if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && to.IsAssignableFrom(m.ReturnType) &&
                            m.GetParameters() is var ps && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(from)) return m;
            return null;
        }

        public static object FromString(string s, Type type, MemberInfo member = null)
        {
            var conv = member?.GetCustomAttribute<TypeConverterAttribute>()?.ConverterType;
            if (conv != null) return ((TypeConverter)Activator.CreateInstance(conv)).ConvertFromInvariantString(s);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return s;
            if (StringConverters.TryGetValue(type, out var f)) return f(s);
            if (type.IsEnum)
            {
                var v = s.Trim();
                if (v.StartsWith(type.Name + ".")) v = v.Substring(type.Name.Length + 1);
                return Enum.Parse(type, v);
            }
            if (type == typeof(bool)) return bool.Parse(s.Trim());
            if (type == typeof(double))
            {
                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
                if (Enum.TryParse(s.Trim(), out NamedSize n)) return Device.GetNamedSize(n, typeof(Label));
                throw new FormatException($"\"{s}\" is not a number");
            }
            if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(s.Trim(), type, CultureInfo.InvariantCulture);
            if (type == typeof(Color)) return Color.Parse(s);
            if (type == typeof(Thickness)) return Thickness.Parse(s);
            if (type == typeof(LayoutOptions)) return LayoutOptions.Parse(s);
            if (type == typeof(GridLength)) return GridLength.Parse(s);
            if (type == typeof(Rectangle)) return Rectangle.Parse(s);
            if (type == typeof(Font)) return Font.Parse(s);
            if (type == typeof(Keyboard)) return Keyboard.Parse(s);
            if (type == typeof(TimeSpan)) return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            if (type == typeof(Point)) { var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Point(p[0], p[1]); }
            if (type == typeof(Size)) { var p = s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray(); return new Size(p[0], p[1]); }
            if (type == typeof(RowDefinitionCollection))
            {
                var c = new RowDefinitionCollection();
                foreach (var x in s.Split(',')) c.Add(new RowDefinition { Height = GridLength.Parse(x) });
                return c;
            }
            if (type == typeof(ColumnDefinitionCollection))
            {
                var c = new ColumnDefinitionCollection();
                foreach (var x in s.Split(',')) c.Add(new ColumnDefinition { Width = GridLength.Parse(x) });
                return c;
            }
            conv = type.GetCustomAttribute<TypeConverterAttribute>()?.ConverterType;
            if (conv != null) return ((TypeConverter)Activator.CreateInstance(conv)).ConvertFromInvariantString(s);
            var op = Implicit(typeof(string), type);
            if (op != null) return op.Invoke(null, new object[] { s });
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            throw new FormatException($"Cannot convert \"{s}\" to {type.FullName}");
        }
    }
}
