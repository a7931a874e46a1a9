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
        /// <summary>
        /// Registers the user's interest in a public event by posting a UserInterest_PublicEvent as
        /// JSON to createinterestpublic. On a 2xx status the raw response body is returned
        /// unchanged, so the caller gets whatever text the server sends. The duplicate-interest and
        /// Unauthorized paths set ResponseCode before returning the string "false". The filters
        /// (gender, age range, group size range) and the three pending-invitation strings are
        /// passed through without checks, so an agemin of 30 with an agemax of 20 reaches the
        /// server as given.
        /// </summary>
        public static async Task<string> InterestPublic(Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type, string gender, int agemin, int agemax, int groupmin, int groupmax, string InterestDate, System.Guid prematched_group_id, string PendingInvit_Received, string PendingInvit_Sent, string PendingInvit_TempChat, bool AllowPreMatch)
        {
            // MatchingStatus and EventCategory are fixed here, so every interest created through
            // this method starts as "Unmatched" in the "Public" category, whatever the caller's
            // own state.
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

            // A missing preference yields an empty string, which is still placed in the
            // Authorization header as the bearer parameter.
            string token = Preferences.Get("access_token", string.Empty);
            // Going offline returns before any client is created, so no request is sent and
            // ResponseCode keeps its earlier value.
            if (!IsConnected())
            {
                return "false";
            }
            // Each call gets its own client, so the Authorization header set next applies only to
            // this request.
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            string jsonStr = string.Empty;
            try
            {
                // Serialization is guarded so that a Newtonsoft exception becomes a failure result
                // instead of escaping the task.
                jsonStr = JsonConvert.SerializeObject(userInterest_PublicEvent);

            }
            catch
            {
                return "false;";
            }

            var content = new StringContent(jsonStr, Encoding.UTF8, "application/json");

            // AppSettings.ApiUrl is joined to the route by plain concatenation, so it must end
            // with a slash; a base without one would run straight into "api/...".
            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_publicevent/createinterestpublic", content).ConfigureAwait(true);
            // The body is read before the status is checked because the duplicate-interest test
            // below compares the body text.
            var Str_response = await response.Content.ReadAsStringAsync().ConfigureAwait(true);

            // On success an empty 2xx body comes back as an empty string, which the caller can
            // tell apart from the "false" result.
            if (response.IsSuccessStatusCode)
            {
                return Str_response;
            }
            // The duplicate case is recognised only by an exact, case-sensitive match of the whole
            // body. A JSON-quoted version of the message, or the message with trailing whitespace,
            // does not match and falls through to the Unauthorized check.
            if (Str_response.ToString() == "You already signaled your interest for this event")
            {
                // The old ResponseCode is cleared and then rewritten, so the caller sees only the
                // reason from this call.
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You already signaled your interest for this event");
                return "false";
            }

            // Unauthorized is detected by the reason phrase text, not by StatusCode, so it depends
            // on the server sending exactly "Unauthorized". It is tested after the duplicate
            // message, so a 401 whose body equals that message records the duplicate reason.
            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "false";
            }
            // Any other non-2xx status returns "false" and leaves ResponseCode as it was.
            return "false";
        }
        /// <summary>
        /// Takes the same parameters as InterestPublic plus a senderId and posts them to
        /// createinterestpublicnotif. It returns only a bool: true on 2xx, with the response body
        /// discarded. The duplicate-interest and Unauthorized failures set ResponseCode exactly as
        /// InterestPublic does.
        /// </summary>
        public static async Task<bool> InterestPublicNotif(Guid senderId, Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type, string gender, int agemin, int agemax, int groupmin, int groupmax, string InterestDate, System.Guid prematched_group_id, string PendingInvit_Received, string PendingInvit_Sent, string PendingInvit_TempChat, bool AllowPreMatch)
        {
            // The Notif model carries senderId beside the interested user's id. The matching
            // status and the category are fixed to "Unmatched" and "Public", as in InterestPublic.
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

            // Same JSON post, on the notif route. The reply is read into a string because the
            // duplicate test below needs the body even though success ignores it.
            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_publicevent/createinterestpublicnotif", content);
            var Str_response = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            // Failure reasons are tested in the same order as InterestPublic: the exact duplicate
            // body first, then the Unauthorized reason phrase.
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
        /// <summary>
        /// Posts to createprematch with the interest id and the inviting entity's id in the path
        /// and no body. Returns the parsed created_prematch_id. It returns null when offline, when
        /// the body does not parse, when the reason phrase is Unauthorized, or when the parse
        /// yields null.
        /// </summary>
        public static async Task<created_prematch_id> PublicIntCreatePreMatch(Guid InterestId, Guid InvitedBy)
        {

            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Parameters go into the route path as "InterestId=...&InvitedBy=..." after a slash,
            // with no '?' query string. Guid.ToString() gives the hyphenated 36-character form,
            // for example "InterestId=0f8fad5b-d9cb-469f-a165-70867728950e".
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/createprematch/InterestId=" + InterestId.ToString() + "&InvitedBy=" + InvitedBy.ToString());

            // ResponseContentRead makes SendAsync complete only after the whole body is buffered,
            // so the read on the next line works from memory.
            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var str = await message.Content.ReadAsStringAsync();

            // The status code is never checked in this method. Whatever body arrives is parsed,
            // and any non-null result is returned, even when it comes from an error status.
            if (str != null)
            {
                created_prematch_id content = new created_prematch_id();

                // Parsing runs before the Unauthorized check. A 401 whose body does not parse as
                // created_prematch_id returns null from the catch and leaves ResponseCode
                // unchanged.
                try
                {
                    content = JsonConvert.DeserializeObject<created_prematch_id>(str);
                }
                catch
                {
                    return null;
                }


                // Only a 401 whose body did parse reaches this branch and records "Login again".
                if (message.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode"))
                    {
                        CrossSettings.Current.Remove("ResponseCode");
                    }
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                    return null;
                }

                // A body of JSON null deserializes to null, which is returned the same way as the
                // other failures.
                if (content != null)
                {
                    return content;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Adds an invited entity to an existing temporary chat for a public event, naming both
        /// sides by id and user type. Returns "true" on 2xx and "Already Invited" on 403 Forbidden.
        /// Returns null when offline, on the Unauthorized reason phrase, or on any other status.
        /// The response body is never read, so server messages on failure are lost.
        /// </summary>
        public static async Task<string> PublicIntAddTempChatPreMatch(Guid EventId, Guid TempChatId, Guid InviterId, string InviterUserType, Guid InvitedId, string InvitedUserType)
        {

            // Two user-type labels are rewritten to underscore forms: "friend group" becomes
            // "friend_group" and "pre-matched group" becomes "pre_matched_group". Any other value,
            // such as "user", passes through unchanged. The match is exact and case-sensitive, so
            // "Friend Group" is not rewritten.
            if (InviterUserType == "friend group") InviterUserType = "friend_group";
            if (InviterUserType == "pre-matched group") InviterUserType = "pre_matched_group";


            // The invited side is normalised on its own, so a friend group inviting a single user
            // sends "friend_group" for one side and the unchanged label for the other.
            if (InvitedUserType == "friend group") InvitedUserType = "friend_group";
            if (InvitedUserType == "pre-matched group") InvitedUserType = "pre_matched_group";

            string token = Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }

            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // All six values are concatenated into the path without URL escaping, so the user-type
            // strings appear in the URL exactly as normalised above.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/AddToTempChat/EventId=" + EventId.ToString() + "&TempChatId=" + TempChatId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            // Unauthorized is tested before the status branches, so a 401 returns null and records
            // "Login again" rather than falling to the final null.
            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            // Forbidden is the only failure status with its own result. It lets callers tell an
            // existing invitation apart from other failures, which all return null.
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


        /// <summary>
        /// Sends a pre-match invitation from one entity to another for a public event through
        /// inviteprematch. The return contract is the same as PublicIntAddTempChatPreMatch: "true"
        /// on 2xx, "Already Invited" on 403, otherwise null. No temporary chat id is sent and the
        /// body is not read.
        /// </summary>
        public static async Task<string> PublicIntInvitePreMatch(Guid EventId, Guid InviterId, string InviterUserType, Guid InvitedId, string InvitedUserType)
        {
            // Both labels get the same exact-match normalisation before going into the path, since
            // the route carries them as raw text.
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
            // The order of the path pairs is EventId, InviterId, InviterUserType, InvitedId,
            // InvitedUserType; swapping the inviter and invited arguments still produces a
            // well-formed request.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/inviteprematch/EventId=" + EventId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType);

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            // Reason-phrase check first, so an expired token always gives null plus "Login again"
            // in ResponseCode.
            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            // A 2xx maps to the string "true", not a bool, because the method has to carry the
            // third "Already Invited" outcome.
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

        /// <summary>
        /// Posts the inviter's event id, entity id and normalised user type to
        /// inviteprematchcheckcredits. Returns true only when the response body is exactly the text
        /// "true". The HTTP status is not consulted, so the answer rests on the body alone.
        /// </summary>
        public static async Task<bool> PublicIntInvitePreMatchCheckCredits(Guid EventId, Guid InviterId, string InviterUserType)
        {
            // Only the inviter is named in this request, so only its label is normalised.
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
            // The body is read before anything else because it carries the answer.
            var str = await message.Content.ReadAsStringAsync().ConfigureAwait(false);

            // A 401 returns false after setting ResponseCode, the same value a negative body
            // produces; only ResponseCode separates the two.
            if (message.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            // The comparison is exact and case-sensitive. "true" passes, while "True", a
            // JSON-quoted "\"true\"" or "true" followed by a newline all give false, as do empty
            // bodies and error pages.
            if (str == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts both entities' ids and normalised user types to declineprematch, together with
        /// Flag. Returns true only on 2xx. Being offline, the Unauthorized reason phrase and any
        /// other status all return false.
        /// </summary>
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
            // Flag is written with bool.ToString(), which produces "True" or "False" with a
            // capital letter, so the path ends with "&Flag=True" or "&Flag=False".
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/declineprematch/EventId=" + EventId.ToString() + "&InviterId=" + InviterId.ToString() + "&InviterUserType=" + InviterUserType + "&InvitedId=" + InvitedId.ToString() + "&InvitedUserType=" + InvitedUserType + "&Flag=" + Flag.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            // The body is not read, so a false result carries no detail beyond ResponseCode on
            // Unauthorized.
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

        /// <summary>
        /// Posts one entity's id and normalised user type to preventprematch for an event. Returns
        /// true on 2xx and false otherwise. Only one label is normalised because only one entity is
        /// named.
        /// </summary>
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
            // EntityId is whatever id matches UserType, for example a group id when UserType is
            // "friend_group"; the client does not check that they agree.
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


        /// <summary>
        /// Counterpart of PublicIntPreventPreMatch on the allowprematch route. It takes the same
        /// parameters and maps the result the same way. The two differ only in the route name, so
        /// any change to parameter formatting belongs in both.
        /// </summary>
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
            // The path layout matches preventprematch exactly: EventId, EntityId, UserType.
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

        /// <summary>
        /// Posts the interest id, the pre-matched id and Flag to deleteprematch, using POST rather
        /// than the HTTP DELETE used by DeleteInterestPublic. Returns true on 2xx. No user-type
        /// labels are sent, so no normalisation happens.
        /// </summary>
        public static async Task<bool> PublicIntDeletePreMatch(Guid InterestId, Guid PreMatchedId, bool Flag)
        {
            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return false;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Flag is written as "True" or "False" by bool.ToString(), as in
            // PublicIntDeclinePreMatch.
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
        /// <summary>
        /// Registers interest in a private event by posting a UserInterest_PrivateEvent to
        /// createinterestprivate. The failure handling matches InterestPublic, but the result is a
        /// bool. The private model has no filter ranges or pending-invitation fields. The group and
        /// its type go in group_id and user_type, which is how the private model names them.
        /// </summary>
        public static async Task<bool> InterestPrivate2(Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type,
            string InterestDate)
        {
            // Status "Unmatched" and category "Private" are fixed for every private interest
            // created through this method.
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

            // The same createinterestprivate route is used by the InterestPrivate overload, which
            // sends a caller-built model.
            var response = await client.PostAsync(AppSettings.ApiUrl + "api/interest_privateevent/createinterestprivate", content);
            var str = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            // The duplicate interest is recognised by exact body text, and then Unauthorized by
            // the reason phrase. Only these two failures set ResponseCode; any other failure
            // returns false silently.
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
        /// <summary>
        /// Private-event counterpart of InterestPublicNotif. It sends the same fields as
        /// InterestPrivate2 plus senderId to createinterestprivatenotif. Returns true on 2xx and
        /// sets ResponseCode on the two recognised failures.
        /// </summary>
        public static async Task<bool> InterestPrivateNotif(Guid senderId, Guid userId, Guid eventId, int NbFriends, string FriendsId, System.Guid group_id, string user_type,
            string InterestDate)
        {
            // senderId is the only field beyond the InterestPrivate2 payload; status and category
            // are fixed the same way.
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
            // The same exact, case-sensitive body match as the other create methods, so the
            // server's wording must not change.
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

        /// <summary>
        /// Overload that takes a ready-made UserInterest_PrivateEvent and posts it to the
        /// createinterestprivate route, returning true only on 2xx. It neither reads the body nor
        /// sets ResponseCode, so a duplicate or Unauthorized result reaches the caller as a plain
        /// false. Nothing here sets MatchingStatus or EventCategory, so the caller's values are
        /// sent as they are.
        /// </summary>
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

            // The token is read when the header is built, and the scheme is written as "bearer".
            // HTTP treats authentication scheme names without regard to case, so this matches the
            // "Bearer" used elsewhere.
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
        /// <summary>
        /// Fetches the user's public interests for a date and event id as a RootObjectPublicInt.
        /// Returns null when offline, when the body does not parse, or on Unauthorized. Unlike the
        /// later Get methods it does not check IsSuccessStatusCode, so an error status whose body
        /// parses is returned as data.
        /// </summary>
        public static async Task<RootObjectPublicInt> GetAllPublicInterests(Guid userId, string date, Guid id)
        {
            // Spaces become underscores and slashes become dashes so the date fits in one path
            // segment. For example, "12/05/2021 18:30" becomes "12-05-2021_18:30". Other
            // characters such as ':' stay as they are. A null date throws NullReferenceException
            // here, before the connectivity check.
            date = date.Replace(" ", "_").Replace("/", "-");
            string token = Xamarin.Essentials.Preferences.Get("access_token", string.Empty);
            if (!IsConnected())
            {
                return null;
            }
            HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            // Despite the different parameter name, id is sent as "eventId=" in the path.
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/getpublicinterests/userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());

            var message = await client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var str = await message.Content.ReadAsStringAsync().ConfigureAwait(false);
            
            // Parsing runs before the Unauthorized check, so a 401 with a body that does not parse
            // returns null from the catch and leaves ResponseCode unchanged.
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

        #region Public Interests
        /// <summary>
        /// Queries the CheckPublicInterest route for the user and event. Returns true only for a
        /// 2xx whose body is exactly "true". Being offline, Unauthorized, an error status or any
        /// other body all give false. A false result therefore cannot separate a negative answer
        /// from a failed call, except through ResponseCode on Unauthorized.
        /// </summary>
        public static async Task<bool> CheckPublicInterest(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // The route and its key=value pairs are joined from separate string pieces, giving
            // ".../CheckPublicInterest/userId=...&eventId=...".
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "CheckPublicInterest/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            // Both conditions are required, so a 2xx whose body is "True" or "\"true\"" still
            // returns false.
            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches GetPausedPublicInterests for the user, date and event as a RootObjectPublicInt,
        /// using the same date rewrite as GetAllPublicInterests. Unauthorized is tested first, and
        /// then any non-2xx status returns null before parsing, so only successful bodies are
        /// deserialized.
        /// </summary>
        public static async Task<RootObjectPublicInt> GetPausedPublicInterests(Guid userId, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // The same rewrite applies, so "01/02/2022 09:00" becomes "01-02-2022_09:00". A null
            // date throws here, before any network work.
            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "GetPausedPublicInterests/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            // Rejecting error statuses before parsing keeps an error body from being turned into a
            // model.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPublicInt returnvalue = new RootObjectPublicInt();
            try
            {
                // A successful body of JSON null parses to null and is returned as null, the same
                // as a failure.
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicInt>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Same flow as GetPausedPublicInterests against the GetPastPublicInterests route. Both
        /// return RootObjectPublicInt, so the same consuming code can handle either list.
        /// </summary>
        public static async Task<RootObjectPublicInt> GetPastPublicInterests(Guid userId, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // The date rewrite runs before the connectivity check, so a null date throws even when
            // offline.
            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "GetPastPublicInterests/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPublicInt returnvalue = new RootObjectPublicInt();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicInt>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Fetches one public interest's detail by user id and interest id as a
        /// RootObjectPublicIntDetail. Returns null when offline, on Unauthorized, on a non-2xx
        /// status or when the body does not parse. No date is involved, so the path holds only the
        /// two Guids.
        /// </summary>
        public static async Task<RootObjectPublicIntDetail> GetPublicInterestDetail(Guid userId, Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "GetPublicInterestDetail/" + "userId=" + userId.ToString() + "&interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            // The status check comes after the Unauthorized check, so a 401 records "Login again"
            // before the generic null.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPublicIntDetail returnvalue = new RootObjectPublicIntDetail();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicIntDetail>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Sends an HTTP DELETE to DeleteInterestPublic with the interest id in the path and
        /// returns true on 2xx. The body is read but not used, so any server message explaining a
        /// refusal is dropped.
        /// </summary>
        public static async Task<bool> DeleteInterestPublic(Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // A DELETE here carries no content; the id travels only in the "interestId=..." path
            // segment.
            var request = new HttpRequestMessage(HttpMethod.Delete, AppSettings.ApiUrl + "api/interest_publicevent/" + "DeleteInterestPublic/" + "interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same DELETE pattern, keyed by a group id instead of an interest id. Returns true only on
        /// 2xx, and false on offline, Unauthorized or any other status.
        /// </summary>
        public static async Task<bool> DeleteInterestPublicGroup(Guid groupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Delete, AppSettings.ApiUrl + "api/interest_publicevent/" + "DeleteInterestPublicGroup/" + "groupId=" + groupId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the interest id to PauseStartInterestPublic with no body and returns true on 2xx.
        /// The reply carries no state, only success. A caller that needs the interest's current
        /// state must fetch it again, for example with GetPublicInterestDetail.
        /// </summary>
        public static async Task<bool> PauseStartInterestPublic(Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // The request is a POST with no content; the id goes only in the path.
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "PauseStartInterestPublic/" + "interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same call on PauseStartInterestPublicFriends, keyed by a friend group id. True on 2xx.
        /// </summary>
        public static async Task<bool> PauseStartInterestPublicFriends(Guid friendGroupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "PauseStartInterestPublicFriends/" + "friendGroupId=" + friendGroupId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same call on PauseStartInterestPublicPreMatched, keyed by a pre-matched group id. The
        /// three PauseStart methods differ only in route and id name, so they should change
        /// together.
        /// </summary>
        public static async Task<bool> PauseStartInterestPublicPreMatched(Guid preMatchedGroupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "PauseStartInterestPublicPreMatched/" + "preMatchedGroupId=" + preMatchedGroupId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the user's new filters for a public event as an UpdatePublicIntPref JSON body: the
        /// age range, the group size range and the gender. Returns true on 2xx. The ranges are sent
        /// exactly as given, and nothing here checks that a minimum is below its maximum.
        /// </summary>
        public static async Task<bool> UpdatePublicIntPref(Guid userId, Guid eventId, int age_min, int age_max, int group_min, int group_max, string gender)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            UpdatePublicIntPref model = new UpdatePublicIntPref()
            {
                user_id = userId,
                public_event_id = eventId,
                age_min = age_min,
                age_max = age_max,
                group_min = group_min,
                group_max = group_max,
                gender = gender
            };

            // In this method, and in the other Update methods with a body, the JSON is built
            // before the connectivity check. Either failure returns false, and neither sends
            // anything.
            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return false;
            }

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "UpdatePublicIntPref");
            // The body is attached to the HttpRequestMessage rather than passed to PostAsync, with
            // content type application/json in UTF-8.
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Unauthorized handling matches the rest of the file: ResponseCode becomes "Login
            // again" and the result is false.
            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the same UpdatePublicIntPref model from the same parameters. It differs from
        /// UpdatePublicIntPref only by posting to UpdatePublicIntPrefPreMatched, so only the route
        /// tells the two cases apart.
        /// </summary>
        public static async Task<bool> UpdatePublicIntPrefPreMatched(Guid userId, Guid eventId, int age_min, int age_max, int group_min, int group_max, string gender)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            UpdatePublicIntPref model = new UpdatePublicIntPref()
            {
                user_id = userId,
                public_event_id = eventId,
                age_min = age_min,
                age_max = age_max,
                group_min = group_min,
                group_max = group_max,
                gender = gender
            };

            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return false;
            }

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // This route name is the only difference from UpdatePublicIntPref.
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "UpdatePublicIntPrefPreMatched");
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts an UpdatePublicIntFriends body for the user's public interest: the friends id
        /// string, the friend group id, the user type and the friend count. Returns true on 2xx.
        /// userType is sent as given, with no "friend group" to "friend_group" rewrite, and it
        /// travels in the JSON body rather than the path. nbFriends is not checked against the
        /// number of ids in friendsId.
        /// </summary>
        public static async Task<bool> UpdatePublicIntFriends(Guid userId, Guid eventId, string friendsId, Guid friendGroupId, string userType, int nbFriends)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            UpdatePublicIntFriends model = new UpdatePublicIntFriends()
            {
                user_id = userId,
                public_event_id = eventId,
                Friends_id = friendsId,
                FriendGroupId = friendGroupId,
                UserType = userType,
                NbFriends = nbFriends
            };

            string json = string.Empty;
            try
            {
                // Newtonsoft writes the Guid and int fields in their JSON forms; a null friendsId
                // is written as JSON null.
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return false;
            }

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "UpdatePublicIntFriends");
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the old entity id, the event id and the new entity id to
        /// UpdatePastPreMatchInviteChat in the path, with no body, and returns true on 2xx. The
        /// order is fixed, old id first and new id last. Swapping the arguments still produces a
        /// well-formed request, so callers must pass them in the right order.
        /// </summary>
        public static async Task<bool> UpdatePastPreMatchInviteChat(Guid oldEntityId, Guid eventId, Guid newEntityId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // All three Guids are joined into one path segment,
            // ".../oldEntityId=...&eventId=...&newEntityId=...".
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "UpdatePastPreMatchInviteChat/" + "oldEntityId=" + oldEntityId.ToString() + "&eventId=" + eventId.ToString() + "&newEntityId=" + newEntityId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches a RootObjectIntUsers page from LoadMorePublicIntUsers for the user and event,
        /// with lastUserId in the path. Returns null when offline, on Unauthorized, on a non-2xx
        /// status or when the body does not parse, so null marks a failed call. Whether a
        /// successful page is empty depends on the parsed RootObjectIntUsers.
        /// </summary>
        public static async Task<RootObjectIntUsers> LoadMorePublicIntUsers(Guid userId, Guid eventId, Guid lastUserId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // lastUserId is sent as-is; the client keeps no paging state between calls, so the
            // caller holds the id.
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "LoadMorePublicIntUsers/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&lastUserId=" + lastUserId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectIntUsers returnvalue = new RootObjectIntUsers();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectIntUsers>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Group counterpart of LoadMorePublicIntUsers. It passes lastGroupId to
        /// LoadPublicIntUserGroups and returns a RootObjectIntUserGroups, with the same rules for
        /// null.
        /// </summary>
        public static async Task<RootObjectIntUserGroups> LoadPublicIntUserGroups(Guid userId, Guid eventId, Guid lastGroupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // The path pairs are userId, eventId and lastGroupId, in that order.
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "LoadPublicIntUserGroups/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&lastGroupId=" + lastGroupId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectIntUserGroups returnvalue = new RootObjectIntUserGroups();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectIntUserGroups>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }
        #endregion

        #region Private Interests
        /// <summary>
        /// Private-event version of CheckPublicInterest on the interest_privateevent controller.
        /// Returns true only for a 2xx whose body is exactly "true"; every failure also returns
        /// false.
        /// </summary>
        public static async Task<bool> CheckPrivateInterest(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "CheckPrivateInterest/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            // The exact body match means a JSON-quoted or capitalised "true" gives false.
            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches GetAllPrivateInterests as a RootObjectPrivateInt after the same date rewrite.
        /// Unlike GetAllPublicInterests, it rejects non-2xx statuses before parsing, so an error
        /// body is never returned as data.
        /// </summary>
        public static async Task<RootObjectPrivateInt> GetAllPrivateInterests(Guid userId, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // Spaces become underscores and slashes become dashes; for example "3/4/2022 7:15"
            // becomes "3-4-2022_7:15".
            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "GetAllPrivateInterests/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPrivateInt returnvalue = new RootObjectPrivateInt();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateInt>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Past private interests, with the same flow, date rewrite and RootObjectPrivateInt result
        /// as GetAllPrivateInterests, on the GetPastPrivateInterests route.
        /// </summary>
        public static async Task<RootObjectPrivateInt> GetPastPrivateInterests(Guid userId, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "GetPastPrivateInterests/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPrivateInt returnvalue = new RootObjectPrivateInt();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateInt>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Fetches a private interest's detail by user and interest id as a
        /// RootObjectPrivateIntDetail. Returns null when offline, on Unauthorized, on a non-2xx
        /// status or when the body does not parse.
        /// </summary>
        public static async Task<RootObjectPrivateIntDetail> GetPrivateInterestDetail(Guid userId, Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "GetPrivateInterestDetail/" + "userId=" + userId.ToString() + "&interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPrivateIntDetail returnvalue = new RootObjectPrivateIntDetail();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateIntDetail>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// HTTP DELETE to DeleteInterestPrivate on the private controller, with the interest id in
        /// the path. Returns true on 2xx; the body is read and ignored.
        /// </summary>
        public static async Task<bool> DeleteInterestPrivate(Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Delete, AppSettings.ApiUrl + "api/interest_privateevent/" + "DeleteInterestPrivate/" + "interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Private counterpart of LoadMorePublicIntUsers. It uses the same RootObjectIntUsers
        /// result type, so both lists can go through the same display code, and the same rules for
        /// null.
        /// </summary>
        public static async Task<RootObjectIntUsers> LoadMorePrivateIntUsers(Guid userId, Guid eventId, Guid lastUserId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "LoadMorePrivateIntUsers/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&lastUserId=" + lastUserId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectIntUsers returnvalue = new RootObjectIntUsers();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectIntUsers>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }
        #endregion

        #region Matching
        /// <summary>
        /// Posts to PublicMatching for the user and event with no body and returns the parsed
        /// PublicMatchingAPIres. Returns null when offline, on Unauthorized, on a non-2xx status or
        /// when the body does not parse. testUser goes into the path as text.
        /// </summary>
        public static async Task<PublicMatchingAPIres> PublicMatching(Guid userId, Guid eventId, bool testUser)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // bool.ToString() yields "True" or "False" with a capital letter, so the path ends
            // with, for example, "&testUser=False".
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "PublicMatching/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&testUser=" + testUser.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // The preallocated object is replaced by the parse result, so a successful JSON null
            // body still returns null.
            PublicMatchingAPIres returnvalue = new PublicMatchingAPIres();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<PublicMatchingAPIres>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Same flow on the interest_privateevent controller, returning a
        /// RootObjectPrivateMatchingRes. The public and private result types differ, so callers
        /// must handle each separately.
        /// </summary>
        public static async Task<RootObjectPrivateMatchingRes> PrivateMatching(Guid userId, Guid eventId, bool testUser)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_privateevent/" + "PrivateMatching/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&testUser=" + testUser.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPrivateMatchingRes returnvalue = new RootObjectPrivateMatchingRes();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateMatchingRes>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Queries CheckIsMatchedPublicInterest for the user and event. Returns true only for a 2xx
        /// whose body is exactly "true". A failed call also returns false, so false does not by
        /// itself show an unmatched interest.
        /// </summary>
        public static async Task<bool> CheckIsMatchedPublicInterest(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "CheckIsMatchedPublicInterest/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Private counterpart on CheckIsMatchedPrivateInterest, with the same exact "true" rule
        /// and the same Unauthorized handling.
        /// </summary>
        public static async Task<bool> CheckIsMatchedPrivateInterest(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_privateevent/" + "CheckIsMatchedPrivateInterest/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Queries CheckPublicMatchingHold for a public event. The request names only the event and
        /// no user. Returns true only for a 2xx whose body is exactly "true". A failed call also
        /// returns false, so false does not prove that no hold exists.
        /// </summary>
        public static async Task<bool> CheckPublicMatchingHold(Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/interest_publicevent/" + "CheckPublicMatchingHold/" + "eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            // Any body other than the exact text "true", including "True", counts as no hold.
            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts to SetPublicMatchingHold for the event and returns true on 2xx. Nothing in this
        /// method releases the hold. RemovePublicMatchingHold is a separate call the caller must
        /// make.
        /// </summary>
        public static async Task<bool> SetPublicMatchingHold(Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "SetPublicMatchingHold/" + "eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts to RemovePublicMatchingHold for the event and returns true on 2xx. A false result,
        /// for example offline or Unauthorized, means the removal request did not succeed.
        /// </summary>
        public static async Task<bool> RemovePublicMatchingHold(Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "RemovePublicMatchingHold/" + "eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the interest id to UpdateMatchingAttemptDatePublic and returns true on 2xx. No
        /// date is sent from the client, so any timestamp is chosen on the server side.
        /// </summary>
        public static async Task<bool> UpdateMatchingAttemptDatePublic(Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "UpdateMatchingAttemptDatePublic/" + "interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the interest id to ResetMatchingAttemptDatePublic and returns true on 2xx. Like
        /// the update call, it sends no date value.
        /// </summary>
        public static async Task<bool> ResetMatchingAttemptDatePublic(Guid interestId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/interest_publicevent/" + "ResetMatchingAttemptDatePublic/" + "interestId=" + interestId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// This method and CheckLastMatchDateOwner target the api/private_event/ controller rather
        /// than an interest controller. They are keyed by user and event instead of by interest.
        /// Returns true on 2xx, and no date is sent.
        /// </summary>
        public static async Task<bool> UpdateMatchingAttemptDateOwner(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "UpdateMatchingAttemptDateOwner/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// GET on CheckLastMatchDateOwner for the user and event. Returns true only for a 2xx whose
        /// body is exactly "true". The client learns only this boolean, never the stored date, and
        /// a failed call also reads as false.
        /// </summary>
        public static async Task<bool> CheckLastMatchDateOwner(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "CheckLastMatchDateOwner/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            if (response.IsSuccessStatusCode && content == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
