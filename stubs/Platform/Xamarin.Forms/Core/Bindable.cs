// Stand-in for Xamarin.Forms (BindableProperty, BindableObject, bindings): a value store with change notification,
// an inherited BindingContext, and bindings that follow INotifyPropertyChanged along dotted paths.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; }
        public bool IsAttached { get; }
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal CoerceValueDelegate Coerce;
        internal ValidateValueDelegate Validate;
        internal CreateDefaultValueDelegate DefaultCreator;

        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode,
            ValidateValueDelegate validate, BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing,
            CoerceValueDelegate coerce, CreateDefaultValueDelegate creator, bool readOnly, bool attached)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
                defaultValue = Activator.CreateInstance(returnType);
            else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue))
                defaultValue = ValueConversion.Convert(defaultValue, returnType);
            DefaultValue = defaultValue;
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Validate = validate; Changed = changed; Changing = changing; Coerce = coerce; DefaultCreator = creator;
            IsReadOnly = readOnly; IsAttached = attached;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, false);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue,
                propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false, true);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
            BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null,
            BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode,
                validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true, false));

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;
    }

    internal static class BP
    {
        public static BindableProperty Create<TOwner, T>(string name, object defaultValue = null, BindingMode mode = BindingMode.OneWay,
            Action<TOwner, T, T> changed = null) where TOwner : BindableObject
            => BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode,
                propertyChanged: changed == null ? null : (b, o, n) => changed((TOwner)b, o is T ot ? ot : default, n is T nt ? nt : default));
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
        public BindableProperty BindableProperty { get; }
    }

    internal enum ValueSource { Default, Style, Dynamic, Local, Trigger }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        sealed class Slot { public object Value; public ValueSource Source; public BindingBase Binding; public bool Created; public object SavedValue; public ValueSource SavedSource; public int TriggerCount; }

        readonly Dictionary<BindableProperty, Slot> slots = new Dictionary<BindableProperty, Slot>();
        object inheritedContext;

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object),
            typeof(BindableObject), null, propertyChanged: (b, o, n) => b.BindingContextPropertyChanged());

        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangingEventHandler PropertyChanging;
        public event EventHandler BindingContextChanged;

        public object BindingContext
        {
            get => IsSet(BindingContextProperty) ? GetValue(BindingContextProperty) : inheritedContext;
            set => SetValue(BindingContextProperty, value);
        }

        Slot GetSlot(BindableProperty p, bool create)
        {
            if (!slots.TryGetValue(p, out var s) && create) slots[p] = s = new Slot();
            return s;
        }

        public bool IsSet(BindableProperty property) => slots.TryGetValue(property, out var s) && s.Source != ValueSource.Default;

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (slots.TryGetValue(property, out var s) && (s.Source != ValueSource.Default || s.Created)) return s.Value;
            if (property.DefaultCreator != null)
            {
                s = GetSlot(property, true); s.Value = property.DefaultCreator(this); s.Created = true;
                return s.Value;
            }
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            if (property.IsReadOnly) throw new InvalidOperationException(property.PropertyName + " is read-only");
            SetLocal(property, value);
        }

        public void SetValue(BindablePropertyKey propertyKey, object value) => SetLocal(propertyKey.BindableProperty, value);

        void SetLocal(BindableProperty property, object value)
        {
            DynamicResources?.Remove(property);
            var s = GetSlot(property, false);
            if (s?.Binding != null)
            {
                var mode = s.Binding.GetRealMode(property);
                if (mode == BindingMode.OneWay || mode == BindingMode.OneTime) RemoveBinding(property);
            }
            SetValueCore(property, value, ValueSource.Local, true);
        }

        internal void SetValueCore(BindableProperty property, object value, ValueSource source, bool pushToSource)
        {
            // A value that cannot be converted throws InvalidCastException here, and null for a
            // non-nullable value type becomes that type's default; Xamarin.Forms instead logs a
            // "Can not convert" warning from SetValue and leaves the property unchanged.
            value = ValueConversion.Convert(value, property.ReturnType);
            if (property.Validate != null && !property.Validate(this, value))
                throw new ArgumentException("Value is not valid for " + property.PropertyName, nameof(value));
            if (property.Coerce != null) value = property.Coerce(this, value);
            var s = GetSlot(property, true);
            if (s.Source == ValueSource.Trigger && source != ValueSource.Trigger)
            {
                if (s.SavedSource <= source) { s.SavedValue = value; s.SavedSource = source; }
                return;
            }
            if (source == ValueSource.Trigger && s.Source != ValueSource.Trigger)
            {
                s.SavedValue = s.Value; s.SavedSource = s.Source;
            }
            if (s.Source > source) return;
            object old = GetValue(property);
            // Every property, BindingContext included, is compared with Equals here; Xamarin.Forms
            // compares BindingContext by reference, so a new context object that is Equals to the
            // old one still raises the change there but not in this stub.
            bool same = Equals(old, value);
            if (!same)
            {
                property.Changing?.Invoke(this, old, value);
                OnPropertyChanging(property.PropertyName);
            }
            s.Value = value; s.Source = source; s.Created = false;
            if (same) return;
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, value);
            if (pushToSource && s.Binding != null) s.Binding.PushToSource(value);
        }

        internal void SetValueFromBinding(BindableProperty property, object value)
        {
            try { value = ValueConversion.Convert(value, property.ReturnType); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException || e is NotSupportedException)
            {
                Internals.Log.Warning("Binding", $"{property}: {e.Message}");
                return;
            }
            SetValueCore(property, value, ValueSource.Local, false);
        }

        internal Dictionary<BindableProperty, string> DynamicResources;

        internal void SetDynamicValue(BindableProperty property, object value)
        {
            var s = GetSlot(property, true);
            if (s.Source == ValueSource.Local) s.Source = ValueSource.Dynamic;
            try { SetValueCore(property, value, ValueSource.Dynamic, false); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException)
            {
                Internals.Log.Warning("DynamicResource", $"{property}: {e.Message}");
            }
        }

        internal void ClearValue(BindableProperty property, ValueSource onlyIf)
        {
            if (!slots.TryGetValue(property, out var s)) return;
            if (s.Source == ValueSource.Trigger && onlyIf != ValueSource.Trigger)
            {
                if (s.SavedSource == onlyIf) { s.SavedSource = ValueSource.Default; s.SavedValue = null; }
                return;
            }
            if (s.Source != onlyIf) return;
            if (onlyIf == ValueSource.Trigger && s.SavedSource != ValueSource.Default)
            {
                var v = s.SavedValue; var src = s.SavedSource;
                s.Source = src; s.SavedSource = ValueSource.Default;
                var saved = s.Value; s.Value = v;
                if (!Equals(saved, v)) { OnPropertyChanging(property.PropertyName); OnPropertyChanged(property.PropertyName); property.Changed?.Invoke(this, saved, v); }
                return;
            }
            ClearSlot(property, s);
        }

        void ClearSlot(BindableProperty property, Slot s)
        {
            object old = GetValue(property);
            s.Source = ValueSource.Default; s.Created = false; s.Value = null;
            object now = GetValue(property);
            if (Equals(old, now)) return;
            OnPropertyChanging(property.PropertyName);
            OnPropertyChanged(property.PropertyName);
            property.Changed?.Invoke(this, old, now);
        }

        /// <summary>
        /// This stub clears a read-only property through the plain BindableProperty overload
        /// without complaint; Xamarin.Forms throws InvalidOperationException there unless the
        /// BindablePropertyKey overload is used.
        /// </summary>
        public void ClearValue(BindableProperty property)
        {
            if (slots.TryGetValue(property, out var s)) ClearSlot(property, s);
        }

        public void ClearValue(BindablePropertyKey propertyKey) => ClearValue(propertyKey.BindableProperty);

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            RemoveBinding(targetProperty);
            var s = GetSlot(targetProperty, true);
            if (binding.IsApplied) binding = binding.Clone();
            s.Binding = binding;
            binding.Attach(this, targetProperty);
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null) return;
            s.Binding.Detach();
            s.Binding = null;
        }

        public BindingBase GetBinding(BindableProperty property) => GetSlot(property, false)?.Binding;

        internal IEnumerable<BindableProperty> SetProperties => slots.Where(k => k.Value.Source != ValueSource.Default).Select(k => k.Key).ToList();

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            var bs = bindable.GetSlot(BindingContextProperty, false);
            if (bs?.Binding != null)
            {
                bindable.inheritedContext = value;
                bs.Binding.ContextChanged(value);
                return;
            }
            if (bindable.IsSet(BindingContextProperty)) return;
            if (ReferenceEquals(bindable.inheritedContext, value) && value != null) return;
            bindable.inheritedContext = value;
            bindable.BindingContextPropertyChanged();
        }

        void BindingContextPropertyChanged()
        {
            var context = BindingContext;
            foreach (var kv in slots.ToList())
                if (kv.Value.Binding != null && kv.Key != BindingContextProperty) kv.Value.Binding.ContextChanged(context);
            OnBindingContextChanged();
            OnPropertyChanged(nameof(BindingContext));
        }

        internal object InheritedContextForSelfBinding => inheritedContext;

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected virtual void OnPropertyChanging([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            => PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

        protected void UnapplyBindings()
        {
            foreach (var s in slots.Values) s.Binding?.Detach();
        }

        protected void ApplyBindings()
        {
            var context = BindingContext;
            foreach (var s in slots.Values) s.Binding?.ContextChanged(context);
        }
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
    }

    public abstract class BindingBase
    {
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }

        protected BindableObject Target { get; private set; }
        protected BindableProperty TargetProperty { get; private set; }
        internal bool IsApplied => Target != null;

        internal BindingMode GetRealMode(BindableProperty property) => Mode == BindingMode.Default ? property.DefaultBindingMode : Mode;

        internal void Attach(BindableObject target, BindableProperty property)
        {
            Target = target; TargetProperty = property;
            OnAttached();
        }

        internal void Detach()
        {
            OnDetached();
            Target = null; TargetProperty = null;
        }

        internal abstract BindingBase Clone();
        protected virtual void OnAttached() => ContextChanged(TargetProperty == BindableObject.BindingContextProperty ? Target.InheritedContextForSelfBinding : Target.BindingContext);
        protected virtual void OnDetached() { }
        internal abstract void ContextChanged(object context);
        internal abstract void PushToSource(object value);

        internal object FormatForTarget(object value)
        {
            if (value == null && TargetNullValue != null) value = TargetNullValue;
            if (!string.IsNullOrEmpty(StringFormat)) value = string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            return value;
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }

        object context;
        readonly List<(INotifyPropertyChanged Source, PathPart Part)> observed = new List<(INotifyPropertyChanged Source, PathPart Part)>();
        object leafOwner;
        PathPart leafPart;
        bool updating;

        public Binding() { }

        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
            string stringFormat = null, object source = null)
        {
            Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
        }

        internal override BindingBase Clone() => new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source)
        { TargetNullValue = TargetNullValue, FallbackValue = FallbackValue, UpdateSourceEventName = UpdateSourceEventName };

        sealed class PathPart { public string Name; public string Index; }

        List<PathPart> Parts()
        {
            var list = new List<PathPart>();
            var p = (Path ?? "").Trim();
            if (p == "" || p == ".") return list;
            foreach (var raw in p.Split('.'))
            {
                var seg = raw.Trim();
                if (seg == "") continue;
                int b = seg.IndexOf('[');
                if (b < 0) { list.Add(new PathPart { Name = seg }); continue; }
                if (b > 0) list.Add(new PathPart { Name = seg.Substring(0, b) });
                while (b >= 0)
                {
                    int e = seg.IndexOf(']', b);
                    list.Add(new PathPart { Index = seg.Substring(b + 1, e - b - 1) });
                    b = seg.IndexOf('[', e);
                }
            }
            return list;
        }

        protected override void OnDetached() => Unobserve();

        void Unobserve()
        {
            foreach (var o in observed) o.Source.PropertyChanged -= OnSourceChanged;
            observed.Clear();
            leafOwner = null; leafPart = null;
        }

        internal override void ContextChanged(object ctx)
        {
            if (Target == null) return;
            context = ctx;
            Evaluate(true);
        }

        void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Target == null || updating) return;
            if (GetRealMode(TargetProperty) == BindingMode.OneTime || GetRealMode(TargetProperty) == BindingMode.OneWayToSource) return;
            if (!string.IsNullOrEmpty(e.PropertyName) && !observed.Any(o => ReferenceEquals(o.Source, sender) && OnPath(o.Part, e.PropertyName))) return;
            Evaluate(false);
        }

        // The property that changed is the one the path reads from this source (an indexer: "Item", "Item[]" or "Item[i]").
        static bool OnPath(PathPart part, string name) =>
            part.Name != null ? part.Name == name : name == "Item" || name == "Item[]" || name == "Item[" + part.Index + "]";

        void Evaluate(bool first)
        {
            Unobserve();
            var mode = GetRealMode(TargetProperty);
            object current = Source ?? context;
            bool ok = true;
            var parts = Parts();
            for (int i = 0; i < parts.Count; i++)
            {
                if (current == null) { ok = false; break; }
                if (current is INotifyPropertyChanged npc && mode != BindingMode.OneTime) { npc.PropertyChanged += OnSourceChanged; observed.Add((npc, parts[i])); }
                if (i == parts.Count - 1) { leafOwner = current; leafPart = parts[i]; }
                if (!TryGet(current, parts[i], out current)) { ok = false; break; }
            }
            if (mode == BindingMode.OneWayToSource)
            {
                if (first) PushToSource(Target.GetValue(TargetProperty));
                return;
            }
            object value;
            if (!ok) value = FallbackValue ?? (TargetProperty.DefaultCreator != null ? TargetProperty.DefaultCreator(Target) : TargetProperty.DefaultValue);
            else
            {
                value = current;
                if (Converter != null) value = Converter.Convert(value, TargetProperty.ReturnType, ConverterParameter, CultureInfo.CurrentUICulture);
                value = FormatForTarget(value);
            }
            updating = true;
            try { Target.SetValueFromBinding(TargetProperty, value); }
            finally { updating = false; }
        }

        static bool TryGet(object obj, PathPart part, out object value)
        {
            value = null;
            var t = obj.GetType();
            if (part.Name != null)
            {
                var pi = FindProperty(t, part.Name);
                if (pi != null) { value = pi.GetValue(obj); return true; }
                var fi = t.GetField(part.Name, BindingFlags.Public | BindingFlags.Instance);
                if (fi != null) { value = fi.GetValue(obj); return true; }
                return false;
            }
            if (obj is IList list && int.TryParse(part.Index, out var n)) { if (n < 0 || n >= list.Count) return false; value = list[n]; return true; }
            if (obj is IDictionary dict) { if (!dict.Contains(part.Index)) return false; value = dict[part.Index]; return true; }
            foreach (var ip in t.GetProperties().Where(p => p.GetIndexParameters().Length == 1))
            {
                var pt = ip.GetIndexParameters()[0].ParameterType;
                try { value = ip.GetValue(obj, new[] { ValueConversion.Convert(part.Index, pt) }); return true; } catch { }
            }
            return false;
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var pi = x.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null && pi.GetIndexParameters().Length == 0) return pi;
            }
            return null;
        }

        internal override void PushToSource(object value)
        {
            if (Target == null || updating) return;
            var mode = GetRealMode(TargetProperty);
            if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
            if (leafOwner == null || leafPart == null) return;
            updating = true;
            try
            {
                var owner = leafOwner;
                if (leafPart.Name != null)
                {
                    var pi = FindProperty(owner.GetType(), leafPart.Name);
                    if (pi == null || !pi.CanWrite) return;
                    if (Converter != null) value = Converter.ConvertBack(value, pi.PropertyType, ConverterParameter, CultureInfo.CurrentUICulture);
                    pi.SetValue(owner, ValueConversion.Convert(value, pi.PropertyType));
                }
                else if (owner is IList list && int.TryParse(leafPart.Index, out var n)) list[n] = value;
                else if (owner is IDictionary dict) dict[leafPart.Index] = value;
            }
            catch (Exception) { }
            finally { updating = false; }
        }
    }

}

