/*
 * Builds the list cell for a private event in code: a rounded frame holding a five-row, two-column
 * grid whose picture, labels and icons are bound by property path to the item's data.
 * LoadDataTemplate assembles the cell. FindConverter looks up the converter for the group icon,
 * first in the page's resources and then in the application's. The static helpers make icon
 * sources and icon-plus-label lines. The root field links back to the owning ItemsPage and is read
 * only for that resource lookup.
 */
using System;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        class PrivateEventsTemplate
        {
            /// <summary>
            /// Owning page. It may be null, in which case FindConverter skips the page and searches
            /// only the application resources.
            /// </summary>
            internal ItemsPage root;

            /// <summary>
            /// Each call builds a fresh frame, grid and set of controls wrapped in a new ViewCell,
            /// so no view instance is shared between cells.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // One accent colour is shared by the four info-line icons in rows 3 and 4.
                var accentColor = Color.FromHex("#FF416C");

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

                // Only the Selected state has a setter, so a selected cell turns the frame
                // background transparent. The Normal state has no setters, which lets the frame's
                // own WhiteSmoke background come back when selection ends.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

                // The row heights 40 + 70 + 20 + 20 + 20 add up to 170, which fits inside the
                // frame's 200 height request. The two star columns split the width equally.
                var privateEventLayout = new Grid();
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var privateEventPic = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false
                };
                privateEventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
                // Grid.Children.Add(view, left, right, top, bottom) takes exclusive end indexes,
                // so the picture covers both columns of rows 0 and 1, 110 units in all. Because it
                // is added first, the group icon and price added later in row 0 draw on top of it,
                // in white.
                privateEventLayout.Children.Add(privateEventPic, 0, 2, 0, 2);

                var privateAllowGroupFriends = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = CreateIcon("FontAwesome5Solid", "\uF0C0", Color.White, 18)
                };
                // Visibility comes from groupAllowed through the looked-up converter. If no
                // converter is found, the binding gets a null converter and applies the raw value.
                privateAllowGroupFriends.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("groupAllowed", converter: FindConverter("nullToVisibilityConverter")));
                privateEventLayout.Children.Add(privateAllowGroupFriends, 0, 0);

                var privateLabelPrice = new Label
                {
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 5, 5, 0)
                };
                privateLabelPrice.SetBinding(Label.TextProperty, "PriceString");
                // The price sits in the right column of row 0 and is aligned to End, so it pairs
                // with the group icon in the left corner.
                privateEventLayout.Children.Add(privateLabelPrice, 1, 0);

                var privateLabelName = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                privateLabelName.SetBinding(Label.TextProperty, "name");
                // The name spans both columns in row 2, directly below the picture, and is
                // bottom-aligned within that 20-unit row.
                privateEventLayout.Children.Add(privateLabelName, 0, 2, 2, 3);

                // Rows 3 and 4 each hold two info lines. The left column's line is aligned to
                // Start with a left margin, and the right column's line is aligned to End with a
                // right margin, so the pairs sit at opposite edges.
                var privateLabelLocation = CreateInfoLabel("CityState");
                privateEventLayout.Children.Add(CreateInfoLine("FontAwesome5Solid", "\uF3C5", accentColor, privateLabelLocation,
                    LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 3);

                var privateLabelDate = CreateInfoLabel("date");
                privateEventLayout.Children.Add(CreateInfoLine("FontAwesome5Regular", "\uF073", accentColor, privateLabelDate,
                    LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 3);

                var privateLabelType = CreateInfoLabel("type");
                privateEventLayout.Children.Add(CreateInfoLine("FontAwesome5Regular", "\uF14E", accentColor, privateLabelType,
                    LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 4);

                var privateLabelTime = CreateInfoLabel("time");
                privateEventLayout.Children.Add(CreateInfoLine("FontAwesome5Regular", "\uF017", accentColor, privateLabelTime,
                    LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 4);

                frame.Content = privateEventLayout;

                return new ViewCell { View = frame };
            }

            /// <summary>
            /// Searches the page's resources first, then the application's. TryGetValue resets
            /// converter to null on a miss, so a key found in neither place, or a value that is not
            /// an IValueConverter, yields null.
            /// </summary>
            private IValueConverter FindConverter(string key)
            {
                object converter = null;
                if (root == null || !root.Resources.TryGetValue(key, out converter))
                    Application.Current?.Resources.TryGetValue(key, out converter);
                return converter as IValueConverter;
            }

            private static FontImageSource CreateIcon(string fontFamily, string glyph, Color color, double size)
            {
                return new FontImageSource
                {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = color,
                    Size = size
                };
            }

            private static Label CreateInfoLabel(string path)
            {
                var infoLabel = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                infoLabel.SetBinding(Label.TextProperty, path);
                return infoLabel;
            }

            /// <summary>
            /// Builds a horizontal line of an icon followed by the given label. The icon's size
            /// uses the Small label font size, so the glyph matches the text beside it.
            /// </summary>
            private static StackLayout CreateInfoLine(string fontFamily, string glyph, Color iconColor, Label infoLabel,
                LayoutOptions horizontalOptions, Thickness margin)
            {
                var line = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = horizontalOptions,
                    Margin = margin
                };
                line.Children.Add(new Image
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = CreateIcon(fontFamily, glyph, iconColor, Device.GetNamedSize(NamedSize.Small, typeof(Label)))
                });
                line.Children.Add(infoLabel);
                return line;
            }
        }
    }
}
