/*
 * Async static calls to the server's private-event, rating, credits and referral-code endpoints.
 * Each call reads the bearer token stored under "access_token" in Preferences, returns a failure
 * value without any request when IsConnected is false, and sends one request built from
 * AppSettings.ApiUrl. Parameters are written into the last path segment as "userId=…&eventId=…",
 * with no '?' query string. A response whose reason phrase is "Unauthorized" stores "Login again"
 * under "ResponseCode" in CrossSettings, and callers can read that shared setting to send the user
 * back to login. Fetch methods deserialize the body with Json.NET, update methods report only the
 * status, and check methods also require the body to be "true".
 */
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
        #region Owner Events
        /// <summary>
        /// Returns the owner events for a user, date and event id, or null when offline, on
        /// Unauthorized, on any other non-2xx status, or when the body is not valid JSON for
        /// RootObjectOwnerEvents. The caller cannot tell these null cases apart except by reading
        /// "ResponseCode", which is set only for Unauthorized.
        /// </summary>
        public static async Task<RootObjectOwnerEvents> GetAllOwnerEvents(Guid userId, string date, Guid id)
        {
            // The token is read before the connectivity check. A missing token yields the default
            // value, the request is still sent, and the server's reply decides the result.
            var access_token = Preferences.Get("access_token", string.Empty);

            // Spaces become underscores and slashes become hyphens so the date can sit inside one
            // path segment without adding path levels, e.g. "a b/c" becomes "a_b-c". A null date
            // throws here, before the connectivity check.
            date = date.Replace(" ", "_").Replace("/", "-");

            // When offline, nothing is sent and "ResponseCode" is left as it was.
            if (!APIService.IsConnected())
            {
                return null;
            }

            // Each call creates its own client and puts the bearer token in its default headers,
            // so the token applies only to this request.
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            // ApiUrl is concatenated directly, so it must end with a slash. Guids use the default
            // 36-character hyphenated format, giving a final segment such as
            // "userId=<guid>&Date=<date>&eventId=<guid>".
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetAllOwnerEvents/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
            // ResponseContentRead makes SendAsync wait until the whole body is buffered. Network
            // exceptions from SendAsync are not caught in this method and reach the caller.
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            // ConfigureAwait(false) lets the rest of the method run on a thread-pool thread rather
            // than the caller's context.
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The test compares the reason phrase text, not the status code. A 401 that comes with
            // a different phrase skips this branch and returns null through the non-success branch
            // without setting "ResponseCode".
            if (response.ReasonPhrase == "Unauthorized")
            {
                // After the remove and the add, the key holds "Login again" whether or not it
                // existed before. It stays set until other code clears it.
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            // Any other non-2xx status returns null, the same value the offline case returns.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            // The new instance is only a placeholder that deserialization replaces. A body that is
            // the JSON literal null makes DeserializeObject return null, which is passed on
            // unchanged.
            RootObjectOwnerEvents returnvalue = new RootObjectOwnerEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectOwnerEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Follows the same steps as GetAllOwnerEvents, with the same date rewriting and null
        /// results. Only the endpoint name differs.
        /// </summary>
        public static async Task<RootObjectOwnerEvents> GetPastOwnerEvents(Guid userId, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetPastOwnerEvents/" + "userId=" + userId.ToString() + "&Date=" + date + "&eventId=" + id.ToString());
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

            RootObjectOwnerEvents returnvalue = new RootObjectOwnerEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectOwnerEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Fetches the owner's view of one event's guests as RootObjectOwnerEventInfo. It takes no
        /// date and has the same null rules as the other fetch methods.
        /// </summary>
        public static async Task<RootObjectOwnerEventInfo> GetOwnerEventGuests(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetOwnerEventGuests/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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

            RootObjectOwnerEventInfo returnvalue = new RootObjectOwnerEventInfo();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectOwnerEventInfo>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Sends the descriptive fields of an event as a Private_Event body and returns true only
        /// for a 2xx status. The response body is read but does not affect the result. Properties
        /// of Private_Event not set here stay at their initial values in the object being
        /// serialized.
        /// </summary>
        public static async Task<bool> UpdateOwnerDetails(Guid userId, Guid eventId, string name, int price, string type, string address, string city, string state, string time, string day, string picURL, string description)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // The ids go both into the body and into the path, so callers must pass the same
            // eventId and owner userId that the server expects in either place.
            Private_Event model = new Private_Event()
            {
                id = eventId,
                ownerid = userId,
                private_event_Name = name,
                private_event_startprice = price,
                private_event_Type = type,
                private_event_StreetAddress = address,
                private_event_City = city,
                private_event_State = state,
                private_event_Time = time,
                private_event_Day = day,
                private_event_picURL = picURL,
                private_event_Description = description
            };

            // Serialization happens before the connectivity check, so a serialization failure
            // returns false without any network activity.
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "UpdateOwnerDetails/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
            // The body is sent as UTF-8 with the application/json media type.
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // As in every method here, the Unauthorized branch sets the shared "Login again" flag
            // and returns the method's failure value, which is false for the bool methods.
            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }

            // Only the status class decides the outcome. Any 2xx, including one with an empty
            // body, counts as success.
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
        /// Sends only the audience limits for an event. The parameter order is agemax before agemin
        /// and groupmax before groupmin, so swapping arguments at a call site silently inverts the
        /// ranges. groupmax and groupmin are stored in the sizemax and sizemin properties.
        /// </summary>
        public static async Task<bool> UpdateOwnerPref(Guid userId, Guid eventId, int agemax, int agemin, int groupmax, int groupmin, string gender, int groupallowed)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // No check that min is at most max is made here, so any range the caller supplies is
            // sent unchanged.
            Private_Event model = new Private_Event()
            {
                id = eventId,
                ownerid = userId,
                private_event_agemax = agemax,
                private_event_agemin = agemin,
                private_event_sizemax = groupmax,
                private_event_sizemin = groupmin,
                private_event_gender = gender,
                private_event_groupallowed = groupallowed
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "UpdateOwnerPref/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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
        /// Updates the owner's friend list for an event. friendsId is sent as one opaque string in
        /// private_event_ownerfriends, together with the Guid of the owner's friend group.
        /// </summary>
        public static async Task<bool> UpdateOwnerFriends(Guid userId, Guid eventId, string friendsId, Guid ownerFriendGroupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            Private_Event model = new Private_Event()
            {
                id = eventId,
                ownerid = userId,
                private_event_ownerfriends = friendsId,
                OwnerFriendGroupId = ownerFriendGroupId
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "UpdateOwnerFriends/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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
        /// Transfers an event to another owner using RootObjectUpdateOwner, not Private_Event. The
        /// path userId and the body's oldownerid are the same value, the current owner, while
        /// newOwnerId appears only in the body.
        /// </summary>
        public static async Task<bool> UpdateOwnerName(Guid userId, Guid newOwnerId, Guid eventId, string ownerFriends)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            RootObjectUpdateOwner model = new RootObjectUpdateOwner()
            {
                id = eventId,
                oldownerid = userId,
                newownerid = newOwnerId,
                private_event_ownerfriends = ownerFriends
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "UpdateOwnerName/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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
        /// Uses HTTP DELETE with no body. Only the path identifies the owner and the event, and
        /// true means the server returned a 2xx status.
        /// </summary>
        public static async Task<bool> DeleteOwnerEvent(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Delete, AppSettings.ApiUrl + "api/private_event/" + "DeleteOwnerEvent/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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
        /// Posts with no request content, so the path's userId and eventId are all the server
        /// receives about which member leaves which event.
        /// </summary>
        public static async Task<bool> FriendLeaveEvent(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "FriendLeaveEvent/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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
        #endregion

        #region Ratings
        /// <summary>
        /// Fetches public-event rating invitations for a user. The only parameter is userId, and
        /// the null cases are the same as for the owner-event fetches.
        /// </summary>
        public static async Task<RootObjectRatingInvitation> PublicEventRatingInvitation(Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/rating/" + "PublicEventRatingInvitation/" + "userId=" + userId.ToString());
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

            RootObjectRatingInvitation returnvalue = new RootObjectRatingInvitation();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectRatingInvitation>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Same as the public version, except for the rating endpoint name.
        /// </summary>
        public static async Task<RootObjectRatingInvitation> PrivateEventRatingInvitation(Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/rating/" + "PrivateEventRatingInvitation/" + "userId=" + userId.ToString());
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

            RootObjectRatingInvitation returnvalue = new RootObjectRatingInvitation();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectRatingInvitation>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Posts a RatingProcess built by the caller as the whole body, with no ids in the path. A
        /// null rating is serialized as the JSON literal null and still sent.
        /// </summary>
        public static async Task<bool> PublicEventRatingProcess(RatingProcess rating)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(rating);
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/rating/" + "PublicEventRatingProcess");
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
        /// Same as the public version, except for the endpoint name. Both take the same
        /// RatingProcess type.
        /// </summary>
        public static async Task<bool> PrivateEventRatingProcess(RatingProcess rating)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(rating);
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/rating/" + "PrivateEventRatingProcess");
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
        #endregion

        #region Credits
        /// <summary>
        /// Posts the caller's Transactions object to the credits endpoint. true means only that the
        /// server answered with a 2xx status, and the response body is not inspected.
        /// </summary>
        public static async Task<bool> BuyCredits(Transactions transaction)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            string json = string.Empty;
            try
            {
                // Serialization failure returns false before connectivity is checked, as in the
                // other body-sending methods.
                json = JsonConvert.SerializeObject(transaction);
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

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/credits/" + "BuyCredits");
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
        /// Asks the server whether the user has enough credits. Both a 2xx status and a body equal
        /// to "true" are required.
        /// </summary>
        public static async Task<bool> CheckEnoughCredits(Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/credits/" + "CheckEnoughCredits/" + "userId=" + userId.ToString());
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

            // The comparison is exact and case-sensitive, so a body of "True", "\"true\"" (a JSON
            // string) or "true" followed by a newline gives false. A 2xx reply with body "false"
            // also gives false, the same as offline or Unauthorized.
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
        /// Checks credits for a set of friends on the public path. friendsId is appended to the URL
        /// as given, with no escaping, so its format is whatever the server route expects. The
        /// result follows the same exact "true" rule as CheckEnoughCredits.
        /// </summary>
        public static async Task<bool> CheckEnoughFriendsCreditsPublic(Guid userId, string friendsId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/credits/" + "CheckEnoughFriendsCreditsPublic/" + "userId=" + userId.ToString() + "&friendsId=" + friendsId);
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
        /// Same as the public friends check, except for the endpoint name.
        /// </summary>
        public static async Task<bool> CheckEnoughFriendsCreditsPrivate(Guid userId, string friendsId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/credits/" + "CheckEnoughFriendsCreditsPrivate/" + "userId=" + userId.ToString() + "&friendsId=" + friendsId);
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

        #region Referral Codes
        /// <summary>
        /// Asks whether a referral code is acceptable for a user. refCode is appended unescaped
        /// after "refCode=", and true requires a 2xx status and a body of exactly "true".
        /// </summary>
        public static async Task<bool> CheckRefCode(Guid userId, string refCode)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/refcode/" + "CheckRefCode/" + "userId=" + userId.ToString() + "&refCode=" + refCode);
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
        /// Returns an int status instead of a bool: 0 for offline, Unauthorized or any unmatched
        /// failure, 1 for 304 NotModified, 2 for 409 Conflict, and 3 for any 2xx. For example, a
        /// 409 reply skips the Unauthorized test, matches Conflict and returns 2.
        /// </summary>
        public static async Task<int> CreateRefCode(Guid userId, string refCode)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/refcode/" + "CreateRefCode/" + "userId=" + userId.ToString() + "&refCode=" + refCode);
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return 0;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                // 304 is outside the 2xx range, so this case must be checked explicitly. Otherwise
                // it would fall through to the final 0.
                return 1;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                return 2;
            }
            else if (response.IsSuccessStatusCode)
            {
                // Any 2xx status gives 3, regardless of the body.
                return 3;
            }
            else
            {
                // Statuses other than those above, such as 400 or 500, give 0, the same value as
                // offline and Unauthorized.
                return 0;
            }
        }

        /// <summary>
        /// Posts with no body to apply a referral code for a user. Unlike CheckRefCode, any 2xx
        /// status counts as success and the response body is ignored.
        /// </summary>
        public static async Task<bool> UseRefCode(Guid userId, string refCode)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return false;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/refcode/" + "UseRefCode/" + "userId=" + userId.ToString() + "&refCode=" + refCode);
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
        #endregion
    }
}
