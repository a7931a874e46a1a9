/*
 * Shows the details of an interest that has already happened, taken from the InterestPastTemplate
 * given to the constructor. OnAppearing copies its fields into the page's labels and images,
 * unless the blocked flag is set. The flag button opens a reporting popup, and a toast confirms it
 * when an "Event_Flagged" message arrives. The delete button only shows an alert.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AspNetCore.SignalR.Client;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using FenleRen.Models;
using FenleRen.ViewModels;
using MagicGradients;
using System.Net.Http;
using Newtonsoft.Json;
using FFImageLoading.Work;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.InAppBilling;
using Microsoft.WindowsAzure.Storage.Blob;
using FenleRen;
using Plugin.Settings;
using Rg.Plugins.Popup.Services;
using System.Net.Http.Headers;
using System.Xml.Serialization;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterestDetailPagePrivatePast : ContentPage
    {

        InterestPastTemplate ev;
        AccountTemplate acct;
        PaginatedMutualUser mutualPagination;
        /// <summary>
        /// When true, the next OnAppearing clears it and returns without filling the page, so only
        /// that one appearance is skipped.
        /// </summary>
        Boolean blocked;       
        public InterestDetailPagePrivatePast(InterestPastTemplate eventt, AccountTemplate acct1,Boolean isBlocked)
        {
            ev = eventt;
            acct = acct1;
            blocked = isBlocked;
            InitializeComponent();
          
            
        }

        public async void FlagEvent_Clicked(object sender, EventArgs e)
        {

            var flagEventPopupPage = new FlagEventPopupPage(ev.OwnerId,ev.EventId);
            // The toast is tied to the "Event_Flagged" message rather than to the popup closing.
            // The subscription is registered on each click, before the popup is pushed.
            MessagingCenter.Subscribe<Object>(this, "Event_Flagged", async (Object obj) =>
            {
                await ShowFlaggedToast();
            });
            await PopupNavigation.Instance.PushAsync(flagEventPopupPage);
        }
        private async Task ShowFlaggedToast()
        {

            var toastConfig = new Sharpnado.TaskLoaderNotification.ToastConfiguration("Interest Flagged");
            toastConfig.Gravity = Sharpnado.TaskLoaderNotification.ToastGravity.Top;
            toastConfig.MessageBackgroundColor = Xamarin.Forms.Color.FromHex("885d88"); ;

            // The using block disposes the toast after ShowAsync finishes, and the two-second
            // timeout dismisses it if the user does not.
            using (var dismissableToast = new Sharpnado.TaskLoaderNotification.DismissableToast(toastConfig))
            {
                dismissableToast.DismissTimeout = TimeSpan.FromSeconds(2);
                await dismissableToast.ShowAsync();
            }

        }
        protected override void OnAppearing()
        {
            if (blocked == true)
            {
                blocked = false;
                return;

            }
            OwnerName.Text = ev.OwnerName;
            OwnerPic.Source = ev.OwnerPicSource;
            EventPic.Source = ev.EventPicSource;
            PrivateEventTitle.Text = ev.Name;
            EventDay.Text = ev.Day;
            EventTime.Text = ev.Time;
            EventAddress.Text = ev.Address;
            EventDescription.Text = ev.Description;
            EventCityState.Text = ev.CityState;
            MinAge.Text = ev.AgeMin;
            MaxAge.Text = ev.AgeMax;
            MinSize.Text = ev.GroupMin;
            MaxSize.Text = ev.GroupMax;
            EventGenderList.Text = ev.GenderList;

            // A null or empty Friends list shows NoFriendsLbl instead. In that case ItemsSource is
            // not assigned, so the collection keeps whatever it already held.
            if (ev.Friends != null && ev.Friends.Count > 0)
            {
                CvFriendsPic.ItemsSource = ev.Friends;
                NoFriendsLbl.IsVisible = false;
            }
            else
            {
                NoFriendsLbl.IsVisible = true;
            }
            // Both controls are hidden each time the page is filled, so a past interest offers no
            // delete or status action here.
            DeleteInterestPrivate.IsVisible = false;
            InterestStatus.IsVisible = false;

        }

        public void DeleteInterestClicked(object sender, EventArgs e)
        {
            // DisplayAlert is not awaited, so the handler returns while the alert is still open.
            DisplayAlert("WHOOPS!", "This interest has already happened and cannot be deleted.", "OK");

        }
    }
}
