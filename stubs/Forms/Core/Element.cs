// Stand-in for Xamarin.Forms Element: the logical tree, BindingContext inheritance, name scopes, effects and the content-property attribute.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed partial class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public partial class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public abstract partial class Element : BindableObject
    {
        Element _parent;
        internal readonly List<Element> InternalLogicalChildren = new List<Element>();

        protected Element()
        {
            var effects = new ObservableCollection<Effect>();
            effects.CollectionChanged += OnEffectsChanged;
            Effects = effects;
        }

        public Guid Id { get; } = Guid.NewGuid();
        public string StyleId { get; set; }
        public string ClassId { get; set; }
        public string AutomationId { get; set; }
        public IList<Effect> Effects { get; }

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                OnPropertyChanging();
                _parent = value;
                SetInherited(value?.BindingContext);
                OnParentSet();
                OnPropertyChanged();
            }
        }

        public Element RealParent => _parent;

        public virtual IReadOnlyList<Element> LogicalChildren => InternalLogicalChildren;

        internal void AddLogical(Element child)
        {
            if (child == null || InternalLogicalChildren.Contains(child)) return;
            InternalLogicalChildren.Add(child);
            OnChildAdded(child);
        }

        internal void InsertLogical(int index, Element child)
        {
            InternalLogicalChildren.Insert(Math.Min(index, InternalLogicalChildren.Count), child);
            OnChildAdded(child);
        }

        internal void RemoveLogical(Element child)
        {
            if (child == null || !InternalLogicalChildren.Remove(child)) return;
            OnChildRemoved(child);
        }

        protected virtual void OnChildAdded(Element child)
        {
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnChildRemoved(Element child)
        {
            if (child.Parent == this) child.Parent = null;
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnParentSet() { }

        protected override void OnBindingContextChanged()
        {
            foreach (var child in LogicalChildren) SetInheritedBindingContext(child, BindingContext);
            base.OnBindingContextChanged();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (Effects.Count == 0) return;
            var args = new PropertyChangedEventArgs(propertyName);
            foreach (var e in new List<Effect>(Effects)) e.SendOnElementPropertyChanged(args);
        }

        void OnEffectsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null) foreach (Effect x in e.OldItems) x.Detach();
            // Adding an effect here calls its OnAttached at once, with no platform renderer
            // involved; in Xamarin.Forms, adding to Effects only links the effect to the element,
            // and OnAttached runs once a platform renderer provides the control for it.
            if (e.NewItems != null) foreach (Effect x in e.NewItems) x.Attach(this);
            if (e.Action == NotifyCollectionChangedAction.Reset) foreach (var x in _attachedEffects) x.Detach();
            _attachedEffects = new List<Effect>(Effects);
        }
        List<Effect> _attachedEffects = new List<Effect>();

        public IEnumerable<Element> Descendants()
        {
            foreach (var c in LogicalChildren)
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }

        internal INameScope FindNameScope()
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var ns = NameScope.GetNameScope(e);
                if (ns != null) return ns;
            }
            return null;
        }

        public object FindByName(string name) => FindNameScope()?.FindByName(name);

        internal virtual ResourceDictionary ResourcesOrNull => null;

        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e.ResourcesOrNull != null && e.ResourcesOrNull.TryGetValue(key, out value)) return true;
            if (Application.Current?.ResourcesOrNull != null && Application.Current.ResourcesOrNull.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }
    }

    public static partial class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public abstract partial class Effect
    {
        public Element Element { get; internal set; }
        public bool IsAttached { get; private set; }
        public string ResolveId { get; internal set; }
        protected abstract void OnAttached();
        protected abstract void OnDetached();

        internal virtual void Attach(Element element)
        {
            Element = element;
            SendAttached();
        }

        internal virtual void Detach()
        {
            if (IsAttached) SendDetached();
            Element = null;
        }

        public virtual void SendAttached()
        {
            if (IsAttached) return;
            OnAttached();
            IsAttached = true;
        }

        public virtual void SendDetached()
        {
            if (!IsAttached) return;
            OnDetached();
            IsAttached = false;
        }

        public virtual void SendOnElementPropertyChanged(PropertyChangedEventArgs args) { }

        public static Effect Resolve(string name)
        {
            Effect e = Registrar.Effects.TryGetValue(name, out var t) ? (Effect)Activator.CreateInstance(t) : new NullEffect();
            e.ResolveId = name;
            return e;
        }
    }

    sealed class NullEffect : Effect
    {
        protected override void OnAttached() { }
        protected override void OnDetached() { }
    }

    public partial class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { Inner = Resolve(effectId); ResolveId = effectId; }
        public Effect Inner { get; }
        protected override void OnAttached() { }
        protected override void OnDetached() { }
        internal override void Attach(Element element)
        {
            base.Attach(element);
            Inner.Attach(element);
        }
        internal override void Detach()
        {
            Inner.Detach();
            base.Detach();
        }
        public override void SendOnElementPropertyChanged(PropertyChangedEventArgs args) => Inner.SendOnElementPropertyChanged(args);
    }
}

namespace Xamarin.Forms.Internals
{
    public partial interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public partial class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }
        public void UnregisterName(string name) => _names.Remove(name);
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }

    public static partial class Registrar
    {
        // Effect id ("Group.Name") -> effect type; Effect.Resolve creates one per use.
        public static readonly Dictionary<string, Type> Effects = new Dictionary<string, Type>();
        public static void RegisterEffect(string resolutionName, string id, Type effectType) => Effects[resolutionName + "." + id] = effectType;
    }
}
