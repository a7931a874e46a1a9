/*
 * Code-behind for a profile page opened from a group member list. The constructor receives the
 * member's picture address, the member id, the group's member list and the group id, and it reads
 * the signed-in user id. From App's shared friend, pending-request and block lists it sets up the
 * friend button, block item and flag control, then fills the preference carousel and pictures from
 * App._friendprofileviewModel. The button handlers send friend, block and flag requests through
 * APIService, update App's shared state on success and pop the page. The handlers dispatch on the
 * current label text, so the label the constructor picks decides which action a tap performs.
 */
using FenleRen.Models;
using FenleRen.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Sharpnado.Presentation.Forms.RenderedViews;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.IO;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage;
using Microsoft.Azure.CognitiveServices.ContentModerator.Models;
using Microsoft.Azure.CognitiveServices.ContentModerator;
using FFImageLoading.Transformations;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using Xamarin.CommunityToolkit.Behaviors.Internals;
using FFImageLoading.Forms;
using FFImageLoading.Cache;
using System.Net;
using System.Runtime.CompilerServices;
using RatingBarControl.EventArguments;
using Plugin.InAppBilling;
using Xamarin.Forms.Internals;
using System.Linq;

namespace FenleRen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePageUserGroup : ContentPage
	{
		/// <summary>
		/// Preference cards shown in CVPref, one entry for each non-null preference category; the
		/// constructor rebuilds this collection.
		/// </summary>
		public ObservableCollection<FriendPref> _friendPref { get; set; } = new ObservableCollection<FriendPref>();
		/// <summary>
		/// Members of the group, used by FlagUser_Clicked for the flag threshold and friend-group
		/// lookups; the constructor stores the caller's list reference, not a copy.
		/// </summary>
		public List<PublicGroupMembers> GroupMembers = new List<PublicGroupMembers>();
		/// <summary>
		/// Collects the members that flagging on this page removes from the group.
		/// </summary>
		public List<PublicGroupMembers> DeleteMembers = new List<PublicGroupMembers>();
		/// <summary>
		/// friendid is the profile being viewed, groupid is the group it was opened from
		/// (Guid.Empty when none), and userId is the signed-in user (Guid.Empty when unknown).
		/// </summary>
		public Guid friendid;
		public Guid groupid;
		public Guid userId;
		public ImageSource ProfilePicSource;

		public ProfilePageUserGroup(string friendpic, Guid friendidReceived, List<PublicGroupMembers> GroupMembersReceived, Guid GroupIdReceived)
		{
			InitializeComponent();
			Xamarin.Forms.NavigationPage.SetHasBackButton(this, true);
			// On tablet, desktop and TV idioms the picture grid is centered instead of keeping its
			// XAML layout.
			if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet || Xamarin.Forms.Device.Idiom == TargetIdiom.Desktop || Xamarin.Forms.Device.Idiom == TargetIdiom.TV)
			{
				GridProfilePic.HorizontalOptions = LayoutOptions.Center;
			}
			try
			{
				// A missing or invalid user_id makes Guid.Parse throw, and the catch leaves userId
				// as Guid.Empty.
				userId = Guid.Parse(Preferences.Get("user_id", string.Empty));
			}
			catch
			{
				userId = Guid.Empty;
			}
			// With no signed-in user, or when the profile is the user's own, the friend and flag
			// controls are hidden.
			if (userId == Guid.Empty || userId == friendidReceived)
			{
				StackRemoveAddFriend.IsVisible = false;
				StackRemoveAddFriend.IsEnabled = false;
				StackFlagUser.IsVisible = false;
				StackFlagUser.IsEnabled = false;
			};
			GroupMembers = GroupMembersReceived;
			friendid = friendidReceived;
			groupid = GroupIdReceived;
			// Flagging needs a group, so the flag control is hidden when no group id is given.
			if (groupid == Guid.Empty)
			{
				StackFlagUser.IsVisible = false;
				StackFlagUser.IsEnabled = false;
			}
			BindingContext = App._friendprofileviewModel;
			IsBusy = false;

			// The friend button label is picked in priority order: existing friend, request
			// received, request sent, and otherwise add. AddRemoveFriend_Clicked compares against
			// these exact texts.
			if (App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).Any())
			{
				RemoveAddFriendLabel.Text = "Remove friend";
				RemoveAddFriendButton.Glyph = "\uf503";
			}
			else if (App.PendingReqReceived.Where(u => u == friendid).Any())
			{
				RemoveAddFriendLabel.Text = "Respond to\nRequest";
				RemoveAddFriendButton.Glyph = "\uf0f3";
			}
			else if (App.PendingReqSent.Where(u => u == friendid).Any())
			{
				RemoveAddFriendLabel.Text = "Friend Request\nSent";
				RemoveAddFriendButton.Glyph = "\uf017";
				// A sent request leaves the button visible but disabled.
				StackRemoveAddFriend.IsEnabled = false;
			}
			else
			{
				RemoveAddFriendLabel.Text = "Add friend";
				RemoveAddFriendButton.Glyph = "\uf234";
			}
			// The block checks run after the label is chosen and override it by hiding the friend
			// button; only the HasBlocked check also switches the block item to its unblock text.
			if (App.IsBlockedBy.Where(u => u == friendid).Any())
			{
				StackRemoveAddFriend.IsEnabled = false;
				StackRemoveAddFriend.IsVisible = false;
			}
			if (App.HasBlocked.Where(u => u == friendid).Any())
			{
				Block_Report_Item.Text = "Unblock/Report";
				StackRemoveAddFriend.IsEnabled = false;
				StackRemoveAddFriend.IsVisible = false;
			}
			// Clearing ResponseCode stops a failure reason left by an earlier request from being
			// read by this page's handlers.
			CrossSettings.Current.Remove("ResponseCode", null);
			
			_friendPref = new ObservableCollection<FriendPref>();
			if (App._friendprofileviewModel.UserPrefMovies != null)
			{
				// Each category is turned into a list from its string form. Brackets and double
				// quotes are stripped and the rest is split on commas, so ["Rock","Jazz"] becomes
				// Rock and Jazz. Spaces after commas are kept, and "[]" yields a single empty
				// string. Categories are added in this fixed order and skipped when null.
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefMovies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Moviegradient.png") });
			}
			if (App._friendprofileviewModel.UserPrefTV != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefTV.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("TVgradient.png") });
			}
			if (App._friendprofileviewModel.UserPrefBooks != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefBooks.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Bookgradient2.png") });
			}
			if (App._friendprofileviewModel.UserPrefMusic != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefMusic.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Musicgradient2.png") });
			}
			if (App._friendprofileviewModel.UserPrefSports != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefSports.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Sportsgradient2.png") });
			}
			if (App._friendprofileviewModel.UserPrefWork != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefWork.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Workgradient.png") });
			}
			if (App._friendprofileviewModel.UserPrefHobbies != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefHobbies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Hobbiesgradient1.png") });
			}
			if (App._friendprofileviewModel.UserPrefActivities != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefActivities.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Groupgradient4.png") });
			}
			if (App._friendprofileviewModel.UserPrefComm != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefComm.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Commgradient1.png") });
			}
			if (App._friendprofileviewModel.UserPrefFamily != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefFamily.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Familygradient.png") });
			}
			if (App._friendprofileviewModel.UserPrefConversation != null)
			{
				_friendPref.Add(new FriendPref { FriendPrefList = App._friendprofileviewModel.UserPrefConversation.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(), PrefPic = ImageSource.FromFile("Politicgradient1.png") });
			}
			CVPref.ItemsSource = _friendPref;
			// The template from CreateFriendPrefTemplate renders each FriendPref item of the
			// collection set just above.
			CVPref.ItemTemplate = CreateFriendPrefTemplate();
			// FromStream stores the factory, so the download runs when the image loads the source,
			// not here; DownloadData reads the whole response into memory before it is wrapped in
			// a MemoryStream.
			ProfilePicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(friendpic)));
			ProfilePic.Source = ProfilePicSource;
			// Each extra picture is assigned only when the view model has one; otherwise the XAML
			// value stays.
			if (App._friendprofileviewModel.OtherPic1Source != null)
			{
				OtherPic1.Source = App._friendprofileviewModel.OtherPic1Source;
			}
			if (App._friendprofileviewModel.OtherPic2Source != null)
			{
				OtherPic2.Source = App._friendprofileviewModel.OtherPic2Source;
			}
			if (App._friendprofileviewModel.OtherPic3Source != null)
			{
				OtherPic3.Source = App._friendprofileviewModel.OtherPic3Source;
			}
			if (App._friendprofileviewModel.OtherPic4Source != null)
			{
				OtherPic4.Source = App._friendprofileviewModel.OtherPic4Source;
			}
		}

		/// <summary>
		/// Opens the first extra picture in a popup when its address is not the empty string. A
		/// null value passes this test, and any exception from building or pushing the popup is
		/// ignored. The next three handlers do the same for the other pictures.
		/// </summary>
		private async void ShowPic1(object sender, EventArgs e)
		{
			if (App._friendprofileviewModel.otherPic1 != string.Empty)
			{
				try
				{
					await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic1));
				}
				catch { }
			}
		}
		private async void ShowPic2(object sender, EventArgs e)
		{
			if (App._friendprofileviewModel.otherPic2 != string.Empty)
			{
				try
				{
					await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic2));
				}
				catch { }
			}
		}
		private async void ShowPic3(object sender, EventArgs e)
		{
			if (App._friendprofileviewModel.otherPic3 != string.Empty)
			{
				try
				{
					await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic3));
				}
				catch { }
			}
		}
		private async void ShowPic4(object sender, EventArgs e)
		{
			if (App._friendprofileviewModel.otherPic4 != string.Empty)
			{
				try
				{
					await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic4));
				}
				catch { }
			}
		}

		/// <summary>
		/// Dispatches on the block item's text. Blocking and unblocking dim the page while
		/// APIService runs, treat resp_code 1 as success, update App.HasBlocked and pop the page.
		/// Any other code shows nothing and only restores the opacity. An exception shows a generic
		/// alert and pops the page without restoring the opacity.
		/// </summary>
		private async void BlockReportClicked(object sender, System.EventArgs e)
		{
			if (Block_Report_Item.Text == "Block/Report")
			{
				try
				{
					string confirm_var = await DisplayActionSheet("Are you sure you wish to block " + LabelFriendName.Text, "Cancel", null, "Confirm");
					if (confirm_var == "Confirm")
					{
						this.Opacity = 0.1;
						var resp_code = await APIService.PostBlockUser(friendid, userId);

						// Both count branches add the id, so a resp_code of 1 appends friendid to
						// HasBlocked whatever the list size.
						if (resp_code == 1 && App.HasBlocked.Count == 0)
						{
							App.HasBlocked.Add(friendid);
						}
						else if (resp_code == 1 && App.HasBlocked.Count > 0)
						{
							App.HasBlocked.Add(friendid);
						}
						if (resp_code == 1)
						{
							await DisplayAlert("Success!", "Successfully blocked " + LabelFriendName.Text, "Continue");
							await Navigation.PopAsync();
						}
						this.Opacity = 1;
					}
				}
				catch (Exception exc)
				{
					var errorstring = exc.ToString();
					string sCaption = "Oops!";
					string sMessage = "Something went wrong.";
					await DisplayAlert(sCaption, sMessage, "Continue");
					Navigation.PopAsync();
				}
			}
			else if (Block_Report_Item.Text == "Unblock/Report")
			{
				try
				{
					string confirm_var = await DisplayActionSheet("What would you like to do with " + LabelFriendName.Text, "Cancel", null, "Unblock", "Report");
					if (confirm_var == "Unblock")
					{
						this.Opacity = 0.1;
						var resp_code = await APIService.PostUnblockUser(friendid, userId);

						if (resp_code == 1)
						{
							// The list is rebuilt without any copy of friendid, replacing the
							// App.HasBlocked reference.
							App.HasBlocked = App.HasBlocked.Where(u => u != friendid).ToList();
							await DisplayAlert("Success!", "Successfully unblocked " + LabelFriendName.Text, "Continue");
							await Navigation.PopAsync();
						}
						this.Opacity = 1;
					}
					else if (confirm_var == "Report")
					{
						// Reporting asks for a reason first; Cancel or a null result sends
						// nothing.
						string action = await DisplayActionSheet("Choose your reason for reporting: ", "Cancel", null, "Harassment", "Bullying", "Sexual Harassment", "Fake profile", "Foul language", "Commercial spam", "Other (explain below)");

						if (action != "Cancel" && action != null)
						{
							// The reason text and friend id go into the mail body, which is
							// URI-escaped before being opened as a mailto link in the system's
							// preferred handler.
							var Emailbody = "Hello. Please be advised that I have reported " + LabelFriendName.Text + " for " + action + " when using Galmeto. The reference number for their account is " + friendid + ".";
							await Browser.OpenAsync("mailto:support@app.example?body=" + Uri.EscapeDataString(Emailbody), BrowserLaunchMode.SystemPreferred);
						}
					}
				}
				catch (Exception exc)
				{
					var errorstring = exc.ToString();
					string sCaption = "Oops!";
					string sMessage = "Something went wrong.";
					await DisplayAlert(sCaption, sMessage, "Continue");
					Navigation.PopAsync();
				}
			}
		}

		/// <summary>
		/// Dispatches on the friend button's label, set by the constructor: add sends a request,
		/// respond accepts or rejects an incoming one, and remove deletes the friendship.
		/// </summary>
		private async void AddRemoveFriend_Clicked(object sender, System.EventArgs e)
		{
			if (RemoveAddFriendLabel.Text == "Add friend")
			{
				try
				{
					// The button is hidden before the request and only the resp_code 2 case shows
					// it again, so after a new request is sent the label changes while the button
					// stays hidden.
					StackRemoveAddFriend.IsEnabled = false;
					StackRemoveAddFriend.IsVisible = false;

					this.Opacity = 0.1;
					// The resp_code values handled here are 1 for request sent, 2 for already sent
					// and 3 for notification limit reached; anything else is an error.
					var resp_code = await APIService.PostAddFriend(friendid, userId);

					if (resp_code == 1)
					{
						App.PendingReqSent.Add(friendid);
						// The counter is incremented together with each PendingReqSent addition.
						App.count_pendingreqsent++;
						RemoveAddFriendLabel.Text = "Friend Request\nSent";
						RemoveAddFriendButton.Glyph = "\uf017";
						await DisplayAlert("Success!", "Friend Request Sent to " + LabelFriendName.Text, "Continue");
					}
					else if (resp_code == 2)
					{
						await DisplayAlert("Oops!", "Friend request already sent.", "Continue");
						App.PendingReqSent.Add(friendid);
						App.count_pendingreqsent++;
						RemoveAddFriendLabel.Text = "Friend Request\nSent";
						RemoveAddFriendButton.Glyph = "\uf017";
						StackRemoveAddFriend.IsEnabled = false;
						StackRemoveAddFriend.IsVisible = true;
					}
					else if (resp_code == 3)
					{
						await DisplayAlert("Oops!", "Raise Notifications limit reached, you are currently on pace to reach the max amount of Raise Notifications in 24 hours, wait till tomorrow or upgrade to Premium.", "Continue");
					}
					else
					{
						string sCaption = "Oops!";
						string sMessage = "Something went wrong.";
						await DisplayAlert(sCaption, sMessage, "Continue");
					}
					this.Opacity = 1;
				}
				catch (Exception exc)
				{
					var errorstring = exc.ToString();
					string sCaption = "Oops!";
					string sMessage = "Something went wrong.";
					await DisplayAlert(sCaption, sMessage, "Continue");
					Navigation.PopAsync();
				}
			}
			else if (RemoveAddFriendLabel.Text == "Respond to\nRequest")
			{
				// The glyph must also match, and it is the glyph the constructor sets with this
				// label.
				if (RemoveAddFriendButton.Glyph == "\uf0f3")
				{
					try
					{
						string confirm_var = await DisplayActionSheet("What would you like to do with " + LabelFriendName.Text + "'s friend request?", "Cancel", null, "Reject", "Accept");
						if (confirm_var == "Accept")
						{
							this.Opacity = 0.1;
							// The third argument selects the answer: 1 accepts and 0 rejects.
							var resp_code = await APIService.PostFriendReqResp(friendid, userId, 1);

							if (resp_code == 1)
							{
								// On success the id is removed from the received-request list and
								// its counter is decremented; FriendAccepted is also stored in
								// preferences.
								App.PendingReqReceived = App.PendingReqReceived.Where(u => u != friendid).ToList();
								App.count_pendingreqreceived--;
								Preferences.Set("FriendAccepted", 1);
								await DisplayAlert("Success!", "Friend Request Accepted! " + LabelFriendName.Text + " successfully added to your friend's list.", "Continue");
								await Navigation.PopAsync();
							}

							this.Opacity = 1;
						}
						else if (confirm_var == "Reject")
						{
							this.Opacity = 0.1;
							var resp_code = await APIService.PostFriendReqResp(friendid, userId, 0);

							if (resp_code == 1)
							{
								App.PendingReqReceived = App.PendingReqReceived.Where(u => u != friendid).ToList();
								App.count_pendingreqreceived--;
								await DisplayAlert("Success!", "Friend Request Rejected! " + LabelFriendName.Text + " will not be added to your friend's list.", "Continue");
								await Navigation.PopAsync();
							}

							this.Opacity = 1;
						}
					}
					catch (Exception exc)
					{
						var errorstring = exc.ToString();
						string sCaption = "Oops!";
						string sMessage = "Something went wrong.";
						await DisplayAlert(sCaption, sMessage, "Continue");
						Navigation.PopAsync();
					}
				}
			}
			else if (RemoveAddFriendLabel.Text == "Remove friend")
			{
				try
				{
					string confirm_var = await DisplayActionSheet("Are you sure you wish to remove " + LabelFriendName.Text + " from your friend list?", "Cancel", null, "Confirm");
					if (confirm_var == "Confirm")
					{
						this.Opacity = 0.1;
						var resp_code = await APIService.PostUpdateRemoveFriend(friendid, userId);

						if (resp_code == 1)
						{
							// Removal updates three shared stores: the friend id list, AllFriends
							// and the chat conversations. Remove with the FirstOrDefault result
							// changes nothing when no entry matches.
							App.list_friendsid = App.list_friendsid.Where(val => val != friendid).ToList();
							App._friendslistviewModel.AllFriends.Remove(App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).FirstOrDefault());
							App.chatviewModel.AllFriendConvs.Remove(App.chatviewModel.AllFriendConvs.Where(u => u.Friendid == friendid).FirstOrDefault());
							// resp_code is 1 at this point, so FriendRemoved is stored as 1.
							Preferences.Set("FriendRemoved", resp_code);
							await DisplayAlert("Success!", LabelFriendName.Text + " removed from friend list.", "Continue");

							await Navigation.PopAsync();
						}
						this.Opacity = 1;
					}
				}
				catch (Exception exc)
				{
					var errorstring = exc.ToString();
					string sCaption = "Oops!";
					string sMessage = "Something went wrong.";
					await DisplayAlert(sCaption, sMessage, "Continue");
					Navigation.PopAsync();
				}
			}
		}
		/// <summary>
		/// Flags the viewed member in the current group. Before asking the server, it checks
		/// whether this flag would reach a majority. If so, it asks for confirmation and removes
		/// the member directly; otherwise it calls FlagPublicGroupMember and reports the server's
		/// answer.
		/// </summary>
		public async void FlagUser_Clicked(object s, System.EventArgs e)
		{
			if (userId != Guid.Empty)
			{
				string confirm_var = await DisplayActionSheet("Are you sure you wish to flag " + LabelFriendName.Text + "?", "Cancel", null, "Confirm");
				if (confirm_var == "Confirm")
				{
					if (groupid != Guid.Empty)
					{
						// friendid is expected to be in GroupMembers, because the lookup result is
						// used directly. An empty memberFriendGroupId means the member is removed
						// alone; otherwise removal takes everyone who shares that friend group id.
						if (GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFriendGroupId == Guid.Empty)
						{

							int members_in_group = GroupMembers.Count;
							// memberFlagged holds comma-separated flag entries and empty entries
							// are dropped, so "" counts as 0 and "a,b," counts as 2.
							int numberflags = GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFlagged.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count;

							// The majority check uses integer division. With 7 members, 7/2 is 3,
							// so a member with 3 earlier flags (3+1=4, which is above 3) is
							// removed. With 10 members, 4 earlier flags give 5, which is not above
							// 5, so the flag is sent instead.
							if (numberflags + 1 > members_in_group / 2)
							{
								string confirm_var2 = await DisplayActionSheet(LabelFriendName.Text + " has been flagged too many times and will be removed from the group", "Cancel", null, "Confirm");
								if (confirm_var2 != "Confirm")
								{
									return;
								}
								// This path deletes the member directly; the current user's flag
								// is not sent first.
								bool resp = await APIService.DeletePublicGroupMember(friendid, groupid);
								if (resp)
								{
									DeleteMembers.Add(GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault());
									await DisplayAlert("Success!", "User removed from group", "Continue");
									await Navigation.PopAsync();
								}
								else
								{
									await DisplayAlert("Oops!", "Something went wrong!", "Go back");
								}
							}
							else
							{
								string resp = await APIService.FlagPublicGroupMember(userId, groupid, friendid);
								// The server's reply is compared as exact strings, and any other
								// text shows the generic error.
								if (resp == "flagged but not deleted")
								{
									await DisplayAlert("User flagged!", "They will be removed from the group if they get flagged by most group members", "Continue");
								}
								else if (resp == "flagged and deleted")
								{
									DeleteMembers.Add(GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault());
									await DisplayAlert("Success!", "This user was removed from your group", "Continue");
									await Navigation.PopAsync();
								}
								else if (resp == "user already flagged")
								{
									await DisplayAlert("Oops!", "You already flagged this user!", "Go back");
								}
								else
								{
									await DisplayAlert("Oops!", "Something went wrong!", "Go back");
								}
							}
						}
						else if (GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFriendGroupId != Guid.Empty)
						{
							int members_in_group = GroupMembers.Count;
							int numberflags = GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFlagged.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count;

							if (numberflags + 1 > members_in_group / 2)
							{
								Guid friendgroupid = GroupMembers.Where(u => u.memberId == friendid).FirstOrDefault().memberFriendGroupId;
								// The confirmation lists the names of every member who shares the
								// friend group, including the flagged member.
								var friendsnames = string.Join(", ", GroupMembers.Where(u => u.memberFriendGroupId == friendgroupid).Select(u => u.memberName).ToList());
								string confirm_var2 = await DisplayActionSheet(LabelFriendName.Text + " has been flagged too many times and will be removed from the group along with their friends:\n" + friendsnames, "Cancel", null, "Confirm");
								if (confirm_var2 != "Confirm")
								{
									return;
								}
								List<Guid> friendsids = GroupMembers.Where(u => u.memberFriendGroupId == friendgroupid).Select(u => u.memberId).ToList();
								// Each member is added to DeleteMembers and then deleted, one
								// request at a time; the success alert follows after the loop.
								foreach (Guid element in friendsids)
								{
									DeleteMembers.Add(GroupMembers.Where(u => u.memberId == element).FirstOrDefault());
									await APIService.DeletePublicGroupMember(element, groupid);
								}
								await DisplayAlert("Success!", "Users removed from group", "Continue");
								await Navigation.PopAsync();
							}
							else
							{
								string resp = await APIService.FlagPublicGroupMember(userId, groupid, friendid);
								if (resp == "flagged but not deleted")
								{
									await DisplayAlert("User flagged!", "They will be removed from the group if they get flagged by most group members", "Continue");
								}
								else if (resp == "flagged and deleted")
								{
									// On a server-side deletion the whole friend group is recorded
									// in DeleteMembers, the same as in the local removal path.
									DeleteMembers.AddRange(GroupMembers.Where(u => u.memberFriendGroupId == GroupMembers.Where(x => x.memberId == friendid).FirstOrDefault().memberFriendGroupId));
									await DisplayAlert("Success!", "This user was removed from your group", "Continue");
									await Navigation.PopAsync();
								}
								else if (resp == "user already flagged")
								{
									await DisplayAlert("Oops!", "You already flagged this user!", "Go back");
								}
								else
								{
									await DisplayAlert("Oops!", "Something went wrong!", "Go back");
								}
							}
						}
					}
				}
			}
		}
	}
}
