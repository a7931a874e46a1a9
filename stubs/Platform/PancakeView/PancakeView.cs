// Stand-in for Xamarin.Forms.PancakeView: a ContentView with corner radius, gradient stops, border and drop shadow
// kept as settings; nothing is drawn.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty BackgroundGradientStopsProperty =
            BindableProperty.Create(nameof(BackgroundGradientStops), typeof(GradientStopCollection), typeof(PancakeView), null,
                defaultValueCreator: b => new GradientStopCollection());

        public static readonly BindableProperty BorderProperty =
            BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null);

        public static readonly BindableProperty ShadowProperty =
            BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), null);

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public GradientStopCollection BackgroundGradientStops
        {
            get => (GradientStopCollection)GetValue(BackgroundGradientStopsProperty);
            set => SetValue(BackgroundGradientStopsProperty, value);
        }

        public Border Border
        {
            get => (Border)GetValue(BorderProperty);
            set => SetValue(BorderProperty, value);
        }

        public DropShadow Shadow
        {
            get => (DropShadow)GetValue(ShadowProperty);
            set => SetValue(ShadowProperty, value);
        }

        // The gradient stops take the view's binding context, so their Color and Offset can be bound.
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var stop in BackgroundGradientStops)
                SetInheritedBindingContext(stop, BindingContext);
        }
    }

    /// <summary>
    /// Border and DropShadow are plain classes here, so their values can't be bound and don't take
    /// the view's binding context; PancakeView's own are bindable objects.
    /// </summary>
    public class Border
    {
        public Color Color { get; set; } = Color.Default;
        public int Thickness { get; set; }
    }

    public class DropShadow
    {
        public Color Color { get; set; } = Color.Black;
        public Point Offset { get; set; }
        public float BlurRadius { get; set; } = 10f;
        public float Opacity { get; set; } = 0.4f;
    }

    public class GradientStop : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), default(Color));

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(float), typeof(GradientStop), 0f);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public float Offset
        {
            get => (float)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop> { }
}
