/*
 * Builds, in code, the cell template for a list of public events: a rounded, shadowed frame
 * holding a five-row, two-column grid. A cached picture fills the top two rows, a bold name sits
 * in the third, and four icon-and-text detail rows made by CreateDetailRow fill the last two.
 * Every image and label binds by property path to the cell's binding context, so each item must
 * expose EventPicSource, EventName, CityState, EventDate, EventType and EventTime. A Selected
 * visual state on the frame sets its background to transparent.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestsPage : ContentPage
    {

        private static ViewCell CreatePublicEventCell()
        {
            var layout = new Grid { StyleId = "PublicEventLayout" };
            // Row heights add up to 170 (40 + 70 + 20 + 20 + 20), which fits inside the frame's
            // 200 height request less its 1-unit padding.
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            // Two equal star columns split the width in half so a left-aligned and a right-aligned
            // detail row can share one grid row.
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // Downloaded pictures are cached for 30 days, and DownsampleToViewSize decodes them at
            // the view's size rather than full resolution.
            var picture = new CachedImage
            {
                StyleId = "PublicEventPic",
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            picture.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            Grid.SetRow(picture, 0);
            Grid.SetColumn(picture, 0);
            // Spanning rows 0 and 1 gives the picture 110 units of height across both columns;
            // AspectFill crops it to fill that area.
            Grid.SetRowSpan(picture, 2);
            Grid.SetColumnSpan(picture, 2);
            layout.Children.Add(picture);

            var nameLabel = new Label
            {
                StyleId = "PublicLabelName",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "EventName");
            Grid.SetRow(nameLabel, 2);
            Grid.SetColumn(nameLabel, 0);
            Grid.SetColumnSpan(nameLabel, 2);
            layout.Children.Add(nameLabel);

            // The Add(view, column, row) overload places location and type in column 0 and date
            // and time in column 1, on rows 3 and 4; left items get a 5-unit left margin and right
            // items a 5-unit right margin.
            layout.Children.Add(
                CreateDetailRow("FontAwesome5Solid", "\uF3C5", "PublicLabelLocation", "CityState",
                    LayoutOptions.Start, new Thickness(5, 0, 0, 0)),
                0, 3);
            layout.Children.Add(
                CreateDetailRow("FontAwesome5Regular", "\uF073", "PublicLabelDate", "EventDate",
                    LayoutOptions.End, new Thickness(0, 0, 5, 0)),
                1, 3);
            layout.Children.Add(
                CreateDetailRow("FontAwesome5Regular", "\uF14E", "PublicLabelType", "EventType",
                    LayoutOptions.Start, new Thickness(5, 0, 0, 0)),
                0, 4);
            layout.Children.Add(
                CreateDetailRow("FontAwesome5Regular", "\uF017", "PublicLabelTime", "EventTime",
                    LayoutOptions.End, new Thickness(0, 0, 5, 0)),
                1, 4);

            var frame = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 15,
                HasShadow = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(1),
                IsClippedToBounds = true,
                Content = layout
            };

            // Normal has no setters, so leaving Selected lets the visual state manager return the
            // frame to its own WhiteSmoke background.
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = Color.Transparent
            });
            commonStates.States.Add(selectedState);
            VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

            // Each call builds a new view tree, so every cell the list creates gets its own
            // controls.
            return new ViewCell { View = frame };
        }

        /// <summary>
        /// Returns a horizontal stack of a font glyph icon and a small bound label; the caller's
        /// horizontalOptions and margin decide whether the pair hugs the left or right side of its
        /// grid cell.
        /// </summary>
        private static StackLayout CreateDetailRow(string fontFamily, string glyph, string labelName,
            string bindingPath, LayoutOptions horizontalOptions, Thickness margin)
        {
            var icon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = IconColor,
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource))
                }
            };

            var label = new Label
            {
                StyleId = labelName,
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The path is resolved against the binding context the cell passes down through the
            // frame and grid.
            label.SetBinding(Label.TextProperty, bindingPath);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin,
                Children = { icon, label }
            };
        }
    }
}
