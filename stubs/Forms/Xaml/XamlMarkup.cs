// Stand-in for Xamarin.Forms.Xaml markup extensions: Binding, StaticResource, x:Static, x:Reference, x:Null, x:Type, OnIdiom, OnPlatform, custom IMarkupExtension.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    sealed partial class XamlLoader
    {
        sealed class Services : IServiceProvider, IProvideValueTarget, IRootObjectProvider, IXamlTypeResolver, IXmlLineInfoProvider
        {
            readonly XamlLoader _loader; readonly XElement _el; readonly Scope _scope;
            public Services(XamlLoader loader, object target, object property, XElement el, Scope sc)
            {
                _loader = loader; TargetObject = target; TargetProperty = property; _el = el; _scope = sc;
            }
            public object TargetObject { get; }
            public object TargetProperty { get; }
            public object RootObject => _loader._root;
            public IXmlLineInfo XmlLineInfo => _el;
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
            public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => _loader.ResolveTypeName(_el, qualifiedTypeName);
            public bool TryResolve(string qualifiedTypeName, out Type type)
            {
                try { type = Resolve(qualifiedTypeName); return true; } catch (XamlParseException) { type = null; return false; }
            }
        }

        // Splits "{Name a, K=v, K2={Nested ...}, K3='quoted'}" into the name and its arguments (key null = positional).
        static (string, List<(string, string)>) ParseMarkup(string text)
        {
            int i = 1;
            var name = new StringBuilder();
            while (i < text.Length && !char.IsWhiteSpace(text[i]) && text[i] != '}' && text[i] != ',') name.Append(text[i++]);
            var args = new List<(string, string)>();
            while (i < text.Length)
            {
                while (i < text.Length && (char.IsWhiteSpace(text[i]) || text[i] == ',')) i++;
                if (i >= text.Length || text[i] == '}') break;
                var tok = ReadToken(text, ref i, out bool quoted);
                while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                if (!quoted && i < text.Length && text[i] == '=')
                {
                    i++;
                    while (i < text.Length && char.IsWhiteSpace(text[i])) i++;
                    var val = ReadToken(text, ref i, out _);
                    args.Add((tok.Trim(), val));
                }
                else args.Add((null, tok));
            }
            return (name.ToString(), args);
        }

        static string ReadToken(string s, ref int i, out bool quoted)
        {
            var sb = new StringBuilder();
            quoted = false;
            if (s[i] == '\'' || s[i] == '"')
            {
                quoted = true;
                char q = s[i++];
                while (i < s.Length && s[i] != q)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) i++;
                    sb.Append(s[i++]);
                }
                i++;
                return sb.ToString();
            }
            int depth = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '{') depth++;
                else if (c == '}') { if (depth == 0) break; depth--; }
                else if ((c == ',' || c == '=') && depth == 0) break;
                sb.Append(c); i++;
            }
            return sb.ToString().Trim();
        }

        object Value(string raw, XElement el, Scope sc, object target, string prop)
            => raw.StartsWith("{") && !raw.StartsWith("{}") ? Markup(raw, el, sc, target, prop) : raw;

        object Markup(string text, XElement el, Scope sc, object target, string prop)
        {
            var (name, args) = ParseMarkup(text);
            string Arg(string key, bool positional = true)
                => args.FirstOrDefault(a => a.Item1 == key).Item2 ?? (positional ? args.FirstOrDefault(a => a.Item1 == null).Item2 : null);
            int colon = name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(name.Substring(0, colon));
            var local = name.Substring(colon + 1);
            if (ns == X || ns == X2006)
            {
                switch (local)
                {
                    case "Null": case "NullExtension": return null;
                    case "Type": case "TypeExtension": return ResolveTypeName(el, Arg("TypeName"));
                    case "Static": case "StaticExtension": return StaticMember(Arg("Member"), el);
                    case "Reference": case "ReferenceExtension": return Reference(Arg("Name"), sc);
                }
                throw new XamlParseException($"Unknown markup extension x:{local}", el);
            }
            if (ns == Forms)
                switch (local)
                {
                    case "Binding":
                        var b = new Binding(Arg("Path") ?? ".");
                        foreach (var (k, v) in args)
                            switch (k)
                            {
                                case null: case "Path": break;
                                case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                                case "Converter": b.Converter = (IValueConverter)Value(v, el, sc, b, k); break;
                                case "ConverterParameter": b.ConverterParameter = Value(v, el, sc, b, k); break;
                                case "StringFormat": b.StringFormat = v; break;
                                case "Source": b.Source = Value(v, el, sc, b, k); break;
                                case "FallbackValue": b.FallbackValue = Value(v, el, sc, b, k); break;
                                case "TargetNullValue": b.TargetNullValue = Value(v, el, sc, b, k); break;
                                case "UpdateSourceEventName": b.UpdateSourceEventName = v; break;
                                default: throw new XamlParseException($"Unknown Binding argument {k}", el);
                            }
                        return b;
                    // DynamicResource is resolved here exactly like StaticResource: the value
                    // found at load time is returned once, so the property does not follow later
                    // changes to that key. In Xamarin.Forms, DynamicResource instead links the
                    // property to the key, and the property updates whenever that resource entry
                    // is later set or replaced.
                    case "StaticResource": case "DynamicResource": return Resource(Arg("Key"), sc, el);
                    case "OnIdiom":
                        var idiom = Device.Idiom.ToString();
                        var iv = args.FirstOrDefault(a => a.Item1 == idiom).Item2 ?? Arg("Default", false);
                        return iv == null ? null : Value(iv, el, sc, target, prop);
                    case "OnPlatform":
                        var pv = args.FirstOrDefault(a => a.Item1 == Device.RuntimePlatform).Item2 ?? Arg("Default", false);
                        return pv == null ? null : Value(pv, el, sc, target, prop);
                }
            var t = FindType(el, ns.NamespaceName, local, 0, true);
            if (t == null || !typeof(IMarkupExtension).IsAssignableFrom(t)) throw new XamlParseException($"Unknown markup extension {name}", el);
            var ext = Activator.CreateInstance(t);
            var cp = t.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            foreach (var (k, v) in args)
            {
                var p = t.GetProperty(k ?? cp ?? throw new XamlParseException($"{name} takes no positional argument", el));
                if (p == null) throw new XamlParseException($"No property {k} on {t.Name}", el);
                var val = Value(v, el, sc, ext, p.Name);
                p.SetValue(ext, val is string s ? ValueConverter.FromString(s, p.PropertyType, p) : ValueConverter.Convert(val, p.PropertyType));
            }
            return ((IMarkupExtension)ext).ProvideValue(new Services(this, target, prop, el, sc));
        }

        object StaticMember(string member, XElement el)
        {
            int dot = member.LastIndexOf('.');
            var type = ResolveTypeName(el, member.Substring(0, dot));
            var name = member.Substring(dot + 1);
            var f = type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (f != null) return f.GetValue(null);
            var p = type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly) ?? type.GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (p != null) return p.GetValue(null);
            throw new XamlParseException($"No static member {member}", el);
        }

        static object Reference(string name, Scope sc)
        {
            for (var s = sc; s != null; s = s.Outer)
            {
                var o = s.Names.FindByName(name);
                if (o != null) return o;
            }
            throw new XamlParseException($"Can not find the object referenced by `{name}`", null);
        }

        object Resource(string key, Scope sc, XElement el)
        {
            for (int i = sc.Pending.Count - 1; i >= 0; i--)
                foreach (var (v, k, _) in sc.Pending[i]) if (k == key) return v;
            for (int i = sc.Parents.Count - 1; i >= 0; i--)
            {
                var p = sc.Parents[i];
                var rd = p as ResourceDictionary ?? (p as Element)?.ResourcesOrNull;
                if (rd != null && rd.TryGetValue(key, out var v)) return v;
            }
            if (sc.Parents.Count > 0 && sc.Parents[0] is Element e && e.TryFindResource(key, out var found)) return found;
            if (_root is Element r && r.TryFindResource(key, out found)) return found;
            if (Application.Current?.ResourcesOrNull is ResourceDictionary app && app.TryGetValue(key, out found)) return found;
            throw new XamlParseException($"StaticResource not found for key {key}", el);
        }
    }
}
