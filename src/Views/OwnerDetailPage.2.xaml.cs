/*
 * Sets up the owner detail page. It fills the event time picker from the view model's time string
 * and gives the friends and guests collection views one shared round-picture item template. It
 * also subscribes to two popup messages whose payloads are copied into page fields.
 */
using FenleRen.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerDetailPage : ContentPage
    {
        public OwnerDetailPage()
        {
            InitializeComponent();
            // ParseExact accepts only a 12-hour time with an AM/PM marker in en-US form and throws
            // on any other shape; "07:30:00 PM" gives a TimeOfDay of 19:30:00.
            EventTime.Time = DateTime.ParseExact(_ownerdetailvm.time, "hh:mm:ss tt", new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None).TimeOfDay;
            CvFriendsPic.ItemTemplate = CreatePicTemplate("friendpicsource");
            CvGuestsPic.ItemTemplate = CreatePicTemplate("guestpicsource");

            // Each message overwrites all three friend fields with the sent values rather than
            // merging them.
            MessagingCenter.Subscribe<UpdateFriendsListInt>(this, "PopUpFriendsInt", (value) =>
            {
                keepid = value.keepidsent;
                FriendsId3 = value.FriendsId3sent;
                FriendDictComplete = value.FriendDictCompletesent;
            });

            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpData", (value) =>
            {
                updateaddress = value.Myvalue;
            });
        }

        // Round 70x70 picture used for the friends and guests lists
        private static DataTemplate CreatePicTemplate(string sourcePath)
        {
            // The factory runs once for each displayed item, so every row gets its own image bound
            // to the named property of that item.
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    CacheDuration = TimeSpan.FromDays(30),
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    ScaleX = 1,
                    ScaleY = 1
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding(sourcePath));
                // Crops the loaded picture to a circle before it is shown.
                image.Transformations.Add(new CircleTransformation());

                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = new Thickness(2)
                };
                stack.Children.Add(image);
                return stack;
            });
        }
    }
}
