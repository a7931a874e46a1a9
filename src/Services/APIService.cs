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
        public static async Task<bool> UnblockUser(Guid userId, Guid FriendId)
        {

            var access_token = Preferences.Get("access_token", string.Empty);

            FriendsList I = new FriendsList();
            I.invitee_id = userId;
            I.invited_id = FriendId;


            if (!APIService.IsConnected())
            {
                return false;
            }



            HttpClient httpClient = new HttpClient();


            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Bearer", access_token);

            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/" + "UnblockUser/userId=" + userId.ToString() + "&FriendId=" + FriendId.ToString());


            var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return true;

            }
            else if (response.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode"))
                {
                    CrossSettings.Current.Remove("ResponseCode");
                }
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
                return false;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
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

        #region Load More Friends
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
        public static async Task<RootObject> GoogleLocation(string userinput)
        {
            GoogleLocation model = new GoogleLocation();
            model.userinput = userinput;

            if (!APIService.IsConnected())
            {
                return null;
            }

            CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(2));
            var cancellation_token = cts.Token; // you will need this to cancel the operation

            Guid id = new Guid();
            String sessiontoken = id.ToString();

            HttpClient httpClient = new HttpClient();

            if (Device.RuntimePlatform == "Android")
            {
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "types=(cities)&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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

        public static async Task<RootObject> GoogleLocationCity(string userinput)
        {
            GoogleLocation model = new GoogleLocation();
            model.userinput = userinput;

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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&types=geocode" + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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

        public static async Task<RootObject> GoogleLocationAddress(string userinput)
        {
            GoogleLocation model = new GoogleLocation();
            model.userinput = userinput;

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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey_Android + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey_iOS + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
                HttpRequestMessage googleRequest = new HttpRequestMessage(HttpMethod.Get, AppSettings.GoogleApiUrl + "&input=" + userinput + "&key=" + AppSettings.GoogleMapsAPIKey + "&sessiontoken=" + sessiontoken);

                HttpResponseMessage googleResponse = await httpClient.SendAsync(googleRequest, HttpCompletionOption.ResponseContentRead, cancellation_token);

                String GooglejsonResult = await googleResponse.Content.ReadAsStringAsync().ConfigureAwait(false);

                if (!GooglejsonResult.Equals(String.Empty))
                {

                    RootObject googlePredictionData = new RootObject();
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
        public static async Task<RootObjectPublicEvents> GetAllPublicEvents(Guid userId, string user_City, string user_State, string date, Guid id)
        {
            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            date = date.Replace(" ", "_").Replace("/", "-");


            String json_params = "userId=" + userId.ToString() + "&City=" + user_City + "&State=" + user_State + "&Date=" + date + "&id=" + id.ToString();

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_event/" + "GetPublicEventsChuncks/" + json_params);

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

        public static async Task<RootObjectPublicEvents> GetAllPublicEventsFilter(Guid userId, string user_City, string user_State, string date, Guid id, string event_time, string event_type)
        {
            if (!APIService.IsConnected())
            {
                return null;
            }

            HttpClient httpClient = new HttpClient();


            date = date.Replace(" ", "_").Replace("/", "-");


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
    }
}
