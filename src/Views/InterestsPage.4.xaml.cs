/*
 * Builds, in code rather than XAML, a list-cell template that shows an event as a rounded card.
 * The card's grid holds a picture across the top two rows, a bold name in the middle row, and four
 * icon-and-text rows beneath it. CreateInfoRow builds each of those four rows: it makes a
 * horizontal stack, gives it its grid cell, and binds its label to one property of the bound item.
 * The page also handles the hardware back button itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FenleRen.ViewModels;
using FenleRen.Models;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestsPage : ContentPage
    {
        /// <summary>
        /// Returning true marks the back press as handled, so Xamarin.Forms does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public void ListView_Refreshing(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Every info-row icon in every cell uses this one colour.
        /// </summary>
        private static readonly Color IconColor = Color.FromRgb(255, 65, 108);

        /// <summary>
        /// The factory lambda runs each time the template's content is created, so each cell gets
        /// its own Frame, Grid and child views instead of sharing one set of instances.
        /// </summary>
        private static DataTemplate CreatePrivateEventTemplate()
        {
            return new DataTemplate(() =>
            {
                // The height is fixed at 200. A 1-unit padding plus IsClippedToBounds keep the
                // picture inside the frame's bounds.
                var frame = new Frame
                {
                    BorderColor = Color.LightGray,
                    CornerRadius = 15f,
                    HasShadow = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 200d,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(1d),
                    IsClippedToBounds = true
                };

                // In the Selected state the frame's background becomes Transparent. Normal has no
                // setters, so when the frame leaves Selected the WhiteSmoke set directly on it
                // comes back.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

                // The five absolute rows add up to 40+70+20+20+20 = 170. That fits inside the 198
                // left by the 200 height less 1 unit of padding on each side. The two star columns
                // split the width equally.
                var privateEventLayout = new Grid();
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The picture spans rows 0–1 (110 units) and both columns. It is decoded at view
                // size and cached for 30 days.
                var privateEventPic = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false
                };
                privateEventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
                Grid.SetRow(privateEventPic, 0);
                Grid.SetColumn(privateEventPic, 0);
                Grid.SetRowSpan(privateEventPic, 2);
                Grid.SetColumnSpan(privateEventPic, 2);
                privateEventLayout.Children.Add(privateEventPic);

                var privateLabelName = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                privateLabelName.SetBinding(Label.TextProperty, "EventName");
                // The name sits in row 2, across both columns, so it is centred under the picture.
                Grid.SetRow(privateLabelName, 2);
                Grid.SetColumn(privateLabelName, 0);
                Grid.SetRowSpan(privateLabelName, 1);
                Grid.SetColumnSpan(privateLabelName, 2);
                privateEventLayout.Children.Add(privateLabelName);

                // Column-0 entries align to the start with a 5-unit left margin, and column-1
                // entries align to the end with a 5-unit right margin. Each of rows 3 and 4
                // therefore shows one value on each edge of the card.
                privateEventLayout.Children.Add(CreateInfoRow("FontAwesome5Solid", "\uF3C5", "CityState", LayoutOptions.Start, 3, 0, new Thickness(5d, 0d, 0d, 0d)));
                privateEventLayout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF073", "EventDate", LayoutOptions.End, 3, 1, new Thickness(0d, 0d, 5d, 0d)));
                privateEventLayout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF14E", "EventType", LayoutOptions.Start, 4, 0, new Thickness(5d, 0d, 0d, 0d)));
                privateEventLayout.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF017", "EventTime", LayoutOptions.End, 4, 1, new Thickness(0d, 0d, 5d, 0d)));

                frame.Content = privateEventLayout;
                return new ViewCell { View = frame };
            });
        }

        /// <summary>
        /// The stack's Grid.Row and Grid.Column are set here, so the caller only has to add the
        /// returned stack to the grid's Children.
        /// </summary>
        private static StackLayout CreateInfoRow(string fontFamily, string glyph, string bindingPath, LayoutOptions horizontalOptions, int row, int column, Thickness margin)
        {
            var row_layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin
            };
            Grid.SetRow(row_layout, row);
            Grid.SetColumn(row_layout, column);

            // The icon is drawn from a glyph in the given font family. It uses the Small named
            // size so it matches the label's font size.
            var icon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = IconColor,
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                }
            };
            row_layout.Children.Add(icon);

            var label = new Label
            {
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The path is resolved against the item bound to the cell, which the label inherits
            // through the ViewCell.
            label.SetBinding(Label.TextProperty, bindingPath);
            row_layout.Children.Add(label);

            return row_layout;
        }
    }
}
