/*
 * Lets the signed-in user rate the participants of pending events, one event at a time.
 * CreateEventRating requires a nonzero rating for every entry in EventUsers and a set user id,
 * event id and type. It then fills EventRating and posts it to the public or private endpoint that
 * matches EventType. Finally it drops the head of ListUserRating and loads the next event into the
 * bound properties with a fresh EventRating.
 */
using FenleRen.Models;
using FenleRen.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;


namespace FenleRen.ViewModels
{
    public class RatingUsersViewModel : BaseViewModel
    {
        string _eventName;
        Guid _eventId;
        string _eventType;
        int _selectedStarValue;
        /// <summary>
        /// Events still to rate. CreateEventRating treats the first entry as the event just
        /// submitted, removes it, and copies the new first entry into the bound properties.
        /// </summary>
        List<RatingUsersClass> _listUserRating;
        RatingUsersClass _currentEventUserRating;
        EventUsersClass _selectedUserRating;
        List<EventUsersClass> _eventUsers;
        /// <summary>
        /// Request body for the current event. Its RatedUsers list must exist before
        /// CreateEventRating appends to it.
        /// </summary>
        RatingProcess _eventRating;

        public Command<int> SelectedStarCommand { get; }
        public Command<EventUsersClass> SelectedRowCommand { get; }



        public string EventName
        {
            get => _eventName;
            set => SetProperty(ref _eventName, value);
        }
        public Guid EventId
        {
            get => _eventId;
            set => SetProperty(ref _eventId, value);
        }
        public string EventType
        {
            get => _eventType;
            set => SetProperty(ref _eventType, value);
        }
        public int SelectedStarValue
        {
            get => _selectedStarValue;
            set => SetProperty(ref _selectedStarValue, value);
        }
        public List<RatingUsersClass> ListUserRating
        {
            get => _listUserRating;
            set => SetProperty(ref _listUserRating, value);
        }
        public RatingUsersClass CurrentEventUserRating
        {
            get => _currentEventUserRating;
            set => SetProperty(ref _currentEventUserRating, value);
        }
        public EventUsersClass SelectedUserRating
        {
            get => _selectedUserRating;
            set => SetProperty(ref _selectedUserRating, value);
        }
        public List<EventUsersClass> EventUsers
        {
            get => _eventUsers;
            set => SetProperty(ref _eventUsers, value);
        }
        public RatingProcess EventRating
        {
            get => _eventRating;
            set => SetProperty(ref _eventRating, value);
        }


        public RatingUsersViewModel()
        {
            EventUsers = new List<EventUsersClass>();

            EventRating = new RatingProcess();
            // Created here because CreateEventRating adds to RatedUsers without creating the list.
            EventRating.RatedUsers = new List<User>(); 
        }


        /// <summary>
        /// Returns true once the rating is posted and the list has advanced. Returns false, with
        /// nothing sent or changed, when any rating is missing or an id or the type is unset.
        /// </summary>
        public async Task<bool> CreateEventRating()
        {
            Guid userId = Guid.Empty;
            try
            {
                // With no stored id the default is an empty string, which Guid.Parse rejects. The
                // catch turns any bad value into Guid.Empty, so the check below refuses to submit.
                userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                userId = Guid.Empty;
            }

            // A rating of 0 means the participant is unrated: ratings 4, 0, 5 return false before
            // EventRating is touched.
            if (EventUsers.Where(u => u.UserRating == 0).Any())
            {
                
                return false;
            }

            if ((!EventUsers.Where(u => u.UserRating == 0).Any()) && userId !=  Guid.Empty && EventId != Guid.Empty && EventType != string.Empty)
            {
                // Identity fields are filled only when unset, so values already on EventRating
                // take precedence over the bound properties.
                if (EventRating.eventId == null || EventRating.eventId == Guid.Empty)
                {
                    EventRating.eventId = EventId;
                }
                if (EventRating.eventType == null)
                {
                    EventRating.eventType = EventType;
                }
                if (EventRating.userId == null || EventRating.userId == Guid.Empty)
                {
                    EventRating.userId = userId;
                }

                foreach(var u in EventUsers)
                {
                    // Appends without clearing, so each event needs a new RatedUsers list, which
                    // the advance step below provides.
                    EventRating.RatedUsers.Add(new User { id = u.UserId, Rating = u.UserRating});
                }

                // The match is exact and case-sensitive. Any other type posts nothing, yet the
                // list still advances and true is returned.
                if (EventRating.eventType == "Public")
                {
                    var httpResp = await APIService.PublicEventRatingProcess(EventRating);

                }
                else if (EventRating.eventType == "Private")
                {
                    var httpResp = await APIService.PrivateEventRatingProcess(EventRating);

                }
                
                /// Clear UI and populate it with the next event

                ListUserRating.Remove(ListUserRating.First());


                // When the removed event was the last one, the bound properties and EventRating
                // keep the submitted event's values.
                if (ListUserRating.Count > 0)
                {
                    EventName = ListUserRating.First().EventName;
                    EventId = ListUserRating.First().EventId;
                    EventType = ListUserRating.First().EventType;
                    EventUsers = ListUserRating.First().EventUsers;


                    EventRating = new RatingProcess();
                    EventRating.RatedUsers = new List<User>();
                }
                return true;


                
               
            }
            else
            {
                return false;
            }
        }
    }
}
