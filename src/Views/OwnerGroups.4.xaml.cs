/*
 * Builds the page's whole control tree in code and assigns each control field.
 */
using System;
using FenleRen.Models;
using FenleRen.Renderers;
using FenleRen.ViewModels;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class OwnerGroups : ContentPage
    {
        private void InitializeComponent()
        {
            var accentColor = Color.FromHex("#FF416C");

            Resources = new ResourceDictionary
            {
                { "nullToVisibilityConverterGroupSize", new NullToVisibilityConverterGroupSize() },
                { "IndexConverter", new IndexValueConverter() },
                { "OrangeGradientEnd", accentColor }
            };
            Title = "Hosting";

            BoxView CreateDivider() => new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0)
            };

            FontImageSource CreateIcon(string glyph) => new FontImageSource
            {
                FontFamily = "FontAwesome5Regular",
                Glyph = glyph,
                Color = accentColor,
                Size = 12
            };

            RowCollectionOwner = new RowDefinition { Height = GridLength.Star };
            var mainGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    RowCollectionOwner
                }
            };

            RowActivityIndic = new RowDefinition { Height = new GridLength(40) };
            RowNotFound = new RowDefinition { Height = new GridLength(0) };
            var filterGrid = new Grid
            {
                Margin = new Thickness(10, 20, 10, 25),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40) },
                    new RowDefinition { Height = new GridLength(40) },
                    RowActivityIndic,
                    RowNotFound
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            // Filter header
            var filterLabel = new Label
            {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                Margin = new Thickness(10, 0, 0, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            filterGrid.Children.Add(filterLabel, 0, 0);

            ButtonClearFilters = new Frame
            {
                CornerRadius = 20,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                Padding = new Thickness(0),
                Background = new LinearGradientBrush
                {
                    EndPoint = new Point(1, 0),
                    GradientStops =
                    {
                        new GradientStop(Color.FromHex("#FFA72F"), 0.1f),
                        new GradientStop(accentColor, 1f)
                    }
                }
            };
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
            filterGrid.Children.Add(ButtonClearFilters, 2, 0);

            // Time filter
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

            var timePickerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            timePickerStack.Children.Add(TimePicker);
            timePickerStack.Children.Add(CreateDivider());

            var timeFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            timeFilter.Children.Add(timePickerStack);
            timeFilter.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Source = CreateIcon("\uF017")
            });
            filterGrid.Children.Add(timeFilter, 0, 1);

            // Date filter
            DatePicker = new BorderlessDatePicker
            {
                MaximumDate = new DateTime(2099, 12, 31),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            DatePicker.DateSelected += SelectedDate;
            DatePicker.FontSize = 12;

            var datePickerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            datePickerStack.Children.Add(DatePicker);
            datePickerStack.Children.Add(CreateDivider());

            var dateFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            dateFilter.Children.Add(datePickerStack);
            dateFilter.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = CreateIcon("\uF073")
            });
            filterGrid.Children.Add(dateFilter, 1, 1);

            // Event type filter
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

            var typePickerStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            typePickerStack.Children.Add(TypePicker);
            typePickerStack.Children.Add(CreateDivider());

            var typeFilter = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            typeFilter.Children.Add(typePickerStack);
            typeFilter.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = CreateIcon("\uF14E")
            });
            filterGrid.Children.Add(typeFilter, 2, 1);

            ActivIndic = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            filterGrid.Children.Add(ActivIndic, 0, 3, 2, 3);

            // No group found
            var notFoundStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            NoGroupFound1 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };
            notFoundStack.Children.Add(NoGroupFound1);

            var notFoundLinks = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                Padding = new Thickness(5),
                Margin = new Thickness(0, 20, 0, 0)
            };

            NoGroupFound2 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            LblCreateEvent = new TapGestureRecognizer();
            LblCreateEvent.Tapped += CreateEvent;
            NoGroupFound2.GestureRecognizers.Add(LblCreateEvent);
            notFoundLinks.Children.Add(NoGroupFound2);

            NoGroupFound3 = new Label
            {
                Text = "",
                TextColor = Color.DarkSlateGray,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextDecorations = TextDecorations.Underline
            };
            LblGoToInterests = new TapGestureRecognizer();
            LblGoToInterests.Tapped += GoToInterests;
            NoGroupFound3.GestureRecognizers.Add(LblGoToInterests);
            notFoundLinks.Children.Add(NoGroupFound3);

            notFoundStack.Children.Add(notFoundLinks);
            filterGrid.Children.Add(notFoundStack, 0, 3, 3, 4);

            mainGrid.Children.Add(filterGrid, 0, 0);

            // Hosted groups
            CollectionOwnerGroups = new ListView
            {
                HasUnevenRows = true,
                RowHeight = 230,
                VerticalScrollBarVisibility = ScrollBarVisibility.Always,
                SelectionMode = ListViewSelectionMode.Single,
                Margin = new Thickness(20, 10, 20, 10),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None
            };
            CollectionOwnerGroups.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedOwnerGroup"));
            CollectionOwnerGroups.SetBinding(ListView.ItemsSourceProperty, new Binding("OwnerGroups"));

            var ownerGroupDoubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            ownerGroupDoubleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("OwnerGroupTapped"));
            CollectionOwnerGroups.GestureRecognizers.Add(ownerGroupDoubleTap);

            var ownerGroupTemplate = new OwnerGroupTemplate { root = this };
            CollectionOwnerGroups.ItemTemplate = new DataTemplate(ownerGroupTemplate.LoadDataTemplate);

            mainGrid.Children.Add(CollectionOwnerGroups, 0, 1);

            Content = mainGrid;
        }
    }
}
