/*
 * Code-behind for an event list page. The constructor colours two labels and starts the view
 * model's initialization. The handlers send user input from the list, search bar, toggle and
 * legend labels to filtering, navigation or style changes: selecting an event opens a detail page,
 * typing filters the view model's items, and tapping a legend label opens a legend page for that
 * event type. The nested template class builds each list row in code as a rounded card with a
 * picture, overlays and four icon-labelled info lines, and looks up converters in the page's
 * resources first, then the application's.
 */
using System;
using FFImageLoading.Forms;
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.ViewModels;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        public ItemsPage()
        {
            InitializeComponent();

			// Both labels use the same constant that HandleSearch uses as the gradient start
			// colour when the toggle is on.
			messageText.TextColor = Color.FromHex(FenleRen.Utilities.Constants.WHITETOWHISPERINI);
			messageTime.TextColor = Color.FromHex(FenleRen.Utilities.Constants.WHITETOWHISPERINI);

			// The returned task is discarded, so the constructor does not wait and the page can
			// appear before initialization finishes. If the binding context is not an
			// ItemsViewModel, the as-cast gives null and this call throws.
			_= (BindingContext as ItemsViewModel).InitializeAsync();
        }

        private void SearchBar_Unfocus(object sender, FocusEventArgs e)
        {
                // Calls Unfocus on the search bar no matter which element raised the event.
                SearchBar.Unfocus();
        }

        private void listView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            try
            {
                // A selection change to null, such as a cleared selection, does nothing.
                if (messageList.SelectedItem != null)
                {
					// Navigation happens only when the selected item is a DataWrapper<Event> whose
					// IsSelected flag is true.
					if ((messageList.SelectedItem as DataWrapper<Event>).IsSelected)
						Navigation.PushAsync(new ItemDetailPage(messageList.SelectedItem as DataWrapper<Event>));
				}
            }
            catch (Exception ex){
                // If the selected item is of another type, the as-cast gives null, and the
                // exception from reading IsSelected ends up here and is only logged.
                System.Diagnostics.Debug.WriteLine("Failed to nav to the event detail page: " + ex);
            }

        }


        /// <summary>
        /// Runs on every text change and passes the whole current search text, not just the change,
        /// to the collection's filter.
        /// </summary>
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            (BindingContext as ItemsViewModel).DataItems.FilterEvents(SearchBar.Text);
        }

        private async void HandleSearch(object sender, ToggledEventArgs e)
        {
            // The gradient style resource is changed in place, so every holder of this same object
            // sees the new colours.
            var anim = this.Resources["DetailMessageStyle"] as MagicGradients.GradientStyle;

            // Toggle on picks the whisper pair of constants and toggle off picks the regular pair.
            // Both branches set the start and the end colour, so the style never keeps one colour
            // from each pair.
            if (e.Value == true)
            {
				var startColor = Color.FromHex(FenleRen.Utilities.Constants.WHITETOWHISPERINI);
				var endColor = Color.FromHex(FenleRen.Utilities.Constants.WHITETOWHISPER);

				anim.StartColor = startColor;
                anim.EndColor = endColor;
            }
            else
            {
				var startColor = Color.FromHex(FenleRen.Utilities.Constants.RegColorIni);
				var endColor = Color.FromHex(FenleRen.Utilities.Constants.RegColorEnd);
				anim.StartColor = startColor;
                anim.EndColor = endColor;
            }

            
            // The style is made visible after the colours are set in either branch, so it shows
            // the pair that was just chosen.
            anim.IsVisible = true;
        }

        private async void LegendClickFnc(object sender, EventArgs e)
        {
            //capturing type
            Label lbl = (Label)sender;
            // The tapped label's binding context must be a LegendClass, and its EventType becomes
            // the legend page's argument. A sender that is not a Label throws on the cast above.
            var temp = ((lbl.BindingContext) as LegendClass).EventType;
            await Navigation.PushAsync(new LegendPage(temp));
        }

        private sealed partial class PrivateEventTemplate
        {
            /// <summary>
            /// The owning page, used only to search its resources before falling back to the
            /// application's.
            /// </summary>
            private readonly ItemsPage root;

            public PrivateEventTemplate(ItemsPage root)
            {
                this.root = root;
            }

            internal object LoadDataTemplate()
            {
                // Shared colour for all four info-line icons.
                var accentColor = Color.FromHex("#FF416C");

                // The 1-unit padding and clipping keep the picture inside the 15-unit rounded
                // corners. The fixed 200 height leaves room for the grid's 170 units of rows.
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

                // When the row is selected, the frame's background becomes transparent instead of
                // WhiteSmoke. The Normal state has no setters, so the frame goes back to its own
                // WhiteSmoke.
                var commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(new VisualState { Name = "Normal" });
                var selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
                commonStates.States.Add(selectedState);
                VisualStateManager.GetVisualStateGroups(frame).Add(commonStates);

                // Five rows of 40 + 70 + 20 + 20 + 20 = 170 units and two equal star columns. Rows
                // 0 and 1 hold the picture with the icon and price laid over its top, row 2 holds
                // the name, and rows 3 and 4 hold the info lines.
                var privateEventLayout = new Grid();
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(70) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                privateEventLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // The picture is cached for 30 days and downsampled to its view size.
                var privateEventPic = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    Aspect = Aspect.AspectFill,
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false
                };
                privateEventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
                // The left, right, top, bottom overload spans columns 0 to 1 and rows 0 to 1, so
                // the picture covers 40 + 70 = 110 units across the full width.
                privateEventLayout.Children.Add(privateEventPic, 0, 2, 0, 2);

                var privateAllowGroupFriends = new Image
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(5, 5, 0, 0),
                    Source = CreateIcon("FontAwesome5Solid", "\uF0C0", Color.White, 18)
                };
                // The icon's visibility follows groupAllowed through the named converter. If no
                // such converter is found, FindConverter returns null and the raw value is bound.
                privateAllowGroupFriends.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("groupAllowed", converter: FindConverter("nullToVisibilityConverter")));
                // It is added after the picture in the same cell, so it draws on top of it.
                privateEventLayout.Children.Add(privateAllowGroupFriends, 0, 0);

                var privateLabelPrice = new Label
                {
                    TextColor = Color.White,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 5, 5, 0)
                };
                privateLabelPrice.SetBinding(Label.TextProperty, "PriceString");
                // Top-right cell, also over the picture. End alignment and the 5-unit right margin
                // push the price into the corner.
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
                // Spans both columns of row 2 so the centred name can use the card's full width.
                privateEventLayout.Children.Add(privateLabelName, 0, 2, 2, 3);

                var privateLabelLocation = CreateInfoLabel("CityState");
                // Left-column lines align Start with a left margin and right-column lines align
                // End with a right margin, so each pair sits against the card's edges.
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
            /// Page resources win over application resources with the same key. If neither
            /// dictionary has the key, or the value is not an IValueConverter, the result is null.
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
            /// Builds a horizontal row with an icon followed by the given label. The icon size is
            /// the same named Small size as the label font, so the two match.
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
                // The caller creates and binds the label, so the binding path is chosen there.
                line.Children.Add(infoLabel);
                return line;
            }
        }
    }
}
