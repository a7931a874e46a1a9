/*
 * Builds the page's view tree from its XAML, keeps named elements in fields, and builds event list
 * cells in code. InitializeComponent loads the XAML, then looks up each element by name and casts
 * it to its declared type. PrivateEventTemplate builds a new ViewCell on every LoadDataTemplate
 * call. Each cell is a rounded Frame around a five-row, two-column grid holding an image, a
 * group-size badge, a name label and four icon-and-text rows, all bound to properties of the
 * cell's binding context. Styles and converters come from FindResource, which checks the page's
 * resources before the application's.
 */
#pragma warning disable 1591

namespace FenleRen.Views {
    using System;
    using FFImageLoading.Forms;
    using Sharpnado.MaterialFrame;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Views\\GroupsPage.xaml")]
    public partial class GroupsPage : global::Xamarin.Forms.ContentPage {
        
        /// <summary>
        /// These fields stay null until InitializeComponent runs. Each then holds the element
        /// registered in the XAML under the same name, or null if no element has that name.
        /// </summary>
        private global::FenleRen.ViewModels.Groups groups;
        
        private global::FFImageLoading.Forms.CachedImage Group_Image;
        
        private global::Sharpnado.MaterialFrame.MaterialFrame Score_Card;
        
        private global::Xamarin.Forms.Label Group_Score;
        
        private global::Xamarin.Forms.Image Group_Location;
        
        private global::Xamarin.Forms.Label Group_CityState;
        
        private global::Xamarin.Forms.Label Group_Size;
        
        private global::Xamarin.Forms.Label Group_Name;
        
        private global::Xamarin.Forms.Grid Event_Layout;
        
        /// <summary>
        /// LoadFromXaml must run first, because FindByName only finds elements after the XAML has
        /// built the tree. If a name resolves to an element of another type, its cast throws
        /// InvalidCastException.
        /// </summary>
        private void InitializeComponent() {
            this.LoadFromXaml(typeof(GroupsPage));
            groups = ((global::FenleRen.ViewModels.Groups)(this.FindByName("groups")));
            Group_Image = ((global::FFImageLoading.Forms.CachedImage)(this.FindByName("Group_Image")));
            Score_Card = ((global::Sharpnado.MaterialFrame.MaterialFrame)(this.FindByName("Score_Card")));
            Group_Score = ((global::Xamarin.Forms.Label)(this.FindByName("Group_Score")));
            Group_Location = ((global::Xamarin.Forms.Image)(this.FindByName("Group_Location")));
            Group_CityState = ((global::Xamarin.Forms.Label)(this.FindByName("Group_CityState")));
            Group_Size = ((global::Xamarin.Forms.Label)(this.FindByName("Group_Size")));
            Group_Name = ((global::Xamarin.Forms.Label)(this.FindByName("Group_Name")));
            Event_Layout = ((global::Xamarin.Forms.Grid)(this.FindByName("Event_Layout")));
        }
        
        /// <summary>
        /// The page reference is kept only so FindResource can search the page's own resources.
        /// </summary>
        private sealed class PrivateEventTemplate {
            
            private static readonly Color AccentColor = new Color(1d, 0.2549019753932953, 0.42352941632270813, 1d);
            
            private readonly GroupsPage page;
            
            /// <summary>
            /// page may be null, and then resource lookup goes straight to the application's
            /// resources.
            /// </summary>
            internal PrivateEventTemplate(GroupsPage page) {
                this.page = page;
            }
            
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                var names = new NameScope();
                // Each cell gets its own name scope, so every cell can register the same names
                // without clashing with other cells or with the page.
                NameScope.SetNameScope(cell, names);
                
                var frame = new Frame {
                    BorderColor = Color.LightGray,
                    CornerRadius = 15f,
                    HasShadow = true,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 200d,
                    BackgroundColor = Color.WhiteSmoke,
                    Padding = new Thickness(1d),
                    IsClippedToBounds = true
                };
                
                // Normal has no setters. Moving from Selected back to Normal removes the
                // Transparent setter, so the frame's WhiteSmoke background comes back.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selected = new VisualState { Name = "Selected" };
                selected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selected);
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);
                
                var layout = new Grid();
                Register(names, "PrivateEventLayout", layout);
                // Row heights are fixed: 40 + 70 + 20 + 20 + 20 = 160 units inside a 200-high
                // frame with 1-unit padding. The image spans the first two rows, so it is 40 + 70
                // = 110 units tall.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
                var eventPic = new CachedImage {
                    HorizontalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false
                };
                Register(names, "PrivateEventPic", eventPic);
                // The image source is bound to EventPicSource on the binding context. Loaded
                // images are cached for 30 days and decoded at view size.
                eventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
                Grid.SetRow(eventPic, 0);
                Grid.SetColumn(eventPic, 0);
                Grid.SetRowSpan(eventPic, 2);
                Grid.SetColumnSpan(eventPic, 2);
                layout.Children.Add(eventPic);
                
