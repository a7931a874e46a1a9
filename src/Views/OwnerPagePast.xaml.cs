/*
 * Builds, in code rather than XAML, the list cell for a page of an owner's past events.
 * LoadDataTemplate creates a rounded Frame that holds a five-row, two-column Grid. The Grid has a
 * cached event picture, an icon shown according to a group-allowed flag, the event name, and four
 * icon-plus-label details. CreateEventDetail builds each of those details. Every control reads its
 * value through a binding path on the cell's BindingContext, so the bound item must expose
 * properties with those names.
 */
using FFImageLoading.Forms;
using Plugin.InAppBilling;
using System;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class OwnerPagePast : ContentPage
    {
        /// <summary>
        /// Shared by every detail icon that CreateEventDetail builds, so all four icons in a cell
        /// get the same tint.
        /// </summary>
        static readonly Color DetailIconColor = Color.FromHex("#FF416C");

        /// <summary>
        /// Each call builds a new ViewCell with its own Frame, Grid and controls, so no control
        /// instance is shared between cells.
        /// </summary>
        object LoadDataTemplate()
        {
            var frame = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 15,
                HasShadow = true,
                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(1),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                IsClippedToBounds = true
            };

            // In the Selected state the frame's WhiteSmoke background is replaced with
            // Transparent. The state group is attached to the frame, not to the ViewCell.
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(new VisualState { Name = "Normal" });
            commonStates.States.Add(selectedState);
            VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

            // The fixed rows add up to 40+70+20+20+20 = 170 units, inside a frame that requests
            // 200 with 1 unit of padding on each side.
            var grid = new Grid { StyleId = "OwnerEventLayout" };
            grid.RowDefinitions.Add(new RowDefinition { Height = 40 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 70 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.RowDefinitions.Add(new RowDefinition { Height = 20 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var eventPic = new CachedImage
            {
                StyleId = "EventPic",
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            // The source comes from EventPicSource on the bound item. FFImageLoading keeps the
            // image cached for 30 days and decodes it at the view's size instead of its full size.
            eventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            Grid.SetRow(eventPic, 0);
            Grid.SetColumn(eventPic, 0);
            // A span of two rows and two columns makes the picture fill the top 40+70 = 110 units
            // across the full width. The icon and the name added later sit on top of it.
            Grid.SetRowSpan(eventPic, 2);
            Grid.SetColumnSpan(eventPic, 2);
            grid.Children.Add(eventPic);

            object visibilityConverter;
            if (!Resources.TryGetValue("nullToVisibilityConverter", out visibilityConverter) && Application.Current != null)
                Application.Current.Resources.TryGetValue("nullToVisibilityConverter", out visibilityConverter);

            var groupAllowedImage = new Image
            {
                StyleId = "PrivateAllowGroupFriends",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 0),
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uf0c0",
                    Color = Color.White,
                    Size = 18
                }
            };
            // Visibility follows private_event_groupallowed through the converter. The icon sits
            // in the picture's top-left corner, inset 5 units.
            groupAllowedImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("private_event_groupallowed", converter: visibilityConverter as IValueConverter));
            Grid.SetRow(groupAllowedImage, 0);
            Grid.SetColumn(groupAllowedImage, 0);
            grid.Children.Add(groupAllowedImage);

            var nameLabel = new Label
            {
                StyleId = "EventLabelName",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "private_event_Name");
            // Row 2 spans both columns, so the bold name is centred under the picture.
            Grid.SetRow(nameLabel, 2);
            Grid.SetColumn(nameLabel, 0);
            Grid.SetRowSpan(nameLabel, 1);
            Grid.SetColumnSpan(nameLabel, 2);
            grid.Children.Add(nameLabel);

            // Add(view, column, row) places location at column 0 row 3, date at column 1 row 3,
            // type at column 0 row 4 and time at column 1 row 4. Left-hand details start 5 units
            // from the left edge, and right-hand details end 5 units from the right edge.
            grid.Children.Add(CreateEventDetail("FontAwesome5Solid", "\uf3c5", "EventLabelLocation", "private_event_CityState",
                LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 3);
            grid.Children.Add(CreateEventDetail("FontAwesome5Regular", "\uf073", "EventLabelDate", "private_event_Day",
                LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 3);
            grid.Children.Add(CreateEventDetail("FontAwesome5Regular", "\uf14e", "EventLabelType", "private_event_Type",
                LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 4);
            grid.Children.Add(CreateEventDetail("FontAwesome5Regular", "\uf017", "EventLabelTime", "private_event_Time",
                LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 4);

            frame.Content = grid;
            return new ViewCell { View = frame };
        }

        StackLayout CreateEventDetail(string fontFamily, string glyph, string labelName, string bindingPath,
            LayoutOptions horizontalOptions, Thickness margin)
        {
            // One named Small size is used for both the glyph and the label text, so the icon and
            // its text are the same size.
            double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var icon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = DetailIconColor,
                    Size = smallSize
                }
            };

            var label = new Label
            {
                StyleId = labelName,
                TextColor = Color.DarkSlateGray,
                FontSize = smallSize,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label.SetBinding(Label.TextProperty, bindingPath);

            // Placing the icon before the label in a horizontal stack puts the icon on the left.
            // horizontalOptions and margin decide which side of the grid cell the pair hugs.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin
            };
            layout.Children.Add(icon);
            layout.Children.Add(label);
            return layout;
        }
    }
}