namespace Xamarin.Forms.Internals
{
    using System.ComponentModel;

    public static class ValueConversion
    {
        // A string for a bindable property: the CLR property's own [TypeConverter] first (e.g. FontSize names), then the type's.
        public static object ConvertForProperty(object value, BindableProperty property)
        {
            if (value is string s && property.DeclaringType != null)
            {
                var clr = property.DeclaringType.GetProperty(property.PropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                var attr = clr?.GetCustomAttribute<TypeConverterAttribute>();
                if (attr != null)
                {
                    var conv = (TypeConverter)Activator.CreateInstance(Type.GetType(attr.ConverterTypeName, true));
                    return conv.ConvertFromInvariantString(s);
                }
            }
            return Convert(value, property.ReturnType);
        }

        public static object Convert(object value, Type type)
        {
            if (type == null || type == typeof(object)) return value;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value)) return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string)) return value.ToString();
            foreach (var t in new[] { target, value.GetType() })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == target)
                    {
                        var ps = m.GetParameters();
                        if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m.Invoke(null, new[] { value });
                    }
            if (value is string s)
            {
                if (target.IsEnum) return Enum.Parse(target, s.Trim(), true);
                var conv = TypeDescriptor.GetConverter(target);
                if (conv != null && conv.CanConvertFrom(typeof(string))) return conv.ConvertFromInvariantString(s);
            }
            if (target.IsEnum && value is IConvertible) return Enum.ToObject(target, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
            {
                try { return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture); } catch (Exception) { }
            }
            var c2 = TypeDescriptor.GetConverter(target);
            if (c2 != null && c2.CanConvertFrom(value.GetType())) return c2.ConvertFrom(null, CultureInfo.InvariantCulture, value);
            throw new InvalidCastException($"Cannot convert {value.GetType().Name} '{value}' to {type.Name}");
        }
    }
}
