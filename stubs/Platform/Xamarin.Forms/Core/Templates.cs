// Stand-in for Xamarin.Forms (DataTemplate, DataTemplateSelector, IDataTemplate, Cell, ViewCell, TextCell):
// templates make their content on demand; values and bindings set on the template are applied to each content.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Internals
{
    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }
}

namespace Xamarin.Forms
{
    public class ElementTemplate : IDataTemplate
    {
        public Func<object> LoadTemplate { get; set; }
        public Type Type { get; }

        internal ElementTemplate() { }
        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { Type = type; }
        internal ElementTemplate(Func<object> loadTemplate) { LoadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }

        public object CreateContent()
        {
            if (LoadTemplate == null) throw new InvalidOperationException("LoadTemplate should not be null");
            var content = LoadTemplate();
            OnContentCreated(content);
            return content;
        }

        internal virtual void OnContentCreated(object content) { }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }

        public IDictionary<BindableProperty, BindingBase> Bindings { get; } = new Dictionary<BindableProperty, BindingBase>();
        public IDictionary<BindableProperty, object> Values { get; } = new Dictionary<BindableProperty, object>();

        /// <summary>
        /// A null binding is stored as given in this stub, while Xamarin.Forms throws
        /// ArgumentNullException for it.
        /// </summary>
        public void SetBinding(BindableProperty property, BindingBase binding) { Values.Remove(property); Bindings[property] = binding; }
        public void SetValue(BindableProperty property, object value) { Bindings.Remove(property); Values[property] = value; }

        internal override void OnContentCreated(object content)
        {
            if (!(content is BindableObject bo)) return;
            foreach (var kv in Values) bo.SetValue(kv.Key, kv.Value);
            foreach (var kv in Bindings) bo.SetBinding(kv.Key, kv.Value);
        }

        public DataTemplate SelectDataTemplate(object item, BindableObject container)
            => this is DataTemplateSelector sel ? sel.SelectTemplate(item, container) : this;
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            // When OnSelectTemplate returns another selector, this stub keeps asking that
            // selector, whereas Xamarin.Forms throws NotSupportedException for a selector returned
            // by a selector.
            var t = OnSelectTemplate(item, container);
            while (t is DataTemplateSelector s) t = s.OnSelectTemplate(item, container);
            return t;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
        public event EventHandler Tapped;
        public event EventHandler Appearing;
        /// <summary>
        /// Nothing in this stub raises Disappearing, unlike Xamarin.Forms, whose Cell raises it
        /// through SendDisappearing.
        /// </summary>
        public event EventHandler Disappearing;
        internal void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
        internal void SendAppearing() => Appearing?.Invoke(this, EventArgs.Empty);
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;
        public View View
        {
            get => view;
            set
            {
                if (ReferenceEquals(view, value)) return;
                OnPropertyChanging();
                if (view != null) RemoveLogicalChild(view);
                view = value;
                if (view != null) AddLogicalChild(view);
                OnPropertyChanged();
            }
        }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TextCell), Color.Default);
        public static readonly BindableProperty DetailColorProperty = BindableProperty.Create(nameof(DetailColor), typeof(Color), typeof(TextCell), Color.Default);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Detail { get => (string)GetValue(DetailProperty); set => SetValue(DetailProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color DetailColor { get => (Color)GetValue(DetailColorProperty); set => SetValue(DetailColorProperty, value); }
    }
}
