using FenleRen.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenleRen.Services
{
    public static partial class APIService
    {

        #region Interests #### EVENT_STEP_1
        #region PublicInterest #### EVENT_STEP_1
        public static async Task<string> InterestPublic(Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type, string gender, int agemin, int agemax, int groupmin, int groupmax, string InterestDate, System.Guid prematched_group_id, string PendingInvit_Received, string PendingInvit_Sent, string PendingInvit_TempChat, bool AllowPreMatch)
        {
            UserInterest_PublicEvent userInterest_PublicEvent = new UserInterest_PublicEvent()
            {
                user_id = userId,
                public_event_id = eventId,
                NbFriends = NbFriends,
                Friends_id = FriendsId,
                FriendGroupId = group_id,
                UserType = user_type,
                gender = gender,
                age_min = agemin,
                age_max = agemax,
                group_min = groupmin,
                group_max = groupmax,
                interest_date = InterestDate,
                MatchingStatus = "Unmatched",
                EventCategory = "Public",
                PreMatched_Id = prematched_group_id,
                PendingInvit_Received = PendingInvit_Received,
                PendingInvit_Sent = PendingInvit_Sent,
                PendingInvit_TempChat = PendingInvit_TempChat,
                AllowPreMatch = AllowPreMatch
            };

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return "false";
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string jsonStr = string.Empty;
            try
            {
                jsonStr = JsonConvert.SerializeObject(userInterest_PublicEvent);

            }
            catch
            {
                return "false;";
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_publicevent/createinterestpublic", content).ConfigureAwait(true);
            var Str_response = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

            if (response.IsSuccessStatusCode)
            {
                return Str_response;
            }
            if (Str_response.ToString() == "You already signaled your interest for this event")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You already signaled your interest for this event");
                return "false";
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "false";
            }
            return "false";
        }
        public static async Task<bool> InterestPublicNotif(Guid senderId, Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type, string gender, int agemin, int agemax, int groupmin, int groupmax, string InterestDate, System.Guid prematched_group_id, string PendingInvit_Received, string PendingInvit_Sent, string PendingInvit_TempChat, bool AllowPreMatch)
        {
            UserInterest_PublicEvent_Notif userInterest_PublicEvent = new UserInterest_PublicEvent_Notif()
            {
                senderId = senderId,
                user_id = userId,
                public_event_id = eventId,
                NbFriends = NbFriends,
                Friends_id = FriendsId,
                FriendGroupId = group_id,
                UserType = user_type,
                gender = gender,
                age_min = agemin,
                age_max = agemax,
                group_min = groupmin,
                group_max = groupmax,
                interest_date = InterestDate,
                MatchingStatus = "Unmatched",
                EventCategory = "Public",
                PreMatched_Id = prematched_group_id,
                PendingInvit_Received = PendingInvit_Received,
                PendingInvit_Sent = PendingInvit_Sent,
                PendingInvit_TempChat = PendingInvit_TempChat,
                AllowPreMatch = AllowPreMatch
            };

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string jsonStr = string.Empty;
            try
            {
                jsonStr = JsonConvert.SerializeObject(userInterest_PublicEvent);

            }
            catch
            {
                return false;
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_publicevent/createinterestpublicnotif", content);
            var Str_response = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            if (Str_response.ToString() == "You already signaled your interest for this event")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You already signaled your interest for this event");
                return false;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }
            return false;
        }
        #endregion
        #region BarEvent Interests
        public static async Task<created_prematch_id> PublicIntCreatePreMatch(Guid InterestId, Guid InvitedBy)
        {

            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/createprematch/InterestId=" + InterestId.ToString() + "&InvitedBy=" + InvitedBy.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var str = await message.Content.ReadAsStringAsync();

            if (str != null)
            {
                created_prematch_id content = new created_prematch_id();

                try
                {
                    content = JsonConvert.DeserializeObject<created_prematch_id>(str);
                }
                catch
                {
                    return null;
                }


                if (message.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode"))
                    {
                        CrossSettings.Current.Remove("ResponseCode");
                    }
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                    return null;
                }

                if (content != null)
                {
                    return content;
                }
                return null;
            }
            return null;
        }

        public static async Task<string> PublicIntAddTempChatPreMatch(Guid EventId, Guid TempChatId, Guid InviterId, string InviterUserType, Guid InvitedId, string InvitedUserType)
        {

            if (InviterUserType == "friend group") InviterUserType = "friend_group";
            if (InviterUserType == "pre-matched group") InviterUserType = "pre_matched_group";


            if (InvitedUserType == "friend group") InvitedUserType = "friend_group";
            if (InvitedUserType == "pre-matched group") InvitedUserType = "pre_matched_group";

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/AddToTempChat/EventId=" + EventId.ToString() + "&TempChatId=" + TempChatId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if(message.IsSuccessStatusCode)
            {
                return "true";
            }
            else if(message.StatusCode == HttpStatusCode.Forbidden)
            {
                return "Already Invited";
            }
            return null;
        }


        public static async Task<string> PublicIntInvitePreMatch(Guid EventId, Guid InviterId, string InviterUserType, Guid InvitedId, string InvitedUserType)
        {
            if (InviterUserType == "friend group") InviterUserType = "friend_group";
            if (InviterUserType == "pre-matched group") InviterUserType = "pre_matched_group";


            if (InvitedUserType == "friend group") InvitedUserType = "friend_group";
            if (InvitedUserType == "pre-matched group") InvitedUserType = "pre_matched_group";

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/inviteprematch/EventId=" + EventId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if(message.IsSuccessStatusCode)
            {
                return "true";
            }
            else if (message.StatusCode == HttpStatusCode.Forbidden)
            {
                return "Already Invited";
            }
            return null;
        }

        public static async Task<bool> PublicIntInvitePreMatchCheckCredits(Guid EventId, Guid InviterId, string InviterUserType)
        {
            if (InviterUserType == "friend group") InviterUserType = "friend_group";
            if (InviterUserType == "pre-matched group") InviterUserType = "pre_matched_group";

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/inviteprematchcheckcredits/EventId=" + EventId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var str = await message.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (str == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static async Task<bool> PublicIntDeclinePreMatch(Guid EventId, Guid InviterId, string InviterUserType, Guid InvitedId, string InvitedUserType, bool Flag)
        {
            if (InviterUserType == "friend group") InviterUserType = "friend_group";
            if (InviterUserType == "pre-matched group") InviterUserType = "pre_matched_group";


            if (InvitedUserType == "friend group") InvitedUserType = "friend_group";
            if (InvitedUserType == "pre-matched group") InvitedUserType = "pre_matched_group";

            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/declineprematch/EventId=" + EventId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType + "&Flag=" + Flag.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (message.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        public static async Task<bool> PublicIntPreventPreMatch(Guid EventId, Guid EntityId, string UserType)
        {
            if (UserType == "friend group") UserType = "friend_group";
            if (UserType == "pre-matched group") UserType = "pre_matched_group";

            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/preventprematch/EventId=" + EventId.ToString() + "&EntityId=" + EntityId.ToString() + "&UserType=" + UserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (message.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }


        public static async Task<bool> PublicIntAllowPreMatch(Guid EventId, Guid EntityId, string UserType)
        {
            if (UserType == "friend group") UserType = "friend_group";
            if (UserType == "pre-matched group") UserType = "pre_matched_group";

            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/allowprematch/EventId=" + EventId.ToString() + "&EntityId=" + EntityId.ToString() + "&UserType=" + UserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (message.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        public static async Task<bool> PublicIntDeletePreMatch(Guid InterestId, Guid PreMatchedId, bool Flag)
        {
            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/deleteprematch/InterestId=" + InterestId.ToString() + "&PreMatchedId=" + PreMatchedId.ToString() + "&Flag=" + Flag.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (message.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }

        #endregion
        #region Private_Event Interests
        public static async Task<bool> InterestPrivate2(Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type,
            string InterestDate)
        {
            UserInterest_PrivateEvent userInterest_PrivateEvent = new UserInterest_PrivateEvent()
            {
                user_id = userId,
                private_event_id = eventId,
                NbFriends = NbFriends,
                Friends_id = FriendsId,
                interest_date = InterestDate,
                group_id = group_id,
                user_type = user_type,
                MatchingStatus = "Unmatched",
                EventCategory = "Private"
            };
            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string jsonStr = string.Empty;
            try
            {
                jsonStr = JsonConvert.SerializeObject(userInterest_PrivateEvent);

            }
            catch
            {
                return false;
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_privateevent/createinterestprivate", content);
            var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            if (str == "You already signaled your interest for this event")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You already signaled your interest for this event");
                return false;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }
            return false;
        }
        public static async Task<bool> InterestPrivateNotif(Guid senderId, Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type,
            string InterestDate)
        {
            UserInterest_PrivateEvent_Notif userInterest_PrivateEvent = new UserInterest_PrivateEvent_Notif()
            {
                senderId = senderId,
                user_id = userId,
                private_event_id = eventId,
                NbFriends = NbFriends,
                Friends_id = FriendsId,
                interest_date = InterestDate,
                group_id = group_id,
                user_type = user_type,
                MatchingStatus = "Unmatched",
                EventCategory = "Private"
            };
            string token = Preferences.Get("access_token", string.Empty);
            HttpClient client = new HttpClient();
            if (!IsConnected())
            {
                return false;
            }
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string jsonStr = string.Empty;
            try
            {
                jsonStr = JsonConvert.SerializeObject(userInterest_PrivateEvent);

            }
            catch
            {
                return false;
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_privateevent/createinterestprivatenotif", content);
            var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            if (str == "You already signaled your interest for this event")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You already signaled your interest for this event");
                return false;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }
            return false;
        }

        public static async Task<bool> InterestPrivate(UserInterest_PrivateEvent userInterest_PrivateEvent)
        {
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();


            string jsonStr = string.Empty;
            try
            {
                 jsonStr = JsonConvert.SerializeObject(userInterest_PrivateEvent);

            }catch
            {
                return false;
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", Preferences.Get("access_token", string.Empty));
            var reponse = await client.PostAsync(AppSettings.ApiUrl + "api/interest_privateevent/createinterestprivate", content);
            if (reponse.IsSuccessStatusCode)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region GetInterest
        public static async Task<RootObjectPublicInt> GetAllPublicInterests(Guid userId, string date, Guid id)
        {
            date = date.Replace(" ", "_").Replace("/", "-");
            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/getpublicinterests/userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var str = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
            
            RootObjectPublicInt resp = new RootObjectPublicInt();
            try
            {
                 resp = JsonConvert.DeserializeObject<RootObjectPublicInt>(str);
            }
            catch
            {
                return null;
            }
            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            return resp;
        }
        #endregion
        #endregion
    }
}
