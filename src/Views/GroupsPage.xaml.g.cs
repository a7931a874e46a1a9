using System;
using FenleRen.Models;
using FenleRen.Renderers;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class GroupsPage : ContentPage
    {
        private void InitializeComponent()
        {
            var orangeGradientStart = Color.FromRgb(255, 167, 47);
            var orangeGradientEnd = Color.FromRgb(255, 65, 108);

            var resources = new ResourceDictionary();
            BrowseItemsPage = this;
            Resources = resources;
            resources.Add("nullToVisibilityConverterGroupSize", new NullToVisibilityConverterGroupSize());
            resources.Add("IndexConverter", new IndexValueConverter());
            resources.Add("OrangeGradientEnd", orangeGradientEnd);
            this.SetBinding(TitleProperty, "Title");
            Resources = resources;

            var createEventItem = new ToolbarItem { Text = "Create event" };
            createEventItem.Clicked += CreateEvent;
            ToolbarItems.Add(createEventItem);

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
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

            // Header: "Filter by:" and the clear filters button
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
                FontSize = 12,
                Margin = new Thickness(10, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(filterByLabel, 0);
            Grid.SetColumn(filterByLabel, 0);
            headerGrid.Children.Add(filterByLabel);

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
                    GradientStops = new GradientStopCollection
                    {
                        new GradientStop { Color = orangeGradientStart, Offset = 0.1f },
                        new GradientStop { Color = orangeGradientEnd, Offset = 1f }
                    }
                }
            };
            Grid.SetRow(ButtonClearFilters, 0);
            Grid.SetColumn(ButtonClearFilters, 1);
            var clearFiltersFrameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            clearFiltersFrameTap.Tapped += ClearFiltersClicked;
            ButtonClearFilters.GestureRecognizers.Add(clearFiltersFrameTap);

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
            mainStack.Children.Add(headerGrid);

            // Filters
            var filterGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 5),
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
            var cityEntryStack = new StackLayout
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
            cityEntryStack.Children.Add(EntCitySearch);
            cityEntryStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0)
            });
            cityStack.Children.Add(cityEntryStack);
            cityStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uf689",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(cityStack);

            // Time
            var timeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(timeStack, 0);
            Grid.SetColumn(timeStack, 1);
            var timePickerStack = new StackLayout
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
            timePickerStack.Children.Add(TimePicker);
            timePickerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            timeStack.Children.Add(timePickerStack);
            timeStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uf017",
                    Color = orangeGradientEnd,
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
            var datePickerStack = new StackLayout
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
            datePickerStack.Children.Add(DatePicker);
            datePickerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            dateStack.Children.Add(datePickerStack);
            dateStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uf073",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(dateStack);

            // Event type
            var typeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeStack, 1);
            Grid.SetColumn(typeStack, 0);
            var typePickerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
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
            typePickerStack.Children.Add(TypePicker);
            typePickerStack.Children.Add(new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            });
            typeStack.Children.Add(typePickerStack);
            typeStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Regular",
                    Glyph = "\uf14e",
                    Color = orangeGradientEnd,
                    Size = 12
                }
            });
            filterGrid.Children.Add(typeStack);

            // Private events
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
            PrivateEventsToggled = new Switch
            {
                OnColor = orangeGradientEnd,
                ThumbColor = orangeGradientStart
            };
            PrivateEventsToggled.Toggled += LoadPrivateGroups;
            privateEventsStack.Children.Add(PrivateEventsToggled);
            filterGrid.Children.Add(privateEventsStack);

            // No group found
            var notFoundStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(notFoundStack, 2);
            Grid.SetColumn(notFoundStack, 0);
            Grid.SetColumnSpan(notFoundStack, 3);
            NoGroupFound1 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            notFoundStack.Children.Add(NoGroupFound1);
            NoGroupFound2 = new Label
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
            var browseEventTap = new TapGestureRecognizer();
            browseEventTap.Tapped += TapBrowseEvent;
            NoGroupFound2.GestureRecognizers.Add(browseEventTap);
            notFoundStack.Children.Add(NoGroupFound2);
            filterGrid.Children.Add(notFoundStack);
            mainStack.Children.Add(filterGrid);

            ActivIndic = new ActivityIndicator { IsRunning = true };
            Grid.SetRow(ActivIndic, 1);
            mainStack.Children.Add(ActivIndic);

            // Public groups
            CollectionPublicGroups = new ListView
            {
                HasUnevenRows = true,
                RowHeight = 230,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SelectionMode = ListViewSelectionMode.Single
            };
            Grid.SetRow(CollectionPublicGroups, 2);
            CollectionPublicGroups.SetBinding(ListView.SelectedItemProperty, "SelectedPublicGroup");
            CollectionPublicGroups.Margin = new Thickness(20, 10, 20, 10);
            CollectionPublicGroups.BackgroundColor = Color.White;
            CollectionPublicGroups.VerticalOptions = LayoutOptions.FillAndExpand;
            CollectionPublicGroups.SetBinding(ListView.ItemsSourceProperty, "PublicGroups");
            CollectionPublicGroups.SeparatorVisibility = SeparatorVisibility.None;
            var publicGroupTap = new TapGestureRecognizer();
            publicGroupTap.SetBinding(TapGestureRecognizer.CommandProperty, "PublicGroupTapped");
            publicGroupTap.NumberOfTapsRequired = 2;
            CollectionPublicGroups.GestureRecognizers.Add(publicGroupTap);
            var publicGroupTemplateLoader = new PublicGroupTemplate { root = this };
            var publicGroupTemplate = new DataTemplate(publicGroupTemplateLoader.LoadDataTemplate);
            publicGroupTemplateLoader.parentValues = new object[] { publicGroupTemplate, CollectionPublicGroups, mainStack, rootGrid, this };
            CollectionPublicGroups.ItemTemplate = publicGroupTemplate;
            mainStack.Children.Add(CollectionPublicGroups);

            // Private groups
            CollectionPrivateGroups = new ListView
            {
                HasUnevenRows = true,
                RowHeight = 230,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SelectionMode = ListViewSelectionMode.Single
            };
            Grid.SetRow(CollectionPrivateGroups, 3);
            CollectionPrivateGroups.SetBinding(ListView.SelectedItemProperty, "SelectedPrivateGroup");
            CollectionPrivateGroups.Margin = new Thickness(20, 10, 20, 10);
            CollectionPrivateGroups.BackgroundColor = Color.White;
            CollectionPrivateGroups.VerticalOptions = LayoutOptions.FillAndExpand;
            CollectionPrivateGroups.SetBinding(ListView.ItemsSourceProperty, "PrivateGroups");
            CollectionPrivateGroups.SeparatorVisibility = SeparatorVisibility.None;
            var privateGroupTap = new TapGestureRecognizer();
            privateGroupTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivateGroupTapped");
            privateGroupTap.NumberOfTapsRequired = 2;
            CollectionPrivateGroups.GestureRecognizers.Add(privateGroupTap);
            var privateGroupTemplateLoader = new PrivateGroupTemplate { root = this };
            var privateGroupTemplate = new DataTemplate(privateGroupTemplateLoader.LoadDataTemplate);
            privateGroupTemplateLoader.parentValues = new object[] { privateGroupTemplate, CollectionPrivateGroups, mainStack, rootGrid, this };
            CollectionPrivateGroups.ItemTemplate = privateGroupTemplate;
            mainStack.Children.Add(CollectionPrivateGroups);

            rootGrid.Children.Add(mainStack);
            Content = rootGrid;
        }
    }
}
