/*
 * Builds the whole page layout in code: filter row, loading indicator, empty-state labels and
 * event list.
 */
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPagePast : ContentPage
    {
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("nullToVisibilityConverter", new NullToVisibilityConverter());
            resources.Add("IndexConverter", new IndexValueConverter());
            resources.Add("OrangeGradientEnd", Color.FromHex("#FF416C"));
            Resources = resources;
            Title = "Hosting";

            BrowseOwnerPage = this;

            var pageGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0)
            };
            RowCollectionOwner = new RowDefinition { Height = GridLength.Star };
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(RowCollectionOwner);

            var filterGrid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            Grid.SetRow(filterGrid, 0);
            RowActivityIndic = new RowDefinition { Height = new GridLength(40) };
            RowNotFound = new RowDefinition { Height = new GridLength(0) };
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            filterGrid.RowDefinitions.Add(RowActivityIndic);
            filterGrid.RowDefinitions.Add(RowNotFound);
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var filterLabel = new Label
            {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(filterLabel, 0);
            Grid.SetColumn(filterLabel, 0);
            filterGrid.Children.Add(filterLabel);

            var clearFiltersGradient = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            clearFiltersGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("#FFA72F"), Offset = 0.1f });
            clearFiltersGradient.GradientStops.Add(new GradientStop { Color = Color.FromHex("#FF416C"), Offset = 1f });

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
            Grid.SetColumn(ButtonClearFilters, 2);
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
            filterGrid.Children.Add(ButtonClearFilters);

            var timeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(timeStack, 1);
            Grid.SetColumn(timeStack, 0);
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
            TimePicker.ItemsSource = new[] { "Morning", "Afternoon", "Evening", "Night" };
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
                    Color = Color.FromHex("#FF416C"),
                    Size = 12
                }
            });
            filterGrid.Children.Add(timeStack);

            var dateStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(dateStack, 1);
            Grid.SetColumn(dateStack, 1);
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
                    Color = Color.FromHex("#FF416C"),
                    Size = 12
                }
            });
            filterGrid.Children.Add(dateStack);

            var typeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(typeStack, 1);
            Grid.SetColumn(typeStack, 2);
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
            TypePicker.ItemsSource = new[]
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
                    Color = Color.FromHex("#FF416C"),
                    Size = 12
                }
            });
            filterGrid.Children.Add(typeStack);

            ActivIndic = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            Grid.SetRow(ActivIndic, 2);
            Grid.SetColumn(ActivIndic, 0);
            Grid.SetColumnSpan(ActivIndic, 3);
            filterGrid.Children.Add(ActivIndic);

            var notFoundStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(notFoundStack, 3);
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
            LblCreateEvent.Tapped += CreateEvent;
            NoEventFound2.GestureRecognizers.Add(LblCreateEvent);
            notFoundStack.Children.Add(NoEventFound2);
            filterGrid.Children.Add(notFoundStack);

            pageGrid.Children.Add(filterGrid);

            CollectionOwnerEvents = new ListView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };
            Grid.SetRow(CollectionOwnerEvents, 1);
            CollectionOwnerEvents.SetBinding(ListView.ItemsSourceProperty, "OwnerEvents", BindingMode.OneWay);
            CollectionOwnerEvents.SelectionMode = ListViewSelectionMode.Single;
            CollectionOwnerEvents.SetBinding(ListView.SelectedItemProperty, "SelectedOwnerEvent");
            CollectionOwnerEvents.HasUnevenRows = true;
            CollectionOwnerEvents.RowHeight = 230;
            CollectionOwnerEvents.Margin = new Thickness(20, 10, 20, 10);
            CollectionOwnerEvents.BackgroundColor = Color.White;
            CollectionOwnerEvents.IsEnabled = true;
            CollectionOwnerEvents.VerticalOptions = LayoutOptions.FillAndExpand;
            CollectionOwnerEvents.SeparatorVisibility = SeparatorVisibility.None;

            var ownerEventDoubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            ownerEventDoubleTap.SetBinding(TapGestureRecognizer.CommandProperty, "OwnerEventTapped");
            CollectionOwnerEvents.GestureRecognizers.Add(ownerEventDoubleTap);

            var templateLoader = new OwnerEventTemplateLoader { root = this };
            var eventTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            CollectionOwnerEvents.ItemTemplate = eventTemplate;
            pageGrid.Children.Add(CollectionOwnerEvents);

            Content = pageGrid;
        }
    }
}
