/*
 * Builds the interests page in code: filters, a private-events switch, an empty-state message, and
 * public and private lists.
 */
using System;
using System.Net;

using Xamarin.Forms;

using FenleRen.Models;
using FenleRen.ViewModels;
using FenleRen.Renderers;

using Xamarin.Essentials;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Net.Http.Headers;

namespace FenleRen.Views
{
    public partial class InterestsPage : ContentPage
    {
        private void InitializeComponent()
        {
            var orangeGradientStart = Color.FromHex("#FFA72F");
            var orangeGradientEnd = Color.FromHex("#FF416C");

            Image CreateIcon(string fontFamily, string glyph, LayoutOptions verticalOptions, LayoutOptions horizontalOptions)
            {
                return new Image
                {
                    VerticalOptions = verticalOptions,
                    HorizontalOptions = horizontalOptions,
                    Source = new FontImageSource
                    {
                        FontFamily = fontFamily,
                        Glyph = glyph,
                        Color = orangeGradientEnd,
                        Size = 12
                    }
                };
            }

            BoxView CreateUnderline()
            {
                return new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.DarkSlateGray,
                    Margin = new Thickness(0)
                };
            }

            BrowseItemsPage = this;

            Resources = new ResourceDictionary();
            Resources.Add("nullToVisibilityConverter", new NullToVisibilityConverter());
            Resources.Add("IndexConverter", new IndexValueConverter());
            Resources.Add("OrangeGradientEnd", orangeGradientEnd);

            this.SetBinding(TitleProperty, "Title");

            var createEventItem = new ToolbarItem { Text = "Create event" };
            createEventItem.Clicked += CreateEvent;
            ToolbarItems.Add(createEventItem);

            // Page layout
            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            RowActivityIndic = new RowDefinition { Height = GridLength.Auto };
            RowCollectionPublic = new RowDefinition { Height = new GridLength(0) };
            RowCollectionPrivate = new RowDefinition { Height = new GridLength(0) };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(RowActivityIndic);
            mainGrid.RowDefinitions.Add(RowCollectionPublic);
            mainGrid.RowDefinitions.Add(RowCollectionPrivate);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(contentStack, 0);

            // Header with "Clear filters" button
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

            var clearFiltersGradient = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            clearFiltersGradient.GradientStops.Add(new GradientStop(orangeGradientStart, 0.1f));
            clearFiltersGradient.GradientStops.Add(new GradientStop(orangeGradientEnd, 1f));

            ButtonClearFilters = new Frame
            {
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Background = clearFiltersGradient
            };
            Grid.SetRow(ButtonClearFilters, 0);
            Grid.SetColumn(ButtonClearFilters, 1);
            var clearFiltersTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            clearFiltersTap.Tapped += ClearFiltersClicked;
            ButtonClearFilters.GestureRecognizers.Add(clearFiltersTap);

