/*
 * Builds the event-browsing page in code: a filter header, a loading indicator, and public and
 * private event lists.
 */
using FenleRen;
using FenleRen.ViewModels;
using FenleRen.Views;
using FenleRen.Models;
using FenleRen.Renderers;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// Both event lists sit in grid rows of zero height, so they start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            var orangeGradientStart = new Color(1, 0.6549019813537598, 0.18431372940540314, 1);
            var orangeGradientEnd = new Color(1, 0.2549019753932953, 0.42352941632270813, 1);

            this.Resources = new ResourceDictionary
            {
                { "nullToVisibilityConverter", new NullToVisibilityConverter() },
                { "IndexConverter", new IndexValueConverter() },
                { "OrangeGradientEnd", orangeGradientEnd }
            };
            this.SetBinding(Page.TitleProperty, new Binding("Title"));

            var createEventItem = new ToolbarItem { Text = "Create event" };
            createEventItem.Clicked += this.CreateEvent;
            this.ToolbarItems.Add(createEventItem);

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 0)
            };
            var headerRow = new RowDefinition { Height = GridLength.Auto };
            var rowActivityIndic = new RowDefinition { Height = GridLength.Auto };
            var rowCollectionPublic = new RowDefinition { Height = new GridLength(0) };
            var rowCollectionPrivate = new RowDefinition { Height = new GridLength(0) };
            grid.RowDefinitions.Add(headerRow);
            grid.RowDefinitions.Add(rowActivityIndic);
            grid.RowDefinitions.Add(rowCollectionPublic);
            grid.RowDefinitions.Add(rowCollectionPrivate);

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(headerLayout, 0);

            // Header: "Filter by" with apply / clear buttons
            var headerGrid = new Grid
            {
                Margin = new Thickness(2, 5, 2, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var filterByLabel = new Label
            {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(10, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(filterByLabel, 0);
            Grid.SetColumn(filterByLabel, 0);
            headerGrid.Children.Add(filterByLabel);

            var filterButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35
            };
            Grid.SetRow(filterButtons, 0);
            Grid.SetColumn(filterButtons, 1);

            var applyBackground = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            applyBackground.GradientStops.Add(new GradientStop { Color = orangeGradientStart, Offset = 0.1f });
            applyBackground.GradientStops.Add(new GradientStop { Color = orangeGradientEnd, Offset = 1f });
            var buttonApplyFilters = new Frame
            {
                StyleId = "ButtonApplyFilters",
                CornerRadius = 20f,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                WidthRequest = 75,
                Background = applyBackground
            };
            var applyTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            applyTap.Tapped += this.ApplyFiltersClicked;
            buttonApplyFilters.GestureRecognizers.Add(applyTap);
            var applyLabel = new Label
            {
                Text = "Apply",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var applyLabelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            applyLabelTap.Tapped += this.ApplyFiltersClicked;
            applyLabel.GestureRecognizers.Add(applyLabelTap);
            buttonApplyFilters.Content = applyLabel;
            filterButtons.Children.Add(buttonApplyFilters);

            var clearFiltersBackground = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            clearFiltersBackground.GradientStops.Add(new GradientStop { Color = orangeGradientStart, Offset = 0.1f });
            clearFiltersBackground.GradientStops.Add(new GradientStop { Color = orangeGradientEnd, Offset = 1f });
            var buttonClearFilters = new Frame
            {
                StyleId = "ButtonClearFilters",
                CornerRadius = 20f,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                WidthRequest = 100,
                Padding = new Thickness(5),
                Background = clearFiltersBackground
            };
            var clearFiltersTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            clearFiltersTap.Tapped += this.ClearFiltersClicked;
            buttonClearFilters.GestureRecognizers.Add(clearFiltersTap);
            var clearFiltersLabel = new Label
            {
                Text = "Clear filters",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var clearFiltersLabelTap = new TapGestureRecognizer();
            clearFiltersLabelTap.Tapped += this.ClearFiltersClicked;
            clearFiltersLabel.GestureRecognizers.Add(clearFiltersLabelTap);
            buttonClearFilters.Content = clearFiltersLabel;
            filterButtons.Children.Add(buttonClearFilters);
            headerGrid.Children.Add(filterButtons);
            headerLayout.Children.Add(headerGrid);

            // Filter controls
            var filterGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            var rowNotFound = new RowDefinition { Height = new GridLength(0) };
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(rowNotFound);
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var cityFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(cityFilter, 0);
            Grid.SetColumn(cityFilter, 0);
            var cityField = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var entCitySearch = new Label
            {
                StyleId = "EntCitySearch",
                Text = "City, State",
                Margin = new Thickness(0, 0, 0, 0),
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var citySearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            citySearchTap.Tapped += this.StartCitySearch;
            entCitySearch.GestureRecognizers.Add(citySearchTap);
            cityField.Children.Add(entCitySearch);
            var cityUnderline = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            cityField.Children.Add(cityUnderline);
            cityFilter.Children.Add(cityField);
            var cityIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF689",
                    Color = orangeGradientEnd,
                    Size = 16
                }
            };
            cityFilter.Children.Add(cityIcon);
            filterGrid.Children.Add(cityFilter);

            var timeFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(timeFilter, 0);
            Grid.SetColumn(timeFilter, 1);
            var timeField = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var timePicker = new BorderlessPicker
            {
                StyleId = "TimePicker",
                FontSize = 12,
                Title = "Time",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TitleColor = Color.DarkSlateGray
            };
            timePicker.SelectedIndexChanged += this.TimePickerClicked;
            timePicker.SelectedItem = "SelectedTime";
            timePicker.BackgroundColor = Color.Transparent;
            timePicker.ItemsSource = new string[] { "Morning", "Afternoon", "Evening", "Night" };
            timeField.Children.Add(timePicker);
            var timeUnderline = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            timeField.Children.Add(timeUnderline);
            timeFilter.Children.Add(timeField);
            var timeIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF017",
                    Color = orangeGradientEnd,
                    Size = 16
                }
            };
            timeFilter.Children.Add(timeIcon);
            filterGrid.Children.Add(timeFilter);

            var dateFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(dateFilter, 0);
            Grid.SetColumn(dateFilter, 2);
            var dateField = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var datePicker = new BorderlessDatePicker
            {
                StyleId = "DatePicker",
                MaximumDate = new DateTime(2099, 12, 31),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            datePicker.DateSelected += this.SelectedDate;
            datePicker.FontSize = 12;
            dateField.Children.Add(datePicker);
            var dateUnderline = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            dateField.Children.Add(dateUnderline);
            dateFilter.Children.Add(dateField);
            var dateIcon = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF073",
                    Color = orangeGradientEnd,
                    Size = 16
                }
            };
            dateFilter.Children.Add(dateIcon);
            filterGrid.Children.Add(dateFilter);

            var typeFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeFilter, 1);
            Grid.SetColumn(typeFilter, 0);
            var typeField = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            var typePicker = new BorderlessPicker
            {
                StyleId = "TypePicker",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Title = "Event type"
            };
            typePicker.SelectedIndexChanged += this.TypePickerClicked;
            typePicker.FontSize = 12;
            typePicker.TitleColor = Color.DarkSlateGray;
            typePicker.SelectedItem = "SelectedType";
            typePicker.ItemsSource = new string[]
            {
                "Music", "Bars", "Clubbing", "Restaurants", "Comedy", "Outdoors", "Movies", "Arts",
                "Community", "Group classes", "Sporting events", "Parks", "Book clubs", "Festivals", "Other"
            };
            typeField.Children.Add(typePicker);
            var typeUnderline = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            typeField.Children.Add(typeUnderline);
            typeFilter.Children.Add(typeField);
            var typeIcon = new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF14E",
                    Color = orangeGradientEnd,
                    Size = 16
                }
            };
            typeFilter.Children.Add(typeIcon);
            filterGrid.Children.Add(typeFilter);

            var privateEventsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(privateEventsRow, 1);
            Grid.SetColumn(privateEventsRow, 1);
            Grid.SetColumnSpan(privateEventsRow, 2);
            var privateEventsLabel = new Label
            {
                Text = "Private events",
                TextColor = Color.DarkSlateGray,
                FontSize = 16
            };
            privateEventsRow.Children.Add(privateEventsLabel);
            var privateSwitch = new Switch
            {
                StyleId = "PrivateEventsToggled",
                OnColor = orangeGradientEnd,
                ThumbColor = orangeGradientStart
            };
            privateSwitch.Toggled += this.LoadPrivateEvents;
            privateEventsRow.Children.Add(privateSwitch);
            filterGrid.Children.Add(privateEventsRow);

            var keywordsSearch = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(keywordsSearch, 2);
            Grid.SetColumn(keywordsSearch, 0);
            Grid.SetColumnSpan(keywordsSearch, 3);
            var keywordsRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var searchKeywords = new Editor
            {
                StyleId = "SearchKeywords",
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                MaxLength = 50,
                AutoSize = EditorAutoSizeOption.TextChanges,
                Placeholder = "Search keywords",
                FontSize = 16,
                IsSpellCheckEnabled = true,
                IsTextPredictionEnabled = true
            };
            Grid.SetRow(searchKeywords, 2);
            Grid.SetColumn(searchKeywords, 0);
            Grid.SetColumnSpan(searchKeywords, 3);
            keywordsRow.Children.Add(searchKeywords);
            var searchKeywordsButtonSource = new FontImageSource
            {
                StyleId = "SearchKeywordsButtonSource",
                FontFamily = "FontAwesome5Solid",
                Glyph = "\uF002",
                Color = orangeGradientEnd,
                Size = 18
            };
            var searchKeywordsButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = searchKeywordsButtonSource
            };
            searchKeywordsButton.Clicked += this.StartSearchKeywords;
            keywordsRow.Children.Add(searchKeywordsButton);
            keywordsSearch.Children.Add(keywordsRow);
            var keywordsUnderline = new BoxView
            {
                Color = Color.DarkSlateGray,
                BackgroundColor = Color.DarkSlateGray,
                HeightRequest = 1,
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            keywordsSearch.Children.Add(keywordsUnderline);
            filterGrid.Children.Add(keywordsSearch);

            var noEventFound = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(noEventFound, 3);
            Grid.SetColumn(noEventFound, 0);
            Grid.SetColumnSpan(noEventFound, 3);
            var noEventFound1 = new Label
            {
                StyleId = "NoEventFound1",
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noEventFound.Children.Add(noEventFound1);
            var noEventFound2 = new Label
            {
                StyleId = "NoEventFound2",
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            var lblCreateEvent = new TapGestureRecognizer { StyleId = "LblCreateEvent" };
            lblCreateEvent.Tapped += this.TapCreateEvent;
            noEventFound2.GestureRecognizers.Add(lblCreateEvent);
            noEventFound.Children.Add(noEventFound2);
            filterGrid.Children.Add(noEventFound);

            headerLayout.Children.Add(filterGrid);
            grid.Children.Add(headerLayout);

            var activityIndicator = new ActivityIndicator
            {
                StyleId = "ActivIndic",
                IsRunning = false,
                Color = orangeGradientEnd
            };
            Grid.SetRow(activityIndicator, 1);
            grid.Children.Add(activityIndicator);

            var collectionPublicEvents = new ListView
            {
                StyleId = "CollectionPublicEvents",
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                HasUnevenRows = true,
                RowHeight = 230,
                SelectionMode = ListViewSelectionMode.Single,
                IsEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Margin = new Thickness(20, 10, 20, 10),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(collectionPublicEvents, 2);
            collectionPublicEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPublicEvent");
            collectionPublicEvents.SetBinding(ListView.ItemsSourceProperty, "PublicEvents");
            var publicEventTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            publicEventTap.SetBinding(TapGestureRecognizer.CommandProperty, "PublicEventTapped");
            collectionPublicEvents.GestureRecognizers.Add(publicEventTap);
            collectionPublicEvents.ItemTemplate = new DataTemplate(new PublicEventsTemplate { root = this }.LoadDataTemplate);
            grid.Children.Add(collectionPublicEvents);

            var collectionPrivateEvents = new ListView
            {
                StyleId = "CollectionPrivateEvents",
                SelectionMode = ListViewSelectionMode.Single,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                RowHeight = 230,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(collectionPrivateEvents, 3);
            collectionPrivateEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPrivateEvent");
            collectionPrivateEvents.SetBinding(ListView.ItemsSourceProperty, "PrivateEvents");
            var privateEventTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            privateEventTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivateEventTapped");
            collectionPrivateEvents.GestureRecognizers.Add(privateEventTap);
            collectionPrivateEvents.ItemTemplate = new DataTemplate(new PrivateEventsTemplate { root = this }.LoadDataTemplate);
            grid.Children.Add(collectionPrivateEvents);

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("BrowseItemsPage", this);
            if (this.StyleId == null)
            {
                this.StyleId = "BrowseItemsPage";
            }
            nameScope.RegisterName("RowActivityIndic", rowActivityIndic);
            nameScope.RegisterName("RowCollectionPublic", rowCollectionPublic);
            nameScope.RegisterName("RowCollectionPrivate", rowCollectionPrivate);
            nameScope.RegisterName("ButtonApplyFilters", buttonApplyFilters);
            nameScope.RegisterName("ButtonClearFilters", buttonClearFilters);
            nameScope.RegisterName("RowNotFound", rowNotFound);
            nameScope.RegisterName("EntCitySearch", entCitySearch);
            nameScope.RegisterName("TimePicker", timePicker);
            nameScope.RegisterName("DatePicker", datePicker);
            nameScope.RegisterName("TypePicker", typePicker);
            nameScope.RegisterName("PrivateEventsToggled", privateSwitch);
            nameScope.RegisterName("SearchKeywords", searchKeywords);
            nameScope.RegisterName("SearchKeywordsButtonSource", searchKeywordsButtonSource);
            nameScope.RegisterName("NoEventFound1", noEventFound1);
            nameScope.RegisterName("NoEventFound2", noEventFound2);
            nameScope.RegisterName("LblCreateEvent", lblCreateEvent);
            nameScope.RegisterName("ActivIndic", activityIndicator);
            nameScope.RegisterName("CollectionPublicEvents", collectionPublicEvents);
            nameScope.RegisterName("CollectionPrivateEvents", collectionPrivateEvents);

            BrowseItemsPage = this;
            RowActivityIndic = rowActivityIndic;
            RowCollectionPublic = rowCollectionPublic;
            RowCollectionPrivate = rowCollectionPrivate;
            ButtonApplyFilters = buttonApplyFilters;
            ButtonClearFilters = buttonClearFilters;
            RowNotFound = rowNotFound;
            EntCitySearch = entCitySearch;
            TimePicker = timePicker;
            DatePicker = datePicker;
            TypePicker = typePicker;
            PrivateEventsToggled = privateSwitch;
            SearchKeywords = searchKeywords;
            SearchKeywordsButtonSource = searchKeywordsButtonSource;
            NoEventFound1 = noEventFound1;
            NoEventFound2 = noEventFound2;
            LblCreateEvent = lblCreateEvent;
            ActivIndic = activityIndicator;
            CollectionPublicEvents = collectionPublicEvents;
            CollectionPrivateEvents = collectionPrivateEvents;

            this.Content = grid;
        }
    }
}
