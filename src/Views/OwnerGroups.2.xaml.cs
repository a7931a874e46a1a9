/*
 * Builds in code the item template for a list of an owner's events, each item a rounded card
 * around a five-row, two-column grid. The picture fills the top two rows, a group-size badge sits
 * over its top-left corner, the event name takes the middle row, and the last two rows hold
 * icon-and-label pairs for location, date, type and time. Every value comes from a binding path on
 * the item, and all icons are font glyphs tinted with one shared color. Styles and converters are
 * looked up in the page's resources first, then in the application's.
 */
using FFImageLoading.Forms;
using FenleRen.ViewModels;
using Sharpnado.MaterialFrame;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views {
    public partial class OwnerGroups : ContentPage {
        /// <summary>
        /// Tint used for every font icon made by CreateIcon.
        /// </summary>
        private static readonly Color IconColor = Color.FromRgb(255, 65, 108);

        /// <summary>
        /// Each read creates a new DataTemplate; the list calls CreateOwnerEventCell once for each
        /// cell it builds.
        /// </summary>
        private DataTemplate OwnerEventTemplate => new DataTemplate(CreateOwnerEventCell);

        private ViewCell CreateOwnerEventCell() {
            // The row heights add up to 170 units inside a card that requests 200; the two star
            // columns split the width evenly.
            var ownerEventLayout = new Grid {
                StyleId = "OwnerEventLayout",
                RowDefinitions = {
                    new RowDefinition { Height = 40 },
                    new RowDefinition { Height = 70 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 },
                    new RowDefinition { Height = 20 }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var eventPic = new CachedImage {
                StyleId = "EventPic",
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            eventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            // Children.Add(view, left, right, top, bottom) takes exclusive end indices, so 0, 2,
            // 0, 2 spans both columns and rows 0 and 1, giving a picture 110 units tall.
            ownerEventLayout.Children.Add(eventPic, 0, 2, 0, 2);

            var groupSizeFrame = new MaterialFrame {
                Margin = new Thickness(5, 5, 0, 0),
                Padding = new Thickness(2),
                Style = (Style)FindResource("AcrylicFrame"),
                HasShadow = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                CornerRadius = 15,
                WidthRequest = 30,
                HeightRequest = 30
            };
            // Visibility comes from Groupsize passed through the
            // nullToVisibilityConverterGroupSize converter, the same path that the badge's label
            // displays.
            groupSizeFrame.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Groupsize", converter: (IValueConverter)FindResource("nullToVisibilityConverterGroupSize")));

            var groupIcon = CreateIcon("FontAwesome5Solid", "\uF0C0", 12, LayoutOptions.Start, LayoutOptions.Center);
            groupIcon.StyleId = "PrivateAllowGroupFriends";

            var groupSizeLabel = new Label {
                FontSize = 12,
                TextColor = Color.DarkSlateGray,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            groupSizeLabel.SetBinding(Label.TextProperty, "Groupsize");

            groupSizeFrame.Content = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(2),
                Spacing = 0,
                Children = { groupIcon, groupSizeLabel }
            };
            // Added after the picture in the same cell, the badge is drawn on top of it, in the
            // picture's top-left corner.
            ownerEventLayout.Children.Add(groupSizeFrame, 0, 0);

            var eventLabelName = new Label {
                StyleId = "EventLabelName",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            eventLabelName.SetBinding(Label.TextProperty, "Eventname");
            ownerEventLayout.Children.Add(eventLabelName, 0, 2, 2, 3);

            // Each info row fills one cell: location and type on the left with a left margin, date
            // and time on the right with a right margin, in rows 3 and 4.
            ownerEventLayout.Children.Add(
                CreateInfoRow("FontAwesome5Solid", "\uF3C5", "EventLabelLocation", "CityState", LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 3);
            ownerEventLayout.Children.Add(
                CreateInfoRow("FontAwesome5Regular", "\uF073", "EventLabelDate", "Eventday", LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 3);
            ownerEventLayout.Children.Add(
                CreateInfoRow("FontAwesome5Regular", "\uF14E", "EventLabelType", "Eventtype", LayoutOptions.Start, new Thickness(5, 0, 0, 0)), 0, 4);
            ownerEventLayout.Children.Add(
                CreateInfoRow("FontAwesome5Regular", "\uF017", "EventLabelTime", "Eventtime", LayoutOptions.End, new Thickness(0, 0, 5, 0)), 1, 4);

            var card = new Frame {
                BorderColor = Color.LightGray,
                CornerRadius = 15,
                HasShadow = true,
                BackgroundColor = Color.WhiteSmoke,
                Padding = new Thickness(1),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HeightRequest = 200,
                IsClippedToBounds = true
            };
            // In the Selected state the card's background turns transparent; the empty Normal
            // state brings back the WhiteSmoke set above once selection ends.
            VisualStateManager.SetVisualStateGroups(card, new VisualStateGroupList {
                new VisualStateGroup {
                    Name = "CommonStates",
                    States = {
                        new VisualState { Name = "Normal" },
                        new VisualState {
                            Name = "Selected",
                            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent } }
                        }
                    }
                }
            });
            card.Content = ownerEventLayout;

            return new ViewCell { View = card };
        }

        /// <summary>
        /// Builds one horizontal icon-and-label pair; horizontalOptions and margin push it toward
        /// its side of the cell, and bindingPath names the item property the label shows.
        /// </summary>
        private static StackLayout CreateInfoRow(string fontFamily, string glyph, string labelName, string bindingPath,
            LayoutOptions horizontalOptions, Thickness margin) {
            // CreateIcon takes vertical options before horizontal ones, so here the icon fills and
            // expands vertically and sits at the start horizontally.
            var icon = CreateIcon(fontFamily, glyph, Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource)),
                LayoutOptions.FillAndExpand, LayoutOptions.Start);

            var label = new Label {
                StyleId = labelName,
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label.SetBinding(Label.TextProperty, bindingPath);

            return new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontalOptions,
                Margin = margin,
                Children = { icon, label }
            };
        }

        /// <summary>
        /// Wraps a font glyph in an Image tinted with IconColor; size is the glyph size, for
        /// example 12 for the group badge.
        /// </summary>
        private static Image CreateIcon(string fontFamily, string glyph, double size,
            LayoutOptions verticalOptions, LayoutOptions horizontalOptions) {
            return new Image {
                VerticalOptions = verticalOptions,
                HorizontalOptions = horizontalOptions,
                Source = new FontImageSource {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = IconColor,
                    Size = size
                }
            };
        }

        /// <summary>
        /// A key in the page's resources takes precedence over the same key in the application's;
        /// the application-level indexer throws when the key is in neither.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
