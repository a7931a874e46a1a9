// Stand-in for Xamarin.Forms.Xaml markup extensions ({Binding}, {StaticResource}, {DynamicResource}, {x:Static},
// {x:Reference}, {x:Type}, x:Array, {x:Null}, {OnPlatform}, {DataTemplate}, {FontImage}) and Xamarin.Forms.ConstraintExpression.
// Each computes its value from the services the XAML loader passes (resources in scope, names, type resolution).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }
    public interface IProvideValueTarget { object TargetObject { get; } object TargetProperty { get; } }
    public interface IRootObjectProvider { object RootObject { get; } }
    public interface IXamlTypeResolver { Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null); }

    // What the loader offers markup extensions besides the public services.
    internal interface IXamlLookup
    {
        bool TryFindResource(string key, out object value);
        object FindByName(string name);
    }

    internal static class MarkupServices
    {
        public static T Get<T>(IServiceProvider sp) where T : class =>
            sp?.GetService(typeof(T)) as T ?? throw new InvalidOperationException("no " + typeof(T).Name + " service");
    }

    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = ".";
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        /// <summary>
        /// Only Path, Mode, Converter, ConverterParameter, StringFormat and Source reach the
        /// Binding. The Xamarin.Forms extension also takes FallbackValue, TargetNullValue and
        /// UpdateSourceEventName, and this stub has no such properties.
        /// </summary>
        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding(Path ?? ".", Mode, Converter, ConverterParameter, StringFormat, Source);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null) throw new InvalidOperationException("StaticResource without a Key");
            if (MarkupServices.Get<IXamlLookup>(serviceProvider).TryFindResource(Key, out var value)) return value;
            // A missing key throws KeyNotFoundException here, which the loader turns into its own
            // parse error. The Xamarin.Forms extension throws XamlParseException itself.
            throw new KeyNotFoundException($"StaticResource not found for key {Key}");
        }
    }

    public sealed class DynamicResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider) =>
            new Xamarin.Forms.Internals.DynamicResource(Key ?? throw new InvalidOperationException("DynamicResource without a Key"));
    }

    public class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            int dot = Member?.LastIndexOf('.') ?? -1;
            if (dot < 0) throw new FormatException($"x:Static needs Type.Member, got '{Member}'");
            var type = MarkupServices.Get<IXamlTypeResolver>(serviceProvider).Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null) return field.GetValue(null);
            var prop = type.GetProperty(name, flags);
            if (prop != null) return prop.GetValue(null);
            throw new MissingMemberException($"x:Static: {type.FullName} has no static member {name}");
        }
    }

    public class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }
        /// <summary>
        /// An unknown name throws KeyNotFoundException here, and the loader treats that as a
        /// forward reference. Xamarin.Forms throws XamlParseException instead.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) =>
            MarkupServices.Get<IXamlLookup>(serviceProvider).FindByName(Name)
            ?? throw new KeyNotFoundException($"x:Reference: no element named {Name}");
    }

    public class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }
        public Type ProvideValue(IServiceProvider serviceProvider) =>
            MarkupServices.Get<IXamlTypeResolver>(serviceProvider).Resolve(TypeName, serviceProvider);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class ArrayExtension : IMarkupExtension<Array>
    {
        public IList Items { get; } = new List<object>();
        public Type Type { get; set; }
        public Array ProvideValue(IServiceProvider serviceProvider)
        {
            // With no Type the array is object[] in this stub. The Xamarin.Forms extension throws
            // when Type is missing.
            var array = Array.CreateInstance(Type ?? typeof(object), Items.Count);
            for (int i = 0; i < Items.Count; i++) array.SetValue(Items[i], i);
            return array;
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    public class OnPlatformExtension : IMarkupExtension
    {
        // Returned when no value is given for this platform: the property keeps its default.
        internal static readonly object Unset = new object();
        public object Default { get; set; }
        public object Android { get; set; }
        public object iOS { get; set; }
        public object UWP { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Only Android, iOS and UWP are matched. The Xamarin.Forms extension also has macOS,
            // Tizen, WPF and GTK values and a Converter.
            var value = Device.RuntimePlatform switch { Device.Android => Android, Device.iOS => iOS, "UWP" => UWP, _ => null };
            return value ?? Default ?? Unset;
        }
    }

    public sealed class DataTemplateExtension : IMarkupExtension<DataTemplate>
    {
        public string TypeName { get; set; }
        public DataTemplate ProvideValue(IServiceProvider serviceProvider)
        {
            var type = MarkupServices.Get<IXamlTypeResolver>(serviceProvider).Resolve(TypeName, serviceProvider);
            return new DataTemplate(() => Activator.CreateInstance(type));
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class FontImageExtension : IMarkupExtension<ImageSource>
    {
        public string FontFamily { get; set; }
        public string Glyph { get; set; }
        public Color Color { get; set; }
        public double Size { get; set; } = 30;
        public ImageSource ProvideValue(IServiceProvider serviceProvider) =>
            new FontImageSource { FontFamily = FontFamily, Glyph = Glyph, Color = Color, Size = Size };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}

namespace Xamarin.Forms
{
    // Kept as written; RelativeLayout stores it, nothing is laid out.
    public class ConstraintExpression : IMarkupExtension
    {
        public double Constant { get; set; }
        public string ElementName { get; set; }
        public double Factor { get; set; } = 1;
        public string Property { get; set; }
        public ConstraintType Type { get; set; }
        /// <summary>
        /// Returns the expression itself. Xamarin.Forms returns a Constraint built from Type,
        /// Factor, Constant and ElementName.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
