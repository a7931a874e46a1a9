/*
 * Shows a past private interest by loading it once through the view model and copying the results
 * into an InterestPastTemplate. The constructor binds a new view model and hooks Appearing. The
 * handler unsubscribes itself first, so later appearances do not reload.
 */
using System;
using FenleRen.Models;
using FenleRen.ViewModels;
using Xamarin.Forms;

namespace FenleRen.Views
{
    [QueryProperty(nameof(interestId), nameof(interestId))]
    public partial class InterestDetailPagePrivatePast
    {
        public string interestId { get; set; }
        public Guid eventId;
        public bool deletetask;
        InterestsDetailViewModelPrivate _interestsdetailviewModelPrivate;

        public InterestDetailPagePrivatePast() : this(new InterestPastTemplate(), new AccountTemplate(), false)
        {
            BindingContext = _interestsdetailviewModelPrivate = new InterestsDetailViewModelPrivate();
            Appearing += LoadPastInterest;
        }

        async void LoadPastInterest(object sender, EventArgs e)
        {
            Appearing -= LoadPastInterest;
            var vm = _interestsdetailviewModelPrivate;
            vm.OnAppearing();
            var friends = await vm.LoadPrivateInterestId();
            // Age and group limits are stored as strings; e.g. an AgeMin of 21 becomes "21".
            ev = new InterestPastTemplate
            {
                EventId = vm.EventId, OwnerId = vm.OwnerId, OwnerName = vm.OwnerName, Name = vm.Name, Day = vm.Day, Time = vm.Time,
                Address = vm.Address, Description = vm.Description, CityState = vm.CityState,
                AgeMin = vm.AgeMin.ToString(), AgeMax = vm.AgeMax.ToString(), GroupMin = vm.GroupMin.ToString(), GroupMax = vm.GroupMax.ToString(),
                GenderList = vm.GenderList, OwnerPicSource = vm.OwnerPicSource, EventPicSource = vm.EventPicSource, Friends = friends
            };
            eventId = vm.EventId;
            // Called only after ev and eventId hold the loaded values.
            OnAppearing();
        }
    }
}
