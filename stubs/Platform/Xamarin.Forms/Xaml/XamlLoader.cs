// Stand-in for Xamarin.Forms.Xaml (Extensions.LoadFromXaml and the runtime XAML loader): reads the page's embedded .xaml,
// creates the elements, sets attributes with type conversions, property elements, content properties, attached properties,
// resources and styles, markup extensions, x:Name in the name scope, event handlers on the root, templates made on demand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly Dictionary<Assembly, Dictionary<string, (string resource, XDocument doc)>> index =
            new Dictionary<Assembly, Dictionary<string, (string, XDocument)>>();

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var (resource, doc) = Find(callingType);
            new XamlLoader(resource, view, callingType).LoadRoot(doc.Root);
            return view;
        }

        static (string, XDocument) Find(Type callingType)
        {
            var asm = callingType.Assembly;
            Dictionary<string, (string, XDocument)> byClass;
            lock (index)
            {
                if (!index.TryGetValue(asm, out byClass))
                {
                    byClass = new Dictionary<string, (string, XDocument)>();
                    foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                    {
                        XDocument doc;
                        using (var stream = asm.GetManifestResourceStream(name))
                        using (var reader = new StreamReader(stream))
                        {
                            try { doc = XDocument.Parse(reader.ReadToEnd(), LoadOptions.SetLineInfo); }
                            catch (XmlException e) { throw new XamlParseException(e.Message, name, e.LineNumber, e); }
                        }
                        var cls = (string)doc.Root.Attribute(XamlLoader.X + "Class") ?? (string)doc.Root.Attribute(XamlLoader.X2006 + "Class");
                        if (cls != null && !byClass.ContainsKey(cls)) byClass[cls] = (name, doc);
                    }
                    index[asm] = byClass;
                }
            }
            if (byClass.TryGetValue(callingType.FullName, out var found)) return found;
            throw new XamlParseException($"no embedded XAML with x:Class=\"{callingType.FullName}\" in assembly {asm.GetName().Name}", callingType.FullName, 0);
        }
    }

    // A member that XAML can set: a bindable property, a CLR property, an attached property, or an event.
    sealed class XamlMember
    {
        public string Name;
        public BindableProperty Property;
        public PropertyInfo Clr;
        public MethodInfo AttachedGet, AttachedSet;
        public EventInfo Event;
        public Type ValueType;
    }

    internal sealed class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        internal static readonly XNamespace X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        internal const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        /// <summary>
        /// A fixed table maps XML namespaces to CLR namespaces. Xamarin.Forms reads
        /// XmlnsDefinitionAttribute from the loaded assemblies instead.
        /// </summary>
        static readonly Dictionary<string, string[]> knownXmlns = new Dictionary<string, string[]>
        {
            [FormsNs] = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml", "Xamarin.Forms.Shapes" },
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Converters" },
            ["http://magic.com/schemas/gradients"] = new[] { "MagicGradients" },
        };
        static readonly Dictionary<string, Type> xamlTypes = new Dictionary<string, Type>
        {
            ["String"] = typeof(string), ["Boolean"] = typeof(bool), ["Int32"] = typeof(int), ["Int64"] = typeof(long),
            ["Double"] = typeof(double), ["Single"] = typeof(float), ["Decimal"] = typeof(decimal), ["Char"] = typeof(char),
            ["Byte"] = typeof(byte), ["Object"] = typeof(object), ["TimeSpan"] = typeof(TimeSpan), ["DateTime"] = typeof(DateTime),
            ["Uri"] = typeof(Uri), ["Array"] = typeof(ArrayExtension), ["Null"] = typeof(NullExtension), ["Static"] = typeof(StaticExtension),
            ["Type"] = typeof(TypeExtension), ["Reference"] = typeof(ReferenceExtension),
        };
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        static readonly string[] ignoredXmlns = { "http://xamarin.com/schemas/2014/forms/design", "http://schemas.openxmlformats.org/markup-compatibility/2006" };

        readonly string file;
        readonly object root;
        readonly Type rootType;
        readonly Dictionary<string, XElement> namedElements = new Dictionary<string, XElement>();
        List<object> ancestors = new List<object>();
        Scope scope;
        List<Action> deferred = new List<Action>();

        sealed class Scope
        {
            public INameScope NameScope = new NameScope();
            public Scope Parent;
            public object Find(string name) => NameScope.FindByName(name) ?? Parent?.Find(name);
        }

        sealed class ForwardReference : Exception
        {
            public ForwardReference(string name) : base($"x:Reference: no element named {name}") { }
        }

        public XamlLoader(string file, object root, Type rootType)
        {
            this.file = file;
            this.root = root;
            this.rootType = rootType;
        }

        public void LoadRoot(XElement el)
        {
            foreach (var e in el.DescendantsAndSelf())
                if (NameOf(e) is string n && !namedElements.ContainsKey(n)) namedElements[n] = e;
            scope = new Scope();
            if (root is BindableObject bo) NameScope.SetNameScope(bo, scope.NameScope);
            Fill(el, root);
            RunDeferred();
        }

        void RunDeferred()
        {
            var list = deferred;
            deferred = new List<Action>();
            foreach (var a in list) a();
        }

        static string NameOf(XElement e) => (string)e.Attribute(X + "Name") ?? (string)e.Attribute(X2006 + "Name");
        static int LineOf(XObject o) => o is IXmlLineInfo li && li.HasLineInfo() ? li.LineNumber : 0;

        XamlParseException Error(XObject at, string message, Exception inner = null) => new XamlParseException(message, file, LineOf(at), inner);

        T Guard<T>(XObject at, Func<T> f)
        {
            try { return f(); }
            catch (XamlParseException) { throw; }
            catch (ForwardReference) { throw; }
            catch (TargetInvocationException e) when (e.InnerException != null) { throw Error(at, e.InnerException.Message, e.InnerException); }
            catch (Exception e) { throw Error(at, e.Message, e); }
        }

        // ---------- types ----------

        Type ResolveType(XNamespace ns, string name, XElement context, int arity = 0, bool markup = false)
        {
            var nsName = ns.NamespaceName;
            if ((ns == X || ns == X2006) && arity == 0)
            {
                if (xamlTypes.TryGetValue(name, out var xt)) return xt;
                return FindClrType("Xamarin.Forms.Xaml", name + "Extension", 0) ?? throw Error(context, $"unknown type x:{name}");
            }
            string[] clrNamespaces;
            if (!knownXmlns.TryGetValue(nsName, out clrNamespaces))
            {
                if (nsName.StartsWith("clr-namespace:") || nsName.StartsWith("using:"))
                {
                    var s = nsName.Substring(nsName.IndexOf(':') + 1);
                    clrNamespaces = new[] { s.Split(';')[0].Trim() };
                }
                else throw Error(context, $"unknown XML namespace '{nsName}' for type {name}");
            }
            foreach (var clrNs in clrNamespaces)
            {
                var t = markup ? FindClrType(clrNs, name + "Extension", 0) : FindClrType(clrNs, name, arity);
                if (t != null) return t;
            }
            foreach (var clrNs in clrNamespaces)
            {
                var t = markup ? FindClrType(clrNs, name, 0) : arity == 0 ? FindClrType(clrNs, name + "Extension", 0) : null;
                if (t != null) return t;
            }
            throw Error(context, $"unknown type {name} in XML namespace '{nsName}'");
        }

        Type FindClrType(string clrNs, string name, int arity)
        {
            var full = clrNs + "." + name + (arity > 0 ? "`" + arity : "");
            lock (typeCache)
            {
                if (typeCache.TryGetValue(full, out var cached)) return cached;
                var t = rootType.Assembly.GetType(full) ?? typeof(XamlLoader).Assembly.GetType(full);
                if (t == null)
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                        if ((t = asm.GetType(full)) != null) break;
                return typeCache[full] = t;
            }
        }

        // "prefix:Name" or "Name" in the XML namespaces of the context element.
        internal Type ResolveTypeName(string qualified, XElement context, bool markup = false)
        {
            qualified = qualified.Trim();
            int colon = qualified.IndexOf(':');
            var ns = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(qualified.Substring(0, colon));
            if (ns == null) throw Error(context, $"undeclared XML prefix in '{qualified}'");
            return ResolveType(ns, qualified.Substring(colon + 1), context, 0, markup);
        }

        Type ElementType(XElement el)
        {
            var args = (string)el.Attribute(X + "TypeArguments");
            if (string.IsNullOrEmpty(args)) return ResolveType(el.Name.Namespace, el.Name.LocalName, el);
            var typeArgs = args.Split(',').Select(a => ResolveTypeName(a, el)).ToArray();
            return ResolveType(el.Name.Namespace, el.Name.LocalName, el, typeArgs.Length).MakeGenericType(typeArgs);
        }

        // ---------- elements ----------

        object Create(XElement el)
        {
            var type = Guard(el, () => ElementType(el));
            if (type.IsGenericType && type.GetGenericTypeDefinition().FullName == "Xamarin.Forms.OnPlatform`1")
                return CreateOnPlatform(el, type.GetGenericArguments()[0]);
            if (typeof(DataTemplate).IsAssignableFrom(type)) return CreateTemplate(el, type);
            if (type == typeof(Setter)) return CreateSetter(el);
            var text = el.Elements().Any() ? null : el.Value;
            if (text != null && text.Trim().Length > 0 && (type.IsValueType || type == typeof(string) || type == typeof(Uri) || !HasDefaultCtor(type)))
                return Guard(el, () => XamlConvert.FromString(text.Trim(), type, null, this, el));
            if (type == typeof(string)) return text ?? "";
            if (type.IsPrimitive) return Activator.CreateInstance(type);
            HashSet<string> used = null;
            var obj = Guard(el, () => Instantiate(el, type, out used));
            Fill(el, obj, used);
            if (obj is IMarkupExtension me)
                return Guard(el, () => me.ProvideValue(new XamlServices(this, el, null, null)));
            return obj;
        }

        static bool HasDefaultCtor(Type t) => t.GetConstructor(Type.EmptyTypes) != null;

        // A type without a parameterless constructor is made with the constructor whose parameters are named by attributes.
        object Instantiate(XElement el, Type type, out HashSet<string> usedAttributes)
        {
            usedAttributes = new HashSet<string>();
            // x:Arguments and x:FactoryMethod are never read here, because attributes in the x:
            // namespace are skipped. Constructor parameters are matched to plain attributes by
            // name, whereas Xamarin.Forms builds such objects from x:Arguments or x:FactoryMethod.
            if (type.IsValueType || HasDefaultCtor(type)) return Activator.CreateInstance(type);
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var ps = ctor.GetParameters();
                var attrs = ps.Select(p => el.Attributes().FirstOrDefault(a => a.Name.Namespace == XNamespace.None &&
                    string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToArray();
                if (ps.Length == 0 || attrs.Any(a => a == null)) continue;
                var args = ps.Select((p, i) => ConvertValue(EvaluateString(attrs[i].Value, el, null, null), p.ParameterType, null, el)).ToArray();
                foreach (var a in attrs) usedAttributes.Add(a.Name.LocalName);
                return ctor.Invoke(args);
            }
            throw Error(el, $"{type.FullName} has no parameterless constructor");
        }

        void Fill(XElement el, object obj, HashSet<string> usedAttributes = null)
        {
            var name = NameOf(el);
            if (name != null) Register(name, obj);
            ancestors.Add(obj);
            try
            {
                var ignorable = IgnorableNamespaces(el);
                foreach (var attr in el.Attributes())
                {
                    if (attr.IsNamespaceDeclaration || attr.Name.Namespace == X || attr.Name.Namespace == X2006) continue;
                    if (ignoredXmlns.Contains(attr.Name.NamespaceName) || ignorable.Contains(attr.Name.NamespaceName)) continue;
                    if (usedAttributes != null && usedAttributes.Contains(attr.Name.LocalName)) continue;
                    var a = attr;
                    SetAttribute(el, obj, a);
                }
                var contentChildren = new List<XElement>();
                foreach (var child in el.Elements())
                {
                    if (ignoredXmlns.Contains(child.Name.NamespaceName) || ignorable.Contains(child.Name.NamespaceName)) continue;
                    if (child.Name.LocalName.Contains('.')) SetPropertyElement(el, obj, child);
                    else contentChildren.Add(child);
                }
                if (contentChildren.Count > 0) AddContent(el, obj, contentChildren);
                else if (!el.HasElements && el.Value.Trim().Length > 0 && ContentPropertyName(obj.GetType()) is string cp)
                    Assign(obj, Member(obj.GetType(), cp, el), el.Value.Trim(), el);
            }
            finally { ancestors.RemoveAt(ancestors.Count - 1); }
        }

        static HashSet<string> IgnorableNamespaces(XElement el)
        {
            var set = new HashSet<string>();
            for (var e = el; e != null; e = e.Parent)
                foreach (var a in e.Attributes().Where(a => a.Name.LocalName == "Ignorable" && a.Name.NamespaceName == ignoredXmlns[1]))
                    foreach (var prefix in a.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        if (e.GetNamespaceOfPrefix(prefix) is XNamespace ns) set.Add(ns.NamespaceName);
            return set;
        }

        void Register(string name, object obj)
        {
            // A repeated x:Name quietly keeps the first object. Xamarin.Forms'
            // NameScope.RegisterName throws on a duplicate name.
            if (scope.NameScope.FindByName(name) == null) scope.NameScope.RegisterName(name, obj);
            if (obj is Element e && e.StyleId == null) e.StyleId = name;
            var nameProp = obj.GetType().GetProperty("Name", typeof(string));
            if (obj.GetType().Name.StartsWith("VisualState") && nameProp != null && nameProp.CanWrite && nameProp.GetValue(obj) == null)
                nameProp.SetValue(obj, name);
        }

        void SetAttribute(XElement el, object obj, XAttribute attr, bool mayDefer = true)
        {
            try
            {
                Guard(attr, () =>
                {
                    var member = AttributeMember(el, obj, attr);
                    if (member.Event != null) { WireEvent(obj, member.Event, attr.Value, attr); return 0; }
                    var value = EvaluateString(attr.Value, el, obj, member);
                    Assign(obj, member, value, attr);
                    return 0;
                });
            }
            catch (ForwardReference e)
            {
                if (!mayDefer) throw Error(attr, e.Message);
                var saved = new List<object>(ancestors);
                deferred.Add(() => { var keep = ancestors; ancestors = saved; try { SetAttribute(el, obj, attr, false); } finally { ancestors = keep; } });
            }
        }

        XamlMember AttributeMember(XElement el, object obj, XAttribute attr)
        {
            var local = attr.Name.LocalName;
            int dot = local.LastIndexOf('.');
            if (dot < 0) return Member(obj.GetType(), local, attr);
            var ns = attr.Name.Namespace == XNamespace.None ? el.GetDefaultNamespace() : attr.Name.Namespace;
            var owner = ResolveType(ns, local.Substring(0, dot), el);
            return Member(owner, local.Substring(dot + 1), attr, attached: !owner.IsInstanceOfType(obj));
        }

        XamlMember Member(Type type, string name, XObject at, bool attached = false)
        {
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var m = new XamlMember { Name = name };
            m.Property = type.GetField(name + "Property", statics)?.GetValue(null) as BindableProperty;
            if (attached)
            {
                m.AttachedGet = type.GetMethod("Get" + name, statics);
                m.AttachedSet = type.GetMethod("Set" + name, statics);
                m.ValueType = m.Property?.ReturnType ?? m.AttachedGet?.ReturnType ?? m.AttachedSet?.GetParameters().LastOrDefault()?.ParameterType;
                if (m.Property == null && m.AttachedSet == null && m.AttachedGet == null)
                    throw Error(at, $"unknown attached property {type.Name}.{name}");
                return m;
            }
            m.Clr = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.Name == name && p.GetIndexParameters().Length == 0)
                .OrderBy(p => Depth(p.DeclaringType, type)).FirstOrDefault();
            m.Event = m.Clr == null && m.Property == null ? type.GetEvent(name) : null;
            m.ValueType = m.Clr?.PropertyType ?? m.Property?.ReturnType;
            if (m.Clr == null && m.Property == null && m.Event == null)
                throw Error(at, $"type {type.Name} has no property or event {name}");
            return m;
        }

        static int Depth(Type declaring, Type t) { int d = 0; for (; t != null && t != declaring; t = t.BaseType) d++; return d; }

        void WireEvent(object obj, EventInfo ev, string handlerName, XObject at)
        {
            MethodInfo method = null;
            for (var t = root.GetType(); t != null && method == null; t = t.BaseType)
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == handlerName && mi.GetParameters().Length == 2);
            if (method == null) throw Error(at, $"no method {handlerName}(object, EventArgs) on {root.GetType().Name} for event {ev.Name}");
            var handler = Delegate.CreateDelegate(ev.EventHandlerType, root, method, false)
                ?? throw Error(at, $"method {handlerName} does not match event {ev.Name} ({ev.EventHandlerType.Name})");
            ev.AddEventHandler(obj, handler);
        }

        // Puts a value (string, object, binding, dynamic resource) into a member of obj.
        void Assign(object obj, XamlMember m, object value, XObject at)
        {
            Guard(at, () =>
            {
                if (ReferenceEquals(value, OnPlatformExtension.Unset)) return 0;
                if (value is DynamicResource dyn && (!(m.ValueType?.IsInstanceOfType(value) ?? false) || (m.Property != null && m.ValueType != typeof(DynamicResource))))
                {
                    if (m.Property == null || !(obj is Element e)) throw Error(at, $"{m.Name} can't take a DynamicResource");
                    e.SetDynamicResource(m.Property, dyn.Key);
                    return 0;
                }
                if (value is BindingBase binding && (!(m.ValueType?.IsInstanceOfType(value) ?? false) || (m.Property != null && !typeof(BindingBase).IsAssignableFrom(m.ValueType))))
                {
                    if (m.Property == null || !(obj is BindableObject b)) throw Error(at, $"{m.Name} is not bindable");
                    b.SetBinding(m.Property, binding);
                    return 0;
                }
                if (value is ConstraintExpression && !(m.ValueType?.IsInstanceOfType(value) ?? true)) return 0;
                var converter = m.Clr?.GetCustomAttribute<System.ComponentModel.TypeConverterAttribute>();
                var converted = value is string text && converter != null
                    ? ((System.ComponentModel.TypeConverter)Activator.CreateInstance(Type.GetType(converter.ConverterTypeName, true))).ConvertFromInvariantString(text.Trim())
                    : ConvertValue(value, m.ValueType, obj, at);
                if (m.AttachedSet != null && m.Property == null) m.AttachedSet.Invoke(null, new[] { obj, converted });
                else if (m.Property != null && obj is BindableObject bo && !m.Property.IsReadOnly) bo.SetValue(m.Property, converted);
                else if (m.Clr != null && m.Clr.CanWrite && m.Clr.GetSetMethod() != null) m.Clr.SetValue(obj, converted);
                else if (m.AttachedSet != null) m.AttachedSet.Invoke(null, new[] { obj, converted });
                else if (CurrentValue(obj, m) is var current && current != null && converted is IEnumerable items && !(converted is string))
                    foreach (var item in items) AddItem(current, item, at);
                else throw Error(at, $"property {m.Name} is read-only");
                return 0;
            });
        }

        object CurrentValue(object obj, XamlMember m)
        {
            if (m.Clr != null) return m.Clr.GetValue(obj);
            if (m.AttachedGet != null) return m.AttachedGet.Invoke(null, new[] { obj });
            return m.Property != null && obj is BindableObject bo ? bo.GetValue(m.Property) : null;
        }

        internal object ConvertValue(object value, Type type, object target, XObject at)
        {
            if (type == null || value == null || type.IsInstanceOfType(value)) return value;
            if (value is string s) return XamlConvert.FromString(s, type, target, this, at as XElement ?? (at as XAttribute)?.Parent);
            return XamlConvert.FromObject(value, type);
        }

        // ---------- property elements and content ----------

        void SetPropertyElement(XElement el, object obj, XElement propEl)
        {
            var local = propEl.Name.LocalName;
            int dot = local.LastIndexOf('.');
            var owner = Guard(propEl, () => ResolveType(propEl.Name.Namespace, local.Substring(0, dot), propEl));
            var member = Guard(propEl, () => Member(owner, local.Substring(dot + 1), propEl, attached: !owner.IsInstanceOfType(obj)));
            SetMemberFromElements(obj, member, propEl.Elements().ToList(), propEl);
        }

        void AddContent(XElement el, object obj, List<XElement> children)
        {
            var cp = ContentPropertyName(obj.GetType());
            if (cp != null) { SetMemberFromElements(obj, Guard(el, () => Member(obj.GetType(), cp, el)), children, el); return; }
            foreach (var child in children)
            {
                var value = Create(child);
                if (obj is ResourceDictionary rd) AddResource(rd, child, value);
                else Guard(child, () => { AddItem(obj, value, child); return 0; });
            }
        }

        static string ContentPropertyName(Type t)
        {
            if (t == typeof(ArrayExtension)) return "Items";
            foreach (var a in t.GetCustomAttributes(true))
                if (a.GetType().Name == "ContentPropertyAttribute") return (string)a.GetType().GetProperty("Name").GetValue(a);
            return null;
        }

        void SetMemberFromElements(object obj, XamlMember m, List<XElement> children, XElement at)
        {
            if (children.Count == 0) return;
            bool collection = m.ValueType != null && typeof(IEnumerable).IsAssignableFrom(m.ValueType) && m.ValueType != typeof(string);
            var current = collection ? Guard(at, () => CurrentValue(obj, m)) : null;
            if (current is ResourceDictionary dict && !(children.Count == 1 && children[0].Name.LocalName == "ResourceDictionary"))
            {
                foreach (var child in children) AddResource(dict, child, Create(child));
                return;
            }
            if (children.Count == 1)
            {
                var value = Create(children[0]);
                if (current == null || !IsCollectionItem(current, value)) Assign(obj, m, value, children[0]);
                else Guard(children[0], () => { AddItem(current, value, children[0]); return 0; });
                return;
            }
            if (current == null)
            {
                if (!collection || m.ValueType.IsInterface || m.ValueType.IsAbstract || !HasDefaultCtor(m.ValueType))
                    throw Error(at, $"property {m.Name} takes one value, {children.Count} given");
                current = Activator.CreateInstance(m.ValueType);
                Assign(obj, m, current, at);
            }
            foreach (var child in children)
            {
                var value = Create(child);
                if (current is ResourceDictionary rd) AddResource(rd, child, value);
                else Guard(child, () => { AddItem(current, value, child); return 0; });
            }
        }

        // True when value is an item of the collection rather than a whole new collection.
        static bool IsCollectionItem(object collection, object value)
        {
            if (collection.GetType().IsInstanceOfType(value)) return false;
            var itemType = collection.GetType().GetInterfaces().Concat(new[] { collection.GetType() })
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>)).Select(i => i.GetGenericArguments()[0]).FirstOrDefault();
            if (itemType != null) return itemType.IsInstanceOfType(value) || itemType.GetMethods().Any(m => m.Name == "op_Implicit" && m.ReturnType == itemType && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            return collection is IList && (!(value is IEnumerable) || value is string);
        }

        void AddItem(object collection, object value, XObject at)
        {
            if (ReferenceEquals(value, OnPlatformExtension.Unset)) return;
            var add = collection.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(mi => mi.Name == "Add" && mi.GetParameters().Length == 1)
                .OrderBy(mi => mi.GetParameters()[0].ParameterType.IsInstanceOfType(value) ? 0 : 1).FirstOrDefault();
            if (add != null)
            {
                var pt = add.GetParameters()[0].ParameterType;
                add.Invoke(collection, new[] { ConvertValue(value, pt, null, at) });
                return;
            }
            if (collection is IList list) { list.Add(value); return; }
            throw Error(at, $"{collection.GetType().Name} takes no children (no content property, not a collection)");
        }

        void AddResource(ResourceDictionary dict, XElement el, object value)
        {
            var key = (string)el.Attribute(X + "Key") ?? (string)el.Attribute(X2006 + "Key");
            Guard(el, () =>
            {
                if (key != null) dict[key] = value;
                else if (value is Style style) dict.Add(style);
                else if (value is ResourceDictionary merged) dict.Add(merged);
                else throw Error(el, $"resource {el.Name.LocalName} has no x:Key");
                return 0;
            });
        }

        // ---------- special elements ----------

        object CreateTemplate(XElement el, Type type)
        {
            var content = el.Elements().Where(c => !c.Name.LocalName.Contains('.')).ToList();
            if (content.Count != 1) throw Error(el, $"{el.Name.LocalName} needs exactly one element inside");
            var captured = new List<object>(ancestors);
            var outer = scope;
            Func<object> load = () =>
            {
                var (keepAncestors, keepScope, keepDeferred) = (ancestors, scope, deferred);
                ancestors = new List<object>(captured);
                scope = new Scope { Parent = outer };
                deferred = new List<Action>();
                try
                {
                    var made = Create(content[0]);
                    if (made is BindableObject bo) NameScope.SetNameScope(bo, scope.NameScope);
                    RunDeferred();
                    return made;
                }
                finally { (ancestors, scope, deferred) = (keepAncestors, keepScope, keepDeferred); }
            };
            var ctor = type.GetConstructor(new[] { typeof(Func<object>) }) ?? throw Error(el, $"{type.Name} can't take a template");
            var template = ctor.Invoke(new object[] { load });
            ancestors.Add(template);
            try
            {
                foreach (var attr in el.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None))
                    SetAttribute(el, template, attr);
            }
            finally { ancestors.RemoveAt(ancestors.Count - 1); }
            return template;
        }

        object CreateOnPlatform(XElement el, Type valueType)
        {
            var platform = Device.RuntimePlatform;
            object chosen = null;
            XObject chosenAt = el;
            foreach (var on in el.Elements().Where(e => e.Name.LocalName == "On"))
            {
                var platforms = ((string)on.Attribute("Platform") ?? "").Split(',').Select(p => p.Trim());
                if (!platforms.Contains(platform)) continue;
                var valueAttr = on.Attribute("Value");
                var valueEl = on.Elements().FirstOrDefault(e => e.Name.LocalName == "On.Value")?.Elements().FirstOrDefault()
                    ?? on.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
                chosen = valueAttr != null ? EvaluateString(valueAttr.Value, on, null, null) : valueEl != null ? Create(valueEl) : null;
                chosenAt = (XObject)valueAttr ?? on;
                break;
            }
            if (chosen == null)
            {
                var attr = el.Attribute(platform) ?? el.Attribute("Default");
                // With no match and no Default, a value-type property keeps its current value
                // through Unset. Xamarin.Forms' OnPlatform<T> yields default(T) in that case.
                if (attr == null) return valueType.IsValueType ? OnPlatformExtension.Unset : null;
                chosen = EvaluateString(attr.Value, el, null, null);
                chosenAt = attr;
            }
            return Guard(chosenAt, () => ConvertValue(chosen, valueType, null, chosenAt));
        }

        object CreateSetter(XElement el)
        {
            var setter = new Setter();
            ancestors.Add(setter);
            try
            {
                var targetName = (string)el.Attribute("TargetName");
                var propName = (string)el.Attribute("Property") ?? throw Error(el, "Setter without Property");
                var targetType = targetName != null
                    ? (namedElements.TryGetValue(targetName, out var named) ? Guard(named, () => ElementType(named))
                        : propName.Contains('.') ? Guard(el, () => ResolveTypeName(propName.Substring(0, propName.LastIndexOf('.')), el))
                        : throw Error(el, $"Setter TargetName {targetName} names no element"))
                    : SetterTargetType() ?? throw Error(el, "Setter outside a Style, trigger or visual state");
                XamlMember member;
                int dot = propName.LastIndexOf('.');
                if (dot < 0) member = Guard(el, () => Member(targetType, propName, el));
                else
                {
                    var owner = Guard(el, () => ResolveTypeName(propName.Substring(0, dot), el));
                    member = Guard(el, () => Member(owner, propName.Substring(dot + 1), el, attached: !owner.IsAssignableFrom(targetType)));
                }
                setter.Property = member.Property ?? throw Error(el, $"{propName} is not a bindable property");
                setter.TargetName = targetName;
                var valueAttr = el.Attribute("Value");
                var valueEl = el.Elements().FirstOrDefault(e => e.Name.LocalName == "Setter.Value")?.Elements().FirstOrDefault()
                    ?? el.Elements().FirstOrDefault(e => !e.Name.LocalName.Contains('.'));
                object value = valueAttr != null ? Guard(valueAttr, () => EvaluateString(valueAttr.Value, el, setter, member))
                    : valueEl != null ? Create(valueEl) : el.Value.Trim();
                if (!(value is BindingBase) && !(value is DynamicResource) && !ReferenceEquals(value, OnPlatformExtension.Unset))
                    value = ConvertValue(value, member.ValueType, null, (XObject)valueAttr ?? el);
                if (!ReferenceEquals(value, OnPlatformExtension.Unset)) setter.Value = value;
                return setter;
            }
            finally { ancestors.RemoveAt(ancestors.Count - 1); }
        }

        Type SetterTargetType()
        {
            for (int i = ancestors.Count - 1; i >= 0; i--)
            {
                var a = ancestors[i];
                if (a is Setter) continue;
                var tt = a.GetType().GetProperty("TargetType", typeof(Type));
                if (tt != null && tt.GetValue(a) is Type t) return t;
                if (a.GetType().Name.StartsWith("VisualState") || a is IEnumerable) continue;
                if (a is BindableObject) return a.GetType();
            }
            return null;
        }

        // ---------- markup extensions ----------

        // A literal stays a string (converted later to the member's type); "{...}" is a markup extension; "{}" escapes.
        internal object EvaluateString(string text, XElement context, object target, XamlMember member)
        {
            if (text.StartsWith("{}")) return text.Substring(2);
            if (!text.StartsWith("{")) return text;
            int pos = 0;
            return ParseMarkup(text, ref pos, context, target, member);
        }

        object ParseMarkup(string s, ref int pos, XElement context, object target, XamlMember member)
        {
            pos++; // '{'
            SkipSpaces(s, ref pos);
            int start = pos;
            while (pos < s.Length && !char.IsWhiteSpace(s[pos]) && s[pos] != '}' && s[pos] != ',') pos++;
            var typeName = s.Substring(start, pos - start);
            var type = ResolveTypeName(typeName, context, markup: true);
            var ext = Activator.CreateInstance(type);
            bool first = true;
            while (true)
            {
                SkipSpaces(s, ref pos);
                if (pos >= s.Length) throw Error(context, $"unclosed markup extension {s}");
                if (s[pos] == '}') { pos++; break; }
                if (s[pos] == ',') { pos++; SkipSpaces(s, ref pos); }
                string name = null;
                int save = pos;
                while (pos < s.Length && (char.IsLetterOrDigit(s[pos]) || s[pos] == '.' || s[pos] == '_' || s[pos] == ':')) pos++;
                SkipSpaces(s, ref pos);
                if (pos < s.Length && s[pos] == '=' && pos > save) { name = s.Substring(save, pos - save).Trim(); pos++; SkipSpaces(s, ref pos); }
                else pos = save;
                object value;
                if (pos < s.Length && s[pos] == '{') value = ParseMarkup(s, ref pos, context, null, null);
                else value = ReadMarkupValue(s, ref pos);
                name = name ?? (first ? DefaultMarkupProperty(type) : throw Error(context, $"positional value after named ones in {s}"));
                first = false;
                var prop = type.GetProperty(name) ?? throw Error(context, $"{type.Name} has no property {name}");
                prop.SetValue(ext, ConvertValue(value, prop.PropertyType, ext, context));
            }
            if (!(ext is IMarkupExtension me)) throw Error(context, $"{type.Name} is not a markup extension");
            try { return me.ProvideValue(new XamlServices(this, context, target, member)); }
            catch (KeyNotFoundException) when (ext is ReferenceExtension) { throw new ForwardReference(((ReferenceExtension)ext).Name); }
            catch (KeyNotFoundException e) { throw Error(context, e.Message); }
        }

        static string DefaultMarkupProperty(Type t)
        {
            if (t == typeof(BindingExtension)) return "Path";
            if (t == typeof(StaticResourceExtension) || t == typeof(DynamicResourceExtension)) return "Key";
            if (t == typeof(StaticExtension)) return "Member";
            if (t == typeof(ReferenceExtension)) return "Name";
            if (t == typeof(TypeExtension) || t == typeof(DataTemplateExtension)) return "TypeName";
            return ContentPropertyName(t) ?? "Default";
        }

        static void SkipSpaces(string s, ref int pos) { while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++; }

        static string ReadMarkupValue(string s, ref int pos)
        {
            if (s[pos] == '\'' || s[pos] == '"')
            {
                char q = s[pos++];
                int end = s.IndexOf(q, pos);
                var v = s.Substring(pos, end - pos);
                pos = end + 1;
                return v;
            }
            int start = pos, depth = 0;
            while (pos < s.Length && (depth > 0 || (s[pos] != ',' && s[pos] != '}')))
            {
                if (s[pos] == '{') depth++;
                else if (s[pos] == '}') depth--;
                pos++;
            }
            return s.Substring(start, pos - start).Trim();
        }

        bool TryFindResource(string key, out object value)
        {
            for (int i = ancestors.Count - 1; i >= 0; i--)
            {
                var a = ancestors[i];
                if (a is ResourceDictionary rd && rd.TryGetValue(key, out value)) return true;
                if (a is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
                if (!(a is IResourcesProvider) && a.GetType().GetProperty("Resources")?.GetValue(a) is ResourceDictionary r && r.TryGetValue(key, out value)) return true;
            }
            var app = Application.Current?.Resources;
            if (app != null && app.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        sealed class XamlServices : IServiceProvider, IProvideValueTarget, IRootObjectProvider, IXamlTypeResolver, IXamlLookup
        {
            readonly XamlLoader loader;
            readonly XElement context;
            public XamlServices(XamlLoader loader, XElement context, object target, XamlMember member)
            {
                this.loader = loader;
                this.context = context;
                TargetObject = target;
                TargetProperty = (object)member?.Property ?? member?.Clr;
            }
            public object TargetObject { get; }
            public object TargetProperty { get; }
            public object RootObject => loader.root;
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
            public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null) => loader.ResolveTypeName(qualifiedTypeName, context);
            public bool TryFindResource(string key, out object value) => loader.TryFindResource(key, out value);
            public object FindByName(string name) => loader.scope.Find(name);
        }
    }
}
