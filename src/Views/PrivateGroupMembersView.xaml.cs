/*
 * Builds, in code, the item template for one group-member card: a rounded acrylic frame holding a
 * picture with an overlay icon, a centred name with a second icon beside it, and a row with age on
 * the left and gender on the right. Each call of the loader makes a new frame with its own
 * controls and visual states, all bound by property name to the item's binding context. Styles and
 * converters come through `FindResource`, which looks in the page's resources before the
 * application's.
 */
using FenleRen.Services;
using Newtonsoft.Json;
using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Sharpnado.MaterialFrame;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class PrivateGroupMembersView : ContentPage
    {
        private DataTemplate CreateMemberTemplate()
        {
            // The `Func<object>` form of `DataTemplate` calls `LoadMemberTemplate` once per item
            // view it creates, so no control or visual state group is shared between cards.
            return new DataTemplate(LoadMemberTemplate);
        }

        /// <summary>
        /// Looks up the page dictionary first, so a page-level key hides an application-level one
        /// with the same name. When neither dictionary has the key the result is null, and the
        /// casts at the call sites pass that on as a null style or converter.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private View LoadMemberTemplate()
        {
            var frame = new MaterialFrame
            {
                StyleId = "SharpnadoFrameCv",
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 30f,
                HeightRequest = 150,
                Style = (Style)FindResource("AcrylicFrame"),
                HasShadow = true,
                Padding = new Thickness(0)
            };

            // The four states are in one group, so only one applies at a time, and leaving a state
            // takes back its setters. "Normal" has no setters and leaves the frame as built above.
            var stateGroup = new VisualStateGroup();

            stateGroup.States.Add(new VisualState { Name = "Normal" });

            var selected = new VisualState { Name = "Selected" };
            selected.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 30f });
            selected.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            selected.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.75 });
            // Selection swaps in the "AcrylicFrameGray" style at 0.75 opacity with a transparent
            // background. "Unselected" and "Focused" put back "AcrylicFrame", the style the frame
            // starts with.
            selected.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindResource("AcrylicFrameGray") });
            stateGroup.States.Add(selected);

            var unselected = new VisualState { Name = "Unselected" };
            unselected.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 30f });
            unselected.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindResource("AcrylicFrame") });
            stateGroup.States.Add(unselected);

            var focused = new VisualState { Name = "Focused" };
            focused.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 30f });
            focused.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindResource("AcrylicFrame") });
            // Only the focused state sets a glow colour. The other states do not set one.
            focused.Setters.Add(new Setter { Property = MaterialFrame.AcrylicGlowColorProperty, Value = Color.Orange });
            stateGroup.States.Add(focused);

            VisualStateManager.GetVisualStateGroups(frame).Add(stateGroup);

            // Zero spacing and margin stack the picture, the name row and the details row with no
            // gaps. With the frame's zero padding, the picture reaches the frame's edges.
            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                Spacing = 0
            };

            // With no row or column definitions, every child shares the single cell.
            // `memberFlagged` is added after `guestPic`, so it is drawn over the picture's
            // top-left corner.
            var pictureGrid = new Grid();

            var guestPic = new CachedImage
            {
                StyleId = "GuestPic",
                HorizontalOptions = LayoutOptions.Fill,
                Aspect = Aspect.AspectFill,
                HeightRequest = 100,
                WidthRequest = 100,
                CacheDuration = TimeSpan.FromDays(30),
                DownsampleToViewSize = true,
                BitmapOptimizations = false
            };
            guestPic.SetBinding(CachedImage.SourceProperty, "guestpicsource");
            // Only the top corners are rounded, to 30, to match the frame's corner radius of 30.
            // The bottom edge stays square where the name row begins.
            guestPic.SetValue(CornerRadiusEffect.CornerRadiusProperty, new CornerRadius(30, 30, 0, 0));
            guestPic.Transformations.Add(new RoundedTransformation());
            pictureGrid.Children.Add(guestPic);

            var memberFlagged = new Image
            {
                StyleId = "MemberFlagged",
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 0),
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF024",
                    Color = Color.White,
                    Size = 18
                }
            };
            Grid.SetRow(memberFlagged, 0);
            Grid.SetColumn(memberFlagged, 0);
            // Visibility comes from the item's "Flagged" value through the
            // "nullToVisibilityConverterFlag" converter. The row and column of 0 set above are the
            // grid defaults.
            memberFlagged.SetBinding(VisualElement.IsVisibleProperty, new Binding("Flagged", converter: (IValueConverter)FindResource("nullToVisibilityConverterFlag")));
            pictureGrid.Children.Add(memberFlagged);

            content.Children.Add(pictureGrid);

            var nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };

            var guestName = new Label
            {
                StyleId = "GuestName",
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Binding paths are matched to item property names by exact spelling and case, so
            // "memberName" and "guestpicsource" must match the data model as written.
            guestName.SetBinding(Label.TextProperty, "memberName");
            nameLayout.Children.Add(guestName);

            var friendGroup = new Image
            {
                StyleId = "FriendGroup",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 0),
                Source = new FontImageSource
                {
                    FontFamily = "FontAwesome5Solid",
                    Glyph = "\uF0C0",
                    Color = Color.FromHex("#FF416C"),
                    Size = 12
                }
            };
            // The icon sits just after the name in the centred horizontal row. Its visibility
            // depends on "memberFriendGroupId" through its own converter.
            friendGroup.SetBinding(VisualElement.IsVisibleProperty, new Binding("memberFriendGroupId", converter: (IValueConverter)FindResource("nullToVisibilityConverterFriendGroup")));
            nameLayout.Children.Add(friendGroup);

            content.Children.Add(nameLayout);

            var detailsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                ColumnSpacing = 1,
                Padding = new Thickness(0)
            };
            // The first column is sized to the age text. The star column takes all remaining
            // width, and the gender label is aligned to its end.
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var guestAge = new Label
            {
                StyleId = "GuestAge",
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetColumn(guestAge, 0);
            guestAge.SetBinding(Label.TextProperty, "memberAge");
            detailsGrid.Children.Add(guestAge);

            var guestGender = new Label
            {
                StyleId = "GuestGender",
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.DarkSlateGray,
                Margin = new Thickness(0, 0, 5, 0),
                FontSize = 10,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.End
            };
            // End alignment and a right margin of 5 mirror the age label's left margin of 5. Long
            // gender text is cut at the tail instead of wrapping.
            Grid.SetColumn(guestGender, 1);
            guestGender.SetBinding(Label.TextProperty, "memberGender");
            detailsGrid.Children.Add(guestGender);

            content.Children.Add(detailsGrid);

            // The whole stack becomes the frame's single child. The frame is returned as the view
            // that the data template shows for each item.
            frame.Content = content;
            return frame;
        }
    }
}
