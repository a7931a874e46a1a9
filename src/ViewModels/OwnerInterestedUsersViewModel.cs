/*
 * Backs a screen listing people interested in an owner's item. The constructor keeps the given
 * list and wires a long-press command. In Single mode a long press switches the view model to
 * Multiple mode and records the pressed person's interest_id in DeleteGuests; in Multiple mode it
 * clears those ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenleRen.Models;
using FenleRen.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using System.Linq;
using FenleRen.Views;

namespace FenleRen.ViewModels
{
    public class OwnerInterestedUsersViewModel : BaseViewModel
    {
        public int itemcount { get; set; }
        public Command<InterestedPeopleClass> ChangeCvSelectionModeCommand { get; set; }
        public Command<InterestedPeopleClass> GuestTappedCommand { get; set; }

        private SelectionMode _selectionMode;
        /// <summary>
        /// OnLongPress changes the backing field directly rather than going through this setter.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return _selectionMode; }
            set
            {
                SetProperty(ref _selectionMode, value);
            }
        }

        private ObservableCollection<InterestedPeopleClass> _guests;
        public ObservableCollection<InterestedPeopleClass> guests
        {
            get { return _guests; }
            set { _guests = value; }
        }

        private ObservableCollection<Guid> _deleteGuests;
        /// <summary>
        /// Holds interest_id values gathered by long presses, not whole InterestedPeopleClass
        /// objects.
        /// </summary>
        public ObservableCollection<Guid> DeleteGuests
        {
            get { return _deleteGuests; }
            set { _deleteGuests = value; }
        }

        public List<InterestedPeopleClass> interested_people = new List<InterestedPeopleClass>();
        public OwnerInterestedUsersViewModel(List<InterestedPeopleClass> guestlist)
        {
            // Replaces the empty list from the field initializer with the caller's list reference.
            interested_people = guestlist;

            ChangeCvSelectionModeCommand = new Command<InterestedPeopleClass>(OnLongPress);
        }

        void OnLongPress(InterestedPeopleClass obj)
        {
            // After clearing, the mode stays Multiple. Modes other than Single and Multiple change
            // nothing.
            if (_selectionMode == SelectionMode.Single)
            {
                _selectionMode = SelectionMode.Multiple;

                var tmptappedgroupbox = obj.interest_id;
                DeleteGuests.Add(tmptappedgroupbox);
            }
            else if (_selectionMode == SelectionMode.Multiple)
            {
                DeleteGuests.Clear();
            }
        }
    }
}
