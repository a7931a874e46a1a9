/*
 * Code-behind for the interest detail page that handles pre-matched group membership and builds
 * the picture templates. Message handlers store incoming friend data or the pre-matched group id
 * in fields and the view model, then call OnAppearing to refresh the page. The leave button
 * confirms with the user, asks whether to flag the other members, and calls the API. On success it
 * resets the view model and the shared ChatTabPage state. Two picture templates share one factory
 * and differ only in their binding path.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using FenleRen.Models;
using FenleRen.Services;
using FenleRen.ViewModels;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    public partial class InterestDetailPage : ContentPage
    {
        /// <summary>
        /// Copies the three values carried by the message into page fields; nothing is refreshed
        /// here.
        /// </summary>
        private void Receivekeepid(UpdateFriendsListInt value)
        {
            keepid = value.keepidsent;
            FriendsId3 = value.FriendsId3sent;
            FriendDictComplete = value.FriendDictCompletesent;
        }

        /// <summary>
        /// A malformed id string makes Guid.Parse throw before the view model changes or the page
        /// refreshes.
        /// </summary>
        private void ReceivePreMatchedId(string value)
        {
            _interestsdetailviewModel.PreMatched_Group_Id = Guid.Parse(value);
            OnAppearing();
        }

        /// <summary>
        /// Guid.Empty marks "not in a pre-matched group"; OnAppearing is called again so the page
        /// redraws for that state.
        /// </summary>
        private void ReceivePreMatchLeft(string value)
        {
            _interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
            OnAppearing();
        }

        private async void LeavePreMatchBtn_Clicked(object sender, EventArgs e)
        {
            string ConfirmText = string.Empty;
            // A non-empty Group_Id means the user belongs to a friend group, so the whole group
            // leaves together and the prompt says so.
            if (_interestsdetailviewModel.Group_Id != Guid.Empty)
            {
                ConfirmText = "Confirm that you and your friend(s) want to leave the pre-matched group?";
            }
            else
            {
                ConfirmText = "Confirm that want to leave the pre-matched group?";
            }
           
            var confirm = await DisplayAlert("Leave Pre-Match", ConfirmText , "Confirm", "Cancel");
            if (confirm == true)
            {
                // This second prompt is shown only after Confirm; its Yes/No answer is sent to the
                // API as the flag argument.
                var FlagPreMatch = await DisplayAlert("Flag", "Flag remaining pre-matched user(s) to prevent being matched with them?", "Yes", "No");
                var result = await APIService.PublicIntDeletePreMatch(_interestsdetailviewModel.InterestId, _interestsdetailviewModel.PreMatched_Group_Id, FlagPreMatch);

                // The login popup is checked before the result, so when the stored ResponseCode
                // reads "Login again" neither the success nor the error alert is shown.
                if (CrossSettings.Current.GetValueOrDefault("ResponseCode", String.Empty) == "Login again")
                {
                    await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
                }
                else if(result == true)
                {
                    string  SuccessMessage = string.Empty;
                    if (_interestsdetailviewModel.Group_Id != Guid.Empty)
                    {
                        SuccessMessage = "You and your friends left the pre-matched group";
                        _interestsdetailviewModel.User_Type = "friend group";
                        // After leaving, the local entity becomes the friend group when there is
                        // one, and otherwise the current user.
                        _interestsdetailviewModel.LocalEntityId = _interestsdetailviewModel.group_id;
                    }
                    else
                    {
                        SuccessMessage = "You left the pre-matched group";
                        _interestsdetailviewModel.User_Type = "user";
                        // Reads the stored user_id; a missing or malformed value makes Guid.Parse
                        // throw here.
                        Guid guid = Guid.Parse(Xamarin.Essentials.Preferences.Get("user_id", string.Empty));
                        _interestsdetailviewModel.LocalEntityId = guid;
                    }
                    _interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
                    // The static ChatTabPage state is also set to Guid.Empty, so the pre-matched
                    // chat no longer targets the room just left.
                    ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;                    
                    ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.PreMatched_Group_Id;
                    ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = String.Empty;

                    await DisplayAlert("Success!", SuccessMessage, "Continue");

                    // The button is hidden and disabled before the refresh, so it cannot be
                    // pressed a second time.
                    LeavePreMatchBtn.IsVisible = false;
                    LeavePreMatchBtn.IsEnabled = false;
                    OnAppearing();
                }
                else
                {
                    await DisplayAlert("Oops!", "Something went wrong!", "Go back");
                }
            }
        }

        // Item template of the friends' pictures list
        private static DataTemplate FriendPicTemplate => CreateUserPicTemplate("friendpicsource");

        // Item template of the interested users' pictures list
        private static DataTemplate GuestPicTemplate => CreateUserPicTemplate("guestpicsource");

        /// <summary>
        /// Each item is a horizontal stack holding one 70×70 image. The image source is bound to
        /// sourcePath, cached for 30 days and cropped into a circle. Because both properties are
        /// expression-bodied, every access builds a new DataTemplate.
        /// </summary>
        private static DataTemplate CreateUserPicTemplate(string sourcePath)
        {
            return new DataTemplate(() =>
            {
                var stack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = new Thickness(2)
                };

                var picture = new CachedImage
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
                picture.SetBinding(CachedImage.SourceProperty, sourcePath);
                picture.Transformations.Add(new CircleTransformation());

                stack.Children.Add(picture);
                return stack;
            });
        }
    }
}