                // If the AcrylicFrame resource is missing, FindResource returns null and the Style
                // stays null. A resource of another type makes the cast throw.
                var groupSizeCard = new MaterialFrame {
                    Margin = new Thickness(5d, 5d, 0d, 0d),
                    Padding = new Thickness(2d),
                    Style = (Style)FindResource("AcrylicFrame"),
                    HasShadow = true,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    CornerRadius = 15f,
                    WidthRequest = 30d,
                    HeightRequest = 30d
                };
                // The badge shares the top-left cell with the image and is drawn over it, because
                // it is added to the grid after the image.
                Grid.SetRow(groupSizeCard, 0);
                Grid.SetColumn(groupSizeCard, 0);
                // Whether the badge shows depends on Groupsize, passed through the converter
                // stored under the named resource key.
                groupSizeCard.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Groupsize", converter: (IValueConverter)FindResource("nullToVisibilityConverterGroupSize")));
                
                var groupSizeStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Padding = new Thickness(2d),
                    Spacing = 0d
                };
                
                var groupFriendsIcon = new Image {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = CreateIconSource("FontAwesome5Solid", "\uF0C0", 12d)
                };
                Register(names, "PrivateAllowGroupFriends", groupFriendsIcon);
                groupSizeStack.Children.Add(groupFriendsIcon);
                
                var groupSizeLabel = new Label {
                    FontSize = 12d,
                    TextColor = Color.DarkSlateGray,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Center
                };
                groupSizeLabel.SetBinding(Label.TextProperty, "Groupsize");
                groupSizeStack.Children.Add(groupSizeLabel);
                
                groupSizeCard.Content = groupSizeStack;
                layout.Children.Add(groupSizeCard);
                
                var nameLabel = new Label {
                    TextColor = Color.DarkSlateGray,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold
                };
                // The font size is the platform's default named size for a Label. It is read after
                // the label is created so the lookup can use the label itself.
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Default, nameLabel);
                Register(names, "PrivateLabelName", nameLabel);
                Grid.SetRow(nameLabel, 2);
                Grid.SetColumn(nameLabel, 0);
                Grid.SetRowSpan(nameLabel, 1);
                Grid.SetColumnSpan(nameLabel, 2);
                nameLabel.SetBinding(Label.TextProperty, "Eventname");
                layout.Children.Add(nameLabel);
                
                Label locationLabel;
                // Location and date share row 3; type and time share row 4. Left-column rows align
                // to the start with a 5-unit left margin, and right-column rows align to the end
                // with a 5-unit right margin, which keeps the text off the frame's edges.
                layout.Children.Add(CreateDetailRow("FontAwesome5Solid", "\uF3C5", "CityState", LayoutOptions.Start, 3, 0, new Thickness(5d, 0d, 0d, 0d), out locationLabel));
                Register(names, "PrivateLabelLocation", locationLabel);
                
                Label dateLabel;
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF073", "Eventday", LayoutOptions.End, 3, 1, new Thickness(0d, 0d, 5d, 0d), out dateLabel));
                Register(names, "PrivateLabelDate", dateLabel);
                
                Label typeLabel;
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF14E", "Eventtype", LayoutOptions.Start, 4, 0, new Thickness(5d, 0d, 0d, 0d), out typeLabel));
                Register(names, "PrivateLabelType", typeLabel);
                
                Label timeLabel;
                layout.Children.Add(CreateDetailRow("FontAwesome5Regular", "\uF017", "Eventtime", LayoutOptions.End, 4, 1, new Thickness(0d, 0d, 5d, 0d), out timeLabel));
                Register(names, "PrivateLabelTime", timeLabel);
                
                frame.Content = layout;
                cell.View = frame;
                return cell;
            }
            
            /// <summary>
            /// Returns a horizontal icon-plus-text stack already placed at the given row and
            /// column. The caller adds the stack to the grid and receives the text label through
            /// the out parameter so it can register a name for it.
            /// </summary>
            private static StackLayout CreateDetailRow(string fontFamily, string glyph, string path, LayoutOptions horizontalOptions, int row, int column, Thickness margin, out Label label) {
                var stack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = horizontalOptions,
                    Margin = margin
                };
                Grid.SetRow(stack, row);
                Grid.SetColumn(stack, column);
                
                stack.Children.Add(new Image {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Source = CreateIconSource(fontFamily, glyph, Device.GetNamedSize(NamedSize.Small, typeof(Label)))
                });
                
                label = new Label {
                    TextColor = Color.DarkSlateGray,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalTextAlignment = TextAlignment.Start
                };
                label.FontSize = Device.GetNamedSize(NamedSize.Small, label);
                label.SetBinding(Label.TextProperty, path);
                stack.Children.Add(label);
                return stack;
            }
            
            /// <summary>
            /// Every icon uses AccentColor; only the font family, glyph and size differ between
            /// icons.
            /// </summary>
            private static FontImageSource CreateIconSource(string fontFamily, string glyph, double size) {
                return new FontImageSource {
                    FontFamily = fontFamily,
                    Glyph = glyph,
                    Color = AccentColor,
                    Size = size
                };
            }
            
            /// <summary>
            /// RegisterName records the element in the cell's scope. StyleId is set to the same
            /// name only when it is still null, so a StyleId set earlier is kept.
            /// </summary>
            private static void Register(INameScope scope, string name, Element element) {
                scope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }
            
            private object FindResource(string key) {
                object value;
                // Page resources win: a key found here hides the same key in the application's
                // resources.
                if (page != null && page.Resources != null && page.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                    return value;
                }
                // A missing key returns null instead of throwing, so callers get a null style or
                // converter.
                return null;
            }
        }
    }
}
#pragma warning restore 1591
