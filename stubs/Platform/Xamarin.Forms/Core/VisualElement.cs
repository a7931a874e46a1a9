// Stand-in for Xamarin.Forms (VisualElement, View, triggers, VisualStateManager, IVisual): the visual properties the app sets,
// styles (implicit, class and explicit), focus events and triggers; nothing is drawn or measured.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class VisualElement : NavigableElement, IResourcesProvider
    {
        static BindableProperty P<T>(string name, object def = null, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, typeof(T), typeof(VisualElement), def, mode, propertyChanged: changed);

        /// <summary>
        /// Changing IsEnabled or IsFocused here moves the element to no visual state, while
        /// Xamarin.Forms switches it among Normal, Disabled and Focused when they change.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty = P<bool>(nameof(IsEnabled), true);
        public static readonly BindableProperty IsVisibleProperty = P<bool>(nameof(IsVisible), true);
        public static readonly BindableProperty BackgroundColorProperty = P<Color>(nameof(BackgroundColor), Color.Default);
        public static readonly BindableProperty BackgroundProperty = P<Brush>(nameof(Background));
        public static readonly BindableProperty HeightRequestProperty = P<double>(nameof(HeightRequest), -1d);
        public static readonly BindableProperty WidthRequestProperty = P<double>(nameof(WidthRequest), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = P<double>(nameof(MinimumHeightRequest), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = P<double>(nameof(MinimumWidthRequest), -1d);
        public static readonly BindableProperty OpacityProperty = P<double>(nameof(Opacity), 1d);
        public static readonly BindableProperty ScaleProperty = P<double>(nameof(Scale), 1d);
        public static readonly BindableProperty ScaleXProperty = P<double>(nameof(ScaleX), 1d);
        public static readonly BindableProperty ScaleYProperty = P<double>(nameof(ScaleY), 1d);
        public static readonly BindableProperty AnchorXProperty = P<double>(nameof(AnchorX), 0.5d);
        public static readonly BindableProperty AnchorYProperty = P<double>(nameof(AnchorY), 0.5d);
        public static readonly BindableProperty RotationProperty = P<double>(nameof(Rotation), 0d);
        public static readonly BindableProperty TranslationXProperty = P<double>(nameof(TranslationX), 0d);
        public static readonly BindableProperty TranslationYProperty = P<double>(nameof(TranslationY), 0d);
        public static readonly BindableProperty InputTransparentProperty = P<bool>(nameof(InputTransparent), false);
        public static readonly BindableProperty FlowDirectionProperty = P<FlowDirection>(nameof(FlowDirection), FlowDirection.MatchParent);
        public static readonly BindableProperty VisualProperty = P<IVisual>(nameof(Visual), VisualMarker.MatchParent);
        public static readonly BindableProperty IsFocusedProperty = P<bool>(nameof(IsFocused), false);
        public static readonly BindableProperty StyleProperty = P<Style>(nameof(Style), null, BindingMode.OneWay,
            (b, o, n) => ((VisualElement)b).ReapplyStyles());

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        [System.ComponentModel.TypeConverter(typeof(BrushTypeConverter))]
        public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double ScaleX { get => (double)GetValue(ScaleXProperty); set => SetValue(ScaleXProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double AnchorX { get => (double)GetValue(AnchorXProperty); set => SetValue(AnchorXProperty, value); }
        public double AnchorY { get => (double)GetValue(AnchorYProperty); set => SetValue(AnchorYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public FlowDirection FlowDirection { get => (FlowDirection)GetValue(FlowDirectionProperty); set => SetValue(FlowDirectionProperty, value); }
        [System.ComponentModel.TypeConverter(typeof(VisualTypeConverter))]
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        public bool IsFocused => (bool)GetValue(IsFocusedProperty);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        /// <summary>
        /// Width and Height stay fixed at -1 here and SizeChanged is never raised, since nothing
        /// lays the element out; in Xamarin.Forms layout updates both and raises SizeChanged.
        /// </summary>
        public double Width => -1;
        public double Height => -1;

        IList<string> styleClass;
        public IList<string> StyleClass { get => styleClass; set { styleClass = value; ReapplyStyles(); } }

        ResourceDictionary resources;
        public ResourceDictionary Resources
        {
            get
            {
                if (resources == null) { resources = new ResourceDictionary(); resources.ValuesChanged += OnResourcesContextChanged; }
                return resources;
            }
            set
            {
                if (resources != null) resources.ValuesChanged -= OnResourcesContextChanged;
                resources = value;
                if (resources != null) resources.ValuesChanged += OnResourcesContextChanged;
                OnResourcesContextChanged();
            }
        }
        public bool IsResourcesCreated => resources != null;

        readonly ObservableCollection<TriggerBase> triggers = new ObservableCollection<TriggerBase>();
        public IList<TriggerBase> Triggers => triggers;
        /// <summary>
        /// This is a plain list, so adding a behavior here does not attach it to the element, while
        /// Xamarin.Forms attaches each added behavior to its host.
        /// </summary>
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;
        public event EventHandler SizeChanged;

        public VisualElement()
        {
            triggers.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (TriggerBase t in e.OldItems) t.Detach(this);
                if (e.NewItems != null) foreach (TriggerBase t in e.NewItems) t.Attach(this);
            };
        }

        /// <summary>
        /// Here focus is granted directly, setting IsFocused and raising Focused with no platform
        /// view, while Xamarin.Forms raises a focus request for the platform and returns false when
        /// nothing handles it.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            if (IsFocused) return true;
            SetValueCore(IsFocusedProperty, true, ValueSource.Local, false);
            Focused?.Invoke(this, new FocusEventArgs(this, true));
            return true;
        }

        public void Unfocus()
        {
            if (!IsFocused) return;
            SetValueCore(IsFocusedProperty, false, ValueSource.Local, false);
            Unfocused?.Invoke(this, new FocusEventArgs(this, false));
        }

        Style implicitStyle;
        List<Style> classStyles = new List<Style>();
        Style appliedExplicit;

        internal override void ApplyImplicitStyles()
        {
            Style found = null;
            for (var t = GetType(); t != null && t != typeof(BindableObject); t = t.BaseType)
                if (TryFindResource(t.FullName, out var v) && v is Style s && (t == GetType() || s.ApplyToDerivedTypes)) { found = s; break; }
            var classes = new List<Style>();
            if (styleClass != null)
                foreach (var c in styleClass)
                    if (TryFindResource(ResourceDictionary.ClassKey(c), out var v) && v is IEnumerable<Style> list)
                        classes.AddRange(list.Where(s => s.TargetType == null || s.TargetType.IsInstanceOfType(this)));
            if (ReferenceEquals(found, implicitStyle) && classes.SequenceEqual(classStyles)) return;
            UnapplyAll();
            implicitStyle = found; classStyles = classes;
            ApplyAll();
        }

        void ReapplyStyles()
        {
            UnapplyAll();
            ApplyAll();
            if (styleClass != null) ApplyImplicitStyles();
        }

        void UnapplyAll()
        {
            appliedExplicit?.Unapply(this);
            for (int i = classStyles.Count - 1; i >= 0; i--) classStyles[i].Unapply(this);
            implicitStyle?.Unapply(this);
        }

        void ApplyAll()
        {
            implicitStyle?.Apply(this);
            foreach (var s in classStyles) s.Apply(this);
            appliedExplicit = Style;
            appliedExplicit?.Apply(this);
        }

        /// <summary>
        /// Both are empty in this stub, while Xamarin.Forms keeps a batch count that these calls
        /// raise and lower.
        /// </summary>
        public void BatchBegin() { }
        public void BatchCommit() { }
    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        readonly ObservableCollection<IGestureRecognizer> gestures = new ObservableCollection<IGestureRecognizer>();
        public IList<IGestureRecognizer> GestureRecognizers => gestures;
        public IList<Effect> Effects { get; } = new List<Effect>();

        public View()
        {
            gestures.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null) foreach (var g in e.OldItems.OfType<Element>()) RemoveLogicalChild(g);
                if (e.NewItems != null) foreach (var g in e.NewItems.OfType<Element>()) AddLogicalChild(g);
            };
        }
    }

    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement, bool isFocused) { VisualElement = visualElement; IsFocused = isFocused; }
        public bool IsFocused { get; }
        public VisualElement VisualElement { get; }
    }

    public abstract class Behavior : BindableObject
    {
        public Type AssociatedType => typeof(BindableObject);
    }

    public class Effect
    {
        public string ResolveId { get; protected set; }
        public Element Element { get; internal set; }
    }

    public class RoutingEffect : Effect
    {
        protected RoutingEffect(string effectId) { ResolveId = effectId; }
    }

    public interface IVisual { }

    public static class VisualMarker
    {
        sealed class Marker : IVisual { public string Name; public override string ToString() => Name; }
        public static IVisual MatchParent { get; } = new Marker { Name = "MatchParent" };
        public static IVisual Default { get; } = new Marker { Name = "Default" };
        public static IVisual Material { get; } = new Marker { Name = "Material" };
    }

    public sealed class VisualTypeConverter : System.ComponentModel.TypeConverter
    {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            switch (((string)value).Trim())
            {
                case "Material": return VisualMarker.Material;
                case "Default": return VisualMarker.Default;
                case "MatchParent": return VisualMarker.MatchParent;
            }
            throw new FormatException($"Unknown Visual '{value}'");
        }
    }

    // Triggers: a condition is watched through a private attached property bound (or copied) on the target.
    public abstract class Condition
    {
        static int counter;
        internal readonly BindableProperty WatchProperty;
        readonly ConditionalWeakTable<BindableObject, Action> callbacks = new ConditionalWeakTable<BindableObject, Action>();

        protected Condition()
        {
            WatchProperty = BindableProperty.CreateAttached("Condition" + System.Threading.Interlocked.Increment(ref counter), typeof(object),
                typeof(Condition), null, propertyChanged: (b, o, n) => { if (callbacks.TryGetValue(b, out var a)) a(); });
        }

        public object Value { get; set; }
        internal abstract BindingBase MakeBinding(BindableObject target);

        internal void Attach(BindableObject target, Action changed)
        {
            callbacks.AddOrUpdate(target, changed);
            target.SetBinding(WatchProperty, MakeBinding(target));
        }

        internal void Detach(BindableObject target)
        {
            callbacks.Remove(target);
            target.RemoveBinding(WatchProperty);
            target.ClearValue(WatchProperty);
        }

        internal bool IsMet(BindableObject target) => Matches(target.GetValue(WatchProperty), Value);

        internal static bool Matches(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null || expected == null) return false;
            if (expected is string s)
            {
                try { if (Equals(actual, ValueConversion.Convert(s, actual.GetType()))) return true; } catch (Exception) { }
                return string.Equals(actual.ToString(), s, StringComparison.OrdinalIgnoreCase);
            }
            try { return Equals(actual, ValueConversion.Convert(expected, actual.GetType())); } catch (Exception) { return false; }
        }
    }

    public sealed class BindingCondition : Condition
    {
        public BindingBase Binding { get; set; }
        internal override BindingBase MakeBinding(BindableObject target) => Binding;
    }

    public sealed class PropertyCondition : Condition
    {
        public BindableProperty Property { get; set; }
        internal override BindingBase MakeBinding(BindableObject target) => new Binding(Property.PropertyName, BindingMode.OneWay, source: target);
    }

    public abstract class TriggerBase
    {
        readonly ConditionalWeakTable<BindableObject, object> active = new ConditionalWeakTable<BindableObject, object>();
        protected TriggerBase() { }
        protected TriggerBase(Type targetType) { TargetType = targetType; }

        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal abstract IEnumerable<Condition> ConditionList { get; }

        internal void Attach(BindableObject target)
        {
            foreach (var c in ConditionList) c.Attach(target, () => Evaluate(target));
            Evaluate(target);
        }

        internal void Detach(BindableObject target)
        {
            foreach (var c in ConditionList) c.Detach(target);
            SetActive(target, false);
        }

        void Evaluate(BindableObject target) => SetActive(target, ConditionList.All(c => c.IsMet(target)));

        void SetActive(BindableObject target, bool on)
        {
            bool was = active.TryGetValue(target, out _);
            if (was == on) return;
            if (on) { active.Add(target, true); foreach (var s in Setters) s.Apply(target, ValueSource.Trigger); }
            else { active.Remove(target); foreach (var s in Setters) s.Unapply(target, ValueSource.Trigger); }
        }
    }

    [ContentProperty("Setters")]
    public sealed class Trigger : TriggerBase
    {
        readonly PropertyCondition condition = new PropertyCondition();
        public Trigger() { }
        public Trigger(Type targetType) : base(targetType) { }
        public BindableProperty Property { get => condition.Property; set => condition.Property = value; }
        public object Value { get => condition.Value; set => condition.Value = value; }
        internal override IEnumerable<Condition> ConditionList => new[] { condition };
    }

    [ContentProperty("Setters")]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindingCondition condition = new BindingCondition();
        public DataTrigger() { }
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get => condition.Binding; set => condition.Binding = value; }
        public object Value { get => condition.Value; set => condition.Value = value; }
        internal override IEnumerable<Condition> ConditionList => new[] { condition };
    }

    [ContentProperty("Setters")]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger() { }
        public MultiTrigger(Type targetType) : base(targetType) { }
        public IList<Condition> Conditions { get; } = new List<Condition>();
        internal override IEnumerable<Condition> ConditionList => Conditions;
    }

    // VisualStateManager: groups are stored; GoToState applies the setters of the named state.
    [ContentProperty("Setters")]
    public sealed class VisualState
    {
        public string Name { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public Type TargetType { get; set; }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup
    {
        public string Name { get; set; }
        public IList<VisualState> States { get; } = new List<VisualState>();
        public Type TargetType { get; set; }
        public VisualState CurrentState { get; internal set; }
    }

    public class VisualStateGroupList : IList<VisualStateGroup>
    {
        readonly List<VisualStateGroup> groups = new List<VisualStateGroup>();
        public VisualStateGroup this[int index] { get => groups[index]; set => groups[index] = value; }
        public int Count => groups.Count;
        public bool IsReadOnly => false;
        public void Add(VisualStateGroup item) => groups.Add(item);
        public void Clear() => groups.Clear();
        public bool Contains(VisualStateGroup item) => groups.Contains(item);
        public void CopyTo(VisualStateGroup[] array, int arrayIndex) => groups.CopyTo(array, arrayIndex);
        public IEnumerator<VisualStateGroup> GetEnumerator() => groups.GetEnumerator();
        public int IndexOf(VisualStateGroup item) => groups.IndexOf(item);
        public void Insert(int index, VisualStateGroup item) => groups.Insert(index, item);
        public bool Remove(VisualStateGroup item) => groups.Remove(item);
        public void RemoveAt(int index) => groups.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class VisualStateManager
    {
        public static class CommonStates
        {
            public const string Normal = "Normal";
            public const string Disabled = "Disabled";
            public const string Focused = "Focused";
            public const string Selected = "Selected";
        }

        public static readonly BindableProperty VisualStateGroupsProperty = BindableProperty.CreateAttached("VisualStateGroups",
            typeof(VisualStateGroupList), typeof(VisualStateManager), null, defaultValueCreator: b => new VisualStateGroupList());

        public static IList<VisualStateGroup> GetVisualStateGroups(VisualElement visualElement) => (IList<VisualStateGroup>)visualElement.GetValue(VisualStateGroupsProperty);
        public static void SetVisualStateGroups(VisualElement visualElement, VisualStateGroupList value) => visualElement.SetValue(VisualStateGroupsProperty, value);

        public static bool GoToState(VisualElement visualElement, string name)
        {
            bool found = false;
            foreach (var g in GetVisualStateGroups(visualElement))
            {
                var target = g.States.FirstOrDefault(s => s.Name == name);
                if (target == null) continue;
                found = true;
                if (g.CurrentState == target) continue;
                if (g.CurrentState != null) foreach (var s in g.CurrentState.Setters) s.Unapply(visualElement, ValueSource.Trigger);
                g.CurrentState = target;
                foreach (var s in target.Setters) s.Apply(visualElement, ValueSource.Trigger);
            }
            return found;
        }
    }
}
