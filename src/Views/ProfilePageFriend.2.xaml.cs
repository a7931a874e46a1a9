/*
 * Shows another user's profile and lets the logged-in user add, remove or unblock them, or open a
 * block/report page. OnAppearing starts three server loads without awaiting them: the friendship
 * lookup, the profile labels and picture from the friends list, and the preferences list. Each
 * load fills its own controls when its call returns. The friendship lookup writes the text of the
 * two action labels, and the click handlers later read that text back to decide which request to
 * send. Adding, removing and unblocking all fill the shared AppData.deleteFriNew object with the
 * token and friendid before serializing it.
 */
using FFImageLoading.Forms;
using FenleRen.Models;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleRen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePageFriend : ContentPage
    {
        public ProfilePageFriend()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loads the viewed user's preferences by friendid and binds them straight to the CVPref
        /// collection view.
        /// </summary>
        private async void FillPreferences()
        {
            var CVPreferences = await API.GETPreferences(friendid);
            CVPref.ItemsSource = CVPreferences;            
        }

        /// <summary>
        /// Sets up the add/remove and block/unblock controls from the server's friendship record.
        /// The label texts it writes ("Remove friend", "Add friend", "Unblock", "Block") are the
        /// state the click handlers compare against later.
        /// </summary>
        private async void IfUserExistInFriendlist()
        {
            try
            {
                // Only the friendid itself is serialized here, not the token object the click
                // handlers send to the same endpoint.
                var serializedString = JsonConvert.SerializeObject(friendid);
                var rObj = await API.PostFrienship(serializedString, AppData.TokenType, AppData.TokenValue);

                // A failed status shows an alert and returns before any label or icon is changed.
                if(rObj.StatusBool == false)
                {
                    DisplayAlert("Could not execute action", "Probably asked too fast?", "OK");
                    return;
                }

                // A non-empty Friendshipid means a friendship record exists, so the user is
                // offered removal and unblocking.
                if (rObj.Friendshipid != Guid.Empty)
                {
                    // One linking entry shows the plain friend icon and two show the pending icon;
                    // any other count keeps whatever icon was already set.
                    if(rObj.Middletable.Count == 1)
                        RemoveAddFriendButtonImage.Source = "ic_friend";

                    if(rObj.Middletable.Count == 2)
                        RemoveAddFriendButtonImage.Source = "ic_friendpending";

                    RemoveAddFriendLabel.Text = "Remove friend";

                    // The label is hidden when the name on the friendship record differs from the
                    // logged-in user's; the image is shown again just after.
                    if(rObj.MiddleUserName.UserName != AppData.LoggedInUser_Name)
                    {
                        RemoveAddFriendLabel.IsVisible = false;
                        RemoveAddFriendButtonImage.IsVisible = false;
                    }                        

                    RemoveAddFriendButtonImage.IsVisible = true;
                    AddingFriendIndic.IsVisible = false;
                    BlockReportButtonImage.Source = "ic_unblock";
                    BlockReportLabel.Text = "Unblock";
                }
                else
                {
                    // With no friendship, the user name for friendid is fetched, and the add
                    // option gets its text and icon only when that name equals the logged-in
                    // user's.
                    var result = await API.GETLogInUserName(friendid);
                    if(result.UserName != AppData.LoggedInUser_Name)
                    {
                        RemoveAddFriendLabel.IsVisible = false;
                        RemoveAddFriendButtonImage.IsVisible = false;
                    }  
                    else
                    {
                        RemoveAddFriendButtonImage.Source = "ic_addfriend";
                        RemoveAddFriendLabel.Text = "Add friend";  
                    }                                      

                    RemoveAddFriendButtonImage.IsVisible = true;
                    AddingFriendIndic.IsVisible = false; 
                    BlockReportButtonImage.Source = "ic_block";
                    BlockReportLabel.Text = "Block";
                }

                // Reached on both branches, so the action rows end up visible whether or not a
                // friendship exists.
                StackRemoveAddFriend.IsVisible = true;
                StackBlockReport.IsVisible = true;
            }
            catch (Exception ex)
            {
                // Frame 0 is the method that built this stack trace, so its name and declaring
                // class label the saved error record.
                var stackTrace = new System.Diagnostics.StackTrace(true);
                var currentMethodName = stackTrace.GetFrame(0).GetMethod().Name;
                var currentClassName = stackTrace.GetFrame(0).GetMethod().ReflectedType.Name;

                var managerr = new Manager();
                managerr.Code_ = JsonConvert.SerializeObject(ex.StackTrace);
                managerr.Message_ = ex.Message;
                managerr.ClassAndMethodName = currentClassName + ": " + currentMethodName;
                await managerr.SaveErrorMessage();
            }
        }

        /// <summary>
        /// Downloads the whole friends list and picks the entry whose Friendid matches. The chosen
        /// entry fills the name, location, age, gender and description labels, then the picture.
        /// </summary>
        private async void UpdateLabels(Guid friendid)
        {
            var collUserList = new System.Collections.ObjectModel.ObservableRangeCollection<CollectionFriendsList>(await API.CollFriendsList());
            var u = collUserList.Where(x => x.Friendid == friendid).FirstOrDefault();
            LabelFriendName.Text = u.Name;
            LabelFriendCityState.Text = u.City + ", " + u.State;
            LabelFriendAge.Text = "Age: " + u.Age;
            // Only "F" shows Female; every other value, including empty, shows Male.
            LabelFriendGender.Text = u.Gender == "F" ? "Female" : "Male";
            LabelFriendDescription.Text = u.Description;

            UpdatePic(u);
        }

        /// <summary>
        /// Sets the profile picture and up to four extra pictures, each drawn as a circle through
        /// FFImageLoading transformations.
        /// </summary>
        private void UpdatePic(CollectionFriendsList cfu)
        {
            if (cfu.ProfilePictureBool == true)
            {
                // Border width 15 with the green colour marks a user who has a picture. The extra
                // pictures below use width 10.
                ProfilePic.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(15, "#4CAF50"));
                ProfilePic.Source = "resource://Galmeto.Resources.Raw.verygood.jpg";

                // The extra slots depend on the app-wide AppData.Pic1Id to Pic4Id, not on the
                // friend entry. Each non-empty id shows its frame and sets the picture row to auto
                // height so it grows to fit.
                if (!string.IsNullOrEmpty(AppData.Pic1Id))
                {
                    OtherPic1.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(10, "#4CAF50"));
                    OtherPic1.Source = "resource://Galmeto.Resources.Raw.verygood.jpg";
                    OtherPic1Frame.IsVisible = true;
                    RowProfilePic.Height = new GridLength(1.0, GridUnitType.Auto);
                }
                if (!string.IsNullOrEmpty(AppData.Pic2Id))
                {
                    OtherPic2.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(10, "#4CAF50"));
                    OtherPic2.Source = "resource://Galmeto.Resources.Raw.verygood.jpg";
                    OtherPic2Frame.IsVisible = true;
                    RowProfilePic.Height = new GridLength(1.0, GridUnitType.Auto);
                }
                if (!string.IsNullOrEmpty(AppData.Pic3Id))
                {
                    OtherPic3.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(10, "#4CAF50"));
                    OtherPic3.Source = "resource://Galmeto.Resources.Raw.verygood.jpg";
                    OtherPic3Frame.IsVisible = true;
                    RowProfilePic.Height = new GridLength(1.0, GridUnitType.Auto);
                }
                if (!string.IsNullOrEmpty(AppData.Pic4Id))
                {
                    OtherPic4.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(10, "#4CAF50"));
                    OtherPic4.Source = "resource://Galmeto.Resources.Raw.verygood.jpg";
                    OtherPic4Frame.IsVisible = true;
                    RowProfilePic.Height = new GridLength(1.0, GridUnitType.Auto);
                }
            }
            // Users without a picture get a grey border, and the source set last is the one the
            // image shows.
            if (cfu.ProfilePictureBool == false)
            {
                ProfilePic.Transformations.Add(new FFImageLoading.Transformations.CircleTransformation(15, "#757575"));

                if (cfu.Gender == "M")
                    ProfilePic.Source = "resource://Galmeto.Resources.Raw.guy.png";
                else
                    ProfilePic.Source = "resource://Galmeto.Resources.Raw.lady.png";

                ProfilePic.Source = "resource://Galmeto.Resources.Raw.avatargalmeto.jpg";
            }

        }

        /// <summary>
        /// Hides the main sections, starts the three loads, then shows the sections again. Because
        /// none of the loads is awaited, the sections become visible before their data arrives and
        /// fill in as each call completes.
        /// </summary>
        protected override void OnAppearing()
        {
            GridProfilePic.IsVisible = false;
            StackBlockReport.IsVisible = false;
            StackRemoveAddFriend.IsVisible = false;
            CVPref.IsVisible = false;

            IfUserExistInFriendlist();

            UpdateLabels(friendid);

            FillPreferences();

            GridProfilePic.IsVisible = true;
            StackBlockReport.IsVisible = true;
            StackRemoveAddFriend.IsVisible = true;
            CVPref.IsVisible = true;

            base.OnAppearing();
        }

        /// <summary>
        /// Does nothing while the layout animates. If the label reads "Unblock", it deletes the
        /// friendship; otherwise it opens the block/report page.
        /// </summary>
        async void BlockReport_Clicked(System.Object sender, System.EventArgs e)
        {
            if (EssenceLayoutStuff.LayoutControl.IsAnimating)
                return;

            if(BlockReportLabel.Text == "Unblock")
            {
                await BlockReport_Clicked_Unblock();
                return;
            }


            // The navigation stack is searched so a second BlockReportPage is not pushed when one
            // is already open.
            var pages = Navigation.NavigationStack;

            var page = pages.Where(x => x.GetType() == typeof(BlockReportPage)).FirstOrDefault();

            if (page == null)
            {
                Navigation.PushAsync(new BlockReportPage{friendid = friendid});
            }
        }

        /// <summary>
        /// Sends the friendship delete built from the shared deleteFriNew object. On success it
        /// pops this page; on failure it restores the add/remove controls.
        /// </summary>
        async Task BlockReport_Clicked_Unblock()
        {
            AppData.deleteFriNew.TokenValue = AppData.TokenValue;
            AppData.deleteFriNew.TokenType = AppData.TokenType;
            AppData.deleteFriNew.Friendshipid = friendid;

            var serializedString = JsonConvert.SerializeObject(AppData.deleteFriNew);

            var answer = await API.DeleteFriendship(serializedString);

            // The AppData update flags are set only on success, before popping, so the previous
            // pages can tell their data changed.
            if (answer == true)
            {
                AppData.UpdateFriend = true;
                AppData.UpdateList = true;
                await Navigation.PopAsync();
            }
                
            else
            {
                DisplayAlert("Could not delete note", "Possible asked to fast?", "OK");
                RemoveAddFriendButtonImage.IsVisible = true;
                AutoLabelFriend();
                RemoveAddFriendLabel.IsEnabled = true;
                AddingFriendIndic.IsVisible = false;
                AddingFriendIndic.IsRunning = false;                
            }
        }

        /// <summary>
        /// Toggles friendship according to the current label text, after checking the layout is not
        /// animating and that internet access is available.
        /// </summary>
        async void RemoveAddFriend_Clicked(System.Object sender, System.EventArgs e)
        {
            if (EssenceLayoutStuff.LayoutControl.IsAnimating)
                return;

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                DisplayAlert("Could not add friend", "Please check your wifi connection", "OK");
                return;
            }    

            // The label is disabled and the image swapped for the busy indicator while the request
            // runs, so repeated taps are avoided.
            RemoveAddFriendLabel.IsEnabled = false;

            RemoveAddFriendButtonImage.IsVisible = false;
            AddingFriendIndic.IsVisible = true;
            AddingFriendIndic.IsRunning = true;

            AppData.deleteFriNew.TokenValue = AppData.TokenValue;
            AppData.deleteFriNew.TokenType = AppData.TokenType;
            AppData.deleteFriNew.Friendshipid = friendid;

            var serializedString = JsonConvert.SerializeObject(AppData.deleteFriNew);

            // "Add friend" is written only by the no-friendship branch of the lookup. Any other
            // text here, such as "Remove friend" or "Request pending", leads to the delete path.
            if (RemoveAddFriendLabel.Text == "Add friend")
            {
                AppData.UpdateFriend = true;
                AppData.UpdateList = true;

                // The response is not checked, so the pending state below is shown whatever the
                // server answered.
                await API.PostFrienship(serializedString, AppData.TokenType, AppData.TokenValue);

                RemoveAddFriendButtonImage.Source = "ic_friendpending";
                RemoveAddFriendLabel.Text = "Request pending";
                RemoveAddFriendButtonImage.IsVisible = true;
                RemoveAddFriendLabel.IsEnabled = true;
                AddingFriendIndic.IsVisible = false;
            }
            else
            {
                // On a true answer the update flags are set and the page is popped. Otherwise an
                // alert is shown and the controls are put back for another try.
                var answer = await API.DeleteFriendship(serializedString);
                
                if(answer == true)
                {
                    AppData.UpdateFriend = true;
                    AppData.UpdateList = true;
                    await Navigation.PopAsync();
                }
                else
                {
                    DisplayAlert("Could not delete note", "Possible asked to fast?", "OK");
                    RemoveAddFriendButtonImage.IsVisible = true;
                    AutoLabelFriend();
                    RemoveAddFriendLabel.IsEnabled = true;
                    AddingFriendIndic.IsVisible = false;
                }                    
            }                
        }
    }
}
