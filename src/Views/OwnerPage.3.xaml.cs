/*
 * Builds one list cell entirely in code: a ViewCell holding a rounded Frame whose Grid stacks an
 * event picture, an overlay icon, a name label and four icon-plus-text rows. Every control gets
 * its data through bindings on the cell's binding context, so the cell shows nothing until a
 * context is set. The helper methods build the labels and info rows, and the controls are
 * registered by name in a scope private to the cell. FindResource supplies the visibility
 * converter, looking first through parentValues and then through the application resources.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleRen.Views
{
    public partial class OwnerPage
    {
        private sealed partial class lg
        {
            /// <summary>
            /// Shared tint for every info-row icon built in CreateInfoRow. The overlay icon is
            /// white instead.
            /// </summary>
            private static readonly Color AccentColor = Color.FromHex("#FF416C");

            /// <summary>
            /// Each call builds a new set of controls and a new name scope, so cells never share
            /// control instances. The cell is returned typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // The scope is attached to the cell, so the names registered further down resolve
                // only within this cell.
                INameScope names = new NameScope();
                NameScope.SetNameScope(cell, names);

                // The row heights 40+70+20+20+20 sum to 170, which plus the 1-unit padding on each
                // side is 172 and fits inside the 200 height request. Clipping keeps the
                // full-bleed image inside the frame's bounds.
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

                // Only Selected has a setter. Normal is empty, so leaving Selected removes the
                // Transparent value and the frame's own WhiteSmoke background returns.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

                var grid = new Grid();
                // Rows 0 and 1 (40+70) hold the picture, row 2 holds the name, and rows 3 and 4
                // hold the info rows. Both columns take equal star widths.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The image crops to fill its area, is cached for 30 days, and is downsampled to
                // the size it is displayed at.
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
                // Spanning both rows and both columns makes the picture fill the top 110 units.
                // Controls added later are drawn above it.
                Grid.SetRowSpan(eventPic, 2);
                Grid.SetColumnSpan(eventPic, 2);
                grid.Children.Add(eventPic);

                var groupIcon = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = new FontImageSource
                    {
                        FontFamily = "FontAwesome5Solid",
                        Glyph = "\uF0C0",
                        Color = Color.White,
                        Size = 18
                    }
                };
                Grid.SetRow(groupIcon, 0);
                Grid.SetColumn(groupIcon, 0);
                // The converter comes from FindResource, which throws if the key is missing. In
                // that case the template fails when it is built, not when binding happens.
                groupIcon.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("private_event_groupallowed", converter: (IValueConverter)FindResource("nullToVisibilityConverter")));
                grid.Children.Add(groupIcon);

                var nameLabel = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // Spanning both columns and centering lets the name sit centered across the full
                // cell width, at the bottom of its 20-unit row.
                Grid.SetRow(nameLabel, 2);
                Grid.SetColumn(nameLabel, 0);
                Grid.SetRowSpan(nameLabel, 1);
                Grid.SetColumnSpan(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, "private_event_Name");
                grid.Children.Add(nameLabel);

                // Left-column rows align Start with a 5-unit left margin, and right-column rows
                // align End with a 5-unit right margin, so each pair hugs opposite edges. Rows 3
                // and 4 hold location/date and type/time.
                var locationLabel = CreateInfoLabel("private_event_CityState");
                grid.Children.Add(CreateInfoRow("FontAwesome5Solid", "\uF3C5", locationLabel, LayoutOptions.Start, new Thickness(5, 0, 0, 0), 3, 0));

                var dateLabel = CreateInfoLabel("private_event_Day");
                grid.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF073", dateLabel, LayoutOptions.End, new Thickness(0, 0, 5, 0), 3, 1));

                var typeLabel = CreateInfoLabel("private_event_Type");
                grid.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF14E", typeLabel, LayoutOptions.Start, new Thickness(5, 0, 0, 0), 4, 0));

                var timeLabel = CreateInfoLabel("private_event_Time");
                grid.Children.Add(CreateInfoRow("FontAwesome5Regular", "\uF017", timeLabel, LayoutOptions.End, new Thickness(0, 0, 5, 0), 4, 1));

                // Register also copies each name into StyleId when StyleId is still unset.
                Register(names, "OwnerEventLayout", grid);
                Register(names, "EventPic", eventPic);
                Register(names, "PrivateAllowGroupFriends", groupIcon);
                Register(names, "EventLabelName", nameLabel);
                Register(names, "EventLabelLocation", locationLabel);
                Register(names, "EventLabelDate", dateLabel);
                Register(names, "EventLabelType", typeLabel);
                Register(names, "EventLabelTime", timeLabel);

                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// Makes a small, start-aligned label whose Text is bound to the given property path on
            /// the binding context.
            /// </summary>
            private static Label CreateInfoLabel(string path)
            {
                var label = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            /// <summary>
            /// The returned stack already carries its grid row and column as attached properties,
            /// but the caller must add it to the grid. The icon is sized from the Small label font
            /// size so it matches the text beside it.
            /// </summary>
            private static StackLayout CreateInfoRow(string fontFamily, string glyph, Label label, LayoutOptions horizontalOptions, Thickness margin, int row, int column)
            {
                var icon = new Image
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = new FontImageSource
                    {
                        FontFamily = fontFamily,
                        Glyph = glyph,
                        Color = AccentColor,
                        Size = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                    }
                };

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = horizontalOptions,
                    Margin = margin
                };
                Grid.SetRow(stack, row);
                Grid.SetColumn(stack, column);
                stack.Children.Add(icon);
                stack.Children.Add(label);
                return stack;
            }

            /// <summary>
            /// An existing StyleId is kept; only a null one is filled with the registered name.
            /// </summary>
            private static void Register(INameScope names, string name, Element element)
            {
                names.RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Search order: each entry of parentValues in turn, skipping entries that are not
            /// VisualElements or have no Resources, and the first match wins. For example, if two
            /// entries both define the key, the earlier one is used. After that come the
            /// application resources, and if the key is still not found, KeyNotFoundException is
            /// thrown.
            /// </summary>
            private object FindResource(string key)
            {
                // A null parentValues skips straight to the application resources.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
