// Stand-in for Xamarin.Forms (Color, Thickness, CornerRadius, GridLength, LayoutOptions, Point, Rectangle, Size, Keyboard,
// Easing, the enums, and the type converters for their XAML literals).
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum StackOrientation { Vertical, Horizontal }
    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    public enum TextAlignment { Start, Center, End }
    public enum Aspect { AspectFit, AspectFill, Fill }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    public enum GridUnitType { Absolute, Star, Auto }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum SelectionMode { None, Single, Multiple }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum SeparatorVisibility { Default, None }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ItemsLayoutOrientation { Vertical, Horizontal }
    public enum FlowDirection { MatchParent, LeftToRight, RightToLeft }
    public enum ListViewSelectionMode { None, Single }
    public enum EditorAutoSizeOption { Disabled, TextChanges }
    [Flags] public enum AbsoluteLayoutFlags { None = 0, XProportional = 1, YProportional = 2, WidthProportional = 4, HeightProportional = 8, PositionProportional = 3, SizeProportional = 12, All = 15 }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum ConstraintType { RelativeToParent, RelativeToView, Constant }
    public enum LayoutAlignment { Start, Center, End, Fill }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ItemSizingStrategy { MeasureAllItems, MeasureFirstItem }
    public enum ItemsUpdatingScrollMode { KeepItemsInView, KeepScrollOffset, KeepLastItemInView }
    public enum SnapPointsType { None, Mandatory, MandatorySingle }
    public enum SnapPointsAlignment { Start, Center, End }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum ScrollToMode { Element, Position }

    [TypeConverter(typeof(ColorTypeConverter))]
    public readonly struct Color : IEquatable<Color>
    {
        readonly bool isDefault;
        public double R { get; }
        public double G { get; }
        public double B { get; }
        public double A { get; }
        public bool IsDefault => isDefault;

        Color(bool def) { isDefault = def; R = G = B = A = -1; }
        public Color(double r, double g, double b, double a)
        {
            isDefault = false;
            R = Clamp(r); G = Clamp(g); B = Clamp(b); A = Clamp(a);
        }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public static Color Default => new Color(true);
        /// <summary>
        /// Here Accent starts at a fixed color and has a public setter. Xamarin.Forms only exposes
        /// a getter and changes the value through SetAccent.
        /// </summary>
        public static Color Accent { get; set; } = FromRgb(255, 65, 108);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0, 1);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromUint(uint argb) => FromRgba((int)((argb >> 16) & 0xff), (int)((argb >> 8) & 0xff), (int)(argb & 0xff), (int)(argb >> 24));

        public static Color FromHex(string hex)
        {
            if (string.IsNullOrWhiteSpace(hex)) return Default;
            var h = hex.Trim().TrimStart('#');
            int Hex(string s) => int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            switch (h.Length)
            {
                case 3: return FromRgb(Hex(new string(h[0], 2)), Hex(new string(h[1], 2)), Hex(new string(h[2], 2)));
                case 4: return FromRgba(Hex(new string(h[1], 2)), Hex(new string(h[2], 2)), Hex(new string(h[3], 2)), Hex(new string(h[0], 2)));
                case 6: return FromRgb(Hex(h.Substring(0, 2)), Hex(h.Substring(2, 2)), Hex(h.Substring(4, 2)));
                case 8: return FromRgba(Hex(h.Substring(2, 2)), Hex(h.Substring(4, 2)), Hex(h.Substring(6, 2)), Hex(h.Substring(0, 2)));
            }
            return Default;
        }

        public string ToHex()
        {
            if (isDefault) return "Default";
            int C(double v) => (int)Math.Round(v * 255);
            return $"#{C(A):X2}{C(R):X2}{C(G):X2}{C(B):X2}";
        }

        public double Luminosity { get { ToHsl(out _, out _, out var l); return l; } }
        public double Hue { get { ToHsl(out var h, out _, out _); return h; } }
        public double Saturation { get { ToHsl(out _, out var s, out _); return s; } }

        void ToHsl(out double h, out double s, out double l)
        {
            double max = Math.Max(R, Math.Max(G, B)), min = Math.Min(R, Math.Min(G, B));
            l = (max + min) / 2; h = s = 0;
            if (max == min) return;
            double d = max - min;
            s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
            if (max == R) h = (G - B) / d + (G < B ? 6 : 0);
            else if (max == G) h = (B - R) / d + 2;
            else h = (R - G) / d + 4;
            h /= 6;
        }

        public static Color FromHsla(double h, double s, double l, double a = 1)
        {
            if (s == 0) return new Color(l, l, l, a);
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            double F(double t)
            {
                if (t < 0) t += 1; if (t > 1) t -= 1;
                if (t < 1.0 / 6) return p + (q - p) * 6 * t;
                if (t < 0.5) return q;
                if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
                return p;
            }
            return new Color(F(h + 1.0 / 3), F(h), F(h - 1.0 / 3), a);
        }

        public Color WithLuminosity(double l) => FromHsla(Hue, Saturation, l, A);
        public Color WithSaturation(double s) => FromHsla(Hue, s, Luminosity, A);
        public Color WithHue(double h) => FromHsla(h, Saturation, Luminosity, A);
        public Color AddLuminosity(double delta) => FromHsla(Hue, Saturation, Luminosity + delta, A);
        public Color MultiplyAlpha(double alpha) => new Color(R, G, B, A * alpha);

        public bool Equals(Color other) => isDefault == other.isDefault && (isDefault || (R == other.R && G == other.G && B == other.B && A == other.A));
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(isDefault, R, G, B, A);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        /// <summary>
        /// This gives "#AARRGGBB" or "Default", and SolidColorBrush and GradientBrush reuse it for
        /// their own text. Xamarin.Forms' Color.ToString instead gives a bracketed list of A, R, G,
        /// B, Hue, Saturation and Luminosity.
        /// </summary>
        public override string ToString() => isDefault ? "Default" : ToHex();

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color WhiteSmoke = FromRgb(245, 245, 245);
        public static readonly Color Gray = FromRgb(128, 128, 128);
        public static readonly Color DarkGray = FromRgb(169, 169, 169);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
        public static readonly Color DimGray = FromRgb(105, 105, 105);
        public static readonly Color Silver = FromRgb(192, 192, 192);
        public static readonly Color Gainsboro = FromRgb(220, 220, 220);
        public static readonly Color DarkSlateGray = FromRgb(47, 79, 79);
        public static readonly Color LightSlateGray = FromRgb(119, 136, 153);
        public static readonly Color SlateGray = FromRgb(112, 128, 144);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color DarkRed = FromRgb(139, 0, 0);
        public static readonly Color OrangeRed = FromRgb(255, 69, 0);
        public static readonly Color Orange = FromRgb(255, 165, 0);
        public static readonly Color LightCoral = FromRgb(240, 128, 128);
        public static readonly Color Coral = FromRgb(255, 127, 80);
        public static readonly Color Tomato = FromRgb(255, 99, 71);
        public static readonly Color Pink = FromRgb(255, 192, 203);
        public static readonly Color HotPink = FromRgb(255, 105, 180);
        public static readonly Color Yellow = FromRgb(255, 255, 0);
        public static readonly Color Gold = FromRgb(255, 215, 0);
        public static readonly Color Green = FromRgb(0, 128, 0);
        public static readonly Color LightGreen = FromRgb(144, 238, 144);
        public static readonly Color LimeGreen = FromRgb(50, 205, 50);
        public static readonly Color DarkGreen = FromRgb(0, 100, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color LightBlue = FromRgb(173, 216, 230);
        public static readonly Color DarkBlue = FromRgb(0, 0, 139);
        public static readonly Color Navy = FromRgb(0, 0, 128);
        public static readonly Color SkyBlue = FromRgb(135, 206, 235);
        public static readonly Color DodgerBlue = FromRgb(30, 144, 255);
        public static readonly Color CornflowerBlue = FromRgb(100, 149, 237);
        public static readonly Color SteelBlue = FromRgb(70, 130, 180);
        public static readonly Color Purple = FromRgb(128, 0, 128);
        public static readonly Color Violet = FromRgb(238, 130, 238);
        public static readonly Color Brown = FromRgb(165, 42, 42);
        public static readonly Color Beige = FromRgb(245, 245, 220);
        public static readonly Color Ivory = FromRgb(255, 255, 240);
        public static readonly Color Teal = FromRgb(0, 128, 128);
        public static readonly Color Aqua = FromRgb(0, 255, 255);
        public static readonly Color Cyan = FromRgb(0, 255, 255);
        public static readonly Color Magenta = FromRgb(255, 0, 255);
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public readonly struct Thickness : IEquatable<Thickness>
    {
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public double HorizontalThickness => Left + Right;
        public double VerticalThickness => Top + Bottom;
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public static implicit operator Thickness(Size size) => new Thickness(size.Width, size.Height);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public static bool operator ==(Thickness a, Thickness b) => a.Equals(b);
        public static bool operator !=(Thickness a, Thickness b) => !a.Equals(b);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    [TypeConverter(typeof(CornerRadiusTypeConverter))]
    public readonly struct CornerRadius : IEquatable<CornerRadius>
    {
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
        public bool Equals(CornerRadius o) => TopLeft == o.TopLeft && TopRight == o.TopRight && BottomLeft == o.BottomLeft && BottomRight == o.BottomRight;
        public override bool Equals(object obj) => obj is CornerRadius c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(TopLeft, TopRight, BottomLeft, BottomRight);
        public override string ToString() => $"{TopLeft},{TopRight},{BottomLeft},{BottomRight}";
    }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public readonly struct GridLength : IEquatable<GridLength>
    {
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public bool IsAuto => GridUnitType == GridUnitType.Auto;
        public bool IsStar => GridUnitType == GridUnitType.Star;
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value; GridUnitType = type;
        }
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => IsAuto ? "Auto" : IsStar ? (Value == 1 ? "*" : Value.ToString(CultureInfo.InvariantCulture) + "*") : Value.ToString(CultureInfo.InvariantCulture);
    }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public struct LayoutOptions : IEquatable<LayoutOptions>
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
        public bool Equals(LayoutOptions o) => Alignment == o.Alignment && Expands == o.Expands;
        public override bool Equals(object obj) => obj is LayoutOptions l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(Alignment, Expands);
        public override string ToString() => Alignment + (Expands ? "AndExpand" : "");
    }

    [TypeConverter(typeof(PointTypeConverter))]
    public struct Point : IEquatable<Point>
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static Point Zero => new Point();
        public bool Equals(Point o) => X == o.X && Y == o.Y;
        public override bool Equals(object obj) => obj is Point p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => $"{X},{Y}";
    }

    public struct Size : IEquatable<Size>
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static readonly Size Zero = new Size();
        public bool Equals(Size o) => Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Size s && Equals(s);
        public override int GetHashCode() => HashCode.Combine(Width, Height);
    }

    [TypeConverter(typeof(RectangleTypeConverter))]
    public struct Rectangle : IEquatable<Rectangle>
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rectangle(Point loc, Size sz) : this(loc.X, loc.Y, sz.Width, sz.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Rectangle Zero => new Rectangle();
        public bool Equals(Rectangle o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
        public override bool Equals(object obj) => obj is Rectangle r && Equals(r);
        public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
        public override string ToString() => $"{X},{Y},{Width},{Height}";
    }

    [TypeConverter(typeof(KeyboardTypeConverter))]
    public class Keyboard
    {
        readonly string name;
        Keyboard(string name) { this.name = name; }
        public static Keyboard Default { get; } = new Keyboard("Default");
        public static Keyboard Plain { get; } = new Keyboard("Plain");
        public static Keyboard Chat { get; } = new Keyboard("Chat");
        public static Keyboard Email { get; } = new Keyboard("Email");
        public static Keyboard Numeric { get; } = new Keyboard("Numeric");
        public static Keyboard Telephone { get; } = new Keyboard("Telephone");
        public static Keyboard Text { get; } = new Keyboard("Text");
        public static Keyboard Url { get; } = new Keyboard("Url");
        public override string ToString() => name;
    }

    [TypeConverter(typeof(EasingTypeConverter))]
    public class Easing
    {
        readonly Func<double, double> f;
        public Easing(Func<double, double> easingFunc) { f = easingFunc ?? throw new ArgumentNullException(nameof(easingFunc)); }
        public double Ease(double v) => f(v);
        public static implicit operator Easing(Func<double, double> func) => new Easing(func);
        public static readonly Easing Linear = new Easing(x => x);
        public static readonly Easing SinOut = new Easing(x => Math.Sin(x * Math.PI * 0.5));
        public static readonly Easing SinIn = new Easing(x => 1.0 - Math.Cos(x * Math.PI * 0.5));
        public static readonly Easing SinInOut = new Easing(x => -Math.Cos(Math.PI * x) / 2.0 + 0.5);
        public static readonly Easing CubicIn = new Easing(x => x * x * x);
        public static readonly Easing CubicOut = new Easing(x => Math.Pow(x - 1.0, 3.0) + 1.0);
        public static readonly Easing CubicInOut = new Easing(x => x < 0.5 ? Math.Pow(x * 2.0, 3.0) / 2.0 : (Math.Pow((x - 1) * 2.0, 3.0) + 2.0) / 2.0);
        public static readonly Easing BounceOut = new Easing(x => x < 1 / 2.75 ? 7.5625 * x * x : x < 2 / 2.75 ? 7.5625 * (x -= 1.5 / 2.75) * x + .75 : x < 2.5 / 2.75 ? 7.5625 * (x -= 2.25 / 2.75) * x + .9375 : 7.5625 * (x -= 2.625 / 2.75) * x + .984375);
        public static readonly Easing BounceIn = new Easing(x => 1.0 - BounceOut.Ease(1 - x));
        public static readonly Easing SpringIn = new Easing(x => x * x * ((1.70158 + 1) * x - 1.70158));
        public static readonly Easing SpringOut = new Easing(x => (x - 1) * (x - 1) * ((1.70158 + 1) * (x - 1) + 1.70158) + 1);
    }

    // Type converters for XAML literals (also used by bindings when a string meets a typed property).
    public abstract class StringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) => ConvertFromString((string)value);
        protected abstract object ConvertFromString(string value);
        internal static double[] Numbers(string value) =>
            value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();
        internal static object StaticMember(Type type, string name)
        {
            var f = type.GetField(name.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (f != null && f.FieldType == type) return f.GetValue(null);
            var p = type.GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (p != null && type.IsAssignableFrom(p.PropertyType)) return p.GetValue(null);
            return null;
        }
        /// <summary>
        /// The stub's converters throw FormatException with this message. Xamarin.Forms' own
        /// converters throw InvalidOperationException with the same wording.
        /// </summary>
        protected static Exception Bad(string value, Type type) => new FormatException($"Cannot convert \"{value}\" into {type.Name}");
    }

    public class ColorTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("#")) return Color.FromHex(v);
            if (v.StartsWith("Color.")) v = v.Substring(6);
            if (v.Equals("Default", StringComparison.OrdinalIgnoreCase)) return Color.Default;
            // Only hex, "Default", rgb/rgba and static member names are recognised, so an
            // "hsl(...)" or "hsla(...)" literal ends in the FormatException below, while
            // Xamarin.Forms parses both. With four numbers the fourth is alpha in 0..1. For
            // example, "rgba(255,0,0,0.5)" gives n = [255,0,0,0.5] and FromRgba(1,0,0,0.5), which
            // is half-transparent red.
            if (v.StartsWith("rgb", StringComparison.OrdinalIgnoreCase))
            {
                var n = Numbers(v.Substring(v.IndexOf('(') + 1).TrimEnd(')'));
                return n.Length == 3 ? Color.FromRgb((int)n[0], (int)n[1], (int)n[2]) : Color.FromRgba(n[0] / 255, n[1] / 255, n[2] / 255, n[3]);
            }
            return StaticMember(typeof(Color), v) ?? throw Bad(value, typeof(Color));
        }
    }

    public class ThicknessTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var n = Numbers(value);
            switch (n.Length)
            {
                case 1: return new Thickness(n[0]);
                case 2: return new Thickness(n[0], n[1]);
                case 4: return new Thickness(n[0], n[1], n[2], n[3]);
            }
            throw Bad(value, typeof(Thickness));
        }
    }

    public class CornerRadiusTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var n = Numbers(value);
            if (n.Length == 1) return new CornerRadius(n[0]);
            if (n.Length == 4) return new CornerRadius(n[0], n[1], n[2], n[3]);
            throw Bad(value, typeof(CornerRadius));
        }
    }

    public class GridLengthTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value) => Parse(value);
        internal static GridLength Parse(string value)
        {
            var v = value.Trim();
            if (v.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (v == "*") return GridLength.Star;
            if (v.EndsWith("*")) return new GridLength(double.Parse(v.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(v, CultureInfo.InvariantCulture));
        }
    }

    public class LayoutOptionsConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("LayoutOptions.")) v = v.Substring(14);
            return StaticMember(typeof(LayoutOptions), v) ?? throw Bad(value, typeof(LayoutOptions));
        }
    }

    public class PointTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var n = Numbers(value);
            if (n.Length == 2) return new Point(n[0], n[1]);
            throw Bad(value, typeof(Point));
        }
    }

    public class RectangleTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var n = Numbers(value);
            if (n.Length == 4) return new Rectangle(n[0], n[1], n[2], n[3]);
            // Two numbers give a rectangle whose width and height are -1. Xamarin.Forms'
            // RectangleTypeConverter accepts only four numbers and leaves two-value bounds to
            // AbsoluteLayout's bounds converter.
            if (n.Length == 2) return new Rectangle(n[0], n[1], -1, -1);
            throw Bad(value, typeof(Rectangle));
        }
    }

    public class KeyboardTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("Keyboard.")) v = v.Substring(9);
            return StaticMember(typeof(Keyboard), v) ?? throw Bad(value, typeof(Keyboard));
        }
    }

    public class EasingTypeConverter : StringTypeConverter
    {
        protected override object ConvertFromString(string value)
        {
            var v = value.Trim();
            if (v.StartsWith("Easing.")) v = v.Substring(7);
            return StaticMember(typeof(Easing), v) ?? throw Bad(value, typeof(Easing));
        }
    }

    public class FontSizeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var v = ((string)value).Trim();
            if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
            if (v.StartsWith("NamedSize.")) v = v.Substring(10);
            // Named sizes are always resolved as if for a Label. Xamarin.Forms resolves a XAML
            // value against the type of the target element when the parser supplies it.
            if (Enum.TryParse<NamedSize>(v, true, out var ns)) return Device.GetNamedSize(ns, typeof(Label));
            throw new FormatException($"Cannot convert \"{value}\" into a font size");
        }
    }
}
