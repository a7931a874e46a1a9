/*
 * Builds the past-events page in code: filter controls above public and private event lists bound
 * by property name.
 */
using System;
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.ViewModels;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestsPagePast : ContentPage
    {
        private void InitializeComponent()
        {
            var orangeStart = Color.FromHex("#FFA72F");
            var orangeEnd = Color.FromHex("#FF416C");

            BrowseItemsPage = this;

            Resources = new ResourceDictionary
            {
                { "nullToVisibilityConverter", new NullToVisibilityConverter() },
                { "IndexConverter", new IndexValueConverter() },
                { "OrangeGradientEnd", orangeEnd }
            };

            this.SetBinding(TitleProperty, "Title");

            var createEventItem = new ToolbarItem { Text = "Create event" };
            createEventItem.Clicked += CreateEvent;
            ToolbarItems.Add(createEventItem);

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 20, 0, 0)
            };
            RowActivityIndic = new RowDefinition { Height = GridLength.Auto };
            RowCollectionPublic = new RowDefinition { Height = new GridLength(0) };
            RowCollectionPrivate = new RowDefinition { Height = new GridLength(0) };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(RowActivityIndic);
            rootGrid.RowDefinitions.Add(RowCollectionPublic);
            rootGrid.RowDefinitions.Add(RowCollectionPrivate);

            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(mainStack, 0);

            // Header with the "Filter by" caption and the clear button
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

            var filterLabel = new Label
            {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(10, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(filterLabel, 0);
            Grid.SetColumn(filterLabel, 0);
            headerGrid.Children.Add(filterLabel);

            ButtonClearFilters = new Frame
            {
                CornerRadius = 20f,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Background = new LinearGradientBrush
                {
                    EndPoint = new Point(1, 0),
                    GradientStops =
                    {
                        new GradientStop { Color = orangeStart, Offset = 0.1f },
                        new GradientStop { Color = orangeEnd, Offset = 1f }
                    }
                }
            };
            Grid.SetRow(ButtonClearFilters, 0);
            Grid.SetColumn(ButtonClearFilters, 1);
            var clearFrameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            clearFrameTap.Tapped += ClearFiltersClicked;
            ButtonClearFilters.GestureRecognizers.Add(clearFrameTap);

            var clearLabel = new Label
            {
                Text = "Clear filters",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var clearLabelTap = new TapGestureRecognizer();
            clearLabelTap.Tapped += ClearFiltersClicked;
            clearLabel.GestureRecognizers.Add(clearLabelTap);
            ButtonClearFilters.Content = clearLabel;
            headerGrid.Children.Add(ButtonClearFilters);
            mainStack.Children.Add(headerGrid);

            // Filters
            var filterGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            RowNotFound = new RowDefinition { Height = new GridLength(0) };
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(RowNotFound);
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // City
            var cityStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(cityStack, 0);
            Grid.SetColumn(cityStack, 0);
            var cityInnerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            EntCitySearch = new Label
            {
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
            EntCitySearch.GestureRecognizers.Add(citySearchTap);
            cityInnerStack.Children.Add(EntCitySearch);
            cityInnerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0)
            });
            cityStack.Children.Add(cityInnerStack);
            cityStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF689",
                    Color = orangeEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(cityStack);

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
            var timeInnerStack = new StackLayout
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
            timeInnerStack.Children.Add(TimePicker);
            timeInnerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            timeStack.Children.Add(timeInnerStack);
            timeStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF017",
                    Color = orangeEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(timeStack);

            // Date
            var dateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(dateStack, 0);
            Grid.SetColumn(dateStack, 2);
            var dateInnerStack = new StackLayout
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
            dateInnerStack.Children.Add(DatePicker);
            dateInnerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            dateStack.Children.Add(dateInnerStack);
            dateStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF073",
                    Color = orangeEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(dateStack);

            // Event type
            var typeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeStack, 1);
            Grid.SetColumn(typeStack, 0);
            var typeInnerStack = new StackLayout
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
                "Music", "Bars", "Clubbing", "Restaurants", "Comedy", "Outdoors", "Movies", "Arts",
                "Community", "Group Classes", "Sports", "Parks", "Book clubs", "Festivals", "Other"
            };
            typeInnerStack.Children.Add(TypePicker);
            typeInnerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            typeStack.Children.Add(typeInnerStack);
            typeStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uF14E",
                    Color = orangeEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(typeStack);

            // Private events switch
            var privateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(privateStack, 1);
            Grid.SetColumn(privateStack, 1);
            Grid.SetColumnSpan(privateStack, 2);
            privateStack.Children.Add(new Label
            {
                Text = "Private events",
                TextColor = Color.DarkSlateGray,
                FontSize = 12
            });
            PrivateEventsToggled = new Switch
            {
                OnColor = orangeEnd,
                ThumbColor = orangeStart
            };
            PrivateEventsToggled.Toggled += LoadPrivateInterests;
            privateStack.Children.Add(PrivateEventsToggled);
            filterGrid.Children.Add(privateStack);

            // Messages shown when nothing was found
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
            filterGrid.Children.Add(notFoundStack);
            mainStack.Children.Add(filterGrid);

            ActivIndic = new ActivityIndicator { IsRunning = true };
            Grid.SetRow(ActivIndic, 1);
            mainStack.Children.Add(ActivIndic);

            // Public events
            CollectionPublicEvents = new ListView
            {
                IsEnabled = true,
                HasUnevenRows = true,
                RowHeight = 230,
                SelectionMode = ListViewSelectionMode.Single,
                Margin = new Thickness(20, 10, 20, 10),
                BackgroundColor = Color.White,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(CollectionPublicEvents, 2);
            CollectionPublicEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPublicInterest");
            CollectionPublicEvents.SetBinding(ListView.ItemsSourceProperty, "PastPublicInterests");
            var publicTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            publicTap.SetBinding(TapGestureRecognizer.CommandProperty, "PublicInterestTapped");
            CollectionPublicEvents.GestureRecognizers.Add(publicTap);
            CollectionPublicEvents.ItemTemplate = new DataTemplate(new PublicInterestsTemplate().LoadDataTemplate);
            mainStack.Children.Add(CollectionPublicEvents);

            // Private events
            CollectionPrivateEvents = new ListView
            {
                IsEnabled = true,
                HasUnevenRows = true,
                RowHeight = 230,
                SelectionMode = ListViewSelectionMode.Single,
                Margin = new Thickness(20, 10, 20, 10),
                BackgroundColor = Color.White,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(CollectionPrivateEvents, 3);
            CollectionPrivateEvents.SetBinding(ListView.SelectedItemProperty, "SelectedPrivateInterest");
            CollectionPrivateEvents.SetBinding(ListView.ItemsSourceProperty, "PastPrivateInterests");
            var privateTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            privateTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivateInterestTapped");
            CollectionPrivateEvents.GestureRecognizers.Add(privateTap);
            CollectionPrivateEvents.ItemTemplate = new DataTemplate(new PrivateInterestsTemplate().LoadDataTemplate);
            mainStack.Children.Add(CollectionPrivateEvents);

            rootGrid.Children.Add(mainStack);
            Content = rootGrid;
        }
    }
}
