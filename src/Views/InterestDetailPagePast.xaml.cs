/*
 * Shows an interest's event picture and pre-matched friends, loaded through the view model each
 * time the page appears, and lets the user report the event by opening an email draft. OnAppearing
 * awaits the view model's load before copying its picture, friend list and event id onto the page,
 * and the report handler only composes mail when the view model's EventId is non-empty.
 */
using System;
using System.Linq;
using FenleRen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace FenleRen.Views
{
    [QueryProperty(nameof(interestId), nameof(interestId))]
    public partial class InterestDetailPagePast : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, so bindings and the code
        /// below read the same instance.
        /// </summary>
        public InterestsDetailViewModel _interestsdetailviewModel;
        public string interestId { get; set; }
        public Guid eventId;
        public bool deletetask;

        public string EventFriendsText
        {
            get { return EventFriends.Text; }
            set { EventFriends.Text = value; }
        }

        public InterestDetailPagePast()
        {
            InitializeComponent();
            _interestsdetailviewModel = new InterestsDetailViewModel();
            BindingContext = _interestsdetailviewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            _interestsdetailviewModel.OnAppearing();
            // Awaited so the reads below happen after the load finishes.
            await _interestsdetailviewModel.LoadPublicInterestId();

            EventPic.Source = _interestsdetailviewModel.EventPicSource;
            CvFriendsPic.ItemsSource = _interestsdetailviewModel.ListFriendsPreMatched;
            // The no-friends label is shown only when the pre-matched list is empty.
            NoFriendsLbl.IsVisible = !_interestsdetailviewModel.ListFriendsPreMatched.Any();
            eventId = _interestsdetailviewModel.EventId;
        }

        private async void FlagEvent_Clicked(object sender, EventArgs e)
        {
            if (_interestsdetailviewModel.EventId != Guid.Empty)
            {
                // Choosing Cancel yields a value matching none of the three options, so no email
                // is composed; the options differ only in the subject tag after the event id.
                string action = await DisplayActionSheet("What do you want to report:", "Cancel", null, "Event picture", "Event description", "This event is offensive");
                if (action == "Event picture")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEventPicture", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "Event description")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": Flag EventDescription", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
                if (action == "This event is offensive")
                {
                    await Email.ComposeAsync("Ticket " + _interestsdetailviewModel.EventId.ToString() + ": FlagEvent", string.Empty, new String[] { AppSettings.InfoCallevioContact });
                }
            }
            else
            {
                await DisplayAlert("Oops!", "Something went wrong", "Go back");
            }
        }
    }
}
