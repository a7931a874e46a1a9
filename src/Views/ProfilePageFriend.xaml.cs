/*
 * Builds the friend profile page entirely in code: a circular profile picture, tappable
 * block/report and add/remove-friend buttons, bound detail labels, four double-tappable thumbnails
 * and a carousel of preferences. InitializeComponent creates the controls, stores most of them in
 * fields, nests them into grids and finally assigns the page Content. Small static helpers build
 * the repeated glyph icons, bound labels, icon-label rows and framed thumbnails. Texts, images and
 * the carousel items come from bindings against the page's BindingContext.
 */
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Sharpnado.MaterialFrame;
using System;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class ProfilePageFriend : ContentPage
    {
        /// <summary>
        /// RemoveAddFriendLabel gets no text here, so its caption has to be set after construction.
        /// </summary>
        private RowDefinition RowProfilePic;
        private CachedImage ProfilePic;
        private StackLayout StackBlockReport;
        private Image BlockReportButtonImage;
        private FontImageSource BlockReportButton;
        private Label BlockReportLabel;
        private StackLayout StackRemoveAddFriend;
        private Image RemoveAddFriendButtonImage;
        private FontImageSource RemoveAddFriendButton;
        private ActivityIndicator AddingFriendIndic;
        private Label RemoveAddFriendLabel;
        private Grid GridProfilePic;
        private Label LabelFriendDescription;
        private Label LabelFriendName;
        private Label LabelFriendCityState;
        private Label LabelFriendAge;
        private Label LabelFriendGender;
        private MaterialFrame OtherPic1Frame;
        private CachedImage OtherPic1;
        private MaterialFrame OtherPic2Frame;
        private CachedImage OtherPic2;
        private MaterialFrame OtherPic3Frame;
        private CachedImage OtherPic3;
        private MaterialFrame OtherPic4Frame;
        private CachedImage OtherPic4;
        private CarouselView CVPref;

        /// <summary>
        /// Each child gets its Grid row and column before being added. ProfilePic spans both header
        /// columns in the 150-high row 0, while the two button stacks sit in columns 0 and 1 of
        /// that same row and overlay its corners.
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundImageSource = ImageSource.FromFile("Space_background_dark.jpg");

            // Round profile picture
            RowProfilePic = new RowDefinition { Height = GridLength.Auto };
            ProfilePic = new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 150,
                WidthRequest = 150,
                ScaleX = 1,
                ScaleY = 1,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            ProfilePic.SetBinding(CachedImage.SourceProperty, "ProfilePicSource");
            ProfilePic.Transformations.Add(new CircleTransformation());
            Grid.SetRow(ProfilePic, 0);
            Grid.SetColumn(ProfilePic, 0);
            Grid.SetColumnSpan(ProfilePic, 2);

            // Block / report button
            BlockReportButton = CreateGlyphSource("\uF3ED");
            BlockReportButtonImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = BlockReportButton
            };
            BlockReportLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Text = "Block/Report",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            StackBlockReport = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 10, 10, 0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.StartAndExpand,
                InputTransparent = false
            };
            var blockReportTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            blockReportTap.Tapped += formclicked;
            StackBlockReport.GestureRecognizers.Add(blockReportTap);
            StackBlockReport.Children.Add(BlockReportButtonImage);
            StackBlockReport.Children.Add(BlockReportLabel);
            Grid.SetRow(StackBlockReport, 0);
            Grid.SetColumn(StackBlockReport, 0);

            // Add / remove friend button
            RemoveAddFriendButton = CreateGlyphSource("\uF503");
            RemoveAddFriendButtonImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = RemoveAddFriendButton
            };
            AddingFriendIndic = new ActivityIndicator
            {
                Color = Color.White,
                IsRunning = false,
                IsVisible = false,
                IsEnabled = false
            };
            RemoveAddFriendLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            StackRemoveAddFriend = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 10, 10, 0),
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                InputTransparent = false
            };
            var addRemoveFriendTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            addRemoveFriendTap.Tapped += FriendAddRemove_Tapped;
            StackRemoveAddFriend.GestureRecognizers.Add(addRemoveFriendTap);
            StackRemoveAddFriend.Children.Add(RemoveAddFriendButtonImage);
            StackRemoveAddFriend.Children.Add(AddingFriendIndic);
            StackRemoveAddFriend.Children.Add(RemoveAddFriendLabel);
            Grid.SetRow(StackRemoveAddFriend, 0);
            Grid.SetColumn(StackRemoveAddFriend, 1);

            // Friend details
            GridProfilePic = new Grid
            {
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            GridProfilePic.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            GridProfilePic.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(GridProfilePic, 1);
            Grid.SetColumnSpan(GridProfilePic, 2);

            LabelFriendDescription = CreateInfoLabel("User_Description", LayoutOptions.Start, LayoutOptions.Start);
            var descriptionScroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 10),
                Orientation = ScrollOrientation.Vertical,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Start,
                Content = LabelFriendDescription
            };
            Grid.SetRow(descriptionScroll, 3);
            Grid.SetColumn(descriptionScroll, 0);
            Grid.SetColumnSpan(descriptionScroll, 2);
            GridProfilePic.Children.Add(descriptionScroll);

            LabelFriendName = CreateInfoLabel("UserName", LayoutOptions.Start, LayoutOptions.Center);
            GridProfilePic.Children.Add(CreateInfoStack("\uF4FB", LabelFriendName, LayoutOptions.Start, 0, 0));

            LabelFriendCityState = CreateInfoLabel("CityState", LayoutOptions.Start, LayoutOptions.Center);
            GridProfilePic.Children.Add(CreateInfoStack("\uF3C5", LabelFriendCityState, LayoutOptions.Start, 1, 0));

            LabelFriendAge = CreateInfoLabel("UserAge", LayoutOptions.End, LayoutOptions.Center);
            GridProfilePic.Children.Add(CreateInfoStack("\uF77C", LabelFriendAge, LayoutOptions.End, 0, 1));

            LabelFriendGender = CreateInfoLabel("UserGender", LayoutOptions.End, LayoutOptions.Center);
            GridProfilePic.Children.Add(CreateInfoStack("\uF225", LabelFriendGender, LayoutOptions.End, 1, 1));

            var detailsSeparator = new BoxView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(5, 0, 5, 0)
            };
            Grid.SetRow(detailsSeparator, 2);
            Grid.SetColumn(detailsSeparator, 0);
            Grid.SetColumnSpan(detailsSeparator, 2);
            GridProfilePic.Children.Add(detailsSeparator);

            // Header card
            var headerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(150) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.Children.Add(ProfilePic);
            headerGrid.Children.Add(StackBlockReport);
            headerGrid.Children.Add(StackRemoveAddFriend);
            headerGrid.Children.Add(GridProfilePic);

            var headerFrame = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 0, 15, 0),
                Style = FindAppResource<Style>("AcrylicFrameBlur"),
                HasShadow = true,
                Padding = new Thickness(0),
                Content = headerGrid
            };
            Grid.SetRow(headerFrame, 0);
            Grid.SetColumn(headerFrame, 0);

            // Other pictures and preferences
            var lowerGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            lowerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            lowerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            lowerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2) });
            lowerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            lowerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(lowerGrid, 1);

            var topSeparator = new BoxView
            {
                BackgroundColor = Color.DarkSlateGray,
                WidthRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(topSeparator, 0);
            Grid.SetColumn(topSeparator, 0);
            lowerGrid.Children.Add(topSeparator);

            OtherPic1 = CreateOtherPic();
            OtherPic1Frame = CreatePicFrame(OtherPic1, ShowPic1);
            OtherPic2 = CreateOtherPic();
            OtherPic2Frame = CreatePicFrame(OtherPic2, ShowPic2);
            OtherPic3 = CreateOtherPic();
            OtherPic3Frame = CreatePicFrame(OtherPic3, ShowPic3);
            OtherPic4 = CreateOtherPic();
            OtherPic4Frame = CreatePicFrame(OtherPic4, ShowPic4);

            var picturesStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Padding = new Thickness(5)
            };
            picturesStack.Children.Add(OtherPic1Frame);
            picturesStack.Children.Add(OtherPic2Frame);
            picturesStack.Children.Add(OtherPic3Frame);
            picturesStack.Children.Add(OtherPic4Frame);

            var picturesScroll = new ScrollView
            {
                WidthRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = picturesStack
            };
            Grid.SetRow(picturesScroll, 1);
            Grid.SetColumn(picturesScroll, 0);
            lowerGrid.Children.Add(picturesScroll);

            var bottomSeparator = new BoxView
            {
                BackgroundColor = Color.DarkSlateGray,
                WidthRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bottomSeparator, 2);
            Grid.SetColumn(bottomSeparator, 0);
            lowerGrid.Children.Add(bottomSeparator);

            CVPref = new CarouselView
            {
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                PeekAreaInsets = new Thickness(50)
            };
            CVPref.SetBinding(ItemsView.ItemsSourceProperty, "_friendPref");
            var prefTemplateLoader = new PrefTemplateLoader { root = this };
            CVPref.ItemTemplate = new DataTemplate(prefTemplateLoader.LoadDataTemplate);
            Grid.SetRow(CVPref, 3);
            Grid.SetColumn(CVPref, 0);
            lowerGrid.Children.Add(CVPref);

            // Page layout
            var contentGrid = new Grid
            {
                Margin = new Thickness(5, 20, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(RowProfilePic);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            contentGrid.Children.Add(headerFrame);
            contentGrid.Children.Add(lowerGrid);

            var pageScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = contentGrid
            };

            var rootGrid = new Grid
            {
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.Children.Add(new Image
            {
                Source = ImageSource.FromFile("Space_background_dark.jpg"),
                Aspect = Aspect.AspectFill
            });
            rootGrid.Children.Add(pageScroll);

            Content = rootGrid;
        }

        /// <summary>
        /// The result is cast with no fallback, so a resource of the wrong type throws
        /// InvalidCastException at runtime.
        /// </summary>
        private static T FindAppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// The glyph is a code point in the FontAwesome5Solid family, which must be registered with
        /// the app for the icon to render.
        /// </summary>
        private static FontImageSource CreateGlyphSource(string glyph)
        {
            return new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = glyph,
                Size = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Color = Color.White
            };
        }

        /// <summary>
        /// The path is resolved against the inherited BindingContext with no converter.
        /// </summary>
        private static Label CreateInfoLabel(string bindingPath, LayoutOptions horizontal, LayoutOptions vertical)
        {
            var label = new Label
            {
                HorizontalOptions = horizontal,
                VerticalOptions = vertical,
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            label.SetBinding(Label.TextProperty, bindingPath);
            return label;
        }

        /// <summary>
        /// Row and column are set here, so the caller only adds the stack to the grid. The icon
        /// reuses the stack's horizontal option, so end-aligned rows place the icon on the right.
        /// </summary>
        private static StackLayout CreateInfoStack(string glyph, Label label, LayoutOptions horizontal, int row, int column)
        {
            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            stack.Children.Add(new Image
            {
                HorizontalOptions = horizontal,
                VerticalOptions = LayoutOptions.Center,
                Source = CreateGlyphSource(glyph)
            });
            stack.Children.Add(label);
            Grid.SetRow(stack, row);
            Grid.SetColumn(stack, column);
            return stack;
        }

        /// <summary>
        /// Thumbnails are cached in memory only, unlike ProfilePic, which sets a 30-day
        /// CacheDuration.
        /// </summary>
        private static CachedImage CreateOtherPic()
        {
            return new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = true,
                DownsampleToViewSize = true,
                CacheType = CacheType.Memory,
                Aspect = Aspect.AspectFill
            };
        }

        /// <summary>
        /// The frame reacts only to double taps. Styles are looked up on every call, so each frame
        /// gets the current resource values.
        /// </summary>
        private static MaterialFrame CreatePicFrame(CachedImage picture, EventHandler onDoubleTap)
        {
            var frame = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 100,
                WidthRequest = 100,
                IsVisible = true,
                Padding = new Thickness(0)
            };
            // Requires "CommonBackgroundColor" to be a Color in the application resources.
            frame.AcrylicGlowColor = FindAppResource<Color>("CommonBackgroundColor");
            frame.Style = FindAppResource<Style>("AcrylicFrameBlurDark");
            var doubleTap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            doubleTap.Tapped += onDoubleTap;
            frame.GestureRecognizers.Add(doubleTap);
            frame.Content = picture;
            return frame;
        }
    }
}
