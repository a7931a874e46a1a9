// Stand-in for the Xamarin.Forms XAML type converters (Color, Thickness, CornerRadius, GridLength, row/column definitions,
// LayoutOptions, Point, Rectangle, ImageSource, font sizes, Keyboard, Easing, Brush, items layouts, Type, enums, numbers).
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    internal static class XamlConvert
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const BindingFlags Statics = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;

        public static object FromString(string s, Type type, object target, XamlLoader loader, XElement context)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            s = s.Trim();
            if (t == typeof(string) || t == typeof(object)) return s;
            if (t.IsEnum) return ParseEnum(t, s);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t == typeof(char)) return s[0];
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (double.TryParse(s, NumberStyles.Float, Inv, out var d)) return Convert.ChangeType(d, t, Inv);
                if (t == typeof(double) && NamedSize(s, target) is double named) return named;
                throw new FormatException($"'{s}' is not a number");
            }
            if (t == typeof(Type)) return loader.ResolveTypeName(s, context);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, Inv);
            if (t == typeof(DateTime)) return DateTime.Parse(s, Inv);
            if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
            switch (t.FullName)
            {
                case "Xamarin.Forms.Color": return ParseColor(s, t);
                case "Xamarin.Forms.Thickness": return Construct(t, Numbers(s, 1, 2, 4));
                case "Xamarin.Forms.CornerRadius": return Construct(t, Numbers(s, 1, 4));
                case "Xamarin.Forms.Point": return Construct(t, Numbers(s, 2));
                case "Xamarin.Forms.Rectangle":
                case "Xamarin.Forms.Rect":
                    var r = Numbers(s, 2, 4);
                    // Two numbers give width and height of -1, as Xamarin.Forms' bounds converter
                    // does for AbsoluteLayout.LayoutBounds; its plain Rectangle converter wants
                    // all four.
                    return Construct(t, r.Length == 4 ? r : new[] { r[0], r[1], -1, -1 });
                case "Xamarin.Forms.GridLength": return ParseGridLength(s, t);
                case "Xamarin.Forms.RowDefinitionCollection": return Definitions(s, t, "Xamarin.Forms.RowDefinition", "Height");
                case "Xamarin.Forms.ColumnDefinitionCollection": return Definitions(s, t, "Xamarin.Forms.ColumnDefinition", "Width");
                case "Xamarin.Forms.IItemsLayout": return ParseItemsLayout(s, t);
                // Only static Brush members and colours are read. The Xamarin.Forms brush
                // converter also parses linear-gradient and radial-gradient strings.
                case "Xamarin.Forms.Brush": return StaticMember(t, s) ?? FromObject(ParseColor(s, t.Assembly.GetType("Xamarin.Forms.Color")), t);
                case "Xamarin.Forms.ImageSource":
                case "Xamarin.Forms.FileImageSource":
                case "Xamarin.Forms.UriImageSource":
                    var isrc = t.Assembly.GetType("Xamarin.Forms.ImageSource");
                    if (Uri.TryCreate(s, UriKind.Absolute, out var uri) && uri.Scheme != "file" && isrc.GetMethod("FromUri", Statics) is MethodInfo fromUri)
                        return fromUri.Invoke(null, new object[] { uri });
                    return isrc.GetMethod("FromFile", Statics).Invoke(null, new object[] { s });
            }
            var member = StaticMember(t, s);
            if (member != null) return member;
            var implicitOp = t.GetMethods(Statics).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t &&
                m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
            if (implicitOp != null) return implicitOp.Invoke(null, new object[] { s });
            var parse = t.GetMethod("Parse", Statics, null, new[] { typeof(string) }, null);
            if (parse != null && parse.ReturnType == t) return parse.Invoke(null, new object[] { s });
            var conv = TypeDescriptor.GetConverter(t);
            if (conv != null && conv.GetType() != typeof(TypeConverter) && conv.CanConvertFrom(typeof(string))) return conv.ConvertFromInvariantString(s);
            throw new FormatException($"can't convert '{s}' to {t.Name}");
        }

        // Non-string values: implicit operators (e.g. Color to Brush, double to Thickness), primitives between themselves.
        public static object FromObject(object value, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            foreach (var owner in new[] { t, value.GetType() })
                foreach (var m in owner.GetMethods(Statics).Where(m => m.Name == "op_Implicit" && t.IsAssignableFrom(m.ReturnType)))
                    if (m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) return m.Invoke(null, new[] { value });
            if (t.FullName == "Xamarin.Forms.Brush" && value.GetType().FullName == "Xamarin.Forms.Color")
                return Activator.CreateInstance(t.Assembly.GetType("Xamarin.Forms.SolidColorBrush"), value);
            if (value is IConvertible && (t.IsPrimitive || t == typeof(decimal))) return Convert.ChangeType(value, t, Inv);
            if (t == typeof(string)) return value.ToString();
            throw new InvalidCastException($"can't use a {value.GetType().Name} as {t.Name}");
        }

        static object ParseEnum(Type t, string s)
        {
            var parts = s.Split(',', '|').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            if (parts.Length == 1) return Enum.Parse(t, parts[0].Substring(parts[0].LastIndexOf('.') + 1), true);
            long bits = 0;
            foreach (var p in parts) bits |= Convert.ToInt64(Enum.Parse(t, p, true), Inv);
            return Enum.ToObject(t, bits);
        }

        static object StaticMember(Type t, string s)
        {
            if (t == null) return null;
            var name = s.StartsWith(t.Name + ".") ? s.Substring(t.Name.Length + 1) : s;
            var field = t.GetField(name, Statics);
            if (field != null && t.IsAssignableFrom(field.FieldType)) return field.GetValue(null);
            var prop = t.GetProperty(name, Statics);
            if (prop != null && t.IsAssignableFrom(prop.PropertyType)) return prop.GetValue(null);
            return null;
        }

        static double? NamedSize(string s, object target)
        {
            var asm = typeof(XamlConvert).Assembly;
            var named = asm.GetType("Xamarin.Forms.NamedSize");
            if (named == null || !Enum.GetNames(named).Contains(s)) return null;
            var device = asm.GetType("Xamarin.Forms.Device");
            var get = device.GetMethod("GetNamedSize", new[] { named, typeof(Type) });
            return (double)get.Invoke(null, new[] { Enum.Parse(named, s), target?.GetType() ?? typeof(Element) });
        }

        static double[] Numbers(string s, params int[] counts)
        {
            var parts = s.Split(',', ' ').Where(p => p.Length > 0).Select(p => double.Parse(p, NumberStyles.Float, Inv)).ToArray();
            if (!counts.Contains(parts.Length)) throw new FormatException($"'{s}' needs {string.Join(" or ", counts)} numbers");
            return parts;
        }

        static object Construct(Type t, double[] args)
        {
            var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == args.Length && c.GetParameters().All(p => p.ParameterType == typeof(double)))
                ?? throw new FormatException($"{t.Name} has no constructor of {args.Length} numbers");
            return ctor.Invoke(args.Cast<object>().ToArray());
        }

        static object ParseColor(string s, Type t)
        {
            if (s.StartsWith("#"))
            {
                var hex = s.Substring(1);
                if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6) hex = "FF" + hex;
                if (hex.Length != 8) throw new FormatException($"'{s}' is not a colour");
                var argb = uint.Parse(hex, NumberStyles.HexNumber, Inv);
                return Construct(t, new[] { (argb >> 16 & 0xFF) / 255.0, (argb >> 8 & 0xFF) / 255.0, (argb & 0xFF) / 255.0, (argb >> 24) / 255.0 });
            }
            // Only "#" hex forms and static Color members are read here. Xamarin.Forms' colour
            // converter also accepts rgb(), rgba(), hsl() and hsla() strings.
            return StaticMember(t, s) ?? throw new FormatException($"'{s}' is not a colour");
        }

        static object ParseGridLength(string s, Type t)
        {
            if (string.Equals(s, "auto", StringComparison.OrdinalIgnoreCase)) return StaticMember(t, "Auto");
            var unit = t.Assembly.GetType("Xamarin.Forms.GridUnitType");
            bool star = s.EndsWith("*");
            var number = star ? (s.Length == 1 ? 1 : double.Parse(s.TrimEnd('*'), NumberStyles.Float, Inv)) : double.Parse(s, NumberStyles.Float, Inv);
            var ctor = t.GetConstructor(new[] { typeof(double), unit });
            return ctor.Invoke(new[] { number, Enum.Parse(unit, star ? "Star" : "Absolute") });
        }

        static object Definitions(string s, Type collectionType, string definitionType, string property)
        {
            var collection = (IList)Activator.CreateInstance(collectionType);
            var defType = collectionType.Assembly.GetType(definitionType);
            var gridLength = collectionType.Assembly.GetType("Xamarin.Forms.GridLength");
            foreach (var part in s.Split(','))
            {
                var def = Activator.CreateInstance(defType);
                defType.GetProperty(property).SetValue(def, ParseGridLength(part.Trim(), gridLength));
                collection.Add(def);
            }
            return collection;
        }

        static object ParseItemsLayout(string s, Type t)
        {
            var asm = t.Assembly;
            var parts = s.Split(',').Select(p => p.Trim()).ToArray();
            switch (parts[0])
            {
                case "VerticalList": return StaticMember(asm.GetType("Xamarin.Forms.LinearItemsLayout"), "Vertical");
                case "HorizontalList": return StaticMember(asm.GetType("Xamarin.Forms.LinearItemsLayout"), "Horizontal");
                case "VerticalGrid":
                case "HorizontalGrid":
                    var orientation = asm.GetType("Xamarin.Forms.ItemsLayoutOrientation");
                    var grid = asm.GetType("Xamarin.Forms.GridItemsLayout");
                    var layout = Activator.CreateInstance(grid, Enum.Parse(orientation, parts[0].Replace("Grid", "")));
                    if (parts.Length > 1) grid.GetProperty("Span").SetValue(layout, int.Parse(parts[1], Inv));
                    return layout;
            }
            throw new FormatException($"unknown items layout '{s}'");
        }
    }
}
