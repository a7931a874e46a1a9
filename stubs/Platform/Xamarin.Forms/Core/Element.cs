// Stand-in for Xamarin.Forms (Element, NameScope, ContentPropertyAttribute, ResourceDictionary, Style, Setter, DynamicResource):
// the logical tree with parent links, BindingContext flowing to children, names, resources and styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public abstract class Element : BindableObject
    {
        Element parent;
        readonly List<Element> logicalChildren = new List<Element>();
        static readonly List<WeakReference<Element>> dynamicUsers = new List<WeakReference<Element>>();

        /// <summary>
        /// StyleId, AutomationId and ClassId are plain auto-properties in this stub, so they raise
        /// no PropertyChanging or PropertyChanged notifications and accept any number of
        /// assignments, unlike Xamarin.Forms, where they notify on change and setting AutomationId
        /// a second time throws InvalidOperationException.
        /// </summary>
        public string StyleId { get; set; }
        public string AutomationId { get; set; }
        public string ClassId { get; set; }
        public Guid Id { get; } = Guid.NewGuid();

        public event EventHandler<ElementEventArgs> ChildAdded;
        public event EventHandler<ElementEventArgs> ChildRemoved;

        public Element Parent
        {
            get => parent;
            set
            {
                if (ReferenceEquals(parent, value)) return;
                OnPropertyChanging(nameof(Parent));
                parent = value;
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        public IReadOnlyList<Element> LogicalChildren => logicalChildren;

        internal void AddLogicalChild(Element child)
        {
            if (child == null) return;
            if (!logicalChildren.Contains(child)) logicalChildren.Add(child);
            if (child.parent != null && !ReferenceEquals(child.parent, this)) child.parent.logicalChildren.Remove(child);
            child.Parent = this;
            ChildAdded?.Invoke(this, new ElementEventArgs(child));
        }

        internal void RemoveLogicalChild(Element child)
        {
            if (child == null || !logicalChildren.Remove(child)) return;
            if (ReferenceEquals(child.parent, this)) child.Parent = null;
            ChildRemoved?.Invoke(this, new ElementEventArgs(child));
        }

        protected virtual void OnParentSet()
        {
            SetInheritedBindingContext(this, parent?.BindingContext);
            OnResourcesContextChanged();
        }

        internal void OnResourcesContextChanged()
        {
            ResolveDynamicResources();
            ApplyImplicitStyles();
            foreach (var c in logicalChildren.ToList()) c.OnResourcesContextChanged();
        }

        internal virtual void ApplyImplicitStyles() { }

        protected override void OnBindingContextChanged()
        {
            var ctx = BindingContext;
            foreach (var c in logicalChildren.ToList()) SetInheritedBindingContext(c, ctx);
            base.OnBindingContextChanged();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => base.OnPropertyChanged(propertyName);

        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.parent)
            {
                var scope = NameScope.GetNameScope(e);
                if (scope != null) return scope.FindByName(name);
            }
            return null;
        }

        public void SetDynamicResource(BindableProperty property, string key)
        {
            if (DynamicResources == null)
            {
                DynamicResources = new Dictionary<BindableProperty, string>();
                lock (dynamicUsers) dynamicUsers.Add(new WeakReference<Element>(this));
            }
            RemoveBinding(property);
            DynamicResources[property] = key;
            if (TryFindResource(key, out var value)) SetDynamicValue(property, value);
        }

        public void RemoveDynamicResource(BindableProperty property) => DynamicResources?.Remove(property);

        void ResolveDynamicResources()
        {
            if (DynamicResources == null) return;
            foreach (var kv in DynamicResources.ToList())
                if (TryFindResource(kv.Value, out var value)) SetDynamicValue(kv.Key, value);
        }

        internal static void OnAnyResourcesChanged()
        {
            List<Element> live = new List<Element>();
            lock (dynamicUsers)
            {
                dynamicUsers.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in dynamicUsers) if (w.TryGetTarget(out var e)) live.Add(e);
            }
            foreach (var e in live) e.ResolveDynamicResources();
        }

        public bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
            var app = Application.Current?.Resources;
            if (app != null && app.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public IEnumerable<Element> Descendants()
        {
            foreach (var c in logicalChildren.ToList())
            {
                yield return c;
                foreach (var d in c.Descendants()) yield return d;
            }
        }
    }

    public class ElementEventArgs : EventArgs
    {
        public ElementEventArgs(Element element) { Element = element; }
        public Element Element { get; }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => (T)element.FindByName(name);
    }

    public class ResourceDictionary : IDictionary<string, object>, IResourceDictionary
    {
        readonly Dictionary<string, object> inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary() { merged.CollectionChanged += (s, e) => Changed(); }

        internal event Action ValuesChanged;
        void Changed()
        {
            ValuesChanged?.Invoke();
            Element.OnAnyResourcesChanged();
        }

        public ICollection<ResourceDictionary> MergedDictionaries => merged;
        /// <summary>
        /// Source is a plain stored Uri here that loads no resources, unlike Xamarin.Forms, where
        /// setting Source outside XAML loading throws InvalidOperationException and the XAML path
        /// loads the referenced dictionary.
        /// </summary>
        public Uri Source { get; set; }
        internal static string ClassKey(string cls) => "Xamarin.Forms.StyleClass." + cls;

        public void Add(string key, object value)
        {
            inner.Add(key, value);
            Changed();
        }

        public void Add(Style style)
        {
            if (!string.IsNullOrEmpty(style.Class)) inner[ClassKey(style.Class)] = AddClass(style);
            else inner[style.TargetType.FullName] = style;
            Changed();
        }

        object AddClass(Style style)
        {
            var key = ClassKey(style.Class);
            var list = inner.TryGetValue(key, out var old) && old is List<Style> l ? l : new List<Style>();
            list.Add(style);
            return list;
        }

        public void Add(ResourceDictionary mergedResourceDictionary) => merged.Add(mergedResourceDictionary);

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var v)) return v;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set { inner[index] = value; Changed(); }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && inner.TryGetValue(key, out value)) return true;
            for (int i = merged.Count - 1; i >= 0; i--)
                if (merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) { var r = inner.Remove(key); if (r) Changed(); return r; }
        public void Clear() { inner.Clear(); Changed(); }
        public int Count => inner.Count;
        public ICollection<string> Keys => inner.Keys;
        public ICollection<object> Values => inner.Values;
        public bool IsReadOnly => false;
        void ICollection<KeyValuePair<string, object>>.Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        bool ICollection<KeyValuePair<string, object>>.Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)inner).Contains(item);
        void ICollection<KeyValuePair<string, object>>.CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)inner).CopyTo(array, arrayIndex);
        bool ICollection<KeyValuePair<string, object>>.Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IResourceDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        bool TryGetValue(string key, out object value);
    }

    [ContentProperty("Value")]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }
        public string TargetName { get; set; }

        internal void Apply(BindableObject target, ValueSource source)
        {
            if (Property == null) return;
            if (!string.IsNullOrEmpty(TargetName))
            {
                if (target is Element el && el.FindByName(TargetName) is BindableObject named) target = named; else return;
            }
            switch (Value)
            {
                case BindingBase binding: target.SetBinding(Property, binding); break;
                case DynamicResource dyn when target is Element e: e.SetDynamicResource(Property, dyn.Key); break;
                default:
                    object v;
                    try { v = ValueConversion.ConvertForProperty(Value, Property); }
                    catch (Exception ex) { Log.Warning("Setter", $"{Property}: {ex.Message}"); return; }
                    target.SetValueCore(Property, v, source, true);
                    break;
            }
        }

        internal void Unapply(BindableObject target, ValueSource source)
        {
            if (Property == null || !string.IsNullOrEmpty(TargetName)) return;
            if (Value is BindingBase) target.RemoveBinding(Property);
            else target.ClearValue(Property, source);
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();
        public Style BasedOn { get; set; }
        public string BaseResourceKey { get; set; }
        public string Class { get; set; }
        public bool ApplyToDerivedTypes { get; set; }
        public bool CanCascade { get; set; }

        IEnumerable<Style> Chain(Element target)
        {
            var chain = new List<Style>();
            var st = this;
            while (st != null)
            {
                chain.Insert(0, st);
                if (st.BasedOn != null) st = st.BasedOn;
                else if (st.BaseResourceKey != null && target != null && target.TryFindResource(st.BaseResourceKey, out var b)) st = b as Style;
                else st = null;
            }
            return chain;
        }

        internal void Apply(BindableObject target)
        {
            foreach (var st in Chain(target as Element))
            {
                foreach (var s in st.Setters) s.Apply(target, ValueSource.Style);
                foreach (var t in st.Triggers) t.Attach(target);
            }
        }

        internal void Unapply(BindableObject target)
        {
            foreach (var st in Chain(target as Element))
            {
                foreach (var s in st.Setters) s.Unapply(target, ValueSource.Style);
                foreach (var t in st.Triggers) t.Detach(target);
            }
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
        void UnregisterName(string name);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public static readonly BindableProperty NameScopeProperty =
            BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);

        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);

        public object FindByName(string name) => name != null && names.TryGetValue(name, out var v) ? v : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            names[name] = scopedElement;
        }

        public void UnregisterName(string name) => names.Remove(name);
        public IEnumerable<KeyValuePair<string, object>> Names => names;
    }

    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; }
    }

    public static class Log
    {
        public static event Action<string, string> MessageLogged;
        public static void Warning(string category, string message)
        {
            MessageLogged?.Invoke(category, message);
            System.Diagnostics.Debug.WriteLine($"[{category}] {message}");
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public PreserveAttribute() { }
        public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
        public bool AllMembers;
        public bool Conditional;
    }
}
