/*
 * Shows a popup that asks the user to rate members of past events, one event at a time. The
 * constructor stores the queue of pending events in a view model that is also the binding context,
 * and copies the head entry's event fields into it. Confirm submits through the view model, and
 * skip drops the head entry and loads the next one. Either handler closes the popup once the queue
 * is empty.
 */
using FenleRen.Models;
using FenleRen.ViewModels;
using FenleRen.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using System.Linq;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpPageRating : PopupPage
    {
        #region FIELDS

        /// <summary>
        /// Holds the queue that both handlers read and shrink, as well as the values the page binds
        /// to.
        /// </summary>
        RatingUsersViewModel _ratingvm = new RatingUsersViewModel();

        #endregion
        #region CONSTRUCTOR

        public PopUpPageRating(List<RatingUsersClass> ListUserRating)
        {
            InitializeComponent();
            PageTitle.Text = "Hello!\n\nCould you please take a few minutes to rate your experience with past group members?\n\nThis would help us maintain a safe and enjoyable environment for all. Thank you!";

            // Tapping outside does not dismiss the popup, so it only closes through the handlers
            // below.
            this.CloseWhenBackgroundIsClicked = false;
            this._ratingvm.ListUserRating = ListUserRating;
            // First() throws on an empty list, so callers must pass at least one entry.
            this._ratingvm.EventName = _ratingvm.ListUserRating.First().EventName;
            this._ratingvm.EventId = _ratingvm.ListUserRating.First().EventId;
            this._ratingvm.EventType = _ratingvm.ListUserRating.First().EventType;
            this._ratingvm.EventUsers = _ratingvm.ListUserRating.First().EventUsers;
            BindingContext = _ratingvm;
        }

        #endregion
        #region METHODS
     
        public async void ClickedConfirmEditRating (object sender, EventArgs e)
        {
            this.ActivIndic.IsEnabled = true;
            this.ActivIndic.IsRunning = true;
            this.ActivIndic.IsVisible = true;

            // The count is read after this call, so the result and the remaining entries together
            // pick a branch: true with entries left keeps the popup open, true with none left
            // closes it, and false shows a warning.
            bool val = await _ratingvm.CreateEventRating();
       
            if (val && _ratingvm.ListUserRating.Count > 0)
            {
                this.RatingWarning.Text = string.Empty;
                this.ActivIndic.IsEnabled = false;
                this.ActivIndic.IsRunning = false;
                this.ActivIndic.IsVisible = false;
            }
            else if (val == true && _ratingvm.ListUserRating.Count == 0)
            {
                this.ActivIndic.IsEnabled = false;
                this.ActivIndic.IsRunning = false;
                this.ActivIndic.IsVisible = false;
                try
                {
                    // Any exception from closing is swallowed, so the handler does not throw here.
                    await Navigation.PopPopupAsync(true);
                }
                catch { }
            }
            else if (val == false)
            {
                this.ActivIndic.IsEnabled = false;
                this.ActivIndic.IsRunning = false;
                this.ActivIndic.IsVisible = false;
                this.RatingWarning.Text = "Ratings should be at least one star";
            }
        }
        
        public async void ClickedSkipEditRating(object sender, EventArgs e)
        {
            this.RatingWarning.Text = string.Empty;
            // Removes the head entry, and throws if the list is already empty.
            this._ratingvm.ListUserRating.Remove(_ratingvm.ListUserRating.First());
            if(_ratingvm.ListUserRating.Count > 0)
            {
                this._ratingvm.EventName = _ratingvm.ListUserRating.First().EventName;
                this._ratingvm.EventId = _ratingvm.ListUserRating.First().EventId;
                this._ratingvm.EventType = _ratingvm.ListUserRating.First().EventType;
                this._ratingvm.EventUsers = _ratingvm.ListUserRating.First().EventUsers;
                // Resets the star value and starts a fresh rating with no rated users, so the
                // skipped event's choices do not carry over.
                this._ratingvm.SelectedStarValue = 0;
                _ratingvm.EventRating = new RatingProcess();
                _ratingvm.EventRating.RatedUsers = new List<User>();
            }
            else if (_ratingvm.ListUserRating.Count == 0)
            {
                try
                {
                    await Navigation.PopPopupAsync(true);
                }
                catch { }
            }

        }

        #endregion
    }
}
