/*
 * Lets the user leave a pre-matched group from a paused interest page, and builds the item
 * template for friend pictures. The leave handler asks for confirmation, asks whether to flag the
 * remaining members, then calls the API. It then checks a stored response code before acting on
 * the result. On success it switches the view model to a solo or friend-group identity, clears the
 * pre-matched ids shared with the chat tab, and reruns OnAppearing.
 */
using System;
using FenleRen.Services;
using Xamarin.Forms;
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace FenleRen.Views
{
	public partial class InterestDetailPagePaused : Xamarin.Forms.ContentPage
	{
		private async void LeavePreMatchBtn_Clicked(object sender, EventArgs e)
		{
			string confirmMessage = string.Empty;
			// A non-empty Group_Id means the user joined with friends, so both the wording and the
			// later identity change cover the whole group.
			if (_interestsdetailviewModel.Group_Id != Guid.Empty)
			{
				confirmMessage = "Confirm that you and your friend(s) want to leave the pre-matched group?";
			}
			else
			{
				confirmMessage = "Confirm that you want to leave the pre-matched group?";
			}

			if (!await DisplayAlert("Wait!", confirmMessage, "Confirm", "Cancel"))
			{
				return;
			}

			bool flagUsers = await DisplayAlert("Flag", "Flag remaining pre-matched user(s) to prevent being matched with them?", "Yes", "No");
			bool success = await APIService.PublicIntDeletePreMatch(_interestsdetailviewModel.InterestId, _interestsdetailviewModel.PreMatched_Group_Id, flagUsers);

			// The response code is read from settings after the call; "Login again" opens the
			// login popup and skips all result handling.
			if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty, null) == "Login again")
			{
				await Navigation.PushPopupAsync(new PopUpPageLogin(), true);
				return;
			}

			if (success)
			{
				string successMessage = string.Empty;
				if (_interestsdetailviewModel.Group_Id != Guid.Empty)
				{
					successMessage = "You and your friends left the pre-matched group";
					_interestsdetailviewModel.User_Type = "friend group";
					// With friends, the local entity becomes the friend group's id.
					_interestsdetailviewModel.LocalEntityId = _interestsdetailviewModel.group_id;
				}
				else
				{
					successMessage = "You left the pre-matched group";
					_interestsdetailviewModel.User_Type = "user";
					// Alone, the local entity becomes the current user's id, read from stored
					// preferences.
					Guid userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
					_interestsdetailviewModel.LocalEntityId = userId;
				}

				_interestsdetailviewModel.PreMatched_Group_Id = Guid.Empty;
				// The empty id is pushed to the chat tab and its pre-matched chat so they stop
				// pointing at the left room.
				ChatTabPage.PreMatchedId = _interestsdetailviewModel.PreMatched_Group_Id;
				ChatTabPage.PreMatchedChatPage.ChatVm.ChatRoomId = _interestsdetailviewModel.PreMatched_Group_Id;
				ChatTabPage.PreMatchedChatPage.ChatVm.TypeChat = string.Empty;

				await DisplayAlert("Success!", successMessage, "Continue");
				LeavePreMatchBtn.IsVisible = false;
				LeavePreMatchBtn.IsEnabled = false;
				// Calling OnAppearing directly reloads the page under the new identity.
				OnAppearing();
			}
			else
			{
				await DisplayAlert("Oops!", "Something went wrong!", "Go back");
			}
		}

		private DataTemplate CreateFriendsPicTemplate()
		{
			return new DataTemplate(() =>
			{
				var friendPic = new CachedImage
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
				// Each item must expose a "friendpicsource" property for this binding to resolve.
				friendPic.SetBinding(CachedImage.SourceProperty, "friendpicsource");
				friendPic.Transformations.Add(new CircleTransformation());

				var stack = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Start,
					Spacing = 0,
					Padding = new Thickness(2)
				};
				stack.Children.Add(friendPic);
				return stack;
			});
		}
	}
}