            var clearFiltersLabel = new Label
            {
                Text = "Clear filters",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var clearFiltersLabelTap = new TapGestureRecognizer();
            clearFiltersLabelTap.Tapped += ClearFiltersClicked;
            clearFiltersLabel.GestureRecognizers.Add(clearFiltersLabelTap);
            ButtonClearFilters.Content = clearFiltersLabel;
            headerGrid.Children.Add(ButtonClearFilters);

            contentStack.Children.Add(headerGrid);

            // Filters
            var filtersGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            RowNotFound = new RowDefinition { Height = new GridLength(0) };
            filtersGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filtersGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filtersGrid.RowDefinitions.Add(RowNotFound);
            filtersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filtersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filtersGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // City
            var cityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(cityStack, 0);
            Grid.SetColumn(cityStack, 0);

            var cityFieldStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            EntCitySearch = new Label
            {
                Text = "City, State",
                Margin = new Thickness(0),
                LineBreakMode = LineBreakMode.NoWrap,
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var citySearchTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            citySearchTap.Tapped += StartCitySearch;
            EntCitySearch.GestureRecognizers.Add(citySearchTap);
            cityFieldStack.Children.Add(EntCitySearch);

            var cityUnderline = CreateUnderline();
            cityUnderline.HorizontalOptions = LayoutOptions.FillAndExpand;
            cityUnderline.VerticalOptions = LayoutOptions.Start;
            cityFieldStack.Children.Add(cityUnderline);
            cityStack.Children.Add(cityFieldStack);

            cityStack.Children.Add(CreateIcon("FontAwesome5Solid", "\uF689", LayoutOptions.Center, LayoutOptions.FillAndExpand));
            filtersGrid.Children.Add(cityStack);

            // Time of day
            var timeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(timeStack, 0);
            Grid.SetColumn(timeStack, 1);

            var timeFieldStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            TimePicker = new BorderlessPicker
            {
                FontSize = 12,
                Title = "Time",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TitleColor = Color.DarkSlateGray
            };
            TimePicker.SelectedIndexChanged += TimePickerClicked;
            TimePicker.SelectedItem = "SelectedTime";
            TimePicker.BackgroundColor = Color.Transparent;
            TimePicker.ItemsSource = new string[] { "Morning", "Afternoon", "Evening", "Night" };
            timeFieldStack.Children.Add(TimePicker);
            timeFieldStack.Children.Add(CreateUnderline());
            timeStack.Children.Add(timeFieldStack);

            timeStack.Children.Add(CreateIcon("FontAwesome5Regular", "\uF017", LayoutOptions.Center, LayoutOptions.Start));
            filtersGrid.Children.Add(timeStack);

            // Date
            var dateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(dateStack, 0);
            Grid.SetColumn(dateStack, 2);

            var dateFieldStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            DatePicker = new BorderlessDatePicker
            {
                MaximumDate = new DateTime(2099, 12, 31),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            DatePicker.DateSelected += SelectedDate;
            DatePicker.FontSize = 12;
            dateFieldStack.Children.Add(DatePicker);
            dateFieldStack.Children.Add(CreateUnderline());
            dateStack.Children.Add(dateFieldStack);

            dateStack.Children.Add(CreateIcon("FontAwesome5Regular", "\uF073", LayoutOptions.Center, LayoutOptions.FillAndExpand));
            filtersGrid.Children.Add(dateStack);

            // Event type
            var typeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeStack, 1);
            Grid.SetColumn(typeStack, 0);

            var typeFieldStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            TypePicker = new BorderlessPicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Title = "Event type"
            };
            TypePicker.SelectedIndexChanged += TypePickerClicked;
            TypePicker.FontSize = 12;
            TypePicker.TitleColor = Color.DarkSlateGray;
            TypePicker.SelectedItem = "SelectedType";
            TypePicker.ItemsSource = new string[]
            {
                "Music",
                "Bars",
                "Clubbing",
                "Restaurants",
                "Comedy",
                "Outdoors",
                "Movies",
                "Arts",
                "Community",
                "Group Classes",
                "Sports",
                "Parks",
                "Book clubs",
                "Festivals",
                "Other"
            };
            typeFieldStack.Children.Add(TypePicker);
            typeFieldStack.Children.Add(CreateUnderline());
            typeStack.Children.Add(typeFieldStack);

            typeStack.Children.Add(CreateIcon("FontAwesome5Regular", "\uF14E", LayoutOptions.FillAndExpand, LayoutOptions.FillAndExpand));
            filtersGrid.Children.Add(typeStack);

            // Private events toggle
            var privateEventsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(privateEventsStack, 1);
            Grid.SetColumn(privateEventsStack, 1);
            Grid.SetColumnSpan(privateEventsStack, 2);

            privateEventsStack.Children.Add(new Label
            {
                Text = "Private events",
                TextColor = Color.DarkSlateGray,
                FontSize = 12
            });

            PrivateEventsToggled = new Xamarin.Forms.Switch
            {
                OnColor = orangeGradientEnd,
                ThumbColor = orangeGradientStart
            };
            PrivateEventsToggled.Toggled += LoadPrivateInterests;
            privateEventsStack.Children.Add(PrivateEventsToggled);
            filtersGrid.Children.Add(privateEventsStack);

            // No events found
            var notFoundStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(notFoundStack, 2);
            Grid.SetColumn(notFoundStack, 0);
            Grid.SetColumnSpan(notFoundStack, 3);

            NoEventFound1 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            notFoundStack.Children.Add(NoEventFound1);

            NoEventFound2 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            LblCreateEvent = new TapGestureRecognizer();
            LblCreateEvent.Tapped += TapBrowseEvent;
            NoEventFound2.GestureRecognizers.Add(LblCreateEvent);
            notFoundStack.Children.Add(NoEventFound2);
            filtersGrid.Children.Add(notFoundStack);

            contentStack.Children.Add(filtersGrid);

            // Activity indicator
            ActivIndic = new ActivityIndicator { IsRunning = true };
            Grid.SetRow(ActivIndic, 1);
            contentStack.Children.Add(ActivIndic);

            // Public events
            CollectionPublicEvents = new ListView
            {
                IsEnabled = true,
                HasUnevenRows = true,
                RowHeight = 230,
                SelectionMode = ListViewSelectionMode.Single
            };
            Grid.SetRow(CollectionPublicEvents, 2);
            CollectionPublicEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPublicInterest");
            CollectionPublicEvents.SetBinding(ListView.ItemsSourceProperty, "PublicInterests");
            CollectionPublicEvents.Margin = new Thickness(20, 10, 20, 10);
            CollectionPublicEvents.BackgroundColor = Color.White;
            CollectionPublicEvents.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
            CollectionPublicEvents.SeparatorVisibility = SeparatorVisibility.None;

            var publicInterestTap = new TapGestureRecognizer();
            publicInterestTap.SetBinding(TapGestureRecognizer.CommandProperty, "PublicInterestTapped");
            publicInterestTap.NumberOfTapsRequired = 2;
            CollectionPublicEvents.GestureRecognizers.Add(publicInterestTap);

            CollectionPublicEvents.ItemTemplate = new DataTemplate(new PublicInterestTemplate().LoadDataTemplate);
            contentStack.Children.Add(CollectionPublicEvents);

            // Private events
            CollectionPrivateEvents = new ListView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SelectionMode = ListViewSelectionMode.Single
            };
            Grid.SetRow(CollectionPrivateEvents, 3);
            CollectionPrivateEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPrivateInterest");
            CollectionPrivateEvents.HasUnevenRows = true;
            CollectionPrivateEvents.RowHeight = 230;
            CollectionPrivateEvents.Margin = new Thickness(10, 0, 10, 0);
            CollectionPrivateEvents.BackgroundColor = Color.White;
            CollectionPrivateEvents.SeparatorVisibility = SeparatorVisibility.None;

            var privateInterestTap = new TapGestureRecognizer();
            privateInterestTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivateInterestTapped");
            privateInterestTap.NumberOfTapsRequired = 2;
            CollectionPrivateEvents.GestureRecognizers.Add(privateInterestTap);

            CollectionPrivateEvents.ItemTemplate = new DataTemplate(new PrivateInterestTemplate().LoadDataTemplate);
            contentStack.Children.Add(CollectionPrivateEvents);

            mainGrid.Children.Add(contentStack);
            Content = mainGrid;
        }
    }
}
