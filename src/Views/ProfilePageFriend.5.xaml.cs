/*
 * Shows another user's profile and lets the signed-in user add, answer, remove, report or block
 * that user. OnAppearing rebuilds the page on each visit from friendid, friendpic and the shared
 * App._friendprofileviewModel, which must be filled before the page appears. It sets the friend
 * button from the app-wide friend, request and block sets, clears the "ResponseCode" setting and
 * builds one preference card per filled category. Picture taps open a popup for the stored URL.
 * BlockReportClicked and AddRemoveFriend_Clicked each push a popup whose closing handler reads
 * "ResponseCode", then call the friends API with the stored bearer token and go back two levels on
 * success.
 */
using FFImageLoading.Transformations;
using FenleRen.Models;
using FenleRen.ViewModels;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePageFriend : ContentPage
    {
        /// <summary>
        /// Identifies the friendship record; the accept and refuse requests send it, and
        /// FriendAddRemove_Tapped sets it after an accepted request.
        /// </summary>
        public Guid friendshipid { get; set; }
        /// <summary>
        /// The viewed user's id, compared with the signed-in id and looked up in the App sets and
        /// the friends list to pick the button state.
        /// </summary>
        public Guid friendid { get; set; }
        public ImageSource ProfilePicSource { get; set; }
        /// <summary>
        /// Picture URL: null falls back to the view model's picture, an empty string leaves
        /// ProfilePicSource as it was, and any other value is downloaded.
        /// </summary>
        public string friendpic { get; set; }
        /// <summary>
        /// Replaced with a new collection on every OnAppearing, so this initial instance is only
        /// used until the page first appears.
        /// </summary>
        public ObservableCollection<FriendPref> _friendPref { get; set; } = new ObservableCollection<FriendPref>();

        public ProfilePageFriend()
        {
            InitializeComponent();
            NavigationPage.SetHasBackButton(this, true);
        }

        /// <summary>
        /// Runs on every appearance, so the button state, preference cards and pictures are
        /// recomputed from shared state each time the page is shown again.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Rebound on each appearance to the shared friend profile view model, which also
            // supplies the preferences and pictures read below.
            BindingContext = App._friendprofileviewModel;
            
            IsBusy = false;

            // The single | on bools evaluates all three comparisons but gives the same result as
            // ||; any one of the three larger idioms centers the picture grid.
            if (Device.Idiom == TargetIdiom.Tablet | Device.Idiom == TargetIdiom.Desktop | Device.Idiom == TargetIdiom.TV)
            {
                GridProfilePic.HorizontalOptions = LayoutOptions.Center;
            }

            var mycurrentfriendlist = App._friendslistviewModel.AllFriends.Select(u => u.Friendid).ToList();

            Guid myguid = Guid.Empty;

            try
            {
                // An absent or malformed stored id throws here and becomes Guid.Empty in the
                // catch.
                myguid = Guid.Parse(Preferences.Get("user_id", string.Empty));
            }
            catch
            {
                myguid = Guid.Empty;
            }

            // With no signed-in id, or when the profile is the user's own, both the friend stack
            // and the block or report stack are hidden and disabled.
            if (myguid == Guid.Empty | myguid == friendid)
            {
                StackRemoveAddFriend.IsVisible = false;
                StackRemoveAddFriend.IsEnabled = false;
                StackBlockReport.IsVisible = false;
                StackBlockReport.IsEnabled = false;
            }

            // Checked in this order and the first match wins: an id that is both a friend and in
            // App.PendingReqSent shows "Remove friend".
            if (App._friendslistviewModel.AllFriends.Where(u => u.Friendid == friendid).Any())
            {
                RemoveAddFriendLabel.Text = "Remove friend";
                RemoveAddFriendButton.Glyph = "\uf503";
                
            }
            else if (App.PendingReqReceived.Where(u=>u == friendid).Any())
            {
                // The label text is the state that both click handlers compare, so it must match
                // their strings exactly, line break included.
                RemoveAddFriendLabel.Text ="Respond to\nRequest";
                RemoveAddFriendButton.Glyph = "\uf0f3";
                StackRemoveAddFriend.IsEnabled = true;
            }
            else if (App.PendingReqSent.Where(u=>u == friendid).Any())
            {
                RemoveAddFriendLabel.Text = "Friend Request\nSent";
                RemoveAddFriendButton.Glyph = "\uf017";
                // Disabled because a request is already waiting; only the label and icon show the
                // state.
                StackRemoveAddFriend.IsEnabled = false;
            }
            else
            {
                RemoveAddFriendLabel.Text = "Add friend";
                RemoveAddFriendButton.Glyph = "\uf234";
            }

            // The block checks run after the label is chosen and override visibility, so a user in
            // either block set has the friend stack hidden whatever the label says.
            if (App.IsBlockedBy.Where(u => u == friendid).Any())
            {
                StackRemoveAddFriend.IsEnabled = false;
                StackRemoveAddFriend.IsVisible = false;
            }

            if (App.HasBlocked.Where(u => u == friendid).Any())
            {
                // Only the user's own blocks change this label; App.IsBlockedBy hides the friend
                // stack but leaves the block button text alone.
                BlockReportLabel.Text = "Unblock/Report";
                StackRemoveAddFriend.IsEnabled = false;
                StackRemoveAddFriend.IsVisible = false;
            }

            // Cleared before any popup opens, so the closing handlers and the failure checks in
            // FriendAddRemove_Tapped do not act on a value left from an earlier choice or
            // response.
            CrossSettings.Current.Remove("ResponseCode");

            // A fresh collection keeps cards from being added a second time when the user returns
            // to the page.
            _friendPref = new ObservableCollection<FriendPref>();

            if (App._friendprofileviewModel.UserPrefMovies != null)
            {

                // Turns the stored list text into items by stripping brackets and double quotes
                // and splitting on commas: ["Jazz","Rock"] becomes Jazz,Rock and then two items,
                // while ["Jazz", "Rock"] leaves a leading space on " Rock", and a value that
                // itself contains a comma is split in two.
                _friendPref.Add(new FriendPref {
                    FriendPrefList = App._friendprofileviewModel.UserPrefMovies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Moviegradient.png"),
                });
            }
            // Every category follows the same pattern; a null category is skipped, so the cards
            // keep this fixed order with no gaps.
            if (App._friendprofileviewModel.UserPrefTV != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefTV.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("TVgradient.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefBooks != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefBooks.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Bookgradient2.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefMusic != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefMusic.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Musicgradient2.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefSports != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefSports.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Sportsgradient2.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefWork != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefWork.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Workgradient.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefHobbies != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefHobbies.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Hobbiesgradient1.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefActivities != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefActivities.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Groupgradient4.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefComm != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefComm.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Commgradient1.png"),
                });
            }
            if (App._friendprofileviewModel.UserPrefFamily != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefFamily.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Familygradient.png")
                });
            }
            if (App._friendprofileviewModel.UserPrefConversation != null)
            {
                _friendPref.Add(new FriendPref
                {
                    FriendPrefList = App._friendprofileviewModel.UserPrefConversation.ToString().Replace("[", "").Replace("]", "").Replace("\"", "").Split(',').ToList(),
                    PrefPic = ImageSource.FromFile("Politicgradient1.png")
                });
            }

            // Bound after all cards are added; since _friendPref is a new collection each time,
            // the view must be given it again on each appearance.
            CVPref.ItemsSource = _friendPref;
            
            if (friendpic != null)
            {
                if (friendpic != string.Empty)
                {
                    // The lambda reads the friendpic property when the image asks for the stream,
                    // not now, and downloads the whole picture into memory.
                    ProfilePicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(friendpic)));
                }
            }
            else
            {
                // Used only when friendpic is null.
                ProfilePicSource = App._friendprofileviewModel.UserPicSource;
            }

            ProfilePic.Source = ProfilePicSource;

            // Each extra slot is overwritten only by a non-null source, so a slot with no source
            // keeps whatever it showed before.
            if(App._friendprofileviewModel.OtherPic1Source != null)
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
        /// Only an empty string stops the popup; any other value, null included, is passed to
        /// PopUpPagePic, and any exception while pushing it is discarded.
        /// </summary>
        async void ShowPic1(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic1 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic1));
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Same as ShowPic1 for the second extra picture.
        /// </summary>
        async void ShowPic2(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic2 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic2));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Same as ShowPic1 for the third extra picture.
        /// </summary>
        async void ShowPic3(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic3 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic3));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Same as ShowPic1 for the fourth extra picture.
        /// </summary>
        async void ShowPic4(object sender, EventArgs e)
        {
            if (App._friendprofileviewModel.otherPic4 != string.Empty)
            {
                try
                {
                    await Navigation.PushPopupAsync(new PopUpPagePic(App._friendprofileviewModel.otherPic4));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The popup reports its choice only through the "ResponseCode" setting, which the closing
        /// handler reads, so the popup must set it before raising closing.
        /// </summary>
        async void BlockReportClicked(object sender, EventArgs e)
        {
            PopupReportBlock recriteriamsg = new PopupReportBlock();
            recriteriamsg.closing += async (s, chosen) =>
            {
                // Report sends the same deletefriend request that the Remove friend choice in
                // AddRemoveFriend_Clicked sends; no separate report request is made here.
                if (CrossSettings.Current.Get<string>("ResponseCode") == "Report")
                {

                    // The token and user id are read when the popup closes, not when the button is
                    // pressed.
                    var Token = Preferences.Get("id_token", string.Empty);
                    var UserId = Preferences.Get("user_id", string.Empty);

                    HttpClient client = new HttpClient
                    {
                        BaseAddress = new Uri("https://friends-api.example"),

                        DefaultRequestHeaders =
                        {
                            Authorization = new AuthenticationHeaderValue("Bearer", Token)
                        }
                    };

                    try
                    {
                        // An empty JSON body; both ids travel in the path, as in
                        // api/FriendLists/deletefriend/{user id}/{friend id}.
                        var content = new StringContent("", System.Text.Encoding.UTF8, "application/json");

                        var result = await client.PutAsync("api/FriendLists/deletefriend/" + UserId + "/" + friendid, content);

                        if (result.IsSuccessStatusCode)
                        {
                            // On success the popup is closed first, then the Shell route ../..
                            // goes back two levels.
                            await Navigation.PopPopupAsync(true);
                            await Shell.Current.GoToAsync($"../..");
                        }
                        else if (!result.IsSuccessStatusCode)
                        {
                            // Any non-success status is shown with its code and the response body.
                            var message = "Status Code: " + result.StatusCode.ToString() + " - Result: " + result.Content.ReadAsStringAsync().Result;

                            await Application.Current.MainPage.DisplayAlert("Error ", message, "OK");

                        }
                    }
                    catch (Exception ex)
                    {
                        // Network and request errors land here; only the exception message is
                        // shown.
                        var message = "Status Code: " + ex.Message;

                        await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");
                    }

                }
                // Runs only when the popup left "Block"; the value is read again inside.
                if (CrossSettings.Current.Get<string>("ResponseCode") == "Block")
                {
                    if (CrossSettings.Current.Get<string>("ResponseCode") == "Block")
                    {

                        var Token = Preferences.Get("id_token", string.Empty);
                        var UserId = Preferences.Get("user_id", string.Empty);

                        HttpClient client = new HttpClient
                        {
                            BaseAddress = new Uri("https://friends-api.example"),

                            DefaultRequestHeaders =
                            {
                                Authorization = new AuthenticationHeaderValue("Bearer", Token)
                            }
                        };

                        try
                        {
                            var content = new StringContent("", System.Text.Encoding.UTF8, "application/json");

                            // Same request shape as Report but on the blockfriend path; success
                            // does not add the id to App.HasBlocked here.
                            var result = await client.PutAsync("api/FriendLists/blockfriend/"+UserId+"/"+friendid,content);

                            if (result.IsSuccessStatusCode)
                            {
                                await Navigation.PopPopupAsync(true);
                                await Shell.Current.GoToAsync($"../..");
                            }
                            else if (!result.IsSuccessStatusCode)
                            {
                                // Same status and body message as the Report path.
                                var message = "Status Code: " + result.StatusCode.ToString() + " - Result: " + result.Content.ReadAsStringAsync().Result;

                                await Application.Current.MainPage.DisplayAlert("Error ", message, "OK");

                            }
                        }
                        catch (Exception ex)
                        {
                            var message = "Status Code: " + ex.Message;

                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");
                        }
                    }
                }
            };

            // The closing handler is attached before the popup is pushed, so the choice is handled
            // no matter how soon the popup closes.
            await Navigation.PushPopupAsync(recriteriamsg);
        }

        /// <summary>
        /// Chooses its branch from the label like FriendAddRemove_Tapped, but each branch asks
        /// through a popup and calls the friends API directly; the "Friend Request\nSent" label has
        /// no branch, so a tap in that state does nothing.
        /// </summary>
        async void AddRemoveFriend_Clicked(object sender, EventArgs e)
        {
            if(RemoveAddFriendLabel.Text == "Respond to\nRequest")
            {
                //respond to request
                PopupFriendRequest recriteriamsg = new PopupFriendRequest();
                // Runs when the request popup closes; "Accept" and "Refuse" are the only choices
                // acted on.
                recriteriamsg.closing += async (s, chosen) =>
                {
                    if (CrossSettings.Current.Get<string>("ResponseCode") == "Accept")
                    {
                        // Disables the stack and shows the spinner while the two requests run; the
                        // failure paths below re-enable the stack and hide the spinner.
                        StackRemoveAddFriend.IsEnabled = false;
                        AddingFriendIndic.IsVisible = true;
                        AddingFriendIndic.IsEnabled = true;

                        var Token = Preferences.Get("id_token", string.Empty);
                        var UserId = Preferences.Get("user_id", string.Empty);
                        var UserName = Preferences.Get("username", string.Empty);

                        HttpClient client2 = new HttpClient();
                        // The body is only the friendshipid serialized as a JSON string, with the
                        // Guid in quotes.
                        var JSONserialized2 = JsonConvert.SerializeObject(friendshipid);

                        client2.BaseAddress = new Uri("https://friends-api.example");

                        client2.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token);

                        try
                        {
                            // Accepting takes two calls: this one accepts the friendship, then the
                            // pending request call below passes both device tokens along.
                            HttpResponseMessage response2 = await client2.PostAsync("/api/FriendLists/friendshiprequestaccept/", new StringContent(JSONserialized2, System.Text.Encoding.UTF8, "application/json"));

                            if (response2.IsSuccessStatusCode == true)
                            {
                                if (response2.Content != null)
                                {
                                    // Guid.Parse throws when the stored user id is absent or
                                    // malformed; the outer catch shows that as a problem in the
                                    // response.
                                    var usercontent = new FriendRequestViewModel
                                    {
                                        userid = Guid.Parse(UserId),
                                        friendid = friendid,
                                        friendshipid = friendshipid,
                                        requesttype = "accept",
                                        username = UserName,
                                        friendname = App._friendprofileviewModel.UserName,
                                        deviceToken = Preferences.Get("device_token", string.Empty),
                                        friendDeviceToken = App._friendprofileviewModel.usertoken,
                                    };

                                    var content = await response2.Content.ReadAsStringAsync();

                                    // The token is read again for the second client, which uses
                                    // the same base address and bearer header.
                                    Token = Preferences.Get("id_token", string.Empty);

                                    HttpClient client = new HttpClient
                                    {
                                        BaseAddress = new Uri("https://friends-api.example"),

                                        DefaultRequestHeaders =
                                        {
                                            Authorization = new AuthenticationHeaderValue("Bearer", Token)
                                        }
                                    };
                                    // Adds a header literally named ContentType; the body's real
                                    // content type comes from the StringContent.
                                    client.DefaultRequestHeaders.Add("ContentType", "application/json");

                                    var JSONserialized = JsonConvert.SerializeObject(usercontent);

                                    HttpResponseMessage response = await client.PostAsync("/api/PendingReqs/friendrequestaccept/", new StringContent(JSONserialized, System.Text.Encoding.UTF8, "application/json"));

                                    if (response.IsSuccessStatusCode == true)
                                    {
                                        if (response.Content != null)
                                        {

                                            var content1 = await response.Content.ReadAsStringAsync();

                                            try
                                            {
                                                StackRemoveAddFriend.IsEnabled = true;
                                                AddingFriendIndic.IsVisible = false;
                                                AddingFriendIndic.IsEnabled = false;

                                                // The popup is closed first, then ../.. goes back
                                                // two levels from this profile.
                                                await Navigation.PopPopupAsync(true);
                                                await Shell.Current.GoToAsync($"../..");
                                            }
                                            catch (Exception ex)
                                            {
                                                var message = "Status Code: " + ex.Message;

                                                await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");
                                                StackRemoveAddFriend.IsEnabled = true;
                                                AddingFriendIndic.IsVisible = false;
                                                AddingFriendIndic.IsEnabled = false;

                                            }

                                        }
                                        else
                                        {
                                            // A success status with a null Content object is
                                            // reported as a problem.
                                            var message = "Success, but the content was empty.";

                                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                                            StackRemoveAddFriend.IsEnabled = true;
                                            AddingFriendIndic.IsVisible = false;
                                            AddingFriendIndic.IsEnabled = false;
                                        }
                                    }

                                    else if (!response.IsSuccessStatusCode)
                                    {

                                        // The first call's acceptance stands; only the second
                                        // call's status and body are shown.
                                        var message = "Status Code: " + response.StatusCode.ToString() + " - Result: " + response.Content.ReadAsStringAsync().Result;

                                        await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                                        StackRemoveAddFriend.IsEnabled = true;
                                        AddingFriendIndic.IsVisible = false;
                                        AddingFriendIndic.IsEnabled = false;

                                    }

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            var message = "Status Code: " + ex.Message;

                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");
                            StackRemoveAddFriend.IsEnabled = true;
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                        }

                    }
                    else if (CrossSettings.Current.Get<string>("ResponseCode") == "Refuse")
                    {
                        // Refusing deletes the friendship record by id; no pending request call
                        // follows.
                        var Token = Preferences.Get("id_token", string.Empty);
                        var UserId = Preferences.Get("user_id", string.Empty);

                        HttpClient client = new HttpClient
                        {
                            BaseAddress = new Uri("https://friends-api.example"),

                            DefaultRequestHeaders =
                            {
                                Authorization = new AuthenticationHeaderValue("Bearer", Token)
                            }
                        };
                        client.DefaultRequestHeaders.Add("ContentType", "application/json");

                        try
                        {
                            // The id is appended to the path in the Guid's default hyphenated
                            // form.
                            HttpResponseMessage response = await client.DeleteAsync("/api/FriendShips/" + friendshipid);

                            if (response.IsSuccessStatusCode == true)
                            {
                                // Navigation errors after a successful delete are shown, but the
                                // delete is not undone.
                                try
                                {
                                    await Navigation.PopPopupAsync(true);
                                    await Shell.Current.GoToAsync($"../..");
                                }
                                catch (Exception ex)
                                {
                                    var message = "Status Code: " + ex.Message;

                                    await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                                }

                            }

                            else if (!response.IsSuccessStatusCode)
                            {

                                var message = "Status Code: " + response.StatusCode.ToString() + " - Result: " + response.Content.ReadAsStringAsync().Result;

                                await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                            }
                        }
                        catch (Exception ex)
                        {
                            var message = "Status Code: " + ex.Message;

                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");
                        }
                    }
                };

                await Navigation.PushPopupAsync(recriteriamsg);
            }


            else if(RemoveAddFriendLabel.Text == "Remove friend")
            {
                PopupRemoveFriend recriteriamsg = new PopupRemoveFriend();
                recriteriamsg.closing += async (s, chosen) =>
                {
                    // Removal is one PUT to the same deletefriend path that the Report choice
                    // uses.
                    if (CrossSettings.Current.Get<string>("ResponseCode") == "Remove")
                    {
                        StackRemoveAddFriend.IsEnabled = false;
                        AddingFriendIndic.IsVisible = true;
                        AddingFriendIndic.IsEnabled = true;

                        var Token = Preferences.Get("id_token", string.Empty);
                        var UserId = Preferences.Get("user_id", string.Empty);

                        HttpClient client = new HttpClient
                        {
                            BaseAddress = new Uri("https://friends-api.example"),

                            DefaultRequestHeaders =
                            {
                                Authorization = new AuthenticationHeaderValue("Bearer", Token)
                            }
                        };

                        try
                        {
                            var content = new StringContent("", System.Text.Encoding.UTF8, "application/json");

                            // An empty JSON body; the signed-in id and the friend id are both in
                            // the path.
                            var result = await client.PutAsync("api/FriendLists/deletefriend/" + UserId + "/" + friendid, content);

                            if (result.IsSuccessStatusCode)
                            {
                                await Navigation.PopPopupAsync(true);
                                await Shell.Current.GoToAsync($"../..");
                            }
                            else if (!result.IsSuccessStatusCode)
                            {
                                var message = "Status Code: " + result.StatusCode.ToString() + " - Result: " + result.Content.ReadAsStringAsync().Result;

                                await Application.Current.MainPage.DisplayAlert("Error ", message, "OK");

                                // Only the failure paths re-enable the stack; on success the page
                                // is left instead.
                                StackRemoveAddFriend.IsEnabled = true;
                                AddingFriendIndic.IsVisible = false;
                                AddingFriendIndic.IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            var message = "Status Code: " + ex.Message;

                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                            StackRemoveAddFriend.IsEnabled = true;
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                        }
                    }
                };

                await Navigation.PushPopupAsync(recriteriamsg);
            }
            else if(RemoveAddFriendLabel.Text == "Add friend")
            {
                //Create a new friend request
                PopupAddFriend recriteriamsg = new PopupAddFriend();
                // Adding takes two calls: create the friendship record, then post the pending
                // request with the id the server returned.
                recriteriamsg.closing += async (s, chosen) =>
                {
                    if (CrossSettings.Current.Get<string>("ResponseCode") == "Add Friend")
                    {
                        StackRemoveAddFriend.IsEnabled = false;
                        AddingFriendIndic.IsVisible = true;
                        AddingFriendIndic.IsEnabled = true;

                        var Token = Preferences.Get("id_token", string.Empty);
                        var UserId = Preferences.Get("user_id", string.Empty);
                        var UserName = Preferences.Get("username", string.Empty);

                        HttpClient client = new HttpClient
                        {
                            BaseAddress = new Uri("https://friends-api.example"),

                            DefaultRequestHeaders =
                            {
                                Authorization = new AuthenticationHeaderValue("Bearer", Token),
                            }
                        };

                        
                        // The friendship id is generated on the device here, but the next step
                        // uses the id deserialized from the server's reply.
                        var usercontent = new FriendShip
                        {

                            Userid = Guid.Parse(UserId),
                            Friendid = friendid,
                            Friendshipid = Guid.NewGuid()
                        };

                        var JSONserialized = JsonConvert.SerializeObject(usercontent);

                        try
                        {
                            // The leading slash makes the path resolve from the root of the base
                            // address.
                            HttpResponseMessage response = await client.PostAsync("/api/FriendShips/", new StringContent(JSONserialized, System.Text.Encoding.UTF8, "application/json"));

                            if (response.IsSuccessStatusCode == true)
                            {
                                if (response.Content != null)
                                {
                                    var content1 = await response.Content.ReadAsStringAsync();

                                    // A reply that is not a FriendShip JSON object throws, or
                                    // yields null and then throws when Friendshipid is read; both
                                    // reach the outer catch.
                                    var my_response_FS_ID = JsonConvert.DeserializeObject<FriendShip>(content1);

                                    // A second client replaces the first, with the same base
                                    // address and bearer token plus the ContentType header.
                                    client = new HttpClient
                                    {
                                        BaseAddress = new Uri("https://friends-api.example"),

                                        DefaultRequestHeaders =
                                        {
                                            Authorization = new AuthenticationHeaderValue("Bearer", Token)
                                        }
                                    };
                                    client.DefaultRequestHeaders.Add("ContentType", "application/json");
                                    

                                    // The request type add, both user names and both device tokens
                                    // go to the pending request endpoint.
                                    var usercontent2 = new FriendRequestViewModel
                                    {
                                        friendshipid = my_response_FS_ID.Friendshipid,
                                        userid = Guid.Parse(UserId),
                                        friendid = friendid,
                                        requesttype = "add",
                                        username = UserName,
                                        friendname = App._friendprofileviewModel.UserName,
                                        deviceToken = Preferences.Get("device_token",string.Empty),
                                        friendDeviceToken = App._friendprofileviewModel.usertoken
                                    };

                                    var JSONserialized2 = JsonConvert.SerializeObject(usercontent2);

                                    HttpResponseMessage response2 = await client.PostAsync("/api/PendingReqs/friendrequestadd/", new StringContent(JSONserialized2, System.Text.Encoding.UTF8, "application/json"));

                                    if (response2.IsSuccessStatusCode == true)
                                    {
                                        if (response2.Content != null)
                                        {
                                            var content2 = await response2.Content.ReadAsStringAsync();

                                            // The spinner is hidden and the stack re-enabled
                                            // before leaving; then the popup is closed and ../..
                                            // goes back two levels.
                                            StackRemoveAddFriend.IsEnabled = true;
                                            AddingFriendIndic.IsVisible = false;
                                            AddingFriendIndic.IsEnabled = false;

                                            await Navigation.PopPopupAsync(true);
                                            await Shell.Current.GoToAsync($"../..");
                                        }
                                    }
                                    else if (!response2.IsSuccessStatusCode)
                                    {
                                        // The friendship record created by the first call is left
                                        // in place; only this status and body are shown.
                                        var response2msg = "Status Code: " + response2.StatusCode.ToString() + " - Result: " + response2.Content.ReadAsStringAsync().Result;

                                        await Application.Current.MainPage.DisplayAlert("Problem in Response ", response2msg, "OK");

                                        StackRemoveAddFriend.IsEnabled = true;
                                        AddingFriendIndic.IsVisible = false;
                                        AddingFriendIndic.IsEnabled = false;
                                    }
                                }
                                else
                                {
                                    // A null Content object on the first reply is reported even
                                    // though the status was successful.
                                    var message = "Success, but the content was empty.";

                                    await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                                    StackRemoveAddFriend.IsEnabled = true;
                                    AddingFriendIndic.IsVisible = false;
                                    AddingFriendIndic.IsEnabled = false;
                                }
                            }
                            else if (!response.IsSuccessStatusCode)
                            {
                                // Failure of the first call: its status and body are shown, and
                                // the second call is never made.
                                var message = "Status Code: " + response.StatusCode.ToString() + " - Result: " + response.Content.ReadAsStringAsync().Result;

                                await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                                StackRemoveAddFriend.IsEnabled = true;
                                AddingFriendIndic.IsVisible = false;
                                AddingFriendIndic.IsEnabled = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Catches network errors, the Guid.Parse of the stored id and failures
                            // reading or deserializing the first reply.
                            var message = "Status Code: " + ex.Message;

                            await Application.Current.MainPage.DisplayAlert("Problem in Response ", message, "OK");

                            StackRemoveAddFriend.IsEnabled = true;
                            AddingFriendIndic.IsVisible = false;
                            AddingFriendIndic.IsEnabled = false;
                        }
                    }
                };

                await Navigation.PushPopupAsync(recriteriamsg);
            }
        }
    }
}
