// Stand-in for Xamarin.Forms.Xaml's run-time loader: builds an object tree from XAML (types, converters, markup extensions, templates).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static partial class Extensions
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> _byClass = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var asm = callingType.Assembly;
            // Xamarin.Forms finds a type's XAML through the XamlResourceIdAttribute entries the
            // build adds. This stub instead scans every embedded .xaml resource once per assembly
            // and keys it by the x:Class of its root element, which it reads only in the 2009 xaml
            // namespace.
            var map = _byClass.GetOrAdd(asm, a =>
            {
                var d = new Dictionary<string, string>();
                foreach (var name in a.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                {
                    using var r = XmlReader.Create(a.GetManifestResourceStream(name));
                    while (r.Read() && r.NodeType != XmlNodeType.Element) { }
                    var cls = r.GetAttribute("Class", XamlLoader.X);
                    if (cls != null) d[cls] = name;
                }
                return d;
            });
            if (!map.TryGetValue(callingType.FullName, out var res))
                throw new XamlParseException($"No embedded XAML found for type {callingType.FullName}", null);
            string xaml;
            using (var s = new StreamReader(asm.GetManifestResourceStream(res))) xaml = s.ReadToEnd();
            new XamlLoader(res, asm).Load(view, xaml);
            return view;
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader("xaml", view.GetType().Assembly).Load(view, xaml);
            return view;
        }
    }

    sealed partial class XamlLoader
    {
        public const string X = "http://schemas.microsoft.com/winfx/2009/xaml", X2006 = "http://schemas.microsoft.com/winfx/2006/xaml",
            Forms = "http://xamarin.com/schemas/2014/forms";
        static readonly ConcurrentDictionary<string, Type[]> _nsTypes = new ConcurrentDictionary<string, Type[]>();
        static readonly HashSet<Assembly> _indexed = new HashSet<Assembly>();
        static readonly Dictionary<string, List<Type>> _index = new Dictionary<string, List<Type>>();

        readonly string _file;
        object _root;

        sealed class Scope
        {
            public INameScope Names;
            public Scope Outer;
            public List<object> Parents = new List<object>();
            public List<List<(object, string, XElement)>> Pending = new List<List<(object, string, XElement)>>();
        }

        static readonly HashSet<Assembly> _loadedRefs = new HashSet<Assembly>();

        public XamlLoader(string file, Assembly asm)
        {
            _file = file;
            lock (_loadedRefs)
                if (_loadedRefs.Add(asm))
                    foreach (var r in asm.GetReferencedAssemblies())
                        try { Assembly.Load(r); } catch (Exception) { }
        }

        public void Load(object root, string xaml)
        {
            var doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo);
            _root = root;
            var sc = new Scope { Names = new NameScope() };
            if (root is BindableObject b) NameScope.SetNameScope(b, sc.Names);
            var rootEl = doc.Root;
            ResolveType(rootEl, rootEl.Name);
            Populate(root, rootEl, sc);
        }

        /// <summary>
        /// Messages built here read "file(line,position): message" rather than having the "Position
        /// line:position." prefix that Xamarin.Forms gives. Located marks them so that outer catch
        /// blocks pass them on instead of wrapping them again.
        /// </summary>
        Exception Error(XObject node, string message, Exception inner = null)
        {
            if (inner is XamlParseException xp && xp.Located) return inner;
            var li = (IXmlLineInfo)node;
            if (inner is XamlParseException x) { li = x.XmlInfo ?? li; message = inner.Message; inner = inner.InnerException; }
            return new XamlParseException($"{_file}({li?.LineNumber},{li?.LinePosition}): {message}", li, inner, true);
        }

        // ---- types ----

        static void Index()
        {
            lock (_index)
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic || !_indexed.Add(a)) continue;
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (t.IsNested || t.Namespace == null) continue;
                        var key = t.Namespace + "|" + t.Name;
                        if (!_index.TryGetValue(key, out var l)) _index[key] = l = new List<Type>();
                        l.Add(t);
                    }
                }
        }

        static Type Lookup(string ns, string name)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == 1 || _indexed.Count == 0) Index();
                lock (_index)
                    if (_index.TryGetValue(ns + "|" + name, out var l))
                        return l.FirstOrDefault(t => t.IsPublic) ?? l[0];
            }
            return null;
        }

        static string[] ClrNamespaces(string xmlns)
        {
            if (xmlns == Forms) return new[] { "Xamarin.Forms", "Xamarin.Forms.Shapes" };
            // The assembly= part is dropped, and Lookup searches every loaded assembly for the
            // namespace, whereas Xamarin.Forms resolves the type in the named assembly. When
            // several assemblies hold the same namespace and name, a public match is taken first.
            if (xmlns.StartsWith("clr-namespace:")) return new[] { xmlns.Substring(14).Split(';')[0].Trim() };
            if (xmlns.StartsWith("using:")) return new[] { xmlns.Substring(6).Trim() };
            return Array.Empty<string>();
        }

        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type>
        {
            ["String"] = typeof(string), ["Double"] = typeof(double), ["Int32"] = typeof(int), ["Boolean"] = typeof(bool), ["Object"] = typeof(object),
            ["Single"] = typeof(float), ["Int64"] = typeof(long), ["Int16"] = typeof(short), ["Byte"] = typeof(byte), ["Char"] = typeof(char),
            ["Decimal"] = typeof(decimal), ["TimeSpan"] = typeof(TimeSpan), ["Uri"] = typeof(Uri), ["DateTime"] = typeof(DateTime),
        };

        Type FindType(XElement ctx, string xmlns, string name, int arity, bool extension = false)
        {
            // Only the names in XTypes resolve in the x: namespaces, so elements such as x:Array
            // or x:Null, which Xamarin.Forms builds as markup extensions, end in a type-not-found
            // error here.
            if (xmlns == X || xmlns == X2006)
                return arity == 0 && XTypes.TryGetValue(name, out var xt) ? xt : null;
            foreach (var ns in ClrNamespaces(xmlns))
            {
                var n = arity > 0 ? name + "`" + arity : name;
                var t = (extension ? Lookup(ns, n + "Extension") : null) ?? Lookup(ns, n);
                if (t != null) return t;
            }
            return null;
        }

        Type ResolveType(XElement el, XName name)
        {
            var targs = el.Attribute(XName.Get("TypeArguments", X))?.Value;
            var args = targs == null ? Type.EmptyTypes : targs.Split(',').Select(a => ResolveTypeName(el, a.Trim())).ToArray();
            var t = FindType(el, name.NamespaceName, name.LocalName, args.Length);
            if (t == null) throw Error(el, $"Type {name.LocalName} not found in xmlns {name.NamespaceName}");
            return args.Length > 0 ? t.MakeGenericType(args) : t;
        }

        Type ResolveTypeName(XElement ctx, string qname, bool extension = false)
        {
            var i = qname.IndexOf(':');
            var prefix = i < 0 ? "" : qname.Substring(0, i);
            var local = qname.Substring(i + 1);
            var ns = prefix == "" ? ctx.GetDefaultNamespace() : ctx.GetNamespaceOfPrefix(prefix);
            if (ns == null) throw Error(ctx, $"Undeclared xmlns prefix '{prefix}'");
            var t = FindType(ctx, ns.NamespaceName, local, 0, extension);
            if (t == null) throw Error(ctx, $"Type {qname} not found");
            return t;
        }

        // ---- objects ----

        object Create(XElement el, Scope sc, out string key)
        {
            key = el.Attribute(XName.Get("Key", X))?.Value;
            var type = ResolveType(el, el.Name);
            try
            {
                if (!el.HasElements && (XTypes.ContainsValue(type) || !string.IsNullOrWhiteSpace(el.Value) && type.GetCustomAttribute<ContentPropertyAttribute>(true) == null
                    && !el.Attributes().Any(a => !a.IsNamespaceDeclaration && a.Name.NamespaceName != X)))
                    return ValueConverter.FromString(el.Value.Trim(), type);
                if (type == typeof(DataTemplate)) return CreateTemplate(el, sc);
                object obj;
                var targetType = el.Attribute("TargetType")?.Value;
                // Only a constructor taking one Type, fed from the TargetType attribute, stands in
                // for a missing parameterless one. Xamarin.Forms instead matches constructor
                // parameters marked with ParameterAttribute to the element's attributes, and it
                // also honours x:Arguments.
                if (type.GetConstructor(Type.EmptyTypes) == null && targetType != null && type.GetConstructor(new[] { typeof(Type) }) != null)
                    obj = Activator.CreateInstance(type, ResolveTypeName(el, targetType));
                else obj = Activator.CreateInstance(type);
                Populate(obj, el, sc);
                if (obj is IMarkupExtension me) return me.ProvideValue(new Services(this, obj, null, el, sc));
                return obj;
            }
            catch (Exception e) when (!(e is XamlParseException xpe && xpe.Located))
            {
                throw Error(el, $"Cannot create {type.Name}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}", e);
            }
        }

        DataTemplate CreateTemplate(XElement el, Scope sc)
        {
            var content = el.Elements().ToList();
            if (content.Count != 1) throw Error(el, "DataTemplate needs exactly one child element");
            var parents = sc.Parents.ToList();
            var child = content[0];
            return new DataTemplate(() =>
            {
                var inner = new Scope { Names = new NameScope(), Outer = sc, Parents = parents.ToList() };
                var o = Create(child, inner, out _);
                if (o is BindableObject b) NameScope.SetNameScope(b, inner.Names);
                return o;
            });
        }

        void Populate(object obj, XElement el, Scope sc)
        {
            sc.Parents.Add(obj);
            try
            {
                var name = el.Attribute(XName.Get("Name", X))?.Value;
                if (name != null)
                {
                    sc.Names.RegisterName(name, obj);
                    if (obj is Element e && e.StyleId == null) e.StyleId = name;
                }
                foreach (var a in el.Attributes())
                {
                    if (a.IsNamespaceDeclaration) continue;
                    var ns = a.Name.NamespaceName;
                    if (ns == X || ns == X2006)
                    {
                        // x:FactoryMethod and any other x: attribute not listed here end in the
                        // throw below, whereas Xamarin.Forms creates the object by calling the
                        // named static factory method.
                        if (a.Name.LocalName is "Class" or "Name" or "Key" or "TypeArguments" or "FieldModifier" or "DataType" or "ClassModifier") continue;
                        throw Error(a, $"Unsupported attribute x:{a.Name.LocalName}");
                    }
                    if (ns.StartsWith("http://schemas.openxmlformats.org/markup-compatibility") || ns == "http://xamarin.com/schemas/2014/forms/design") continue;
                    if (a.Name.LocalName == "TargetType" && (obj is Style || obj is TriggerBase)) continue;
                    SetMember(obj, el, a.Name.LocalName.Contains('.') ? (XNamespace)(ns == "" ? el.GetDefaultNamespace().NamespaceName : ns) : null,
                        a.Name.LocalName, a.Value, a, sc, true);
                }
                var content = new List<(object, string, XElement)>();
                sc.Pending.Add(content);
                foreach (var node in el.Nodes())
                {
                    if (node is XText t)
                    {
                        if (!string.IsNullOrWhiteSpace(t.Value)) content.Add((t.Value.Trim(), null, el));
                        continue;
                    }
                    if (!(node is XElement child)) continue;
                    var ln = child.Name.LocalName;
                    int dot = ln.IndexOf('.');
                    if (dot > 0)
                    {
                        var ownerType = FindType(child, child.Name.NamespaceName, ln.Substring(0, dot), 0);
                        if (ownerType == null) throw Error(child, $"Type {ln.Substring(0, dot)} not found");
                        var prop = ln.Substring(dot + 1);
                        var values = new List<(object, string, XElement)>();
                        sc.Pending.Add(values);
                        foreach (var pn in child.Nodes())
                            if (pn is XElement pe) { var v = Create(pe, sc, out var k); values.Add((v, k, pe)); }
                            else if (pn is XText pt && !string.IsNullOrWhiteSpace(pt.Value)) values.Add((pt.Value.Trim(), null, child));
                        sc.Pending.Remove(values);
                        bool attached = !ownerType.IsInstanceOfType(obj);
                        SetProperty(obj, attached ? ownerType : null, prop, values, child, sc);
                    }
                    else
                    {
                        var v = Create(child, sc, out var k);
                        content.Add((v, k, child));
                    }
                }
                sc.Pending.Remove(content);
                if (content.Count > 0)
                {
                    var cp = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
                    if (cp != null) SetProperty(obj, null, cp, content, el, sc);
                    else if (obj is IDictionary || obj is ResourceDictionary || obj is IList || Collection(obj) != null) AddAll(obj, content, el);
                    else throw Error(content[0].Item3, $"{obj.GetType().Name} has no content property");
                }
            }
            finally { sc.Parents.RemoveAt(sc.Parents.Count - 1); }
        }

        static MethodInfo Collection(object o)
            => o?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))?.GetMethod("Add");

        void AddAll(object coll, List<(object value, string key, XElement el)> items, XElement el)
        {
            foreach (var (value, key, node) in items)
            {
                try
                {
                    if (coll is ResourceDictionary rd)
                    {
                        if (key != null) rd.Add(key, value);
                        else if (value is Style s) rd.Add(s);
                        else if (value is ResourceDictionary m) rd.Add(m);
                        else throw Error(node, "Resources need an x:Key");
                    }
                    else if (coll is IDictionary d) d.Add(key ?? throw Error(node, "Resources need an x:Key"), value);
                    else if (Collection(coll) is MethodInfo add)
                    {
                        var et = add.GetParameters()[0].ParameterType;
                        var v = value;
                        if (!ValueConverter.TryConvert(ref v, et)) throw Error(node, $"Cannot add {value} to a collection of {et.Name}");
                        add.Invoke(coll, new[] { v });
                    }
                    else if (coll is IList l) l.Add(value);
                    else throw Error(node, $"{coll.GetType().Name} is not a collection");
                }
                catch (Exception e) when (!(e is XamlParseException xpe && xpe.Located)) { throw Error(node, e.Message, e); }
            }
        }

        // ---- members ----

        static BindableProperty FindBP(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (f != null && f.FieldType == typeof(BindableProperty)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }

        static PropertyInfo FindProp(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        void SetMember(object obj, XElement el, XNamespace ns, string name, string text, XObject node, Scope sc, bool fromAttribute)
        {
            Type owner = null;
            int dot = name.IndexOf('.');
            if (dot > 0)
            {
                owner = FindType(el, ns.NamespaceName, name.Substring(0, dot), 0) ?? throw Error(node, $"Type {name.Substring(0, dot)} not found");
                name = name.Substring(dot + 1);
                if (owner.IsInstanceOfType(obj)) owner = null;
            }
            object value = text;
            if (text.StartsWith("{}")) value = text.Substring(2);
            else if (text.StartsWith("{"))
            {
                try { value = Markup(text, el, sc, obj, name); }
                catch (Exception e) when (!(e is XamlParseException xpe && xpe.Located)) { throw Error(node, e.Message, e); }
            }
            else if (obj is Setter && name == "Property") value = SetterProperty(text, el, sc, node);
            else if (obj is Trigger tr && name == "Property") value = FindBP(tr.TargetType, text) ?? throw Error(node, $"No property {text} on {tr.TargetType.Name}");
            SetProperty(obj, owner, name, new List<(object, string, XElement)> { (value, null, el) }, node, sc);
        }

        BindableProperty SetterProperty(string text, XElement el, Scope sc, XObject node)
        {
            int dot = text.IndexOf('.');
            if (dot > 0) return FindBP(ResolveTypeName(el, text.Substring(0, dot)), text.Substring(dot + 1)) ?? throw Error(node, $"No bindable property {text}");
            for (int i = sc.Parents.Count - 1; i >= 0; i--)
            {
                var tt = (sc.Parents[i] as Style)?.TargetType ?? (sc.Parents[i] as TriggerBase)?.TargetType;
                if (tt != null) return FindBP(tt, text) ?? throw Error(node, $"No bindable property {text} on {tt.Name}");
            }
            throw Error(node, $"Setter Property {text} has no TargetType");
        }

        XElement _typeContext;

        void SetProperty(object obj, Type attachedOwner, string name, List<(object value, string key, XElement el)> values, XObject node, Scope sc)
        {
            _typeContext = node as XElement ?? node.Parent;
            try
            {
                var type = obj.GetType();
                if (attachedOwner != null)
                {
                    var abp = FindBP(attachedOwner, name);
                    if (abp != null && obj is BindableObject) { Assign(obj, abp, null, Single(values, node)); return; }
                    var setter = attachedOwner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static);
                    if (setter == null) throw Error(node, $"No attached property {attachedOwner.Name}.{name}");
                    setter.Invoke(null, new[] { obj, ValueConverter.Convert(Single(values, node), setter.GetParameters()[1].ParameterType) });
                    return;
                }
                var bp = FindBP(type, name);
                var prop = FindProp(type, name);
                var ev = prop == null && bp == null ? type.GetEvent(name) : null;
                if (ev != null)
                {
                    var handler = Single(values, node) as string ?? throw Error(node, $"Event {name} needs a handler name");
                    MethodInfo m = null;
                    for (var rt = _root.GetType(); rt != null && m == null; rt = rt.BaseType)
                        m = rt.GetMethod(handler, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                    if (m == null) throw Error(node, $"No method {handler} on {_root.GetType().Name}");
                    ev.AddEventHandler(obj, m.IsStatic ? Delegate.CreateDelegate(ev.EventHandlerType, m) : Delegate.CreateDelegate(ev.EventHandlerType, _root, m));
                    return;
                }
                if (bp == null && prop == null) throw Error(node, $"No property, bindable property, or event found for '{name}' on {type.Name}");
                var ptype = prop?.PropertyType ?? bp.ReturnType;
                bool single = values.Count == 1 && (values[0].value is BindingBase || values[0].value is string || ptype.IsInstanceOfType(values[0].value) || Convertible(values[0].value, ptype));
                bool canSet = (bp != null && !bp.IsReadOnly) || prop?.SetMethod?.IsPublic == true;
                if (single && canSet)
                {
                    Assign(obj, bp, prop, values[0].value);
                    return;
                }
                var current = bp != null && obj is BindableObject bo ? bo.GetValue(bp) : prop?.GetValue(obj);
                if (current == null) throw Error(node, $"Cannot set {name} on {type.Name}");
                AddAll(current, values, node as XElement ?? values[0].el);
            }
            catch (Exception e) when (!(e is XamlParseException xpe && xpe.Located))
            {
                throw Error(node, $"Cannot set {name} on {obj.GetType().Name}: {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}", e);
            }
        }

        static bool Convertible(object v, Type t) => ValueConverter.TryConvert(ref v, t);

        object Single(List<(object value, string key, XElement el)> values, XObject node)
        {
            if (values.Count != 1) throw Error(node, "Expected a single value");
            return values[0].value;
        }

        void Assign(object obj, BindableProperty bp, PropertyInfo prop, object value)
        {
            var ptype = prop?.PropertyType ?? bp.ReturnType;
            var bo = obj as BindableObject;
            if (value is BindingBase binding && !ptype.IsInstanceOfType(value) || value is BindingBase && bp != null && ptype == typeof(object))
            {
                if (bp == null || bo == null) throw new InvalidOperationException($"Cannot bind to non-bindable property {prop.Name}");
                bo.SetBinding(bp, (BindingBase)value);
                return;
            }
            if (value is string t && ptype == typeof(Type)) value = ResolveTypeName(_typeContext, t);
            else if (value is string s && ptype != typeof(string) && ptype != typeof(object))
                value = ValueConverter.FromString(s, ptype, prop);
            else value = ValueConverter.Convert(value, ptype);
            if (bp != null && bo != null && !bp.IsReadOnly) bo.SetValue(bp, value);
            else prop.SetValue(obj, value);
        }
    }
}
