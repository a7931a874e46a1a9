/*
 * Shows the user's pending friends in a list and filters it by name as the user types. The
 * constructor makes the view model the binding context and binds the list to its AllFriends
 * collection. A "ReloadCvPendingFriends" message clears the selection and rebinds the list. Each
 * time the page appears, friends are fetched only if none are loaded yet.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenleRen.Models;
using FenleRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FriendsListPendingNav : ContentPage
    {
        public FriendsListPendingViewModel _friendslistPendingVM;
        public Command LoadFriendsListCommand;
        public CollectionFriendsList singlefriend;
        public Guid friendid;
        public string friendpic;
        public List<Guid> FriendsId1;
        public string listfriendsidstr;
        private ObservableCollection<CollectionFriendsList> _selectedFriend;
        public CollectionFriendsList friend;

        public ObservableCollection<CollectionFriendsList> SelectedFriend
        {
            get => _selectedFriend;
            set
            {
                if (_selectedFriend != value)
                {
                    _selectedFriend = value;
                }
            }
        }
        public FriendsListPendingNav()
        {
            InitializeComponent();
            _friendslistPendingVM = new FriendsListPendingViewModel();
            BindingContext = _friendslistPendingVM;
            friend = new CollectionFriendsList();
            SelectedFriend = new ObservableCollection<CollectionFriendsList>();

            this.CVFriendsList.ItemsSource = _friendslistPendingVM.AllFriends;
            // On tablet, desktop and TV, the list and frame are centred instead of stretching
            // across the wide screen.
            if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop || Device.Idiom == TargetIdiom.TV)
            {
                this.CVFriendsList.HorizontalOptions = LayoutOptions.Center;
                this.SharpnadoFrame.HorizontalOptions = LayoutOptions.Center;
            }
            MessagingCenter.Subscribe<string>(this, "ReloadCvPendingFriends", (value) =>
            {
                this._friendslistPendingVM.SelectedFriend = null;
                this.CVFriendsList.SelectedItem = null;
                // Setting the source to null first makes the next assignment a real change, so the
                // list rebuilds even though AllFriends is the same instance.
                this.CVFriendsList.ItemsSource = null;
                this.CVFriendsList.ItemsSource = _friendslistPendingVM.AllFriends;
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            this.CVFriendsList.SelectedItem = null;
            // Loading only when the list is empty keeps already loaded friends when the user
            // returns to the page.
            if (_friendslistPendingVM.AllFriends.Count == 0)
            {
                await this._friendslistPendingVM.ExecuteLoadFriendsListCommand();
                // Rebinding to the full collection also replaces any filtered sequence left by the
                // search box.
                this.CVFriendsList.ItemsSource = _friendslistPendingVM.AllFriends;
            }
            
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void EntSearch_Changed(object sender, TextChangedEventArgs e)
        {
            // Lowercasing both sides makes the match case-insensitive. The result is a lazy,
            // non-observable sequence, so later changes to AllFriends show only after a rebind.
            this.CVFriendsList.ItemsSource = this._friendslistPendingVM.AllFriends.Where(u => u.Friendname.ToLower().Contains(this.EntSearch.Text.ToLower()));
        }
    }
}
