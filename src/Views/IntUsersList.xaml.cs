/*
 * Code-behind for a page that lists groups from an InterestsDetailViewModel in a CollectionView.
 * When a signed-in user taps a group, it builds a member list from that group and opens a detail
 * page that shares the same view model. The constructor reads the stored user id and listens for a
 * message that stops incremental loading. OnAppearing copies the picture, title and groups from
 * the BindingContext and listens for a reload message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleRen.Models;
using FenleRen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using System.IO;
using System.Net;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntUsersList : ContentPage
    {
        public ImageSource _eventPicSource;

        public ImageSource EventPicSource
        {
            get => _eventPicSource;
            set => _eventPicSource = value;
        }

        public string _name;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        public List<PublicGroupMembers> _listIntUsers;

        public List<PublicGroupMembers> ListIntUsers { get; set; }
        private List<PublicGroupMembers> _selectedUser;
        public List<PublicGroupMembers> SelectedUser
        {
            get => _selectedUser;
            // Assigns only when a different list reference is given; the same instance is ignored.
            set
            {
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                }
            }
        }

        public Guid userId;
        public IntUsersList()
        {
            InitializeComponent();
            SelectedUser = new List<PublicGroupMembers>();
            _selectedUser = new List<PublicGroupMembers>();
            ListIntUsers = new List<PublicGroupMembers>();
            try
            {
                // A missing preference yields an empty string, which Guid.Parse rejects, so the
                // catch stores Guid.Empty; GroupTapped treats Guid.Empty as not signed in.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }       
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                CvMembers.HorizontalOptions = LayoutOptions.Center;
            }

            // A null threshold command means the CollectionView no longer asks for more items when
            // the user scrolls near the end.
            MessagingCenter.Subscribe<string>(this, "StopLoadingIntUsers", value =>
            {
                CvMembers.RemainingItemsThresholdReachedCommand = null;
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The BindingContext must already be an InterestsDetailViewModel when the page
            // appears, or the cast fails.
            var _vm = (InterestsDetailViewModel)BindingContext;
            EventPic.Source = _vm.EventPicSource;
            PublicEventTitle.Text = _vm.Name;
            // Clearing the selection lets the same group fire SelectionChanged again after
            // returning from the detail page.
            CvMembers.SelectedItem = null;
            CvMembers.ItemsSource = _vm.ListIntUserGroupsImage;
            MessagingCenter.Subscribe<string>(this, "ReloadIntUsersGroups", value =>
            {
                // Setting ItemsSource to null first makes the view re-read the list even though
                // the same instance is reassigned.
                CvMembers.ItemsSource = null;
                CvMembers.ItemsSource = _vm.ListIntUserGroupsImage;
            });
        }

        public void ClearSelection()
        {
            SelectedUser.Clear();
            CvMembers.ClearValue(CollectionView.SelectedItemProperty);
        }
        public async void GroupTapped(object s, SelectionChangedEventArgs e)
        {
            if (userId != Guid.Empty)
            {
                if (e.CurrentSelection == null)
                {
                    return;
                }
                // Only the first selected item is used.
                var group = e.CurrentSelection.Cast<ListIntUserGroupsImage>().FirstOrDefault();

                if (group != null)
                {
                    List<PublicGroupMembers> listIntGroupUsers = new List<PublicGroupMembers>();
                    // Each member value is a positional array: 0 is the picture URL, 1 the name, 2
                    // the gender, 3 the age as text; for example, a value of "url", "Ann", "F",
                    // "27" gives memberAge 27, and non-numeric age text makes Int32.Parse throw.
                    foreach (var element in group.groupMember)
                    {

                        listIntGroupUsers.Add(new PublicGroupMembers()
                        {
                            memberId = element.Key,
                            memberName = element.Value[1],
                            memberGender = element.Value[2],
                            memberAge = Int32.Parse(element.Value[3]),
                            memberPic = element.Value[0],
                            guestpicsource = ImageSource.FromStream(() =>
                            {
                                // This lambda runs only when the image loads, and then it
                                // downloads the whole picture synchronously into memory.
                                var webp = new WebClient().DownloadData(element.Value[0]);
                                return new MemoryStream(webp);
                            })
                        });
                    }
                    // The group's entity id, user type and pre-match flag are passed on with the
                    // member list.
                    var listIntGroupUsersPage = new IntUsersListDetail(listIntGroupUsers, group.entityId, group.UserType, group.AllowPreMatch);
                    var model = (InterestsDetailViewModel)BindingContext;
                    listIntGroupUsersPage.BindingContext = model;
                    await Navigation.PushAsync(listIntGroupUsersPage);
                }

            }
            else
            {
                await DisplayAlert("Oops!", "Please sign up or login to see other user profiles", "Go back");
            }
        }
    }
}
