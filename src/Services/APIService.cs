/*
 * Wraps the app's REST backend and a set of Google Maps endpoints as static async calls for
 * friends, blocking, and public and private events. Most calls follow the same path: read the
 * bearer token from Preferences under "access_token", return a failure value early when
 * IsConnected is false, send one request on a new HttpClient, then map the status and body to a
 * model, an int code or a string. The shared written state is the CrossSettings "ResponseCode"
 * entry, which an Unauthorized reason phrase, and certain NotModified or Conflict statuses,
 * overwrite with a message for the caller. JSON parse failures become null, but exceptions thrown
 * by SendAsync are not caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using FenleRen.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Plugin.InAppBilling;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace FenleRen.Services
{
    public static partial class APIService
    {

        #region Blocked Users
        /// <summary>
        /// Asks the server to unblock FriendId for userId and reports the outcome as a bool. Only a
        /// 200 OK gives true; any other 2xx, such as 204, falls to the final else and returns
        /// false. PostUnblockUser differs here: it treats any success status as success and returns
        /// 1. The two ids are written straight into the last path segment, giving a path like
        /// api/user/UnblockUser/userId={guid}&amp;FriendId={guid} with no '?' before the
        /// parameters.
        /// </summary>
        public static async Task<bool> UnblockUser(Guid userId, Guid FriendId)
        {

            var access_token = Preferences.Get("access_token", string.Empty);



            // Going offline returns false without touching ResponseCode, so that entry cannot be
            // used to tell an offline failure from a server rejection.
            if (!APIService.IsConnected())
            {
                return false;
            }



            // Each call builds its own client and sets the token on that client's
            // DefaultRequestHeaders, so the header applies only to requests sent through this
            // instance.
            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "UnblockUser/userId=" + userId.ToString() + "&FriendId=" + FriendId.ToString());


            // ResponseContentRead makes SendAsync wait until the whole body is buffered before it
            // returns, so the read on the next line does not wait on the network again.
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The status code is tested first, so a 200 counts as success whatever its reason
            // phrase says.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return true;

            }
            else if (response.ReasonPhrase == "Unauthorized")
            {
                // Removing the key before AddOrUpdateValue leaves a single ResponseCode entry that
                // holds the newest message. The test above compares the reason phrase text, not
                // the numeric status, so a 401 sent with any other phrase skips this branch and
                // reaches the final else.
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                // A 304 stores its own message and still returns false. The bool alone cannot
                // separate this case from Unauthorized, so the caller has to read ResponseCode to
                // tell them apart.
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "A friend request has already been sent");
                return false;
            }
            else
            {
                return false;

            }

        }
        #endregion

        #region Friends
        /// <summary>
        /// Fetches userId's friends from the loadfriendslist route as a RootObjectFriendsList. The
        /// result is null when offline, when the body does not parse, or when the reason phrase is
        /// Unauthorized. No other status is checked, so a 404 or 500 whose body parses as JSON is
        /// returned as a model, not as null. LoadMoreFriendsList uses the same flow with an extra
        /// lastId parameter.
        /// </summary>
        public static async Task<RootObjectFriendsList> LoadFriendsList(Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "loadfriendslist/userId=" + userId.ToString());

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // This instance is only a placeholder: the deserialized value replaces it, or the
            // catch returns null and it is dropped.
            RootObjectFriendsList returnvalue = new RootObjectFriendsList();

            // Parsing runs before the status check. An Unauthorized reply whose body is not valid
            // JSON therefore returns null from the catch and never writes "Login again" to
            // ResponseCode.
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectFriendsList>(content);
            }
            catch
            {
                return null;
            }


            // When this branch is taken, the parsed value is discarded and null is returned. The
            // new ResponseCode message lets a caller that got null find out why.
            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Load More Friends
        /// <summary>
        /// Follows the same flow as LoadFriendsList against the loadmorefriendslist route, with
        /// lastId added as a second path parameter. Null again means offline, an unparseable body
        /// or an Unauthorized phrase. Any other status with parseable JSON is returned as data.
        /// </summary>
        public static async Task<RootObjectFriendsList> LoadMoreFriendsList(Guid userId, Guid lastId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            // Concatenating lastId calls its ToString() implicitly. It therefore prints in the
            // same default 36-character hyphenated form as userId.ToString(), for example 8 hex
            // digits, a hyphen, then groups of 4, 4, 4 and 12.
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "loadmorefriendslist/userId=" + userId.ToString() + "&lastId=" + lastId);

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectFriendsList returnvalue = new RootObjectFriendsList();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectFriendsList>(content);
            }
            catch
            {
                return null;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Pending Friends
        /// <summary>
        /// Loads userId's pending friend requests from the LoadPendingFriendReqList route as a
        /// RootObjectPendingFriendsList. It keeps the parse-then-check order of the friends
        /// loaders: a parse failure returns null first, then an Unauthorized phrase returns null
        /// and records "Login again", and every other status returns whatever was parsed.
        /// </summary>
        public static async Task<RootObjectPendingFriendsList> LoadPendingFriendsList(Guid userId)
        {
           

            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "LoadPendingFriendReqList/userId=" + userId.ToString());

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The same model type is shared with LoadMorePendingFriendReqList, so a caller can
            // append the next batch to a list it already holds from this call.
            RootObjectPendingFriendsList returnvalue = new RootObjectPendingFriendsList();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPendingFriendsList>(content);
            }
            catch
            {
                return null;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Load More Pending Friends Req
        /// <summary>
        /// Paging counterpart of LoadPendingFriendsList. It uses the same model type and the same
        /// null rules, with lastId appended as "&amp;lastId=" after userId in the path segment.
        /// </summary>
        public static async Task<RootObjectPendingFriendsList> LoadMorePendingFriendReqList(Guid userId, Guid lastId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "LoadMorePendingFriendReqList/userId=" + userId.ToString() + "&lastId=" + lastId);

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectPendingFriendsList returnvalue = new RootObjectPendingFriendsList();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPendingFriendsList>(content);
            }
            catch
            {
                return null;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Load Pending Friends Req For Logged In User
        /// <summary>
        /// Calls the LoadPendingFriendReqId route and parses the reply into
        /// RootObjectPendingFriendReq, a different model type from the one the two pending-list
        /// loaders use. Null means offline, bad JSON or an Unauthorized phrase. Any other status
        /// whose body parses is returned as-is.
        /// </summary>
        public static async Task<RootObjectPendingFriendReq> LoadPendingFriendReq(Guid userId)
        {

            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "LoadPendingFriendReqId/userId=" + userId.ToString());

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectPendingFriendReq returnvalue = new RootObjectPendingFriendReq();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPendingFriendReq>(content);
            }
            catch
            {
                return null;
            }

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Blocked Users
        /// <summary>
        /// Returns the users blocked by userId as RootObjectBlockedUsers. It uses the
        /// parse-then-check flow of the friends loaders, so any status other than an Unauthorized
        /// phrase that carries a parseable body is handed back as data.
        /// </summary>
        public static async Task<RootObjectBlockedUsers> LoadBlockedUsers(Guid userId)
        {
          
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + "LoadBlockedUsers/userId=" + userId.ToString());

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectBlockedUsers returnvalue = new RootObjectBlockedUsers();

            // A malformed or non-JSON body, such as an HTML error page, ends the call here with
            // null before the reason phrase is looked at.
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectBlockedUsers>(content);
            }
            catch
            {
                return null;
            }


            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }
            else
            {
                return returnvalue;

            }

        }
        #endregion

        #region Google
        /// <summary>
        /// Sends the user's text to AppSettings.GoogleApiUrl with types=(cities) and parses the
        /// reply into RootObject. The three branches differ only in the key they append: the
        /// Android key, the iOS key, or the generic key for any other RuntimePlatform. No bearer
        /// token is attached, because the request does not go to AppSettings.ApiUrl. Null covers
        /// offline, an empty body and unparseable JSON. An HTTP error status whose body is JSON is
        /// still parsed and returned.
        /// </summary>
        public static async Task<RootObject> GoogleLocation(string userinput)
        {
            if (!APIService.IsConnected())
            {
                return null;
            }

            // Only the Google methods pass a cancellation token to SendAsync. Once two minutes
            // pass, the pending send is cancelled, and the exception it throws is not caught here,
            // so it reaches the caller.
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            var cancellation_token = cts.Token; // you will need this to cancel the operation

            Guid id = new Guid();
            String sessiontoken = id.ToString();

            HttpClient httpClient = new HttpClient();

            // RuntimePlatform is compared with the literal strings "Android" and "iOS". Any other
            // value falls to the final else and uses GoogleMapsAPIKey.
            if (Device.RuntimePlatform == "Android")
            {
                // Uri.EscapeDataString percent-encodes the user text, so "two words" is sent as
                // "two%20words" and "a&b" as "a%26b". A typed '&' therefore cannot start a new
                // parameter. "types=" is appended with no separator, so the configured base URL
                // has to end in one.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Equals(String.Empty) rejects only a zero-length body. Whitespace, or a JSON
                // error document from the service, still goes on to deserialization.
                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        // The value is returned from inside the try, so a body that is the JSON
                        // literal null gives a null RootObject without going through the catch.
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                // Same request as the Android branch except that GoogleMapsAPIKey_iOS is appended
                // as the key.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Fallback for any platform string other than the two checked above, using the
                // shared GoogleMapsAPIKey.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }


        }

        /// <summary>
        /// Queries AppSettings.GoogleLatLongApiUrl with a latlng pair, asking for locality and
        /// administrative_area_level_1 result types, and parses the reply into RootObjectLatLong.
        /// Platform key selection works as in GoogleLocation. A non-null return has a non-null
        /// results list with at least one entry; every other outcome, including offline and bad
        /// JSON, returns null.
        /// </summary>
        public static async Task<RootObjectLatLong> GoogleLatLongCity(string lati, string longi)
        {
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            var cancellation_token = cts.Token; // you will need this to cancel the operation

            Guid id = new Guid();
            String sessiontoken = id.ToString();

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();

            if (Device.RuntimePlatform == "Android")
            {
                // The coordinates go in as given, joined by a comma: lati "1.5" and longi "-2.25"
                // give latlng=1.5,-2.25. They are not escaped, so they must already use '.' as the
                // decimal separator and contain no spaces.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleLatLongApiUrl + "&latlng=" + lati + "," + longi + "&result_type=locality&result_type=administrative_area_level_1&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);


                RootObjectLatLong googlePredictionData = new RootObjectLatLong();
                try
                {
                    googlePredictionData = JsonConvert.DeserializeObject<RootObjectLatLong>(GooglejsonResult);
                }
                catch
                {
                    return null;
                }

                // Three checks in order: the parsed object, its results list, then Count > 0. A
                // failure at any step returns null, so a caller never receives an object whose
                // results list is empty.
                if (googlePredictionData != null)
                {
                    if (googlePredictionData.results != null)
                    {
                        if (googlePredictionData.results.Count > 0)
                        {
                            return googlePredictionData;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            // The Android branch returns on every path, so this plain if is reached only for other
            // platforms. iOS uses its own key here, and the final else uses the generic key.
            if (Device.RuntimePlatform == "iOS")
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleLatLongApiUrl + "&latlng=" + lati + "," + longi + "&result_type=locality&result_type=administrative_area_level_1&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);


                RootObjectLatLong googlePredictionData = new RootObjectLatLong();
                try
                {
                    googlePredictionData = JsonConvert.DeserializeObject<RootObjectLatLong>(GooglejsonResult);
                }
                catch
                {
                    return null;
                }

                if (googlePredictionData != null)
                {
                    if (googlePredictionData.results != null)
                    {
                        if (googlePredictionData.results.Count > 0)
                        {
                            return googlePredictionData;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                // Any platform that is neither Android nor iOS ends up here, with the same
                // three-step result check as above.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleLatLongApiUrl + "&latlng=" + lati + "," + longi + "&result_type=locality&result_type=administrative_area_level_1&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);


                RootObjectLatLong googlePredictionData = new RootObjectLatLong();
                try
                {
                    googlePredictionData = JsonConvert.DeserializeObject<RootObjectLatLong>(GooglejsonResult);
                }
                catch
                {
                    return null;
                }

                if (googlePredictionData != null)
                {
                    if (googlePredictionData.results != null)
                    {
                        if (googlePredictionData.results.Count > 0)
                        {
                            return googlePredictionData;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the same kind of request as GoogleLocation, but with types=geocode instead of
        /// types=(cities), and the query starts with "&amp;input=" rather than "types=". Results
        /// parse into the same RootObject. Null covers offline, an empty body and bad JSON, while
        /// an error status with a JSON body is still returned.
        /// </summary>
        public static async Task<RootObject> GoogleLocationCity(string userinput)
        {
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            var cancellation_token = cts.Token; // you will need this to cancel the operation

            Guid id = new Guid();
            String sessiontoken = id.ToString();

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();

            if (Device.RuntimePlatform == "Android")
            {
                // The user text is escaped before types=geocode is added, so characters the user
                // types cannot change or cut off the types filter.
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }


        }

        /// <summary>
        /// Works like GoogleLocationCity but sends no types filter: only input, key and
        /// sessiontoken go in the query. The key selection per platform and the null cases match
        /// the other place lookups.
        /// </summary>
        public static async Task<RootObject> GoogleLocationAddress(string userinput)
        {
            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            var cancellation_token = cts.Token; // you will need this to cancel the operation

            Guid id = new Guid();
            String sessiontoken = id.ToString();

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();

            if (Device.RuntimePlatform == "Android")
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else if (Device.RuntimePlatform == "iOS")
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }

                }
                else
                {
                    return null;
                }
            }
            else
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + Uri.EscapeDataString(userinput) + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    try
                    {
                        return JsonConvert.DeserializeObject<RootObject>(GooglejsonResult);
                    }
                    catch
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }


        }
        #endregion

        #region Public Events
        /// <summary>
        /// Fetches a chunk of public events for a city, state and date from the
        /// GetPublicEventsChuncks route, with id sent as a further path parameter. This method
        /// reads no access token and sets no Authorization header, but it still handles an
        /// Unauthorized phrase by recording "Login again". Here the status is checked before the
        /// body is read, so an Unauthorized reply is never deserialized. Other error statuses with
        /// a parseable body are returned as data.
        /// </summary>
        public static async Task<RootObjectPublicEvents> GetAllPublicEvents(Guid userId, string user_City, string user_State, string date, Guid id)
        {
            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            // A '/' would split the path into extra segments, so slashes become hyphens and spaces
            // become underscores: "a/b/c d" turns into "a-b-c_d". A null date throws a
            // NullReferenceException on this line.
            date = date.Replace(" ", "_").Replace("/", "-");


            // Despite the variable name, this is a path string, not JSON. City and State are
            // appended unescaped, so the values are expected to contain no '&', '/' or '?'.
            String json_params = "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Date=" + date + "&id=" + id.ToString();

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_event/" + "GetPublicEventsChuncks/" + json_params);

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            // Because this check runs before ReadAsStringAsync, the body is never read on this
            // path.
            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectPublicEvents returnvalue = new RootObjectPublicEvents();

            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;

        }

        /// <summary>
        /// Filtered form of GetAllPublicEvents against the GetPublicEventsChuncksFilter route. It
        /// applies the same date rewriting, sends no Authorization header, and adds event_time and
        /// event_type as &amp;time= and &amp;type=. Null means offline, an Unauthorized phrase or
        /// an unparseable body. Other statuses with parseable JSON are returned.
        /// </summary>
        public static async Task<RootObjectPublicEvents> GetAllPublicEventsFilter(Guid userId, string user_City, string user_State, string date, Guid id, string event_time, string event_type)
        {
            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            date = date.Replace(" ", "_").Replace("/", "-");


            // event_time and event_type are appended raw like City and State. An empty string
            // still produces the key, as in "&time=&type=".
            String json_params = "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Date=" + date + "&id=" + id.ToString() + "&time=" + event_time + "&type=" + event_type;

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_event/" + "GetPublicEventsChuncksFilter/" + json_params);

            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return null;
            }

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            RootObjectPublicEvents returnvalue = new RootObjectPublicEvents();

            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;

        }



        #endregion

        #region Connectivity
        /// <summary>
        /// Returns true only when Xamarin.Essentials reports full Internet access. Local,
        /// ConstrainedInternet, None and Unknown all count as offline, so each caller in this class
        /// returns its failure value without sending a request.
        /// </summary>
        public static bool IsConnected()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
        #endregion

        #region Friend Requests, Blocking And Removal
        /// <summary>
        /// Sends a friend request from userId to friendId and folds the outcome into an int: 1 for
        /// any 2xx status, 2 for 304 NotModified, 3 for 429 TooManyRequests, and 0 for offline,
        /// Unauthorized, 409 Conflict or any other status. ResponseCode gets a message for
        /// Unauthorized, NotModified and Conflict but not for 429 or offline. After a 3 or an
        /// offline 0, that entry still holds whatever an earlier call wrote there.
        /// </summary>
        public static async Task<int> PostAddFriend(Guid friendId, Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "PostAddFriend/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The reason phrase is tested before any numeric status, so a reply phrased
            // Unauthorized returns 0 whatever its code.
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
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "A friend request has already been sent");
                return 2;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is already in your friends list");
                return 0;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
            {
                return 3;
            }
            else if (response.IsSuccessStatusCode)
            {
                // Any 2xx, such as 201 or 204, reaches here, because 304, 409 and 429 lie outside
                // the 200–299 range that IsSuccessStatusCode tests.
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Blocks friendId for userId and returns 1 on any 2xx status, otherwise 0. A 304
        /// NotModified records "You have already blocked this user" in ResponseCode and still
        /// returns 0. Through the return value alone, an already blocked user therefore looks the
        /// same as a failure.
        /// </summary>
        public static async Task<int> PostBlockUser(Guid friendId, Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "PostBlockUser/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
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
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You have already blocked this user");
                return 0;
            }
            else if (response.IsSuccessStatusCode)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Int-returning unblock call on the PostUnblockUser route. Any 2xx returns 1. Unauthorized
        /// records "Login again" and returns 0. Every other status returns 0 with no ResponseCode
        /// message, so the previous entry stays in place.
        /// </summary>
        public static async Task<int> PostUnblockUser(Guid friendId, Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "PostUnblockUser/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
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
            else if (response.IsSuccessStatusCode)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Answers a pending request between userId and friendId, sending accept as its decimal
        /// text in the path; for example accept 1 becomes "&amp;accept=1". The code does not limit
        /// the value, so any int is sent as written. A 409 Conflict stores "This person is already
        /// in your friends list" and returns 0. Any 2xx returns 1.
        /// </summary>
        public static async Task<int> PostFriendReqResp(Guid friendId, Guid userId, int accept)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "PostFriendReqResp/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString() + "&accept=" + accept.ToString());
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
            else if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is already in your friends list");
                return 0;
            }
            else if (response.IsSuccessStatusCode)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Removes friendId from userId's friends and returns 1 on any 2xx status. A 304
        /// NotModified records "This person is not in your friends list". That case, Unauthorized,
        /// offline and any other status all return 0.
        /// </summary>
        public static async Task<int> PostUpdateRemoveFriend(Guid friendId, Guid userId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return 0;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "PostUpdateRemoveFriend/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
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
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is not in your friends list");
                return 0;
            }
            else if (response.IsSuccessStatusCode)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// String-returning block call. Unlike PostBlockUser, it hands the response body back as it
        /// is and leaves the caller to interpret it. Offline and an empty body both give "error".
        /// An Unauthorized phrase gives "Login again", which is also written to ResponseCode. Any
        /// other status, successful or not, returns the body text unchanged.
        /// </summary>
        public static async Task<string> BlockHandler(Guid userId, Guid friendId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return "error";
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "BlockHandler/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                // The returned text matches the stored message, so a caller can compare the result
                // with "Login again" without reading ResponseCode.
                return "Login again";
            }

            // Apart from the Unauthorized phrase, the status code is not consulted: a 500 with a
            // non-empty body returns that body, and only an empty body maps to "error".
            if (string.IsNullOrEmpty(content))
            {
                return "error";
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// Same contract as BlockHandler against the friendremoval route: "error" when offline or
        /// when the body is empty, "Login again" on an Unauthorized phrase, and otherwise the raw
        /// body whatever the status. Unlike PostUpdateRemoveFriend, which maps statuses to ints,
        /// this reports through the body text.
        /// </summary>
        public static async Task<string> friendremoval(Guid userId, Guid friendId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return "error";
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "friendremoval/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "Login again";
            }

            if (string.IsNullOrEmpty(content))
            {
                return "error";
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// String-returning counterpart to PostAddFriend, posting to the friendrequest route. The
        /// 304, 409 and 429 statuses that PostAddFriend tells apart are not examined here. Whatever
        /// body they carry is returned, and an empty body becomes "error".
        /// </summary>
        public static async Task<string> friendrequest(Guid userId, Guid friendId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return "error";
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "friendrequest/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "Login again";
            }

            if (string.IsNullOrEmpty(content))
            {
                return "error";
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// Posts to the friendrequestcancel route with the same three outcomes as the other string
        /// calls: "error" for offline or an empty body, "Login again" for an Unauthorized phrase,
        /// and otherwise the body text.
        /// </summary>
        public static async Task<string> friendrequestcancel(Guid userId, Guid friendId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return "error";
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "friendrequestcancel/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "Login again";
            }

            if (string.IsNullOrEmpty(content))
            {
                return "error";
            }
            else
            {
                return content;
            }
        }

        /// <summary>
        /// String-returning counterpart to PostFriendReqResp, with accept sent as its decimal text;
        /// for example 0 becomes "&amp;accept=0". No status is examined beyond the Unauthorized
        /// phrase, so a 409 reply comes back as body content and no message is stored.
        /// </summary>
        public static async Task<string> friendrequestresponse(Guid userId, Guid friendId, int accept)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return "error";
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "friendrequestresponse/" + "userId=" + userId.ToString() + "&friendId=" + friendId.ToString() + "&accept=" + accept.ToString());
            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return "Login again";
            }

            if (string.IsNullOrEmpty(content))
            {
                return "error";
            }
            else
            {
                return content;
            }
        }
        #endregion

        #region Public Events Keywords And Details
        /// <summary>
        /// Searches public events by free-text keywords. Unlike GetAllPublicEvents, it sends the
        /// bearer token and returns null for any non-2xx status, so an error document is never
        /// parsed as event data. Only keywords goes through Uri.EscapeDataString, so "live music"
        /// becomes "live%20music". City and State are appended as given.
        /// </summary>
        public static async Task<RootObjectPublicEvents> GetKeywordsPublicEvents(Guid userId, string user_City, string user_State, string date, Guid id, string keywords)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // The date rewrite runs before the offline check, so a null date throws even when
            // there is no network.
            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_event/" + "GetKeywordsPublicEvents/" + "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Date=" + date + "&id=" + id.ToString() + "&keywords=" + Uri.EscapeDataString(keywords));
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

            // The checks run in order: the Unauthorized phrase first, so that ResponseCode is set,
            // then any other non-2xx status returns null before parsing is attempted.
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            RootObjectPublicEvents returnvalue = new RootObjectPublicEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Posts a partial Public_Event holding name, street address, city, state, time and date as
        /// JSON. It returns the Public_Event the server sends back, or null. Only these six
        /// properties are set; every other property keeps its default and is serialized with it.
        /// Null covers a serialization failure, offline, an Unauthorized phrase, any non-2xx status
        /// and an unparseable reply.
        /// </summary>
        public static async Task<Public_Event> CheckSimilarPublicEvent(string name, string streetAddress, string city, string state, string time, string date)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            Public_Event model = new Public_Event()
            {
                public_event_Name = name,
                public_event_StreetAddress = streetAddress,
                public_event_City = city,
                public_event_State = state,
                public_event_Time = time,
                public_event_Day = date
            };

            string json = string.Empty;
            // Serialization happens before the connectivity check, and an exception from
            // SerializeObject turns into a null return instead of propagating.
            try
            {
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return null;
            }

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_event/" + "CheckSimilarPublicEvent");
            // StringContent with UTF8 and "application/json" sets the request's Content-Type to
            // application/json with a utf-8 charset.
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
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            Public_Event returnvalue = new Public_Event();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<Public_Event>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Builds a full Public_Event from the arguments, posts it as JSON to the CreatePublicEvent
        /// route, and parses the reply into created_event_id. eventId is taken from the caller;
        /// this method generates no id of its own. startprice is an int, so a fractional price
        /// cannot be expressed. Here PublicPrivate comes before picURL, while CreatePrivateEvent
        /// takes them the other way round. Because both are strings, a swapped pair compiles
        /// without error.
        /// </summary>
        public static async Task<created_event_id> CreatePublicEvent(Guid eventId, string name, string type, string streetAddress, string city, string state, string time, string date, string description, int startprice, string PublicPrivate, string picURL)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            Public_Event model = new Public_Event()
            {
                id = eventId,
                public_event_Name = name,
                public_event_Type = type,
                public_event_StreetAddress = streetAddress,
                public_event_City = city,
                public_event_State = state,
                public_event_Time = time,
                public_event_Day = date,
                public_event_Description = description,
                public_event_startprice = startprice,
                PublicPrivate = PublicPrivate,
                public_event_picURL = picURL
            };

            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return null;
            }

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_event/" + "CreatePublicEvent");
            // All event fields travel in the JSON body rather than the path, so, unlike the GET
            // calls, text with '/', '&' or spaces needs no rewriting or escaping.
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
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            created_event_id returnvalue = new created_event_id();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<created_event_id>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Fetches the detail of one public event by eventId, with userId also written into the
        /// path. It returns null when offline, on an Unauthorized phrase, for any non-2xx status or
        /// when the body does not parse.
        /// </summary>
        public static async Task<RootObjectPublicEventDetail> GetPublicEventDetail(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_event/" + "GetPublicEventDetail/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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

            RootObjectPublicEventDetail returnvalue = new RootObjectPublicEventDetail();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPublicEventDetail>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }
        #endregion

        #region Private Events
        /// <summary>
        /// Private-event counterpart of GetAllPublicEvents on the private_event routes, adding Age
        /// and Gender to the path. Unlike the public version, it sends the bearer token and returns
        /// null for any non-2xx status. Age and Gender are strings and are appended unescaped, like
        /// City and State.
        /// </summary>
        public static async Task<RootObjectPrivateEvents> GetAllPrivateEvents(Guid userId, string user_City, string user_State, string user_Age, string user_Gender, string date, Guid id)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // Same rewrite as for public events ('/' to '-', ' ' to '_'). It runs before the
            // offline check, so date must be non-null on every call.
            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetAllPrivateEvents/" + "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Age=" + user_Age + "&Gender=" + user_Gender + "&Date=" + date + "&id=" + id.ToString());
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

            RootObjectPrivateEvents returnvalue = new RootObjectPrivateEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Adds &amp;time= and &amp;type= to the GetAllPrivateEvents query for the
        /// GetAllPrivateEventsFilter route. The date rewrite, the non-2xx null and the Unauthorized
        /// handling match that method.
        /// </summary>
        public static async Task<RootObjectPrivateEvents> GetAllPrivateEventsFilter(Guid userId, string user_City, string user_State, string user_Age, string user_Gender, string date, Guid id, string event_time, string event_type)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetAllPrivateEventsFilter/" + "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Age=" + user_Age + "&Gender=" + user_Gender + "&Date=" + date + "&id=" + id.ToString() + "&time=" + event_time + "&type=" + event_type);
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

            RootObjectPrivateEvents returnvalue = new RootObjectPrivateEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Keyword search over private events. Only keywords goes through Uri.EscapeDataString, so
        /// a '&amp;' inside it is sent as %26 and stays within that parameter. City, State, Age and
        /// Gender are appended raw. Null covers the same cases as GetKeywordsPublicEvents.
        /// </summary>
        public static async Task<RootObjectPrivateEvents> GetKeywordsPrivateEvents(Guid userId, string user_City, string user_State, string user_Age, string user_Gender, string date, Guid id, string keywords)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            date = date.Replace(" ", "_").Replace("/", "-");

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetKeywordsPrivateEvents/" + "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Age=" + user_Age + "&Gender=" + user_Gender + "&Date=" + date + "&id=" + id.ToString() + "&keywords=" + Uri.EscapeDataString(keywords));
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

            RootObjectPrivateEvents returnvalue = new RootObjectPrivateEvents();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateEvents>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Detail lookup for one private event, parsed into RootObjectPrivateEventDetail. It has
        /// the same null cases as GetPublicEventDetail: offline, an Unauthorized phrase, any
        /// non-2xx status or bad JSON.
        /// </summary>
        public static async Task<RootObjectPrivateEventDetail> GetPrivateEventDetail(Guid userId, Guid eventId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_event/" + "GetPrivateEventDetail/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString());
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

            RootObjectPrivateEventDetail returnvalue = new RootObjectPrivateEventDetail();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateEventDetail>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }

        /// <summary>
        /// Builds a Private_Event holding owner, location, schedule, price, audience limits and the
        /// owner's friend group, and posts it as JSON to the CreatePrivateEvent route. It returns
        /// the Private_Event parsed from the reply, whereas CreatePublicEvent returns only a
        /// created_event_id. The size and age limits are sent exactly as given; the method compares
        /// neither the min and max pair for size nor the pair for age.
        /// </summary>
        public static async Task<Private_Event> CreatePrivateEvent(Guid eventId, Guid ownerId, string name, string type, string streetAddress, string city, string state, string time, string date, string description, int startprice, string picURL, string PublicPrivate, string gender, int sizemax, int sizemin, int agemax, int agemin, int groupallowed, string ownerfriends, Guid ownerFriendGroupId)
        {
            var access_token = Preferences.Get("access_token", string.Empty);

            // The 21 arguments map one-to-one onto model properties. Five int parameters sit next
            // to each other, in the order sizemax, sizemin, agemax, agemin, groupallowed, with max
            // before min. A call that swaps any of them still compiles.
            Private_Event model = new Private_Event()
            {
                id = eventId,
                ownerid = ownerId,
                private_event_Name = name,
                private_event_Type = type,
                private_event_StreetAddress = streetAddress,
                private_event_City = city,
                private_event_State = state,
                private_event_Time = time,
                private_event_Day = date,
                private_event_Description = description,
                private_event_startprice = startprice,
                private_event_picURL = picURL,
                PublicPrivate = PublicPrivate,
                private_event_gender = gender,
                private_event_sizemax = sizemax,
                private_event_sizemin = sizemin,
                private_event_agemax = agemax,
                private_event_agemin = agemin,
                private_event_groupallowed = groupallowed,
                private_event_ownerfriends = ownerfriends,
                OwnerFriendGroupId = ownerFriendGroupId
            };

            string json = string.Empty;
            try
            {
                json = JsonConvert.SerializeObject(model);
            }
            catch
            {
                return null;
            }

            // As in the other create calls, the model is serialized first. A serialization failure
            // and being offline both end in null before any client is created.
            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_event/" + "CreatePrivateEvent");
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
                return null;
            }

            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            Private_Event returnvalue = new Private_Event();
            try
            {
                returnvalue = JsonConvert.DeserializeObject<Private_Event>(content);
            }
            catch
            {
                return null;
            }

            return returnvalue;
        }
        #endregion
    }
}
