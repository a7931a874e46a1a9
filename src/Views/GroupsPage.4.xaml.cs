/*
 * Builds, in code, the list cell for one public group: a rounded card whose grid holds a cached
 * event picture, a group-size badge, the event name and four icon-and-text detail lines, each
 * bound by path to the item. LoadDataTemplate lays out the controls and passes each detail line to
 * CreateDetailRow, which returns the placed row and also its label through an out parameter so the
 * label can be named afterwards. Every named element goes into a NameScope made for that cell
 * through RegisterName. The card style and the converter come from FindResource, which searches
 * the parentValues array before the application resources.
 */
using System;
using FFImageLoading.Forms;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleRen.Views
{
    public partial class GroupsPage : ContentPage
    {
        private sealed partial class PublicGroupTemplate
        {
            /// <summary>
            /// Shared tint for the badge glyph and every detail-row glyph.
            /// </summary>
            private static readonly Color IconColor = new Color(1d, 0.2549019753932953, 0.42352941632270813, 1d);

            /// <summary>
            /// Builds a new ViewCell, with its own controls and name scope, on every call; the only
            /// thing shared between cells is the static icon colour.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                // A fixed height of 200 with 1-unit padding leaves 198 units inside, enough for
                // the grid rows, which total 40+70+20+20+20 = 180. Clipping keeps the full-width
                // picture from drawing outside the card.
                var card = new Frame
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

                // Only the Selected state has a setter, so when the card returns to Normal that
                // setter is removed and the WhiteSmoke background comes back.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(card).Add(commonStates);

                // Five fixed-height rows over two equal star columns: rows 0–1 hold the picture
                // and badge, row 2 the name, and rows 3–4 the detail lines, split left and right.
                var layout = new Grid();
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40d) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70d) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20d) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20d) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20d) });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Cached for 30 days and downsampled to the view's size; the picture fills rows 0
                // and 1 (40+70 = 110 units) across both columns.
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
                Grid.SetRowSpan(eventPic, 2);
                Grid.SetColumnSpan(eventPic, 2);
                layout.Children.Add(eventPic);

                // The badge shares row 0, column 0 with the picture and is added to Children after
                // it, so it draws on top of the picture's top-left corner.
                var groupSizeFrame = new MaterialFrame
                {
                    Margin = new Thickness(5d, 5d, 0d, 0d),
                    Padding = new Thickness(2d)
                };
                groupSizeFrame.Style = (Style)FindResource("AcrylicFrame");
                groupSizeFrame.HasShadow = true;
                Grid.SetRow(groupSizeFrame, 0);
                Grid.SetColumn(groupSizeFrame, 0);
                groupSizeFrame.HorizontalOptions = LayoutOptions.Start;
                groupSizeFrame.VerticalOptions = LayoutOptions.Start;
                groupSizeFrame.CornerRadius = 15f;
                // The 30x30 size is requested only on Android and iOS; on any other platform the
                // badge sizes itself to its icon and number.
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    groupSizeFrame.WidthRequest = 30d;
                    groupSizeFrame.HeightRequest = 30d;
                }
                // Badge visibility follows Groupsize through the converter stored under
                // nullToVisibilityConverterGroupSize. The cast fails at run time if the value
                // found is not an IValueConverter.
                groupSizeFrame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Groupsize", converter: (IValueConverter)FindResource("nullToVisibilityConverterGroupSize")));

                var groupSizeStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(2d),
                    Spacing = 0d
                };

                var allowGroupFriends = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = new FontImageSource
                    {
                        FontFamily = "FontAwesome5Solid",
                        Glyph = "\uF0C0",
                        Color = IconColor,
                        Size = 12d
                    }
                };
                groupSizeStack.Children.Add(allowGroupFriends);

                var groupSizeLabel = new Label
                {
                    FontSize = 12d,
                    TextColor = Color.DarkSlateGray,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center
                };
                // Shows the raw Groupsize value under the group icon, with no string format.
                groupSizeLabel.SetBinding(Label.TextProperty, "Groupsize");
                groupSizeStack.Children.Add(groupSizeLabel);

                groupSizeFrame.Content = groupSizeStack;
                layout.Children.Add(groupSizeFrame);

                var nameLabel = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(nameLabel, 2);
                Grid.SetColumn(nameLabel, 0);
                Grid.SetRowSpan(nameLabel, 1);
                Grid.SetColumnSpan(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, "Eventname");
                layout.Children.Add(nameLabel);

                // Each call places one detail line: row 3 has location on the left and day on the
                // right, and row 4 has type on the left and time on the right. The 5-unit margins
                // inset each line from the outer edge it sits against.
                layout.Children.Add(CreateDetailRow("FontAwesome5Solid", "\uF3C5", "CityState", LayoutOptions.Start, 3, 0, new Thickness(5d, 0d, 0d, 0d), out Label locationLabel));
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF073", "Eventday", LayoutOptions.End, 3, 1, new Thickness(0d, 0d, 5d, 0d), out Label dateLabel));
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF14E", "Eventtype", LayoutOptions.Start, 4, 0, new Thickness(5d, 0d, 0d, 0d), out Label typeLabel));
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF017", "Eventtime", LayoutOptions.End, 4, 1, new Thickness(0d, 0d, 5d, 0d), out Label timeLabel));

                // Each cell gets its own NameScope, so every cell can reuse the same names without
                // clashing. A name repeated within one scope would be rejected.
                var nameScope = new NameScope();
                NameScope.SetNameScope(cell, nameScope);
                RegisterName(nameScope, "PublicEventLayout", layout);
                RegisterName(nameScope, "PublicEventPic", eventPic);
                RegisterName(nameScope, "PrivateAllowGroupFriends", allowGroupFriends);
                RegisterName(nameScope, "PublicLabelName", nameLabel);
                RegisterName(nameScope, "PublicLabelLocation", locationLabel);
                RegisterName(nameScope, "PublicLabelDate", dateLabel);
                RegisterName(nameScope, "PublicLabelType", typeLabel);
                RegisterName(nameScope, "PublicLabelTime", timeLabel);

                // The grid is placed in the card, and the card becomes the cell's view, only after
                // every element has been built and registered.
                card.Content = layout;
                cell.View = card;
                return cell;
            }

            /// <summary>
            /// Creates a horizontal icon-plus-label line already placed at the given row and
            /// column. The label is returned through the out parameter so the caller can register
            /// it. The stack is returned but is not added to a parent here.
            /// </summary>
            private static StackLayout CreateDetailRow(string fontFamily, string glyph, string path, LayoutOptions horizontalOptions, int row, int column, Thickness margin, out Label label)
            {
                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = horizontalOptions,
                    Margin = margin
                };
                Grid.SetRow(stack, row);
                Grid.SetColumn(stack, column);

                // The glyph uses the platform's Small named size, like the label beside it.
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
                stack.Children.Add(icon);

                label = new Label
                {
                    TextColor = Color.DarkSlateGray,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                // Binds the label text to the given property path on the item, for example
                // CityState or Eventtime.
                label.SetBinding(Label.TextProperty, path);
                stack.Children.Add(label);

                return stack;
            }

            /// <summary>
            /// Registers the element in the cell's scope. The name is copied into StyleId only if
            /// no StyleId is set yet; an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(NameScope nameScope, string name, Element element)
            {
                ((INameScope)nameScope).RegisterName(name, element);
                if (element.StyleId == null)
                {
                    element.StyleId = name;
                }
            }

            /// <summary>
            /// Walks parentValues in order and returns the first hit. An IResourcesProvider counts
            /// only once its Resources exist, and a bare ResourceDictionary is checked directly.
            /// With no hit, it falls back to the application dictionary's indexer, which throws
            /// instead of returning null when the key is missing there as well.
            /// </summary>
            private object FindResource(string key)
            {
                // parentValues must be set before LoadDataTemplate runs; a null array makes this
                // loop throw.
                foreach (object parent in parentValues)
                {
                    if (parent is IResourcesProvider provider && provider.IsResourcesCreated && provider.Resources.TryGetValue(key, out object providerValue))
                    {
                        return providerValue;
                    }
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out object dictionaryValue))
                    {
                        return dictionaryValue;
                    }
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
