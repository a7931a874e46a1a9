/*
 * Builds, in code, the list cell for a public event: a ViewCell wrapping a rounded Frame around a
 * five-row, two-column Grid with a cached banner image, a price, a name and four icon-and-label
 * info rows. Every shown value comes from a binding path resolved later against the cell's
 * BindingContext, so the layout is built once and the data arrives afterwards. CreateEventInfoRow
 * builds each info row and hands its label back through an out parameter. RegisterTemplateName
 * then records every element under a name in a NameScope attached to the cell. FindStaticResource
 * supplies the converter used for the group icon.
 */
using FenleRen.ViewModels;
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// Shared tint for all font icons in the card, both the group icon and each info-row icon.
        /// </summary>
        private static readonly Color EventIconColor = Color.FromHex("#FF416C");

        // Builds the card shown for each public event in the list.
        private object LoadPublicEventTemplate()
        {
            var cell = new ViewCell();

            var frame = new Frame
            {
                BorderColor = Color.LightGray,
                CornerRadius = 15f,
                HasShadow = true,
                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(1),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                IsClippedToBounds = true
            };

            // Entering the Selected state swaps the WhiteSmoke background for Transparent; Normal
            // has no setters, so returning to it restores the WhiteSmoke set in the initializer.
            VisualStateManager.GetVisualStateGroups(frame).Add(new VisualStateGroup
            {
                Name = "CommonStates",
                States =
                {
                    new VisualState { Name = "Normal" },
                    new VisualState
                    {
                        Name = "Selected",
                        Setters =
                        {
                            new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                        }
                    }
                }
            });

            // Fixed row heights add up to 40+70+20+20+20 = 170 inside a frame that requests 200
            // with 1 of padding; the two star columns split the width evenly.
            var layout = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 70 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var eventPic = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            eventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            Grid.SetRow(eventPic, 0);
            Grid.SetColumn(eventPic, 0);
            // Spanning rows 0–1 and both columns gives the image the top 110 units; the group icon
            // and the price, added later into row 0, are drawn over it.
            Grid.SetRowSpan(eventPic, 2);
            Grid.SetColumnSpan(eventPic, 2);
            layout.Children.Add(eventPic);

            var allowGroupFriends = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 0),
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF0C0",
                    Color = EventIconColor,
                    Size = 18
                }
            };
            Grid.SetRow(allowGroupFriends, 0);
            Grid.SetColumn(allowGroupFriends, 0);
            // The "as" cast yields null when the key is found nowhere or is not an
            // IValueConverter, and the binding is then built with no converter.
            allowGroupFriends.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("groupAllowed", converter: FindStaticResource("nullToVisibilityConverter") as IValueConverter));
            layout.Children.Add(allowGroupFriends);

            var labelPrice = new Label
            {
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 5, 5, 0)
            };
            Grid.SetRow(labelPrice, 0);
            Grid.SetColumn(labelPrice, 1);
            // A span of 1 is the default, so these two calls leave the layout as it would be
            // without them.
            Grid.SetRowSpan(labelPrice, 1);
            Grid.SetColumnSpan(labelPrice, 1);
            labelPrice.SetBinding(Label.TextProperty, "PriceString");
            layout.Children.Add(labelPrice);

            var labelName = new Label
            {
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            // Row 2 with a span of two columns centres the bold name across the full card width,
            // under the image.
            Grid.SetRow(labelName, 2);
            Grid.SetColumn(labelName, 0);
            Grid.SetRowSpan(labelName, 1);
            Grid.SetColumnSpan(labelName, 2);
            labelName.SetBinding(Label.TextProperty, "name");
            layout.Children.Add(labelName);

            // Rows 3 and 4 each hold a pair of rows: the column-0 entry aligns Start with a left
            // margin of 5, the column-1 entry aligns End with a right margin of 5, so location
            // sits at (3,0) and date at (3,1). The out labels are kept only so they can be named
            // below.
            layout.Children.Add(CreateEventInfoRow("FontAwesome5Solid", "\uF3C5", "CityState", 3, 0,
                LayoutOptions.Start, new Thickness(5, 0, 0, 0), out var labelLocation));
            layout.Children.Add(CreateEventInfoRow("FontAwesome5Regular", "\uF073", "date", 3, 1,
                LayoutOptions.End, new Thickness(0, 0, 5, 0), out var labelDate));
            layout.Children.Add(CreateEventInfoRow("FontAwesome5Regular", "\uF14E", "type", 4, 0,
                LayoutOptions.Start, new Thickness(5, 0, 0, 0), out var labelType));
            layout.Children.Add(CreateEventInfoRow("FontAwesome5Regular", "\uF017", "time", 4, 1,
                LayoutOptions.End, new Thickness(0, 0, 5, 0), out var labelTime));

            frame.Content = layout;
            cell.View = frame;

            // Each cell gets its own NameScope, so the same ten names registered in every cell
            // built from this template stay separate per cell.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            RegisterTemplateName(nameScope, "ListViewPublicFrame", frame);
            RegisterTemplateName(nameScope, "PublicEventLayout", layout);
            RegisterTemplateName(nameScope, "PublicEventPic", eventPic);
            RegisterTemplateName(nameScope, "PublicAllowGroupFriends", allowGroupFriends);
            RegisterTemplateName(nameScope, "PublicLabelPrice", labelPrice);
            RegisterTemplateName(nameScope, "PublicLabelName", labelName);
            RegisterTemplateName(nameScope, "PublicLabelLocation", labelLocation);
            RegisterTemplateName(nameScope, "PublicLabelDate", labelDate);
            RegisterTemplateName(nameScope, "PublicLabelType", labelType);
            RegisterTemplateName(nameScope, "PublicLabelTime", labelTime);

            return cell;
        }

        /// <summary>
        /// Sets the grid row and column on the stack but does not add it to a grid; the caller must
        /// add the returned stack to the Grid for those positions to apply.
        /// </summary>
        private static StackLayout CreateEventInfoRow(string fontFamily, string glyph, string bindingPath,
            int row, int column, LayoutOptions horizontalOptions, Thickness margin, out Label label)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin
            };
            Grid.SetRow(stack, row);
            Grid.SetColumn(stack, column);

            var icon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = EventIconColor,
                    Size = Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource))
                }
            };
            stack.Children.Add(icon);

            // Assigned here because an out parameter must be set before the method returns; the
            // caller receives this same label.
            label = new Label
            {
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            stack.Children.Add(label);

            return stack;
        }

        /// <summary>
        /// Registers the element for lookup by name and copies that name into StyleId, but only
        /// when StyleId is still null, so an existing StyleId is kept.
        /// </summary>
        private static void RegisterTemplateName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            if (element.StyleId == null)
                element.StyleId = name;
        }

        /// <summary>
        /// Searches the page's own resources first, then the application's, so a page-level key
        /// shadows an application-level one; returns null when neither holds the key or no
        /// Application.Current exists.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
