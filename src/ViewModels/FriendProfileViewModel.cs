/*
 * Looks up a friend by unique ID and fills bindable properties with that person's profile,
 * preferences and up to five pictures for display. FindFriendApi calls the find service, records
 * the friendship id, then calls LoadUserProfile for each match. LoadUserProfile pulls the text
 * fields from the user-profile service and the picture URLs from blob storage. FindFriendApiPic
 * reads the picture as hyphen-separated hex text returned by the find call and builds the image
 * from those bytes. Each picture is a pair of a string property and an ImageSource whose stream
 * factory produces the bytes only when the image is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using System.Net.Http;
using Xamarin.Forms;
using FenleRen.Models;
using FenleRen.Services;
using Rg.Plugins.Popup.Services;
using FenleRen.Views;
using Plugin.Settings;
using System.Net;
using System.IO;

namespace FenleRen.ViewModels
{
    public class FriendProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// Each lower-case field is the backing store of the matching property below, and assigning
        /// the field skips SetProperty, so no change notification is raised; userprofile,
        /// friendshipId, userId, userCity and userState have no property here.
        /// </summary>
        public User userprofile;
        public Guid friendshipId;
        public Guid userId;
        public Guid friendId;
        public string userName;
        public string userGender;
        public string userAge;
        public string cityState;
        public string userUniqueID;
        public string user_Description;
        public string userCity;
        public string userState;
        public string userPrefMovies;
        public string userPrefTV;
        public string userPrefBooks;
        public string userPrefMusic;
        public string userPrefSports;
        public string userPrefWork;
        public string userPrefHobbies;
        public string userPrefActivities;
        public string userPrefComm;
        public string userPrefFamily;
        public string userPrefConversation;

        public string usertoken;
        public string userPic;
        public ImageSource userPicSource;

        public string otherPic1;
        public ImageSource otherPic1Source;

        public string otherPic2;
        public ImageSource otherPic2Source;

        public string otherPic3;
        public ImageSource otherPic3Source;

        public string otherPic4;
        public ImageSource otherPic4Source;

        public Guid FriendId { get => friendId; set => SetProperty(ref friendId, value); }
        public string UserName { get => userName; set => SetProperty(ref userName, value); }
        public string UserAge { get => userAge; set => SetProperty(ref userAge, value); }
        public string UserGender { get => userGender; set => SetProperty(ref userGender, value); }
        public string CityState { get => cityState; set => SetProperty(ref cityState, value); }
        public string UserUniqueID { get => userUniqueID; set => SetProperty(ref userUniqueID, value); }

        public string User_Description { get => user_Description; set => SetProperty(ref user_Description, value); }


        public string UserPic { get => userPic; set => SetProperty(ref userPic, value); }

        public ImageSource UserPicSource { get => userPicSource; set => SetProperty(ref userPicSource, value); }
        public string OtherPic1 { get => otherPic1; set => SetProperty(ref otherPic1, value); }
        public ImageSource OtherPic1Source { get => otherPic1Source; set => SetProperty(ref otherPic1Source, value); }
        public string OtherPic2 { get => otherPic2; set => SetProperty(ref otherPic2, value); }
        public ImageSource OtherPic2Source { get => otherPic2Source; set => SetProperty(ref otherPic2Source, value); }
        public string OtherPic3 { get => otherPic3; set => SetProperty(ref otherPic3, value); }
        public ImageSource OtherPic3Source { get => otherPic3Source; set => SetProperty(ref otherPic3Source, value); }
        public string OtherPic4 { get => otherPic4; set => SetProperty(ref otherPic4, value); }
        public ImageSource OtherPic4Source { get => otherPic4Source; set => SetProperty(ref otherPic4Source, value); }

        public string UserPrefMovies { get => userPrefMovies; set => SetProperty(ref userPrefMovies, value); }
        public string UserPrefTV { get => userPrefTV; set => SetProperty(ref userPrefTV, value); }
        public string UserPrefBooks { get => userPrefBooks; set => SetProperty(ref userPrefBooks, value); }
        public string UserPrefMusic { get => userPrefMusic; set => SetProperty(ref userPrefMusic, value); }
        public string UserPrefSports { get => userPrefSports; set => SetProperty(ref userPrefSports, value); }
        public string UserPrefWork { get => userPrefWork; set => SetProperty(ref userPrefWork, value); }
        public string UserPrefHobbies { get => userPrefHobbies; set => SetProperty(ref userPrefHobbies, value); }
        public string UserPrefActivities { get => userPrefActivities; set => SetProperty(ref userPrefActivities, value); }
        public string UserPrefComm { get => userPrefComm; set => SetProperty(ref userPrefComm, value); }
        public string UserPrefFamily { get => userPrefFamily; set => SetProperty(ref userPrefFamily, value); }
        public string UserPrefConversation { get => userPrefConversation; set => SetProperty(ref userPrefConversation, value); }


        /// <summary>
        /// userprofile starts as an empty User and ClearProp replaces it with a fresh one.
        /// </summary>
        public FriendProfileViewModel()
        {
            userprofile = new User();

        }

        public void ClearUserProfile()
        {

        }

        /// <summary>
        /// Returns true when the service reports at least one match, and false for a null result or
        /// an empty match list. Each match overwrites FriendId, UserName and the pictures, so with
        /// several matches the last one's data is what remains.
        /// </summary>
        public async Task<bool> FindFriendApi(Guid userId, string friendUniqueID)
        {
            var result = await APIService.FindFriend(userId, friendUniqueID);

            if (result != null)
            {
                // friendfound is read without a null check, so a non-null result must carry a
                // list, even an empty one.
                if (result.friendfound.Count > 0)
                {
                    // frienship1 takes priority, and frienship2 is used only when frienship1 is
                    // Guid.Empty; e.g. ids (A, B) give A, (empty, B) give B, and (empty, empty)
                    // leave Guid.Empty.
                    friendshipId = result.frienship1;
                    if (result.frienship2 != Guid.Empty & friendshipId == Guid.Empty)
                    {
                        friendshipId = result.frienship2;
                    }

                    // This important step set the blob URLs for the displayed Pics... 
                    foreach (FriendFound friend in result.friendfound)
                    {
                        FriendId = friend.friend_id;
                        UserName = friend.friend_Name;

                        UserPic = friend.friend_Pic;
                        // The WebClient download runs only when the image control invokes the
                        // stream factory, not here, and it then fetches friend_Pic synchronously.
                        userPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(friend.friend_Pic)));

                        // A successful profile load replaces UserName with the profile's first
                        // name and resets UserPic, so the values set just above are overwritten.
                        await LoadUserProfile(FriendId);
                    }
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Does the same lookup as FindFriendApi but uses the "user_id" preference as the caller,
        /// which must parse as a Guid. It does not load the full profile and only sets
        /// friendshipId, FriendId, UserPic and UserPicSource.
        /// </summary>
        public async Task<bool> FindFriendApiPic(string friendUniqueID)
        {

            var result = await APIService.FindFriend(Guid.Parse(Preferences.Get("user_id", string.Empty)), friendUniqueID);

            if (result != null && result.friendfound.Count != 0)
            {
                // Unlike FindFriendApi, frienship2 wins when both ids are set: (A, B) gives B, (A,
                // empty) gives A, and (empty, empty) leaves friendshipId as it was.
                if (result.frienship1 != Guid.Empty)
                {
                    friendshipId = result.frienship1;
                }
                if (result.frienship2 != Guid.Empty)
                {
                    friendshipId = result.frienship2;
                }

                // This important step set the blob URLs for the displayed Pics... 

                foreach (FriendFound friend in result.friendfound)
                {
                    FriendId = friend.friend_id;

                    UserPic = friend.friend_Pic;

                    // friend_Pic holds the picture as two-digit hex bytes joined by hyphens; e.g.
                    // "0A-FF" splits into "0A" and "FF" and decodes to bytes 10 and 255.
                    var arr = UserPic.Split('-');

                    byte[] decBytes = new byte[arr.Length];

                    for (int i = 0; i < arr.Length; i++)
                    {
                        // A segment that is not base-16 or is above FF throws here, and nothing in
                        // this method catches it, so the awaiting caller receives the exception.
                        decBytes[i] = Convert.ToByte(arr[i], 16);
                    }

                    // decBytes is a new array on each pass, so each factory wraps its own match's
                    // bytes; only the last match's source stays assigned.
                    UserPicSource = ImageSource.FromStream(() => new MemoryStream(decBytes));

                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fills the display properties for userId from the profile service and blob storage. It
        /// returns true once a profile arrives, even when no pictures are found, and false for a
        /// null profile or for any exception raised inside the try.
        /// </summary>
        public async Task<bool> LoadUserProfile(Guid userId)
        {
            IsBusy = true;


            try
            {
                var result = await APIService.GetUserProfile(userId);

                if (result != null)
                {
                    // Clearing UserPic makes the blob lookup below run every time and drops the
                    // previous friend's URL. UserPicSource is not cleared, so it keeps the
                    // previous image when no profile picture is found.
                    UserPic = null;

                    UserName = result["user_FirstName"];
                    UserAge = result["user_age"];
                    User_Description = result["user_Description"];
                    UserGender = result["user_gender"];
                    CityState = result["user_City"] + ", " + result["user_State"];
                    UserUniqueID = result["user_uniqueID"];
                    // Only the preference fields are null-checked; a null preference leaves the
                    // previously shown profile's value in place unless ClearProp ran first.
                    if (result["userPrefMovies"] != null)
                    {
                        UserPrefMovies = result["userPrefMovies"].ToString();
                    }
                    if (result["userPrefTV"] != null)
                    {
                        UserPrefTV = result["userPrefTV"].ToString();
                    }
                    if (result["userPrefBooks"] != null)
                    {
                        UserPrefBooks = result["userPrefBooks"].ToString();
                    }
                    if (result["userPrefMusic"] != null)
                    {
                        UserPrefMusic = result["userPrefMusic"].ToString();
                    }
                    if (result["userPrefSports"] != null)
                    {
                        UserPrefSports = result["userPrefSports"].ToString();
                    }
                    if (result["userPrefWork"] != null)
                    {
                        UserPrefWork = result["userPrefWork"].ToString();
                    }
                    if (result["userPrefHobbies"] != null)
                    {
                        UserPrefHobbies = result["userPrefHobbies"].ToString();
                    }
                    if (result["userPrefActivities"] != null)
                    {
                        UserPrefActivities = result["userPrefActivities"].ToString();
                    }
                    if (result["userPrefComm"] != null)
                    {
                        UserPrefComm = result["userPrefComm"].ToString();
                    }
                    if (result["userPrefFamily"] != null)
                    {
                        UserPrefFamily = result["userPrefFamily"].ToString();
                    }
                    if (result["userPrefConversation"] != null)
                    {
                        UserPrefConversation = result["userPrefConversation"].ToString();
                    }

                    if (UserPic == null)
                    {
                        var profilepic = await UserBlobStorageService.GetSingleUserBlob(userId, "profilepic");
                        if (profilepic != null)
                        {
                            // The last entry of the "profilepic" list is treated as the current
                            // picture. An empty list makes Last throw, and the catch then returns
                            // false after the text fields are already set.
                            if (profilepic.Last() != null)
                            {
                                UserPic = profilepic.Last().ImageURL;
                                // This factory reads the userPic field when the image loads rather
                                // than a captured copy, so it downloads whatever URL the field
                                // holds at that moment.
                                UserPicSource = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(userPic)));
                            }
                        }
                    }

                    // The four extra slots are emptied before the lookup, so a friend with fewer
                    // photos does not show the previous friend's extras.
                    OtherPic1 = string.Empty;
                    OtherPic2 = string.Empty;
                    OtherPic3 = string.Empty;
                    OtherPic4 = string.Empty;
                    OtherPic1Source = null;
                    OtherPic2Source = null;
                    OtherPic3Source = null;
                    OtherPic4Source = null;

                    List<OnlineImage> extraphotos = null;
                    extraphotos = await UserBlobStorageService.GetSingleUserBlob(userId, "other");

                    // The first four entries of the "other" list fill slots 1 to 4 in order; later
                    // entries are ignored, and a null entry leaves its slot empty. E.g. a list of
                    // two photos fills slots 1 and 2 and leaves 3 and 4 as empty text with a null
                    // source.
                    if (extraphotos != null)
                    {
                        if (extraphotos.Count > 0)
                        {
                            if (extraphotos[0] != null)
                            {
                                // The URL is copied into a local, so the lazy download keeps this
                                // photo's URL whatever later happens to OtherPic1.
                                string newOtherPic1 = extraphotos[0].ImageURL;
                                OtherPic1 = newOtherPic1;
                                OtherPic1Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(newOtherPic1)));
                            }
                        }
                        if (extraphotos.Count > 1)
                        {
                            if (extraphotos[1] != null)
                            {
                                string newOtherPic2 = extraphotos[1].ImageURL;
                                OtherPic2 = newOtherPic2;
                                OtherPic2Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(newOtherPic2)));
                            }
                        }
                        if (extraphotos.Count > 2)
                        {
                            if (extraphotos[2] != null)
                            {
                                string newOtherPic3 = extraphotos[2].ImageURL;
                                OtherPic3 = newOtherPic3;
                                OtherPic3Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(newOtherPic3)));
                            }
                        }
                        if (extraphotos.Count > 3)
                        {
                            if (extraphotos[3] != null)
                            {
                                string newOtherPic4 = extraphotos[3].ImageURL;
                                OtherPic4 = newOtherPic4;
                                OtherPic4Source = ImageSource.FromStream(() => new MemoryStream(new WebClient().DownloadData(newOtherPic4)));
                            }
                        }
                    }

                    return true;
                }

                else if (CrossSettings.Current.GetValueOrDefault("ResponseCode", string.Empty) == "Login again")
                {
                    var loginpage = new PopUpPageLogin();
                    return false;
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any exception from the profile or blob calls ends here and is reported only as
                // false.
                return false;
            }

        }

        /// <summary>
        /// Resets every field to empty text, Guid.Empty or null by writing the backing fields
        /// directly, so no change notifications are raised and bound views keep their old values
        /// until the properties are set again.
        /// </summary>
        public void ClearProp()
        {
            // new Guid() equals Guid.Empty, which matches the userId reset below.
            friendshipId = new Guid();
            friendId = new Guid();
            userId = Guid.Empty;
            userprofile = new User();
            userName = string.Empty;
            userGender = string.Empty;
            userAge = string.Empty;
            user_Description = string.Empty;
            cityState = string.Empty;
            userUniqueID = string.Empty;
            userCity = string.Empty;
            userState = string.Empty;

            userPrefMovies = string.Empty;
            userPrefTV = string.Empty;
            userPrefBooks = string.Empty;
            userPrefMusic = string.Empty;
            userPrefSports = string.Empty;
            userPrefWork = string.Empty;
            userPrefHobbies = string.Empty;
            userPrefActivities = string.Empty;
            userPrefComm = string.Empty;
            userPrefFamily = string.Empty;
            userPrefConversation = string.Empty;

            userPic = string.Empty;
            otherPic1 = string.Empty;
            otherPic2 = string.Empty;
            otherPic3 = string.Empty;
            otherPic4 = string.Empty;

            userPicSource = null;
            otherPic1Source = null;
            otherPic2Source = null;
            otherPic3Source = null;
            otherPic4Source = null;
        }

    }
}
