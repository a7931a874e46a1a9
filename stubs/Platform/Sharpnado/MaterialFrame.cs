// Stand-in for Sharpnado.MaterialFrame (MaterialFrame): a Frame with the acrylic/elevation settings as bindable
// properties; nothing is drawn.
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    /// <summary>
    /// Only these three bindable properties are declared; the library's MaterialFrame also has
    /// theme and blur settings such as MaterialTheme, which this stub lacks.
    /// </summary>
    public class MaterialFrame : Frame
    {
        public static readonly BindableProperty AcrylicGlowColorProperty =
            BindableProperty.Create(nameof(AcrylicGlowColor), typeof(Color), typeof(MaterialFrame), Color.White);

        public static readonly BindableProperty LightThemeBackgroundColorProperty =
            BindableProperty.Create(nameof(LightThemeBackgroundColor), typeof(Color), typeof(MaterialFrame), Color.White);

        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create(nameof(Elevation), typeof(int), typeof(MaterialFrame), 2);

        public Color AcrylicGlowColor
        {
            get => (Color)GetValue(AcrylicGlowColorProperty);
            set => SetValue(AcrylicGlowColorProperty, value);
        }

        public Color LightThemeBackgroundColor
        {
            get => (Color)GetValue(LightThemeBackgroundColorProperty);
            set => SetValue(LightThemeBackgroundColorProperty, value);
        }

        public int Elevation
        {
            get => (int)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }
    }
}
