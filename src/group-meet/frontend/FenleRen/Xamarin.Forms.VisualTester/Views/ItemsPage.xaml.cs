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

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stackLayout, 0);

            // Header: "Filter by" with apply / clear buttons
            var grid2 = new Grid
            {
                Margin = new Thickness(2, 5, 2, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 5,
                Padding = new Thickness(0)
            };
            grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var label = new Label
            {
                Text = "Filter by:",
                TextColor = Color.DarkSlateGray,
                FontSize = 16,
                Margin = new Thickness(10, 20, 0, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            grid2.Children.Add(label);

            var grid3 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35
            };
            Grid.SetRow(grid3, 0);
            Grid.SetColumn(grid3, 1);

            var linearGradientBrush = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            linearGradientBrush.GradientStops.Add(new GradientStop { Color = orangeGradientStart, Offset = 0.1f });
            linearGradientBrush.GradientStops.Add(new GradientStop { Color = orangeGradientEnd, Offset = 1f });
            var frame = new Frame
            {
                StyleId = "ButtonApplyFilters",
                CornerRadius = 20f,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                WidthRequest = 75,
                Background = linearGradientBrush
            };
            var tapGestureRecognizer = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer.Tapped += this.ApplyFiltersClicked;
            frame.GestureRecognizers.Add(tapGestureRecognizer);
            var label2 = new Label
            {
                Text = "Apply",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var tapGestureRecognizer2 = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer2.Tapped += this.ApplyFiltersClicked;
            label2.GestureRecognizers.Add(tapGestureRecognizer2);
            frame.Content = label2;
            grid3.Children.Add(frame);

            var linearGradientBrush2 = new LinearGradientBrush { EndPoint = new Point(1, 0) };
            linearGradientBrush2.GradientStops.Add(new GradientStop { Color = orangeGradientStart, Offset = 0.1f });
            linearGradientBrush2.GradientStops.Add(new GradientStop { Color = orangeGradientEnd, Offset = 1f });
            var frame2 = new Frame
            {
                StyleId = "ButtonClearFilters",
                CornerRadius = 20f,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 35,
                WidthRequest = 100,
                Padding = new Thickness(5),
                Background = linearGradientBrush2
            };
            var tapGestureRecognizer3 = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer3.Tapped += this.ClearFiltersClicked;
            frame2.GestureRecognizers.Add(tapGestureRecognizer3);
            var label3 = new Label
            {
                Text = "Clear filters",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var tapGestureRecognizer4 = new TapGestureRecognizer();
            tapGestureRecognizer4.Tapped += this.ClearFiltersClicked;
            label3.GestureRecognizers.Add(tapGestureRecognizer4);
            frame2.Content = label3;
            grid3.Children.Add(frame2);
            grid2.Children.Add(grid3);
            stackLayout.Children.Add(grid2);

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

            var stackLayout2 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(stackLayout2, 0);
            Grid.SetColumn(stackLayout2, 0);
            var stackLayout3 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var entry = new Label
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
            var tapGestureRecognizer5 = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGestureRecognizer5.Tapped += this.StartCitySearch;
            entry.GestureRecognizers.Add(tapGestureRecognizer5);
            stackLayout3.Children.Add(entry);
            var boxView = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0)
            };
            stackLayout3.Children.Add(boxView);
            stackLayout2.Children.Add(stackLayout3);
            var image = new Image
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
            stackLayout2.Children.Add(image);
            filterGrid.Children.Add(stackLayout2);

            var stackLayout4 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(stackLayout4, 0);
            Grid.SetColumn(stackLayout4, 1);
            var stackLayout5 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var pickerTime = new BorderlessPicker
            {
                StyleId = "TimePicker",
                FontSize = 12,
                Title = "Time",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TitleColor = Color.DarkSlateGray
            };
            pickerTime.SelectedIndexChanged += this.TimePickerClicked;
            pickerTime.SelectedItem = "SelectedTime";
            pickerTime.BackgroundColor = Color.Transparent;
            pickerTime.ItemsSource = new string[] { "Morning", "Afternoon", "Evening", "Night" };
            stackLayout5.Children.Add(pickerTime);
            var boxView2 = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            stackLayout5.Children.Add(boxView2);
            stackLayout4.Children.Add(stackLayout5);
            var image2 = new Image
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
            stackLayout4.Children.Add(image2);
            filterGrid.Children.Add(stackLayout4);

            var stackLayout6 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(stackLayout6, 0);
            Grid.SetColumn(stackLayout6, 2);
            var stackLayout7 = new StackLayout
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
            stackLayout7.Children.Add(datePicker);
            var boxView3 = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            stackLayout7.Children.Add(boxView3);
            stackLayout6.Children.Add(stackLayout7);
            var image3 = new Image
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
            stackLayout6.Children.Add(image3);
            filterGrid.Children.Add(stackLayout6);

            var stackLayout8 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(stackLayout8, 1);
            Grid.SetColumn(stackLayout8, 0);
            var stackLayout9 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            var picker = new BorderlessPicker
            {
                StyleId = "TypePicker",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Title = "Event type"
            };
            picker.SelectedIndexChanged += this.TypePickerClicked;
            picker.FontSize = 12;
            picker.TitleColor = Color.DarkSlateGray;
            picker.SelectedItem = "SelectedType";
            picker.ItemsSource = new string[]
            {
                "Music", "Bars", "Clubbing", "Restaurants", "Comedy", "Outdoors", "Movies", "Arts",
                "Community", "Group classes", "Sporting events", "Parks", "Book clubs", "Festivals", "Other"
            };
            stackLayout9.Children.Add(picker);
            var boxView4 = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0)
            };
            stackLayout9.Children.Add(boxView4);
            stackLayout8.Children.Add(stackLayout9);
            var image4 = new Image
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
            stackLayout8.Children.Add(image4);
            filterGrid.Children.Add(stackLayout8);

            var stackLayout10 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(stackLayout10, 1);
            Grid.SetColumn(stackLayout10, 1);
            Grid.SetColumnSpan(stackLayout10, 2);
            var label4 = new Label
            {
                Text = "Private events",
                TextColor = Color.DarkSlateGray,
                FontSize = 16
            };
            stackLayout10.Children.Add(label4);
            var privateSwitch = new Switch
            {
                StyleId = "PrivateEventsToggled",
                OnColor = orangeGradientEnd,
                ThumbColor = orangeGradientStart
            };
            privateSwitch.Toggled += this.LoadPrivateEvents;
            stackLayout10.Children.Add(privateSwitch);
            filterGrid.Children.Add(stackLayout10);

            var stackLayout11 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(stackLayout11, 2);
            Grid.SetColumn(stackLayout11, 0);
            Grid.SetColumnSpan(stackLayout11, 3);
            var stackLayout12 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            var editor = new Editor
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
            Grid.SetRow(editor, 2);
            Grid.SetColumn(editor, 0);
            Grid.SetColumnSpan(editor, 3);
            stackLayout12.Children.Add(editor);
            var searchKeywordsButtonSource = new FontImageSource
            {
                StyleId = "SearchKeywordsButtonSource",
                FontFamily = "FontAwesome5Solid",
                Glyph = "\uF002",
                Color = orangeGradientEnd,
                Size = 18
            };
            var imageButton = new ImageButton
            {
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                Source = searchKeywordsButtonSource
            };
            imageButton.Clicked += this.StartSearchKeywords;
            stackLayout12.Children.Add(imageButton);
            stackLayout11.Children.Add(stackLayout12);
            var boxView5 = new BoxView
            {
                Color = Color.DarkSlateGray,
                BackgroundColor = Color.DarkSlateGray,
                HeightRequest = 1,
                IsVisible = Device.RuntimePlatform == Device.iOS
            };
            stackLayout11.Children.Add(boxView5);
            filterGrid.Children.Add(stackLayout11);

            var stackLayout13 = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(stackLayout13, 3);
            Grid.SetColumn(stackLayout13, 0);
            Grid.SetColumnSpan(stackLayout13, 3);
            var label5 = new Label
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
            stackLayout13.Children.Add(label5);
            var label6 = new Label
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
            var tapGestureRecognizer6 = new TapGestureRecognizer { StyleId = "LblCreateEvent" };
            tapGestureRecognizer6.Tapped += this.TapCreateEvent;
            label6.GestureRecognizers.Add(tapGestureRecognizer6);
            stackLayout13.Children.Add(label6);
            filterGrid.Children.Add(stackLayout13);

            stackLayout.Children.Add(filterGrid);
            grid.Children.Add(stackLayout);

            var activityIndicator = new ActivityIndicator
            {
                StyleId = "ActivIndic",
                IsRunning = false,
                Color = orangeGradientEnd
            };
            Grid.SetRow(activityIndicator, 1);
            grid.Children.Add(activityIndicator);

            var listView = new ListView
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
            Grid.SetRow(listView, 2);
            listView.SetBinding(ListView.SelectedItemProperty, "SelectedPublicEvent");
            listView.SetBinding(ListView.ItemsSourceProperty, "PublicEvents");
            var publicEventTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            publicEventTap.SetBinding(TapGestureRecognizer.CommandProperty, "PublicEventTapped");
            listView.GestureRecognizers.Add(publicEventTap);
            var publicEventsTemplate = new DataTemplate();
            ((IDataTemplate)publicEventsTemplate).LoadTemplate = new PublicEventsTemplate
            {
                parentValues = new object[] { publicEventsTemplate, listView, grid, this },
                root = this
            }.LoadDataTemplate;
            listView.ItemTemplate = publicEventsTemplate;
            grid.Children.Add(listView);

            var listView2 = new ListView
            {
                StyleId = "CollectionPrivateEvents",
                SelectionMode = ListViewSelectionMode.Single,
                Margin = new Thickness(10, 0, 10, 0),
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                RowHeight = 230,
                SeparatorVisibility = SeparatorVisibility.None
            };
            Grid.SetRow(listView2, 3);
            listView2.SetBinding(ListView.SelectedItemProperty, "SelectedPrivateEvent");
            listView2.SetBinding(ListView.ItemsSourceProperty, "PrivateEvents");
            var privateEventTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            privateEventTap.SetBinding(TapGestureRecognizer.CommandProperty, "PrivateEventTapped");
            listView2.GestureRecognizers.Add(privateEventTap);
            var privateEventsTemplate = new DataTemplate();
            ((IDataTemplate)privateEventsTemplate).LoadTemplate = new PrivateEventsTemplate
            {
                parentValues = new object[] { privateEventsTemplate, listView2, grid, this },
                root = this
            }.LoadDataTemplate;
            listView2.ItemTemplate = privateEventsTemplate;
            grid.Children.Add(listView2);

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
            nameScope.RegisterName("ButtonApplyFilters", frame);
            nameScope.RegisterName("ButtonClearFilters", frame2);
            nameScope.RegisterName("RowNotFound", rowNotFound);
            nameScope.RegisterName("EntCitySearch", entry);
            nameScope.RegisterName("TimePicker", pickerTime);
            nameScope.RegisterName("DatePicker", datePicker);
            nameScope.RegisterName("TypePicker", picker);
            nameScope.RegisterName("PrivateEventsToggled", privateSwitch);
            nameScope.RegisterName("SearchKeywords", editor);
            nameScope.RegisterName("SearchKeywordsButtonSource", searchKeywordsButtonSource);
            nameScope.RegisterName("NoEventFound1", label5);
            nameScope.RegisterName("NoEventFound2", label6);
            nameScope.RegisterName("LblCreateEvent", tapGestureRecognizer6);
            nameScope.RegisterName("ActivIndic", activityIndicator);
            nameScope.RegisterName("CollectionPublicEvents", listView);
            nameScope.RegisterName("CollectionPrivateEvents", listView2);

            BrowseItemsPage = this;
            RowActivityIndic = rowActivityIndic;
            RowCollectionPublic = rowCollectionPublic;
            RowCollectionPrivate = rowCollectionPrivate;
            ButtonApplyFilters = frame;
            ButtonClearFilters = frame2;
            RowNotFound = rowNotFound;
            EntCitySearch = entry;
            TimePicker = pickerTime;
            DatePicker = datePicker;
            TypePicker = picker;
            PrivateEventsToggled = privateSwitch;
            SearchKeywords = editor;
            SearchKeywordsButtonSource = searchKeywordsButtonSource;
            NoEventFound1 = label5;
            NoEventFound2 = label6;
            LblCreateEvent = tapGestureRecognizer6;
            ActivIndic = activityIndicator;
            CollectionPublicEvents = listView;
            CollectionPrivateEvents = listView2;

            this.Content = grid;
        }
    }
}
