/*
 * Builds the other-user profile page entirely in code, with no XAML. It has a Block/Report toolbar
 * item, a circular profile picture, friend, remove and flag controls, info labels, four thumbnail
 * frames and a preference carousel. Labels, the picture and the carousel bind by property name to
 * the page's BindingContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleRen.Models;
using FenleRen.Services;
using Microsoft.AspNetCore.SignalR.Client;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Sharpnado.MaterialFrame;


namespace FenleRen.Views
{
    public partial class ProfilePageUserGroupPrivate : ContentPage
    {
        User tempUser { get; set; }
        bool isMyUser { get; set; }

        private ToolbarItem Block_Report_Item;
        private RowDefinition RowProfilePic;
        private CachedImage ProfilePic;
        private StackLayout StackRemoveAddFriend;
        private FontImageSource RemoveAddFriendButton;
        private Label RemoveAddFriendLabel;
        private StackLayout StackRemoveUser;
        private Label LabelRemoveUser;
        /// <summary>
        /// Created hidden and disabled, so its tap handler cannot fire until code elsewhere turns
        /// both on.
        /// </summary>
        private StackLayout StackFlagUser;
        private FontImageSource FlagUserButton;
        private Label FlagUserLabel;
        private Grid GridProfilePic;
        private Label LabelFriendName;
        private Label LabelFriendCityState;
        private Label LabelFriendAge;
        private Label LabelFriendGender;
        private Label LabelFriendDescription;
        private MaterialFrame OtherPic1Frame;
        private CachedImage OtherPic1;
        private MaterialFrame OtherPic2Frame;
        private CachedImage OtherPic2;
        private MaterialFrame OtherPic3Frame;
        private CachedImage OtherPic3;
        private MaterialFrame OtherPic4Frame;
        private CachedImage OtherPic4;
        private CarouselView CVPref;

        public ProfilePageUserGroupPrivate()
        {
            // Every field above stays null until this runs.
            InitializeComponent();
        }    

        /// <summary>
        /// Local helpers share styling: each thumbnail frame opens its picture on a double tap.
        /// </summary>
        private void InitializeComponent()
        {
            FontImageSource CreateGlyph(string glyph) => new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = glyph,
                Size = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                Color = Color.White
            };

            Label CreateInfoLabel(string path, LayoutOptions horizontal)
            {
                var label = new Label
                {
                    HorizontalOptions = horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    BackgroundColor = Color.Transparent,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            StackLayout CreateInfoStack(string glyph, Label label, int row, int column, LayoutOptions horizontal)
            {
                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(stack, row);
                Grid.SetColumn(stack, column);
                stack.Children.Add(new Image
                {
                    HorizontalOptions = horizontal,
                    VerticalOptions = LayoutOptions.Center,
                    Source = CreateGlyph(glyph)
                });
                stack.Children.Add(label);
                return stack;
            }

            CachedImage CreateOtherPic() => new CachedImage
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

            MaterialFrame CreateOtherPicFrame(CachedImage pic, EventHandler showPic)
            {
                var frame = new MaterialFrame
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    IsVisible = true,
                    Padding = 0,
                    AcrylicGlowColor = (Color)Application.Current.Resources["CommonBackgroundColor"],
                    Style = (Style)Application.Current.Resources["AcrylicFrameBlurDark"]
                };
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
                tap.Tapped += showPic;
                frame.GestureRecognizers.Add(tap);
                frame.Content = pic;
                return frame;
            }

            Block_Report_Item = new ToolbarItem { Text = "Block/Report" };
            Block_Report_Item.Clicked += BlockReportClicked;
            ToolbarItems.Add(Block_Report_Item);

            var rootGrid = new Grid
            {
                Padding = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            rootGrid.Children.Add(new Image
            {
                Source = "Space_background_dark.jpg",
                Aspect = Aspect.AspectFill
            });

            var pageScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var pageGrid = new Grid
            {
                Margin = new Thickness(5, 20, 5, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            RowProfilePic = new RowDefinition { Height = GridLength.Auto };
            pageGrid.RowDefinitions.Add(RowProfilePic);
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            pageGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var profileFrame = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(15, 10, 15, 0),
                Style = (Style)Application.Current.Resources["AcrylicFrameBlur"],
                HasShadow = true,
                Padding = 5
            };
            Grid.SetRow(profileFrame, 0);
            Grid.SetColumn(profileFrame, 0);

            var profileGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            profileGrid.RowDefinitions.Add(new RowDefinition { Height = 150 });
            profileGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            profileGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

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
            Grid.SetRow(ProfilePic, 0);
            Grid.SetColumn(ProfilePic, 0);
            Grid.SetColumnSpan(ProfilePic, 2);
            ProfilePic.SetBinding(CachedImage.SourceProperty, "ProfilePicSource");
            ProfilePic.Transformations.Add(new CircleTransformation());
            profileGrid.Children.Add(ProfilePic);

            var friendStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            Grid.SetRow(friendStack, 0);
            Grid.SetColumn(friendStack, 0);

            StackRemoveAddFriend = new StackLayout
            {
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            var addRemoveFriendTap = new TapGestureRecognizer();
            addRemoveFriendTap.Tapped += AddRemoveFriend_Clicked;
            StackRemoveAddFriend.GestureRecognizers.Add(addRemoveFriendTap);

            RemoveAddFriendButton = CreateGlyph("\uF503");
            StackRemoveAddFriend.Children.Add(new ImageButton
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = RemoveAddFriendButton
            });

            RemoveAddFriendLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            StackRemoveAddFriend.Children.Add(RemoveAddFriendLabel);
            friendStack.Children.Add(StackRemoveAddFriend);
            profileGrid.Children.Add(friendStack);

            StackRemoveUser = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 0
            };
            Grid.SetRow(StackRemoveUser, 0);
            Grid.SetColumn(StackRemoveUser, 1);
            var removeUserTap = new TapGestureRecognizer();
            removeUserTap.Tapped += RemoveUser_Clicked;
            StackRemoveUser.GestureRecognizers.Add(removeUserTap);
            LabelRemoveUser = new Label
            {
                Text = "Remove User",
                TextColor = Color.White
            };
            StackRemoveUser.Children.Add(LabelRemoveUser);
            profileGrid.Children.Add(StackRemoveUser);

            var flagStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Spacing = 0
            };
            Grid.SetRow(flagStack, 0);
            Grid.SetColumn(flagStack, 1);

            StackFlagUser = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                IsVisible = false,
                IsEnabled = false,
                Spacing = 0,
                Padding = 0,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            var flagUserTap = new TapGestureRecognizer();
            flagUserTap.Tapped += FlagUser_Clicked;
            StackFlagUser.GestureRecognizers.Add(flagUserTap);

            FlagUserButton = CreateGlyph("\uF024");
            StackFlagUser.Children.Add(new ImageButton
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent,
                Source = FlagUserButton
            });

            FlagUserLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Text = "Flag user",
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            StackFlagUser.Children.Add(FlagUserLabel);
            flagStack.Children.Add(StackFlagUser);
            profileGrid.Children.Add(flagStack);

            GridProfilePic = new Grid
            {
                Margin = new Thickness(20, 0, 20, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(GridProfilePic, 1);
            Grid.SetColumnSpan(GridProfilePic, 2);
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = 40 });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = 40 });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = 2 });
            GridProfilePic.RowDefinitions.Add(new RowDefinition { Height = 100 });
            GridProfilePic.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            GridProfilePic.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            LabelFriendName = CreateInfoLabel("UserName", LayoutOptions.Start);
            GridProfilePic.Children.Add(CreateInfoStack("\uF4FB", LabelFriendName, 0, 0, LayoutOptions.Start));

            LabelFriendCityState = CreateInfoLabel("CityState", LayoutOptions.Start);
            GridProfilePic.Children.Add(CreateInfoStack("\uF3C5", LabelFriendCityState, 1, 0, LayoutOptions.Start));

            LabelFriendAge = CreateInfoLabel("UserAge", LayoutOptions.End);
            GridProfilePic.Children.Add(CreateInfoStack("\uF77C", LabelFriendAge, 0, 1, LayoutOptions.End));

            LabelFriendGender = CreateInfoLabel("UserGender", LayoutOptions.End);
            GridProfilePic.Children.Add(CreateInfoStack("\uF225", LabelFriendGender, 1, 1, LayoutOptions.End));

            var separator = new BoxView
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(5, 0, 5, 0)
            };
            Grid.SetRow(separator, 2);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            GridProfilePic.Children.Add(separator);

            var descriptionScroll = new ScrollView
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 10, 0, 10),
                Orientation = ScrollOrientation.Vertical,
                Padding = 0,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(descriptionScroll, 3);
            Grid.SetColumn(descriptionScroll, 0);
            Grid.SetColumnSpan(descriptionScroll, 2);
            LabelFriendDescription = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            LabelFriendDescription.SetBinding(Label.TextProperty, "User_Description");
            descriptionScroll.Content = LabelFriendDescription;
            GridProfilePic.Children.Add(descriptionScroll);

            profileGrid.Children.Add(GridProfilePic);
            profileFrame.Content = profileGrid;
            pageGrid.Children.Add(profileFrame);

            var detailGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(detailGrid, 1);
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = 2 });
            detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var topLine = new BoxView
            {
                BackgroundColor = Color.DarkSlateGray,
                WidthRequest = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(topLine, 0);
            Grid.SetColumn(topLine, 0);
            detailGrid.Children.Add(topLine);

            var picsScroll = new ScrollView
            {
                WidthRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(picsScroll, 1);
            Grid.SetColumn(picsScroll, 0);

            var picsStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                Padding = 5
            };

            OtherPic1 = CreateOtherPic();
            OtherPic1Frame = CreateOtherPicFrame(OtherPic1, ShowPic1);
            picsStack.Children.Add(OtherPic1Frame);

            OtherPic2 = CreateOtherPic();
            OtherPic2Frame = CreateOtherPicFrame(OtherPic2, ShowPic2);
            picsStack.Children.Add(OtherPic2Frame);

            OtherPic3 = CreateOtherPic();
            OtherPic3Frame = CreateOtherPicFrame(OtherPic3, ShowPic3);
            picsStack.Children.Add(OtherPic3Frame);

            OtherPic4 = CreateOtherPic();
            OtherPic4Frame = CreateOtherPicFrame(OtherPic4, ShowPic4);
            picsStack.Children.Add(OtherPic4Frame);

            picsScroll.Content = picsStack;
            detailGrid.Children.Add(picsScroll);

            var bottomLine = new BoxView
            {
                BackgroundColor = Color.DarkSlateGray,
                WidthRequest = 3,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bottomLine, 2);
            Grid.SetColumn(bottomLine, 0);
            detailGrid.Children.Add(bottomLine);

            CVPref = new CarouselView
            {
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                PeekAreaInsets = new Thickness(50)
            };
            Grid.SetRow(CVPref, 3);
            Grid.SetColumn(CVPref, 0);
            CVPref.SetBinding(ItemsView.ItemsSourceProperty, "_friendPref");
            CVPref.ItemTemplate = new DataTemplate(CreatePreferenceTemplate);
            detailGrid.Children.Add(CVPref);

            pageGrid.Children.Add(detailGrid);
            pageScroll.Content = pageGrid;
            rootGrid.Children.Add(pageScroll);
            Content = rootGrid;
        }
    }
}
