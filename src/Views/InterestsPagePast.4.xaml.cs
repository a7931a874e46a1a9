/*
 * Builds, in code, the row layout for a list of past events, binds that list to `viewModel.Past`,
 * and remembers the list's scroll offset in persistent settings. The constructor starts
 * `LoadDatatemplate` without awaiting it. After a short delay, that method creates the cell
 * template, assigns it and the items source to `ListViewInterests`, and then calls
 * `ScrollSubscribe`. `ScrollSubscribe` attaches the scroll and focus handlers and loads the saved
 * offsets. From then on, `ListViewInterests_Scrolled` writes every new offset to both the
 * `scrollX`/`scrollY` fields and the settings store, and the focus handlers pass those offsets
 * back to `ScrollTo`.
 */
using FFImageLoading.Forms;
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.ViewModels;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestsPagePast : ContentPage
    {
        /// <summary>
        /// Backing store for the `Items` property; the setter below replaces it and raises a change
        /// notification.
        /// </summary>
        ObservableCollection<Event> items = new ObservableCollection<Event>();
        /// <summary>
        /// Last known horizontal scroll offset. It is null until `ScrollSubscribe` loads it from
        /// settings, then updated by every `Scrolled` event.
        /// </summary>
        float? scrollX = null;
        float? scrollY = null;
        

        /// <summary>
        /// The returned task is discarded. Every failure inside `LoadDatatemplate` is caught and
        /// logged there, so nothing surfaces here.
        /// </summary>
        public InterestsPagePast()
        {
            _ = LoadDatatemplate();
        }
        private async Task LoadDatatemplate()
        {
            try
            {
                // Delays by 150 ms. The constructor returns at this await, and the rest of the
                // method runs later as a continuation on the context captured when it was called.
                await Task.Delay(150);
                // The factory runs once per cell the list creates, so every row gets its own fresh
                // set of views, bindings and name scope.
                DataTemplate Template = new DataTemplate(() =>
                {
                    // Used by the frame's visual state group further down; it switches the frame
                    // background to transparent while the row is selected.
                    VisualState visualState = new VisualState { Name = "Selected" };
                    visualState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                    // Row heights total 170 units (40 + 70 + 20 + 20 + 20) inside a 200-high
                    // frame. The two columns are both 2*, so each takes half the width.
                    var PrivateEventLayout = new Grid
                    {
                        RowDefinitions =
    {

new RowDefinition {Height = new GridLength(40)},
 new RowDefinition {Height = new GridLength(70)},
  new RowDefinition {Height = new GridLength(20)},
   new RowDefinition {Height = new GridLength(20)},
   new RowDefinition {Height = new GridLength(20)}

   },
                        ColumnDefinitions =
                           {
                              new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star)},
                              new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)}
                           },

                    };
                    // The picture fills rows 0 and 1 (110 units) across both columns, cropping to
                    // fill because of `AspectFill`.
                    var PrivateImage = new CachedImage
                    {
                        HorizontalOptions = LayoutOptions.Fill,
                        Aspect = Aspect.AspectFill
                    };
                    PrivateImage.SetBinding(CachedImage.SourceProperty, new Binding("EventPicSource"));
                    PrivateEventLayout.Children.Add(PrivateImage);  
                    Grid.SetRow(PrivateImage, 0);
                    Grid.SetColumn(PrivateImage, 0);
                    Grid.SetRowSpan(PrivateImage, 2);
                    Grid.SetColumnSpan(PrivateImage, 2);
                    // Cached images stay valid for 30 days. `DownsampleToViewSize` decodes them at
                    // the view's size rather than full resolution.
                    PrivateImage.CacheDuration = TimeSpan.FromDays(30);
                    PrivateImage.DownsampleToViewSize = true;
                    PrivateImage.BitmapOptimizations = false;
                    
                    // The event name goes in row 2 across both columns, bold, centred, and pinned
                    // to the bottom of its 20-unit row.
                    var labelPrivateName = new Label { TextColor = Color.DarkSlateGray, FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)) };
                    PrivateEventLayout.Children.Add(labelPrivateName);
                    labelPrivateName.SetValue(Grid.RowProperty, 2);
                    labelPrivateName.SetValue(Grid.ColumnProperty, 0);
                    labelPrivateName.SetValue(Grid.RowSpanProperty, 1);
                    labelPrivateName.SetValue(Grid.ColumnSpanProperty, 2);
                    labelPrivateName.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                    labelPrivateName.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
                    labelPrivateName.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
                    labelPrivateName.SetBinding(Label.TextProperty, new Binding("EventName"));
                    labelPrivateName.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);



                    // Row 3, left half: icon plus `CityState` text, kept 5 units from the left
                    // edge.
                    var stackLocation = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };
                    stackLocation.SetValue(Grid.RowProperty, 3);
                    stackLocation.SetValue(Grid.ColumnProperty, 0);
                    stackLocation.SetValue(View.MarginProperty, new Thickness(5, 0, 0, 0));
                    
                        // The icon is drawn from a font glyph rather than a bitmap. It is sized
                        // with the same Small named size as the text beside it.
                        var imageLocation = new Image { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start };
                        var imageLocationFont = new FontImageSource
                        {
                            FontFamily = "FontAwesome5Solid",
                            Glyph = "\uF3C5",
                            Color = Color.FromRgb(255, 65, 108)
                        };
                        imageLocationFont.SetValue(FontImageSource.SizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource)));
                        imageLocation.SetValue(Image.SourceProperty, imageLocationFont);
                        stackLocation.Children.Add(imageLocation);

                        // Start-aligned, so the text sits directly after the icon within the
                        // horizontal stack.
                        var labelLocation = new Label { TextColor = Color.DarkSlateGray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                        labelLocation.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                        labelLocation.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                        labelLocation.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                        labelLocation.SetBinding(Label.TextProperty, new Binding("CityState"));
                        stackLocation.Children.Add(labelLocation);
                        
                        PrivateEventLayout.Children.Add(stackLocation);

                        // Row 3, right half: icon plus `EventDate`. It uses `End` options and a
                        // 5-unit right margin, mirroring the location block on the left.
                        var stackDates = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
                        stackDates.SetValue(Grid.RowProperty, 3);
                        stackDates.SetValue(Grid.ColumnProperty, 1);
                        stackDates.SetValue(View.MarginProperty, new Thickness(0, 0, 5, 0));
                            var imageDate = new Image { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start };
                            var imageDateFont = new FontImageSource
                            {
                                FontFamily = "FontAwesome5Regular",
                                Glyph = "\uF073",
                                Color = Color.FromRgb(255, 65, 108)
                            };
                            imageDateFont.SetValue(FontImageSource.SizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource)));
                            imageDate.SetValue(Image.SourceProperty, imageDateFont);
                            stackDates.Children.Add(imageDate);
                            var labelDate = new Label { TextColor = Color.DarkSlateGray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                            labelDate.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                            labelDate.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                            labelDate.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                            // Binds to `EventDate` on each row's `Event` item; the text is
                            // whatever that property yields.
                            labelDate.SetBinding(Label.TextProperty, new Binding("EventDate"));
                            stackDates.Children.Add(labelDate);
                        PrivateEventLayout.Children.Add(stackDates);

                        // Row 4, left half: icon plus `EventType`, using the same margin and
                        // alignment as the location block above it.
                        var stackType = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };
                        stackType.SetValue(Grid.RowProperty, 4);
                        stackType.SetValue(Grid.ColumnProperty, 0);
                        stackType.SetValue(View.MarginProperty, new Thickness(5, 0, 0, 0));
                            var imageType = new Image { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start };
                            var imageTypeFont = new FontImageSource
                            {
                                FontFamily = "FontAwesome5Regular",
                                Glyph = "\uF14E",
                                Color = Color.FromRgb(255, 65, 108)
                            };
                            imageTypeFont.SetValue(FontImageSource.SizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource)));
                            imageType.SetValue(Image.SourceProperty, imageTypeFont);
                            stackType.Children.Add(imageType);
                            var labelType = new Label { TextColor = Color.DarkSlateGray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                            labelType.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                            labelType.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                            labelType.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                            labelType.SetBinding(Label.TextProperty, new Binding("EventType"));
                            stackType.Children.Add(labelType);
                        PrivateEventLayout.Children.Add(stackType);

                        // Row 4, right half: icon plus `EventTime`, mirroring the dates block
                        // above it.
                        var stackTime = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };
                        stackTime.SetValue(Grid.RowProperty, 4);
                        stackTime.SetValue(Grid.ColumnProperty, 1);
                        stackTime.SetValue(View.MarginProperty, new Thickness(0, 0, 5, 0));
                        
                            var imageTime = new Image { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.Start };
                            var imageTimeFont = new FontImageSource
                            {
                                FontFamily = "FontAwesome5Regular",
                                Glyph = "\uF017",
                                Color = Color.FromRgb(255, 65, 108)
                            };
                            imageTimeFont.SetValue(FontImageSource.SizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(FontImageSource)));
                            imageTime.SetValue(Image.SourceProperty, imageTimeFont);
                            stackTime.Children.Add(imageTime);
                            var labelTime = new Label { TextColor = Color.DarkSlateGray, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)) };
                            labelTime.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
                            labelTime.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
                            labelTime.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Start);
                            labelTime.SetBinding(Label.TextProperty, new Binding("EventTime"));
                            stackTime.Children.Add(labelTime);
                        PrivateEventLayout.Children.Add(stackTime);
                    // The rounded frame is the cell's root view. `IsClippedToBounds` makes the
                    // full-width image follow the 15-unit corners, and the 1-unit padding leaves
                    // the border visible around the content.
                    var privatfame = new Frame
                    {
                        BorderColor = Color.LightGray,
                        CornerRadius = 15,
                        HasShadow = true,
                        Margin = new Thickness(0, 10, 0, 10),
                        BackgroundColor = Color.WhiteSmoke,
                        Padding = new Thickness(1),
                        IsClippedToBounds = true,
                        Content = PrivateEventLayout,
                        HeightRequest = 200
                    };
                    // `Normal` has no setters, so the frame keeps `WhiteSmoke`; entering
                    // `Selected` applies the transparent background defined at the start of the
                    // factory.
                    VisualStateManager.GetVisualStateGroups(privatfame).Add(new VisualStateGroup
                    {
                        Name = "CommonStates",
                        States =
                        {
                            new VisualState
                            {
                                Name = "Normal"
                            },
                            visualState
                            }
                    });
                    // Each cell gets its own `NameScope`, so the same names can be registered in
                    // every row without clashing within a single scope.
                    var viewCell = new ViewCell();
                    NameScope.SetNameScope(viewCell, new NameScope());
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateEventLayout", PrivateEventLayout);
                    // `StyleId` is filled with the registered name only when nothing has set it
                    // already; the same pattern repeats for each named view below.
                    if (PrivateEventLayout.StyleId == null) { PrivateEventLayout.StyleId = "PrivateEventLayout"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateEventPic", PrivateImage);
                    if (PrivateImage.StyleId == null) { PrivateImage.StyleId = "PrivateEventPic"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateLabelName", labelPrivateName);
                    if (labelPrivateName.StyleId == null) { labelPrivateName.StyleId = "PrivateLabelName"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateLabelLocation", labelLocation);
                    if (labelLocation.StyleId == null) { labelLocation.StyleId = "PrivateLabelLocation"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateLabelDate", labelDate);
                    if (labelDate.StyleId == null) { labelDate.StyleId = "PrivateLabelDate"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateLabelType", labelType);
                    if (labelType.StyleId == null) { labelType.StyleId = "PrivateLabelType"; }
                    NameScope.GetNameScope(viewCell).RegisterName("PrivateLabelTime", labelTime);
                    if (labelTime.StyleId == null) { labelTime.StyleId = "PrivateLabelTime"; }



                    // The frame, not the grid, becomes the cell's view, so the visual states
                    // attached to the frame are the ones applied to the row.
                    viewCell.View = privatfame;
                    return viewCell;
                });
                // The template is assigned before `ItemsSource`, so the first cells the list
                // builds already use it.
                ListViewInterests.ItemTemplate = Template;
                ListViewInterests.ItemsSource = viewModel.Past;
                // Subscribes only after the source is set; the scroll offsets are loaded as part
                // of this call.
                ScrollSubscribe(ListViewInterests);
                
            }
            catch (Exception ex)
            {
                // Records the full exception text, including its stack trace, with the first
                // argument 3. The page then stays without a template or source.
                Log.Instance.InsertLogEvent(3, "Error in interest past ", ex.ToString());
            }
        }
        /// <summary>
        /// Adds the handlers each time it is called; `LoadDatatemplate` is its only caller here.
        /// The offsets are read after the handlers are attached.
        /// </summary>
        private void ScrollSubscribe(ListView lv)
        {
            lv.Scrolled += ListViewInterests_Scrolled;
            lv.Unfocused += ListViewInterests_Unfocused;
            lv.Focused += ListViewInterests_Focused;
            // Falls back to 0 when nothing was saved. After these two reads both fields hold
            // values, so the null checks in the focus handlers pass.
            scrollX = CrossSettings.Current.GetValueOrDefault("scrollXPagePast", 0.0f);
            scrollY = CrossSettings.Current.GetValueOrDefault("scrollYPagePast", 0.0f);
        }
        /// <summary>
        /// Identical to the `Focused` handler: whenever focus leaves the list, it calls `ScrollTo`
        /// with the stored offsets.
        /// </summary>
        private void ListViewInterests_Unfocused(object sender, FocusEventArgs e)
        {
            if (scrollX != null && scrollY != null)
            {
                ((ListView)sender).ScrollTo(new EventInfo { X = scrollX, Y = scrollY }, ScrollToPosition.Start, animated: false);
                
            }
        }

        /// <summary>
        /// Same body as the `Unfocused` handler, so focus gained and focus lost trigger the same
        /// call.
        /// </summary>
        private void ListViewInterests_Focused(object sender, FocusEventArgs e)
        {
            if (scrollX != null && scrollY != null)
            {
                ((ListView)sender).ScrollTo(new EventInfo { X = scrollX, Y = scrollY }, ScrollToPosition.Start, animated: false);
                
            }
        }
        /// <summary>
        /// Runs on every scroll step and writes both fields and both settings keys each time,
        /// keeping the persisted offsets current across app runs.
        /// </summary>
        private void ListViewInterests_Scrolled(object sender, ScrolledEventArgs e)
        {
            // The event reports doubles; these are narrowed to float to match the field type and
            // the float defaults read in `ScrollSubscribe`.
            scrollX = (float)e.ScrollX;
            scrollY = (float)e.ScrollY;
            // These keys must match the ones read in `ScrollSubscribe`, or the saved position
            // would never be restored.
            CrossSettings.Current.AddOrUpdateValue("scrollXPagePast", (float)e.ScrollX);
            CrossSettings.Current.AddOrUpdateValue("scrollYPagePast", (float)e.ScrollY);
        }
        /// <summary>
        /// Bindable collection exposed by the page. The list here is fed from `viewModel.Past`, not
        /// from this property.
        /// </summary>
        public ObservableCollection<Event> Items
        {
            get { return items; }
            // There is no equality check, so assigning even the same collection still raises the
            // notification.
            set
            {
                items = value;
                // Uses the page's built-in property-changed mechanism, so bindings on `Items`
                // re-read the new collection.
                OnPropertyChanged(nameof(Items));
            }
        }
    }
}
