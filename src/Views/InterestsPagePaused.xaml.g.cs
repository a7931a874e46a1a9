using System;
using FenleRen.Models;
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views {

    public partial class InterestsPagePaused : ContentPage {

        private void InitializeComponent() {
            var orangeGradientStart = Color.FromHex("#FFA72F");
            var orangeGradientEnd = Color.FromHex("#FF416C");

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("nullToVisibilityConverter", new NullToVisibilityConverter());
            resources.Add("IndexConverter", new IndexValueConverter());
            resources.Add("OrangeGradientEnd", orangeGradientEnd);

            BrowseItemsPage = this;
            SetBinding(Page.TitleProperty, new Binding("Title"));

            var createEventItem = new ToolbarItem { Text = "Create event" };
            createEventItem.Clicked += CreateEvent;
            ToolbarItems.Add(createEventItem);

            // Page layout
            var rowActivityIndic = new RowDefinition { Height = GridLength.Auto };
            var rowCollectionPublic = new RowDefinition { Height = new GridLength(0) };
            var layout = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.RowDefinitions.Add(rowActivityIndic);
            layout.RowDefinitions.Add(rowCollectionPublic);

            var content = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(content, 0);

            // Filter header
            var filterHeader = new Grid {
                Margin = new Thickness(2, 5, 2, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            filterHeader.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            filterHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var filterLabel = new Label {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(10, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(filterLabel, 0);
            Grid.SetColumn(filterLabel, 0);
            filterHeader.Children.Add(filterLabel);

            var clearFiltersBackground = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            clearFiltersBackground.GradientStops.Add(new GradientStop { Color = orangeGradientStart, Offset = 0.1f });
            clearFiltersBackground.GradientStops.Add(new GradientStop { Color = orangeGradientEnd, Offset = 1f });

            var buttonClearFilters = new Frame {
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Background = clearFiltersBackground
            };
            Grid.SetRow(buttonClearFilters, 0);
            Grid.SetColumn(buttonClearFilters, 1);
            var clearFiltersFrameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            clearFiltersFrameTap.Tapped += ClearFiltersClicked;
            buttonClearFilters.GestureRecognizers.Add(clearFiltersFrameTap);

            var clearFiltersLabel = new Label {
                Text = "Clear filters",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var clearFiltersLabelTap = new TapGestureRecognizer();
            clearFiltersLabelTap.Tapped += ClearFiltersClicked;
            clearFiltersLabel.GestureRecognizers.Add(clearFiltersLabelTap);
            buttonClearFilters.Content = clearFiltersLabel;
            filterHeader.Children.Add(buttonClearFilters);
            content.Children.Add(filterHeader);

            // Filters
            var rowNotFound = new RowDefinition { Height = new GridLength(0) };
            var filters = new Grid {
                Margin = new Thickness(10, 5, 10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filters.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filters.RowDefinitions.Add(rowNotFound);
            filters.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filters.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filters.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // City filter
            var cityFilter = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(cityFilter, 0);
            Grid.SetColumn(cityFilter, 0);
            var cityField = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var entCitySearch = new Label {
                Text = "City, State",
                Margin = new Thickness(0, 0, 0, 0),
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var citySearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            citySearchTap.Tapped += StartCitySearch;
            entCitySearch.GestureRecognizers.Add(citySearchTap);
            cityField.Children.Add(entCitySearch);
            cityField.Children.Add(new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0)
            });
            cityFilter.Children.Add(cityField);
            cityFilter.Children.Add(new Image {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF689",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filters.Children.Add(cityFilter);

            // Time filter
            var timeFilter = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(timeFilter, 0);
            Grid.SetColumn(timeFilter, 1);
            var timeField = new StackLayout {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var timePicker = new BorderlessPicker {
                FontSize = 12,
                Title = "Time",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TitleColor = Color.DarkSlateGray
            };
            timePicker.SelectedIndexChanged += TimePickerClicked;
            timePicker.SelectedItem = "SelectedTime";
            timePicker.BackgroundColor = Color.Transparent;
            timePicker.ItemsSource = new string[] { "Morning", "Afternoon", "Evening", "Night" };
            timeField.Children.Add(timePicker);
            timeField.Children.Add(new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0)
            });
            timeFilter.Children.Add(timeField);
            timeFilter.Children.Add(new Image {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF017",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filters.Children.Add(timeFilter);

            // Date filter
            var dateFilter = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(dateFilter, 0);
            Grid.SetColumn(dateFilter, 2);
            var dateField = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var datePicker = new BorderlessDatePicker {
                MaximumDate = new DateTime(2100, 1, 1),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            datePicker.DateSelected += SelectedDate;
            datePicker.FontSize = 12;
            dateField.Children.Add(datePicker);
            dateField.Children.Add(new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0)
            });
            dateFilter.Children.Add(dateField);
            dateFilter.Children.Add(new Image {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF073",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filters.Children.Add(dateFilter);

            // Event type filter
            var typeFilter = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeFilter, 1);
            Grid.SetColumn(typeFilter, 0);
            var typeField = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            var typePicker = new BorderlessPicker {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Title = "Event type"
            };
            typePicker.SelectedIndexChanged += TypePickerClicked;
            typePicker.FontSize = 12;
            typePicker.TitleColor = Color.DarkSlateGray;
            typePicker.SelectedItem = "SelectedType";
            typePicker.ItemsSource = new string[] {
                "Music", "Bars", "Clubbing", "Restaurants", "Comedy", "Outdoors", "Movies", "Arts",
                "Community", "Group Classes", "Sports", "Parks", "Book clubs", "Festivals", "Other"
            };
            typeField.Children.Add(typePicker);
            typeField.Children.Add(new BoxView {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0)
            });
            typeFilter.Children.Add(typeField);
            typeFilter.Children.Add(new Image {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF14E",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filters.Children.Add(typeFilter);

            // No events found
            var notFound = new StackLayout {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(notFound, 2);
            Grid.SetColumn(notFound, 0);
            Grid.SetColumnSpan(notFound, 3);
            var noEventFound1 = new Label {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            notFound.Children.Add(noEventFound1);
            var noEventFound2 = new Label {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            var createEventTap = new TapGestureRecognizer();
            createEventTap.Tapped += TapBrowseEvent;
            noEventFound2.GestureRecognizers.Add(createEventTap);
            notFound.Children.Add(noEventFound2);
            filters.Children.Add(notFound);
            content.Children.Add(filters);

            // Loading indicator
            var activIndic = new ActivityIndicator { IsRunning = true };
            Grid.SetRow(activIndic, 1);
            content.Children.Add(activIndic);

            // Event list
            var publicEvents = new ListView {
                IsEnabled = true,
                HasUnevenRows = true,
                RowHeight = 230,
                SelectionMode = ListViewSelectionMode.Single
            };
            Grid.SetRow(publicEvents, 2);
            publicEvents.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedPublicInterest"));
            publicEvents.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("PastPublicInterests"));
            publicEvents.Margin = new Thickness(20, 10, 20, 10);
            publicEvents.BackgroundColor = Color.White;
            publicEvents.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
            publicEvents.SeparatorVisibility = SeparatorVisibility.None;

            var publicInterestTap = new TapGestureRecognizer();
            publicInterestTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PublicInterestTapped"));
            publicInterestTap.NumberOfTapsRequired = 2;
            publicEvents.GestureRecognizers.Add(publicInterestTap);

            publicEvents.ItemTemplate = new DataTemplate(new PublicInterestTemplate().LoadDataTemplate);
            content.Children.Add(publicEvents);

            layout.Children.Add(content);
            Content = layout;

            RowActivityIndic = rowActivityIndic;
            RowCollectionPublic = rowCollectionPublic;
            ButtonClearFilters = buttonClearFilters;
            RowNotFound = rowNotFound;
            EntCitySearch = entCitySearch;
            TimePicker = timePicker;
            DatePicker = datePicker;
            TypePicker = typePicker;
            NoEventFound1 = noEventFound1;
            NoEventFound2 = noEventFound2;
            LblCreateEvent = createEventTap;
            ActivIndic = activIndic;
            CollectionPublicEvents = publicEvents;
        }
    }
}
