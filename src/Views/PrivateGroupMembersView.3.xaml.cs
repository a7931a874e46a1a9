/*
 * Builds the group members page in code, binding pictures, names and the members list to the
 * page's binding context.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Sharpnado.MaterialFrame;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class PrivateGroupMembersView : ContentPage
    {
        /// <summary>
        /// Leave and delete controls share grid row 2 and start hidden and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            var orange = Color.FromHex("#FF416C");

            Resources = new ResourceDictionary();
            Resources.Add("nullToVisibilityConverterFriendGroup", new NullToVisibilityConverterFriendGroup());
            Resources.Add("nullToVisibilityConverterFlag", new NullToVisibilityFlagConverter());
            Resources.Add("IndexConverterFriendGroup", new IndexValueConverterFriendGroup());
            Resources.Add("OrangeGradientEnd", orange);
            BackgroundColor = Color.White;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Event picture
            EventPic = new CachedImage
            {
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            EventPic.SetBinding(CachedImage.SourceProperty, "EventPicSource");
            Grid.SetRow(EventPic, 0);
            Grid.SetColumn(EventPic, 0);
            Grid.SetRowSpan(EventPic, 2);
            Grid.SetColumnSpan(EventPic, 2);
            grid.Children.Add(EventPic);

            // Event title
            var titleFrame = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(5),
                Style = (Style)Application.Current.Resources["AcrylicFrame"],
                HasShadow = true
            };
            Grid.SetRow(titleFrame, 0);
            Grid.SetColumn(titleFrame, 0);
            Grid.SetColumnSpan(titleFrame, 2);
            Grid.SetRowSpan(titleFrame, 2);

            var titleStack = new StackLayout
            {
                Margin = new Thickness(0),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            PrivateEventTitle = new Label
            {
                FontSize = 20,
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.DarkSlateGray,
                BackgroundColor = Color.Transparent
            };
            PrivateEventTitle.SetBinding(Label.TextProperty, "EventName");
            titleStack.Children.Add(PrivateEventTitle);
            titleFrame.Content = titleStack;
            grid.Children.Add(titleFrame);

            // Leave group
            StackLeaveGroup = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                IsEnabled = false,
                IsVisible = false,
                Padding = new Thickness(0),
                Spacing = Device.RuntimePlatform == Device.iOS ? -5 : 0
            };
            Grid.SetRow(StackLeaveGroup, 2);
            Grid.SetColumn(StackLeaveGroup, 0);
            Grid.SetColumnSpan(StackLeaveGroup, 2);

            var leaveTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            leaveTap.Tapped += LeaveGroupClicked;
            StackLeaveGroup.GestureRecognizers.Add(leaveTap);

            var leaveIcon = new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = "\uF7A9",
                Size = 28
            };
            leaveIcon.SetDynamicResource(FontImageSource.ColorProperty, "OrangeGradientEnd");

            LeaveGroupBtn = new ImageButton
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                WidthRequest = 30,
                ScaleX = 0.75,
                ScaleY = 0.75,
                BackgroundColor = Color.Transparent,
                Source = leaveIcon
            };
            LeaveGroupBtn.Clicked += LeaveGroupClicked;
            StackLeaveGroup.Children.Add(LeaveGroupBtn);

            LeaveGroupText = new Label
            {
                Text = "Leave Group",
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            StackLeaveGroup.Children.Add(LeaveGroupText);
            grid.Children.Add(StackLeaveGroup);

            // Delete group
            StackDeleteGroup = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                IsEnabled = false,
                IsVisible = false,
                Padding = new Thickness(0),
                Spacing = Device.RuntimePlatform == Device.iOS ? -5 : 0
            };
            Grid.SetRow(StackDeleteGroup, 2);
            Grid.SetColumn(StackDeleteGroup, 0);
            Grid.SetColumnSpan(StackDeleteGroup, 2);

            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.Tapped += DeleteGroupClicked;
            StackDeleteGroup.GestureRecognizers.Add(deleteTap);

            var deleteIcon = new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = "\uF7A9",
                Size = 28
            };
            deleteIcon.SetDynamicResource(FontImageSource.ColorProperty, "OrangeGradientEnd");

            DeleteGroupBtn = new ImageButton
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 5, 0),
                WidthRequest = 30,
                ScaleX = 0.75,
                ScaleY = 0.75,
                BackgroundColor = Color.Transparent,
                Source = deleteIcon
            };
            DeleteGroupBtn.Clicked += DeleteGroupClicked;
            StackDeleteGroup.Children.Add(DeleteGroupBtn);

            DeleteGroupText = new Label
            {
                Text = "Delete Group",
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                TextColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            StackDeleteGroup.Children.Add(DeleteGroupText);
            grid.Children.Add(StackDeleteGroup);

            // Owner picture
            SharpnadoFrameOwnerPic = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 55,
                HeightRequest = 115,
                WidthRequest = 115,
                Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"],
                HasShadow = false,
                Padding = new Thickness(0),
                IsClippedToBounds = true
            };
            Grid.SetRow(SharpnadoFrameOwnerPic, 1);
            Grid.SetColumn(SharpnadoFrameOwnerPic, 0);
            Grid.SetRowSpan(SharpnadoFrameOwnerPic, 2);
            Grid.SetColumnSpan(SharpnadoFrameOwnerPic, 2);

            OwnerPic = new CachedImage
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false,
                Margin = new Thickness(0),
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100,
                ScaleX = 1,
                ScaleY = 1
            };
            Grid.SetRow(OwnerPic, 1);
            Grid.SetColumn(OwnerPic, 0);
            Grid.SetRowSpan(OwnerPic, 2);
            Grid.SetColumnSpan(OwnerPic, 2);
            OwnerPic.SetBinding(CachedImage.SourceProperty, "OwnerPicSource");
            OwnerPic.Transformations.Add(new CircleTransformation());
            SharpnadoFrameOwnerPic.Content = OwnerPic;
            grid.Children.Add(SharpnadoFrameOwnerPic);

            // Owner name
            OwnerNameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                LineBreakMode = LineBreakMode.MiddleTruncation,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(5)
            };
            Grid.SetRow(OwnerNameLabel, 3);
            Grid.SetColumn(OwnerNameLabel, 0);
            Grid.SetColumnSpan(OwnerNameLabel, 2);
            OwnerNameLabel.SetBinding(Label.TextProperty, "OwnerName");
            grid.Children.Add(OwnerNameLabel);

            ActivIndic = new ActivityIndicator
            {
                IsRunning = true,
                Color = orange,
                Scale = 0.5,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(ActivIndic, 4);
            Grid.SetColumn(ActivIndic, 0);
            Grid.SetColumnSpan(ActivIndic, 2);
            grid.Children.Add(ActivIndic);

            // Members
            var membersScroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(membersScroll, 4);
            Grid.SetColumn(membersScroll, 0);
            Grid.SetColumnSpan(membersScroll, 2);

            CvMembers = new CollectionView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 20, 5, 0),
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    Span = 3,
                    HorizontalItemSpacing = 5,
                    VerticalItemSpacing = 20
                },
                ItemTemplate = new DataTemplate(LoadMemberTemplate)
            };
            CvMembers.SetBinding(ItemsView.ItemsSourceProperty, "PrivateGroupMembers");
            CvMembers.SelectionChanged += GuestTapped;
            membersScroll.Content = CvMembers;
            grid.Children.Add(membersScroll);

            // Keep matching
            StackMatchBase = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                Margin = new Thickness(15, 10, 15, 0)
            };
            Grid.SetRow(StackMatchBase, 5);
            Grid.SetColumnSpan(StackMatchBase, 2);

            SharpnadoFrameMatch = new MaterialFrame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 20,
                Style = (Style)Application.Current.Resources["AcrylicFrameOffWhite"],
                HasShadow = true,
                Padding = new Thickness(0)
            };
            var matchFrameTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            matchFrameTap.Tapped += MatchClicked;
            SharpnadoFrameMatch.GestureRecognizers.Add(matchFrameTap);

            StackMatch = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            var matchStackTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            matchStackTap.Tapped += MatchClicked;
            StackMatch.GestureRecognizers.Add(matchStackTap);

            var matchIcon = new FontImageSource
            {
                FontFamily = "FontAwesome5Solid",
                Glyph = "\uE068",
                Size = 28
            };
            matchIcon.SetDynamicResource(FontImageSource.ColorProperty, "OrangeGradientEnd");

            MatchBtn = new ImageButton
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 0, 5, 0),
                WidthRequest = 30,
                ScaleX = 1,
                ScaleY = 1,
                BackgroundColor = Color.Transparent,
                Source = matchIcon
            };
            MatchBtn.Clicked += MatchClicked;
            StackMatch.Children.Add(MatchBtn);

            MatchActivIndic = new ActivityIndicator
            {
                Color = orange,
                IsRunning = false,
                IsVisible = false,
                VerticalOptions = LayoutOptions.Start
            };
            StackMatch.Children.Add(MatchActivIndic);

            ProgressBarMatching = new ProgressBar
            {
                IsVisible = false,
                IsEnabled = false,
                ProgressColor = orange,
                FlowDirection = FlowDirection.LeftToRight,
                Opacity = 1,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            StackMatch.Children.Add(ProgressBarMatching);

            MatchText = new Label
            {
                Text = "Keep Matching",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.DarkSlateGray,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            StackMatch.Children.Add(MatchText);

            SharpnadoFrameMatch.Content = StackMatch;
            StackMatchBase.Children.Add(SharpnadoFrameMatch);
            grid.Children.Add(StackMatchBase);

            Content = grid;
        }
    }
}
