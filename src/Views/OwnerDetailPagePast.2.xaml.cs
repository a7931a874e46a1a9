/*
 * Shows an event's details, including its friends, interested guests, picture and settings.
 * Editing of day, time and address is turned off for anyone but the owner. The constructor builds
 * circular picture templates and subscribes to popup messages that fill keepid, FriendsId3,
 * FriendDictComplete, replaceownerid and updateaddress. It then fills the controls from a new
 * OwnerDetailViewModel. OnAppearing loads friends and guests when needed, reveals the host row for
 * non-owners, binds the picture lists and sets doneLoading last. FlagEvent_Clicked turns a report
 * choice into an email draft.
 */
using FenleRen.Models;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Sharpnado.Presentation.Forms.CustomViews;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerDetailPagePast : ContentPage
    {
        public OwnerDetailViewModel _ownerdetailvm;
        public String MatchingStatus { get; set; }
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
        public List<Guid> og_friendlist = new List<Guid>();
        public List<Guid> og_guestlist = new List<Guid>();
        public List<Guid> keepid = new List<Guid>();
        public List<Guid> FriendsId3 = new List<Guid>();
        public Guid replaceownerid = new Guid();
        public Guid eventId = new Guid();
        public bool changeownertask;
        public Dictionary<Guid, CollectionFriendsList> FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, InterestedPeopleClass> GuestDictComplete = new Dictionary<Guid, InterestedPeopleClass>();
        public Dictionary<Guid, CollectionFriendsList> FriendListDict = new Dictionary<Guid, CollectionFriendsList>();
        public RootObjectOwnerEventInfo guestlist = new RootObjectOwnerEventInfo();
        public bool doneLoading;
        public string s2;
        public string updateaddress;
        public TimeSpan TimeValue;
        public double originalHeight;
        public double originalWidth;
        /// <summary>
        /// Both templates build the same 70-point circular cached image inside a horizontal stack
        /// and differ only in the bound property: friendpicsource for friends, guestpicsource for
        /// guests. Images stay cached for 30 days.
        /// </summary>
        public OwnerDetailPagePast()
        {
            InitializeComponent();

            // load collection views dynamically here
            CvFriendsPic.ItemTemplate = new DataTemplate(() =>
            {
                var friendPic = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    CacheDuration = new TimeSpan(30, 0, 0, 0), // cache for month
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    ScaleX = 1,
                    ScaleY = 1,
                };
                friendPic.Transformations.Add(new CircleTransformation());
                friendPic.SetBinding(CachedImage.SourceProperty, new Binding("friendpicsource"));

                var stackView = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = 2,
                    Children = { friendPic },
                };
                return stackView;
            });

            // load collection views dynamically here
            CvGuestsPic.ItemTemplate = new DataTemplate(() =>
            {
                var guestpic = new CachedImage
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.Start,
                    Margin = new Thickness(0, 0, 0, 0),
                    CacheDuration = new TimeSpan(30, 0, 0, 0), // cache for month
                    DownsampleToViewSize = true,
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    ScaleX = 1,
                    ScaleY = 1,
                };
                guestpic.Transformations.Add(new CircleTransformation());
                guestpic.SetBinding(CachedImage.SourceProperty, new Binding("guestpicsource"));

                var stackView = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = 2,
                    Children = { guestpic },
                };
                return stackView;
            });

            // On tablet, desktop and TV idioms the description frame is centered instead of using
            // its default placement.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                FrameDescription.HorizontalOptions = LayoutOptions.Center;
            }

            // The host picture, frame and name row start hidden, with the row collapsed to zero
            // height; OnAppearing reveals them only when the viewer is not the owner.
            SharpnadoFrameCv.IsVisible = false;
            OwnerPic.IsVisible = false;
            RowOwnerName.Height = new GridLength(0, GridUnitType.Absolute);
            keepid = new List<Guid>();
            FriendsId3 = new List<Guid>();
            FriendDictComplete = new Dictionary<Guid, CollectionFriendsList>();
            GuestDictComplete = new Dictionary<Guid, InterestedPeopleClass>();
            _ownerdetailvm = new OwnerDetailViewModel();

            // Values posted under these messages are stored in fields rather than acted on at
            // once; OnAppearing later reads keepid and FriendsId3 to decide whether to show the
            // loading popup.
            MessagingCenter.Subscribe<UpdateFriendsListInt>(this, "PopUpFriendsInt", (value) =>
            {
                keepid = value.keepidsent;
                FriendsId3 = value.FriendsId3sent;
                FriendDictComplete = value.FriendDictCompletesent;
            });

            MessagingCenter.Subscribe<FriendInfoClass>(this, "ReplaceOwnerBy", (value) =>
            {
                replaceownerid = value.friendid;
            });

            MessagingCenter.Subscribe<SelectedCity>(this, "PopUpData", (value) =>
            {
                var p = value.Myvalue;
                updateaddress = p;
            });
            EventPrice.Text = "$" + _ownerdetailvm.price.ToString();
            PrivateEventTitle.Text = _ownerdetailvm.name;
            CultureInfo provider = new CultureInfo("en-US");
            // ParseExact throws unless day has the en-US form "MM/dd/yyyy hh:mm:ss tt" and time
            // the form "hh:mm:ss tt", such as "02:30:00 PM".
            EventDay.Date = DateTime.ParseExact(_ownerdetailvm.day, "MM/dd/yyyy hh:mm:ss tt", provider, DateTimeStyles.None);
            EventTime.Time = DateTime.ParseExact(_ownerdetailvm.time, "hh:mm:ss tt", provider, DateTimeStyles.None).TimeOfDay;
            EventAddress.Text = _ownerdetailvm.address;
            EventCityState.Text = _ownerdetailvm.city + ", " + _ownerdetailvm.state;
            EventDescription.Text = _ownerdetailvm.description;
            // Age and size limits go into placeholders, so the empty entries show the current
            // values without pre-filling them.
            MinAge.Placeholder = _ownerdetailvm.agemin.ToString();
            MaxAge.Placeholder = _ownerdetailvm.agemax.ToString();
            MinSize.Placeholder = _ownerdetailvm.groupmin.ToString();
            MaxSize.Placeholder = _ownerdetailvm.groupmax.ToString();
            // Turns a bracketed, quoted, comma-separated list into one entry per line, so
            // ["Male","Female"] becomes "Male" and "Female" on separate lines.
            EventGenderList.Text = (_ownerdetailvm.genderlist.Replace("[", "").Replace("]", "").Replace("\"", "")).Replace(",", "\n"); ;
            var user_id = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", String.Empty));
            // A GroupAllowed of 1 ticks the box; any other value leaves it unchecked.
            if (_ownerdetailvm.GroupAllowed == 1)
            {
                GroupAllowedCheck.IsChecked = true;
            }

            // Non-owners can view the day, time and address but not change them.
            if (user_id != _ownerdetailvm.ownerId)
            {
                EventDay.IsEnabled = false;
                EventTime.IsEnabled = false;
                StackAddress.IsEnabled = false;
            }
            BindingContext = _ownerdetailvm;
        }

        /// <summary>
        /// Runs on every appearance. It loads friends and guests only when the view model reports
        /// they are missing, then fills the host row, the picture lists and the event picture.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            _ownerdetailvm.OnAppearing();
            var userId = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", String.Empty));

            if (_ownerdetailvm.CheckFriendsGuestsLoaded() == false)
            {
                await _ownerdetailvm.LoadFriendsGuests();
            }

            // The stored response code is read after the load, so a value set during it is seen
            // here.
            if (Plugin.Settings.CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again")
            {
                await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
            }

            if (userId != _ownerdetailvm.ownerId)
            {
                OwnerPic.IsVisible = true;
                SharpnadoFrameCv.IsVisible = true;
                RowOwnerName.Height = new GridLength(1, GridUnitType.Auto);
                // The host is looked up in invited_friends by ownerId. If the host is absent,
                // FirstOrDefault yields null, so no picture is shown and the label reads only
                // "Hosted by ".
                OwnerPic.Source = _ownerdetailvm.invited_friends.Where(u => u.friendid == _ownerdetailvm.ownerId)
                                        .Select(u => u.friendpicsource)
                                        .FirstOrDefault();
                OwnerName.Text = "Hosted by " + _ownerdetailvm.invited_friends.Where(u => u.friendid == _ownerdetailvm.ownerId)
                                        .Select(u => u.friendname)
                                        .FirstOrDefault();
            }

            foreach (FriendInfoClass fid in _ownerdetailvm.invited_friends)
            {
                og_friendlist.Add(fid.friendid);
            }
            foreach (InterestedPeopleClass ipc in _ownerdetailvm.interested_people)
            {
                og_guestlist.Add(ipc.person_id);
            }

            // The dictionary goes into the application properties only when it has entries, so an
            // empty result leaves any earlier stored value in place.
            if (_ownerdetailvm.FriendListDict.Count != 0)
            {
                Application.Current.Properties["FriendListDict"] = _ownerdetailvm.FriendListDict;
            }

            // The loading popup appears only when a popup has supplied kept ids and at least one
            // friend id other than the current user's; the wording is singular when exactly one id
            // is kept.
            if (keepid.Count() > 0 & FriendsId3.Where(u => u != userId).Count() > 0)
            {
                if (keepid.Count() == 1)
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friend"), true);
                }
                else
                {
                    await Navigation.PushPopupAsync(new LoadingEventCreation("Creating a new interest for your friends"), true);
                }
            }

            // An empty list hides its scroll area and shows a label instead of an empty collection
            // view.
            if (_ownerdetailvm.invited_friends.Count() > 0)
            {
                CvFriendsPic.ItemsSource = _ownerdetailvm.invited_friends;
            }
            else
            {
                ScrollFriends.IsVisible = false;
                NoFriendsLbl.IsVisible = true;
            }

            if (_ownerdetailvm.interested_people.Count() > 0)
            {
                CvGuestsPic.ItemsSource = _ownerdetailvm.interested_people;
            }
            else
            {
                ScrollGuests.IsVisible = false;
                NoInterestedLbl.IsVisible = true;
            }

            EventPic.Source = _ownerdetailvm.EventPicSource;
            // doneLoading is set only after everything above has been filled.
            doneLoading = true;
        }
        /// <summary>
        /// Acts only when the event id is set, and otherwise shows an error. Each report choice
        /// opens an email draft with an empty body, addressed to a contact from AppSettings, with a
        /// subject that includes the event id and a label for the choice. Cancel or dismissing the
        /// sheet matches no choice and does nothing.
        /// </summary>
        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            if (_ownerdetailvm.EventId != Guid.Empty)
            {
                String action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");

                if (action == "Event picture")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _ownerdetailvm.EventId.ToString() + ": FlagEventPicture", String.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "Event description")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _ownerdetailvm.EventId.ToString() + ": Flag EventDescription", String.Empty, AppSettings.InfoCallevioContact);
                }
                if (action == "This event is offensive")
                {
                    await Xamarin.Essentials.Email.ComposeAsync("Ticket " + _ownerdetailvm.EventId.ToString() + ": FlagEvent", String.Empty, AppSettings.InfoCallevioContact);
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }
    }
}
