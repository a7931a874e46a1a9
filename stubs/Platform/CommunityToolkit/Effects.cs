// Stand-in for Xamarin.CommunityToolkit (effects): the attached properties the app sets (corner radius, icon tint,
// shadow colour) are stored on the element; nothing is drawn. The other namespaces built files import hold nothing used.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Core { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.UI { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.UI.Views { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.UI.Views.Options { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Extensions { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Behaviors { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Behaviors.Internals { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Converters { internal static class NamespacePlaceholder { } }
namespace Xamarin.CommunityToolkit.Helpers { internal static class NamespacePlaceholder { } }

namespace Xamarin.CommunityToolkit.Effects
{
    public static class CornerRadiusEffect
    {
        /// <summary>
        /// Setting this value adds nothing to the view's Effects, unlike the toolkit, where setting
        /// the corner radius attaches the effect to the view.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusProperty, value);
    }

    public static class IconTintColorEffect
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), default(Color));

        public static Color GetTintColor(BindableObject view) => (Color)view.GetValue(TintColorProperty);
        public static void SetTintColor(BindableObject view, Color value) => view.SetValue(TintColorProperty, value);
    }

    /// <summary>
    /// Only Color is kept here; the toolkit's ShadowEffect also has radius, opacity and offset
    /// properties.
    /// </summary>
    public static class ShadowEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), default(Color));

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }
}
