// Stand-in for RatingBarControl (RatingBar): a star rating view holding its settings and the selected value
// (bindable, two-way by default); nothing is drawn.
using Xamarin.Forms;

namespace RatingBarControl.EventArguments
{
    internal static class NamespacePlaceholder { }
}

namespace RatingBarControl
{
    public class RatingBar : View
    {
        public static readonly BindableProperty SelectedStarValueProperty =
            BindableProperty.Create(nameof(SelectedStarValue), typeof(int), typeof(RatingBar), 0, BindingMode.TwoWay);

        public int SelectedStarValue
        {
            get => (int)GetValue(SelectedStarValueProperty);
            set => SetValue(SelectedStarValueProperty, value);
        }

        public double Spacing { get; set; }
        public double StarHeightRequest { get; set; }
        public double StarWidthRequest { get; set; }
        public string EmptyStarImage { get; set; }
        public string FillStarImage { get; set; }
    }
}
