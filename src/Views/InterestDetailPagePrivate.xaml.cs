/*
 * Builds the interest detail page's view tree in code rather than from markup. The page has a
 * header grid with the event picture, the price and a circular owner picture, then a scrolling
 * grid with detail rows, friend pictures, a description, action buttons and an owner-preferences
 * grid. Most text comes from bindings to property paths, so it appears only once a BindingContext
 * with those paths is set. Static helpers give repeated labels, icons and buttons the same look,
 * and Place sets each child's grid cell before it is added.
 */
using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.ViewModels;
using Sharpnado.MaterialFrame;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestDetailPagePrivate : ContentPage
    {
        /// <summary>
        /// Fixed tint for the calendar, address and friends icons; unlike the icon buttons, it does
        /// not follow a resource.
        /// </summary>
        private static readonly Color IconColor = Color.FromHex("#FF416C");

        public InterestDetailPagePrivate()
        {
            // Only builds the layout; it sets no BindingContext, so bound labels stay empty until
            // one is assigned.
            InitializeComponent();
        }

        /// <summary>
        /// In the 300-high header, rows of 50, star and 50 leave 200 for the middle row. The event
        /// picture spans rows 0–1 and the owner frame spans rows 1–2 with End alignment, so the
        /// round picture overlaps the image's lower edge. In the scroll grid, the 90-wide column 1
        /// holds the delete stack in row 1 and the chat and invite buttons in row 3.
        /// </summary>
        private void InitializeComponent()
        {
            var reportItem = new ToolbarItem { Text = "Report" };
            reportItem.Clicked += FlagEvent_Clicked;
            ToolbarItems.Add(reportItem);

            var rootStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Header with event picture, price and owner picture
            Header = new Grid { HeightRequest = 300 };
            Header.RowDefinitions.Add(new RowDefinition { Height = 50 });
            Header.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Header.RowDefinitions.Add(new RowDefinition { Height = 50 });
            Header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Header.ColumnDefinitions.Add(new ColumnDefinition { Width = 50 });

            EventPic = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            EventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            Place(EventPic, 0, 0, 2, 2);
            Header.Children.Add(EventPic);

            EventPrice = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                Margin = new Thickness(5, 5, 0, 0)
            };
            EventPrice.SetBinding(Label.TextProperty, "Price");
            Place(EventPrice, 0, 0);
            Header.Children.Add(EventPrice);

            SharpnadoFrameCv = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 55,
                HeightRequest = 115,
                WidthRequest = 115,
                Style = (Style)FindResource("AcrylicFrameOffWhite"),
                HasShadow = false,
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };
            Place(SharpnadoFrameCv, 1, 0, 2, 2);

            OwnerPic = new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false,
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100,
                ScaleX = 1,
                ScaleY = 1
            };
            Place(OwnerPic, 1, 0, 2, 2);
            OwnerPic.SetBinding(CachedImage.SourceProperty, "OwnerPicSource");
            OwnerPic.Transformations.Add(new CircleTransformation());
            SharpnadoFrameCv.Content = OwnerPic;
            Header.Children.Add(SharpnadoFrameCv);

            rootStack.Children.Add(Header);

            var scroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            ScrollViewGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 10, 10, 10),
                RowSpacing = 5
            };
            RowName = new RowDefinition { Height = 70 };
            RowDayTime = new RowDefinition { Height = 70 };
            RowAddress = new RowDefinition { Height = 70 };
            RowFriends = new RowDefinition { Height = 100 };
            RowDescription = new RowDefinition { Height = GridLength.Auto };
            RowOwnerPref = new RowDefinition { Height = GridLength.Auto };
            ScrollViewGrid.RowDefinitions.Add(RowName);
            ScrollViewGrid.RowDefinitions.Add(RowDayTime);
            ScrollViewGrid.RowDefinitions.Add(RowAddress);
            ScrollViewGrid.RowDefinitions.Add(RowFriends);
            ScrollViewGrid.RowDefinitions.Add(RowDescription);
            ScrollViewGrid.RowDefinitions.Add(RowOwnerPref);
            ScrollViewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ScrollViewGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 90 });

            // Title and owner name
            var titleStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Place(titleStack, 0, 0, 1, 2);

            PrivateEventTitle = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(5, 0, 0, 0)
            };
            PrivateEventTitle.SetBinding(Label.TextProperty, "Name");
            titleStack.Children.Add(PrivateEventTitle);

            OwnerName = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(5, 0, 0, 0)
            };
            OwnerName.SetBinding(Label.TextProperty, "OwnerName");
            titleStack.Children.Add(OwnerName);
            ScrollViewGrid.Children.Add(titleStack);

            // Day and time
            var dayTimeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Place(dayTimeStack, 1, 0);
            dayTimeStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = CreateIcon("\uF073", 18, IconColor)
            });

            var dayTimeTexts = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            EventDay = CreateDetailLabel("Day", NamedSize.Default);
            dayTimeTexts.Children.Add(EventDay);
            EventTime = CreateDetailLabel("Time", NamedSize.Caption);
            dayTimeTexts.Children.Add(EventTime);
            dayTimeStack.Children.Add(dayTimeTexts);
            ScrollViewGrid.Children.Add(dayTimeStack);

            // Address
            var addressStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Place(addressStack, 2, 0);
            addressStack.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = CreateIcon("\uF3C5", 18, IconColor)
            });

            var addressTexts = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            EventAddress = CreateDetailLabel("Address", NamedSize.Default);
            addressTexts.Children.Add(EventAddress);
            EventCityState = CreateDetailLabel("CityState", NamedSize.Caption);
            addressTexts.Children.Add(EventCityState);
            addressStack.Children.Add(addressTexts);
            ScrollViewGrid.Children.Add(addressStack);

            // Friend group
            StackFriends = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Spacing = 0
            };
            Place(StackFriends, 3, 0, 1, 2);

            var friendsHeader = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            friendsHeader.Children.Add(new Image
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = CreateIcon("\uF0C0", 18, IconColor)
            });
            EventFriends = new Label
            {
                Text = "Your friend group",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalTextAlignment = TextAlignment.Start
            };
            friendsHeader.Children.Add(EventFriends);
            StackFriends.Children.Add(friendsHeader);

            var friendsScroll = new ScrollView
            {
                FlowDirection = FlowDirection.LeftToRight,
                VerticalOptions = LayoutOptions.Start,
                Orientation = ScrollOrientation.Horizontal,
                HeightRequest = 80
            };
            CvFriendsPic = new CollectionView
            {
                ItemsLayout = LinearItemsLayout.Horizontal,
                SelectionMode = SelectionMode.None,
                Margin = new Thickness(0, 0, 0, 0),
                ItemTemplate = new DataTemplate(LoadFriendPicTemplate)
            };
            friendsScroll.Content = CvFriendsPic;
            StackFriends.Children.Add(friendsScroll);
            ScrollViewGrid.Children.Add(StackFriends);

            // Description
            FrameDescription = new Frame
            {
                Margin = new Thickness(5, 5, 5, 10),
                CornerRadius = 15,
                HasShadow = true,
                BorderColor = Color.LightGray,
                MinimumHeightRequest = 100
            };
            Place(FrameDescription, 4, 0, 1, 2);
            EventDescription = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.DarkSlateGray,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label))
            };
            EventDescription.SetBinding(Label.TextProperty, "Description");
            FrameDescription.Content = EventDescription;
            ScrollViewGrid.Children.Add(FrameDescription);

            // Delete interest
            var deleteStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = Device.RuntimePlatform == Device.iOS ? -5 : 0
            };
            Place(deleteStack, 1, 1);
            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.Tapped += DeleteInterestClicked;
            deleteStack.GestureRecognizers.Add(deleteTap);

            DeleteInterestPrivate = CreateIconButton("\uF7A9", LayoutOptions.EndAndExpand);
            DeleteInterestPrivate.Clicked += DeleteInterestClicked;
            deleteStack.Children.Add(DeleteInterestPrivate);

            InterestStatus = new Label
            {
                Text = "Delete interest",
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            deleteStack.Children.Add(InterestStatus);
            ScrollViewGrid.Children.Add(deleteStack);

            // Chat and invite buttons
            var actionsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5
            };
            Place(actionsStack, 3, 1);

            FriendsChatStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                IsEnabled = true,
                IsVisible = true
            };
            var chatTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            chatTap.Tapped += FriendsChatClicked;
            FriendsChatStack.GestureRecognizers.Add(chatTap);

            FriendsChatBtn = CreateIconButton("\uF4AD", LayoutOptions.Center);
            FriendsChatBtn.Clicked += FriendsChatClicked;
            FriendsChatStack.Children.Add(FriendsChatBtn);
            actionsStack.Children.Add(FriendsChatStack);

            InviteFriendsButton = CreateIconButton("\uF234", LayoutOptions.End);
            InviteFriendsButton.Clicked += InviteFriendsClicked;
            actionsStack.Children.Add(InviteFriendsButton);
            ScrollViewGrid.Children.Add(actionsStack);

            // Owner preferences
            SharpnadoFrame = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 15, 10),
                AcrylicGlowColor = (Color)FindResource("CommonBackgroundColor"),
                Style = (Style)FindResource("AcrylicFrame"),
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Place(SharpnadoFrame, 5, 0, 1, 2);

            GridPref = new Grid
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(0),
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                IsEnabled = false
            };
            for (int i = 0; i < 5; i++)
            {
                GridPref.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            PrefMinColumn = new ColumnDefinition { Width = 50 };
            PrefMaxColumn = new ColumnDefinition { Width = 50 };
            GridPref.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            GridPref.ColumnDefinitions.Add(PrefMinColumn);
            GridPref.ColumnDefinitions.Add(new ColumnDefinition { Width = 100 });
            GridPref.ColumnDefinitions.Add(PrefMaxColumn);

            var ageTitle = CreatePrefTitle("Age");
            Place(ageTitle, 0, 0);
            GridPref.Children.Add(ageTitle);

            MinAge = CreatePrefValue("AgeMin", LayoutOptions.End);
            Place(MinAge, 0, 1);
            GridPref.Children.Add(MinAge);

            var ageArrow = CreateArrow();
            Place(ageArrow, 0, 2);
            GridPref.Children.Add(ageArrow);

            MaxAge = CreatePrefValue("AgeMax", LayoutOptions.Start);
            Place(MaxAge, 0, 3);
            GridPref.Children.Add(MaxAge);

            WarningAge = CreateWarningLabel();
            Place(WarningAge, 1, 0, 1, 4);
            GridPref.Children.Add(WarningAge);

            var groupTitle = CreatePrefTitle("Group size");
            Place(groupTitle, 2, 0);
            GridPref.Children.Add(groupTitle);

            MinSize = CreatePrefValue("GroupMin", LayoutOptions.End);
            Place(MinSize, 2, 1);
            GridPref.Children.Add(MinSize);

            var sizeArrow = CreateArrow();
            Place(sizeArrow, 2, 2);
            GridPref.Children.Add(sizeArrow);

            MaxSize = CreatePrefValue("GroupMax", LayoutOptions.Start);
            Place(MaxSize, 2, 3);
            GridPref.Children.Add(MaxSize);

            WarningSize = CreateWarningLabel();
            Place(WarningSize, 3, 0, 1, 4);
            GridPref.Children.Add(WarningSize);

            EventGenderTitle = new Label
            {
                Text = "Gender",
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Place(EventGenderTitle, 4, 0);
            GridPref.Children.Add(EventGenderTitle);

            EventGenderList = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            EventGenderList.SetBinding(Label.TextProperty, "GenderList");
            Place(EventGenderList, 4, 1, 1, 3);
            GridPref.Children.Add(EventGenderList);

            SharpnadoFrame.Content = GridPref;
            ScrollViewGrid.Children.Add(SharpnadoFrame);

            scroll.Content = ScrollViewGrid;
            rootStack.Children.Add(scroll);
            Content = rootStack;
        }

        /// <summary>
        /// Spans default to 1, so Place(titleStack, 0, 0, 1, 2) covers both columns of row 0. These
        /// attached values must be set before the view is added to its grid.
        /// </summary>
        private static void Place(View view, int row, int column, int rowSpan = 1, int columnSpan = 1)
        {
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetRowSpan(view, rowSpan);
            Grid.SetColumnSpan(view, columnSpan);
        }

        private static object FindResource(string key)
        {
            // Reads only application-level resources, so keys such as "AcrylicFrame" must be
            // defined there and not on the page.
            return Application.Current.Resources[key];
        }

        private static FontImageSource CreateIcon(string glyph, double size, Color color)
        {
            return new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = glyph,
                Color = color,
                Size = size
            };
        }

        private static ImageButton CreateIconButton(string glyph, LayoutOptions horizontalOptions)
        {
            var icon = new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = glyph,
                Size = 28
            };
            // A dynamic resource lets the button glyphs follow later changes to
            // "OrangeGradientEnd", which CreateIcon's fixed colors do not.
            icon.SetDynamicResource(FontImageSource.ColorProperty, "OrangeGradientEnd");

            // The 28-size glyph is scaled to 0.75 inside a 30-wide button.
            return new ImageButton
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = horizontalOptions,
                Margin = new Thickness(0, 0, 5, 0),
                WidthRequest = 30,
                ScaleX = 0.75,
                ScaleY = 0.75,
                BackgroundColor = Color.Transparent,
                Source = icon
            };
        }

        private static Label CreateDetailLabel(string bindingPath, NamedSize size)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(size, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }

        private static Label CreatePrefTitle(string text)
        {
            return new Label
            {
                Text = text,
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
        }

        private static Label CreatePrefValue(string bindingPath, LayoutOptions horizontalOptions)
        {
            var label = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.DarkSlateGray,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = horizontalOptions,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }

        /// <summary>
        /// Has no text or binding, so it takes no space until something sets its Text.
        /// </summary>
        private static Label CreateWarningLabel()
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Start,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
        }

        private static Image CreateArrow()
        {
            return new Image
            {
                Source = "Arrow_small",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
        }
    }
}
