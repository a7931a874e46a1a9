/*
 * Wraps the backend's user endpoints for the app: login and registration, user-id checks, profile
 * read and update, password and security-question handling, and friend requests, removal and
 * blocking. Every method here checks connectivity with IsConnected first, builds a new HttpClient,
 * sends one request to AppSettings.ApiUrl plus a path, and turns the reply into a bool, string,
 * dictionary or model, giving false or null when the call fails. Login is the only method that
 * writes the session into Preferences, and every method except Login and Register reads the bearer
 * token back from "access_token". So a successful Login must come before the others. Failures the
 * UI has to explain go into CrossSettings: "ProfileStatus" on a forbidden login, and
 * "ResponseCode" with "Login again" on a refused token or with a specific message for some 304 and
 * 409 replies. Callers read these after getting false or null.
 */
using FenleRen.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Plugin.Settings;



namespace FenleRen.Services
{
    public static partial class APIService
    {
        #region user/account (login, sign up, profile status, profile deletion)

        /// <summary>
        /// Posts the unique id and password as JSON to api/user/Login. It returns true only after a
        /// valid reply has been cached in Preferences. False covers being offline, a serialization
        /// failure, 403 (after marking the account suspended), any other non-2xx status, and a body
        /// without a usable token or id. Exceptions thrown by PostAsync itself are not caught here
        /// and reach the caller.
        /// </summary>
        public static async Task<bool> Login(string uniqueId, string password)
        {
            var loginModel = new UserLogin
            {
                user_UniqueId = uniqueId,
                password = password,
            };

            //check if internet
            if (!APIService.IsConnected())
            {
                // Returning here, before any request, leaves the stored session values as they
                // were.
                return false;
            }

            var httpClient = new HttpClient();
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(loginModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // No Authorization header is set, because this is the call that obtains the token.
            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/Login", content);
            // 403 is tested before the generic success check so the caller can tell a suspended
            // account apart from bad credentials, even though both return false.
            if (reply.StatusCode == HttpStatusCode.Forbidden)
            {
                //suspended account: LoginPage reads ProfileStatus
                if (CrossSettings.Current.Contains("ProfileStatus")) CrossSettings.Current.Remove("ProfileStatus");
                // Remove followed by AddOrUpdate leaves one current value under the key, which the
                // login screen reads after a false result.
                CrossSettings.Current.AddOrUpdateValue("ProfileStatus", "Account Suspended");

                return false;
            }

            if (!reply.IsSuccessStatusCode)
            {
                return false;
            }

            LoginResult result;
            try
            {
                // ConfigureAwait(false) lets the continuation resume off the captured context, so
                // the Preferences writes below may run on a pool thread. A body that isn't valid
                // JSON for LoginResult throws and becomes false.
                result = JsonConvert.DeserializeObject<LoginResult>(await reply.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
            catch
            {
                return false;
            }

            // A 2xx reply with an empty token or an empty id counts as a failed login, so no
            // partial session is stored.
            if (result == null || string.IsNullOrEmpty(result.access_token) || result.id == Guid.Empty)
            {
                return false;
            }

            // Every authenticated call in this class reads this key as its bearer token. user_id
            // is stored in the Guid's string form.
            Preferences.Set("access_token", result.access_token);
            // Null text fields are written as empty strings, so a reader that uses an empty
            // default sees the same value whether the field was missing or blank.
            Preferences.Set("TokenExpirationTime", result.TokenExpirationTime ?? string.Empty);
            Preferences.Set("user_id", result.id.ToString());
            Preferences.Set("user_FirstName", result.user_FirstName ?? string.Empty);
            Preferences.Set("user_PicURL", result.user_picURL ?? string.Empty);
            Preferences.Set("user_City", result.user_City ?? string.Empty);
            Preferences.Set("user_State", result.user_State ?? string.Empty);
            // Numeric fields are stored as text, for example an age of 27 becomes "27", so readers
            // must parse them back.
            Preferences.Set("user_Age", result.user_age.ToString());
            Preferences.Set("user_Gender", result.user_gender ?? string.Empty);
            Preferences.Set("Credits", result.credits.ToString());

            return true;
        }
        /// <summary>
        /// Copies every argument into a Register model and posts it without a token to
        /// api/user/Register. It returns true for any 2xx reply. The response body is never read,
        /// so this gives back no token or id; the caller supplies the id and still needs Login to
        /// get a session. Exceptions from PostAsync propagate.
        /// </summary>
        public static async Task<bool> Register(Guid id, string user_FirstName, string user_UniqueId, string email, string password, string role, int user_age, string user_gender, string user_City, string user_zipcode, string user_State, string user_Description, string UserPrefMovies, string UserPrefTV, string UserPrefBooks, string UserPrefMusic, string UserPrefSports, string UserPrefWork, string UserPrefHobbies, string UserPrefActivities, string UserPrefComm, string UserPrefFamily, string UserPrefConversation, string user_picURL, string SecQ1, string AnswSecQ1, string SecQ2, string AnswSecQ2, int AgreedTerms, string ProfileCreationDate)
        {
            var registerModel = new Register
            {
                id = id,
                user_FirstName = user_FirstName,
                user_UniqueId = user_UniqueId,
                email = email,
                password = password,
                role = role,
                user_age = user_age,
                user_gender = user_gender,
                user_City = user_City,
                user_zipcode = user_zipcode,
                user_State = user_State,
                user_Description = user_Description,
                UserPrefMovies = UserPrefMovies,
                UserPrefTV = UserPrefTV,
                UserPrefBooks = UserPrefBooks,
                UserPrefMusic = UserPrefMusic,
                UserPrefSports = UserPrefSports,
                UserPrefWork = UserPrefWork,
                UserPrefHobbies = UserPrefHobbies,
                UserPrefActivities = UserPrefActivities,
                UserPrefComm = UserPrefComm,
                UserPrefFamily = UserPrefFamily,
                UserPrefConversation = UserPrefConversation,
                user_picURL = user_picURL,
                SecQ1 = SecQ1,
                AnswSecQ1 = AnswSecQ1,
                SecQ2 = SecQ2,
                AnswSecQ2 = AnswSecQ2,
                AgreedTerms = AgreedTerms,
                ProfileCreationDate = ProfileCreationDate,
            };

            //check if internet
            if (!APIService.IsConnected())
            {
                // Offline returns false without sending anything, just as a server rejection does.
                return false;
            }

            var httpClient = new HttpClient();
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(registerModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // No bearer header is set; registration is sent unauthenticated.
            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/Register", content);
            // Any non-2xx status gives false without a CrossSettings message, so the reason for a
            // failed registration is not available from this method.
            if (!reply.IsSuccessStatusCode)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reports whether a unique id is already in use; true means taken. False is also returned
        /// when offline, on a non-2xx status, or when the body is not a boolean. So false alone
        /// does not prove the id is free.
        /// </summary>
        public static async Task<bool> CheckUniqID(string uniqueId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //check if internet
            if (!APIService.IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            // The stored token is attached even though this may run before login; the header then
            // carries whatever value is stored, possibly empty.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            //true when the unique id is already taken
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/CheckUniqID/" + "uniqueId=" + Uri.EscapeDataString(uniqueId ?? string.Empty));
            // The id goes into the path as "uniqueId=" plus the escaped value, for example "a b"
            // is sent as "uniqueId=a%20b"; a null id is sent as an empty value.
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Trim allows whitespace or a trailing newline around the body, and bool.TryParse
            // accepts "true" in any letter case. A quoted JSON string such as "\"true\"" does not
            // parse and gives false.
            if (reply.IsSuccessStatusCode && bool.TryParse(json.Trim(), out bool taken))
            {
                return taken;
            }

            return false;
        }
        public static async Task<bool> CheckTestUser(string userId)
        {
            // Only the exact string "true" from GetUserFlag maps to true; "false", "login again"
            // and null all become false. The id string is appended without escaping.
            return await GetUserFlag("CheckTestUser", "userId=" + userId) == "true";
        }
        /// <summary>
        /// Passes GetUserFlag's string through unchanged. Null means offline, a non-2xx reply, or a
        /// body that is not a boolean.
        /// </summary>
        public static async Task<string> CheckProfileStatusActive(Guid userId)
        {
            //"true" = active, "false" = suspended, "login again" = the token was refused
            return await GetUserFlag("CheckProfileStatusActive", "userId=" + userId.ToString());
        }
        public static async Task<bool> CheckOwnsPrivateEvents(Guid userId)
        {
            // A refused token yields false here, but GetUserFlag has still set ResponseCode to
            // "Login again" for the caller to check.
            return await GetUserFlag("CheckOwnsPrivateEvents", "userId=" + userId.ToString()) == "true";
        }
        /// <summary>
        /// Sends a DELETE for the user's profile. It is true only for exactly 200 OK, so another
        /// 2xx status such as 204 returns false. An unauthorized reply records "Login again" in
        /// ResponseCode.
        /// </summary>
        public static async Task<bool> DeleteProfile(Guid userId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //check if internet
            if (!APIService.IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            var reply = await httpClient.DeleteAsync(AppSettings.ApiUrl + "api/user/DeleteProfile/" + "userId=" + userId.ToString());
            // This tests the reason phrase text, not the status code, so it depends on the server
            // sending the standard "Unauthorized" phrase with the 401.
            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                return false;
            }

            // Any status other than 200, including other success codes, falls through to false.
            if (reply.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            return false;
        }
        //GET api/user/<action>/<parameters> answering true/false: "true", "false", "login again" (401) or null
        static async Task<string> GetUserFlag(string action, string parameters)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //check if internet
            if (!APIService.IsConnected())
            {
                // Null here looks the same to callers as a failed or unparseable reply, so they
                // cannot tell being offline from a server fault.
                return null;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            // action and parameters are joined verbatim. For example, "CheckTestUser" and
            // "userId=abc" give ApiUrl + "api/user/CheckTestUser/userId=abc", with no escaping
            // applied.
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/" + action + "/" + parameters);
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            // The body is read before any status check, so it is read for error replies too.
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            // The 401 check comes before parsing, so a refused token returns "login again" even if
            // the body happens to hold a boolean.
            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                // Callers that compare the result with "true" treat this as false; only
                // CheckProfileStatusActive passes this string through.
                return "login again";
            }

            // Both conditions must hold: a 2xx status whose trimmed body parses as a boolean.
            if (reply.IsSuccessStatusCode && bool.TryParse(json.Trim(), out bool flag))
            {
                // Normalizes the parsed value to lower case. For example, a body of " True\n"
                // becomes "true", so callers can compare with "true".
                return flag ? "true" : "false";
            }

            // Reached for any non-2xx status other than the unauthorized case, and for a 2xx body
            // that is not a boolean.
            return null;
        }

        #endregion


        /// <summary>
        /// Reads api/user/publicuserprofile/{id} and copies selected JSON properties into a string
        /// dictionary. Some keys are renamed on the way: "user_UniqueId" is stored as
        /// "user_uniqueID" and "credits" as "Credits". It returns null when offline, when the body
        /// is empty, or when the body is not a JSON object.
        /// </summary>
        public static async Task<Dictionary<string, string>> GetUserProfile(Guid id)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);
            //disctionary to hold the profile content.
            Dictionary<string,string> user_info = new Dictionary<string,string>();

            //check if internet
            if (!IsConnected())
            {
                // The caller gets null here, exactly as for an empty or unparseable reply.
                return null;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/publicuserprofile/" + id.ToString());
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            // Without ConfigureAwait the continuation resumes on the captured context, unlike most
            // methods in this class.
            json = await reply.Content.ReadAsStringAsync();


            // The branch depends on whether the body is empty, not on the status. A non-empty
            // error body that is a JSON object is still parsed, and any property it lacks becomes
            // a null value, not an exception.
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    // Each Add re-parses the whole body. Non-string JSON values are converted to
                    // their text, so an age of 27 is stored as "27", and a body that is not an
                    // object throws on this first line and ends in the catch.
                    user_info.Add("user_FirstName", (string)JObject.Parse(json)["user_FirstName"]);
                    user_info.Add("user_uniqueID", (string)JObject.Parse(json)["user_UniqueId"]);
                    user_info.Add("user_Email", (string)JObject.Parse(json)["user_Email"]);
                    user_info.Add("user_age", (string)JObject.Parse(json)["user_age"]);
                    user_info.Add("user_gender", (string)JObject.Parse(json)["user_gender"]);
                    user_info.Add("user_City", (string)JObject.Parse(json)["user_City"]);
                    user_info.Add("user_State", (string)JObject.Parse(json)["user_State"]);
                    user_info.Add("user_Description", (string)JObject.Parse(json)["user_Description"]);
                    user_info.Add("userPrefMovies", (string)JObject.Parse(json)["userPrefMovies"]);
                    user_info.Add("userPrefTV", (string)JObject.Parse(json)["userPrefTV"]);
                    user_info.Add("userPrefBooks", (string)JObject.Parse(json)["userPrefBooks"]);
                    user_info.Add("userPrefMusic", (string)JObject.Parse(json)["userPrefMusic"]);
                    user_info.Add("userPrefSports", (string)JObject.Parse(json)["userPrefSports"]);
                    user_info.Add("userPrefWork", (string)JObject.Parse(json)["userPrefWork"]);
                    user_info.Add("userPrefHobbies", (string)JObject.Parse(json)["userPrefHobbies"]);
                    user_info.Add("userPrefActivities", (string)JObject.Parse(json)["userPrefActivities"]);
                    user_info.Add("userPrefComm", (string)JObject.Parse(json)["userPrefComm"]);
                    user_info.Add("userPrefFamily", (string)JObject.Parse(json)["userPrefFamily"]);
                    user_info.Add("userPrefConversation", (string)JObject.Parse(json)["userPrefConversation"]);
                    // The JSON property "credits" is read in lower case but stored under
                    // "Credits".
                    user_info.Add("Credits", (string)JObject.Parse(json)["credits"]);


                    // The security questions and their answers are copied into the same dictionary
                    // as the public fields.
                    user_info.Add("SecQ1", (string)JObject.Parse(json)["SecQ1"]);
                    user_info.Add("AnswSecQ1", (string)JObject.Parse(json)["AnswSecQ1"]);
                    user_info.Add("SecQ2", (string)JObject.Parse(json)["SecQ2"]);
                    user_info.Add("AnswSecQ2", (string)JObject.Parse(json)["AnswSecQ2"]);


                    // The returned dictionary always holds the same 24 keys; any of the values may
                    // be null.
                    return user_info;
                }
                catch
                {
                    // A parse failure and a duplicate key would both land here. Keys are fixed
                    // literals, so in practice this catch handles parse errors.
                    return null;
                }
            }
            else
            {
                // Only reached with an empty body. Both branches return null; the only difference
                // is that a 401 also records "Login again" for the caller.
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return null;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Posts the contact fields as JSON to api/user/updateusercontact/{id} and returns true for
        /// any 2xx reply. An unauthorized reply sets ResponseCode to "Login again"; other failures
        /// return false with no message. Exceptions from PostAsync propagate.
        /// </summary>
        public static async Task<bool> UpdateUserContact(Guid id, string user_FirstName, string user_UniqueId, string email, string role, int user_age, string user_gender, string user_City, string user_zipcode, string user_State, string user_PicURL, string user_Description)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            // The model is built before the connectivity check, but nothing is sent until after
            // that check passes.
            var userupdateModel = new UserUpdateContact
            {
                id = id,
                user_FirstName = user_FirstName,
                user_UniqueId = user_UniqueId,
                email = email,
                user_age = user_age,
                user_gender = user_gender,
                user_City = user_City,
                user_State = user_State,
                user_picURL = user_PicURL,
                user_Description = user_Description,
            };


            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(userupdateModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/updateusercontact/" + id.ToString(), content);
            // The unauthorized case is tested first so it records a message; every other non-2xx
            // status is handled by the generic check below.
            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                return false;
            }

            if (!reply.IsSuccessStatusCode)
            {
                return false;
            }




            return true;
        }
        /// <summary>
        /// Posts the eleven preference strings to api/user/updateuserpref/{id}. Unlike the other
        /// update methods, it also treats 304 Not Modified as success, so the caller sees the
        /// preferences as saved when the server reports no change.
        /// </summary>
        public static async Task<bool> UpdateUserPref(Guid id, string UserPrefMovies, string UserPrefTV, string UserPrefBooks, string UserPrefMusic, string UserPrefSports, string UserPrefWork, string UserPrefHobbies, string UserPrefActivities, string UserPrefComm, string UserPrefFamily, string UserPrefConversation)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            var userupdateModel = new UserUpdatePref
            {
                id = id,
                UserPrefMovies = UserPrefMovies,
                UserPrefTV = UserPrefTV,
                UserPrefBooks = UserPrefBooks,
                UserPrefMusic = UserPrefMusic,
                UserPrefSports = UserPrefSports,
                UserPrefWork = UserPrefWork,
                UserPrefHobbies = UserPrefHobbies,
                UserPrefActivities = UserPrefActivities,
                UserPrefComm = UserPrefComm,
                UserPrefFamily = UserPrefFamily,
                UserPrefConversation = UserPrefConversation,
            };


            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(userupdateModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/updateuserpref/" + id.ToString(), content);
            // For example, resubmitting unchanged preferences that the server answers with 304
            // returns true here.
            if (reply.IsSuccessStatusCode || reply.StatusCode == HttpStatusCode.NotModified)
            {
                return true;
            }


            // Only reached when the status is neither 2xx nor 304; a 401 additionally records
            // "Login again".
            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                return false;
            }




            // Any other failure returns false without a ResponseCode message.
            return false;
        }
        /// <summary>
        /// Posts the old and new password to api/user/updateuserpassword/{id} and returns true only
        /// for a 2xx reply. Checking the old password is left to the server; a rejection gives
        /// false without a message unless the token itself was refused.
        /// </summary>
        public static async Task<bool> UpdateUserPassword(Guid id, string oldpassword, string newpassword)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            var userupdateModel = new UserUpdatePassword
            {
                id = id,
                oldpassword = oldpassword,
                newpassword = newpassword,
            };


            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(userupdateModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/updateuserpassword/" + id.ToString(), content);
            // The 401 case is only examined inside the failure branch. Other failures fall through
            // to the final false, because the success test below also fails.
            if (!reply.IsSuccessStatusCode)
            {
                if(reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return false;
                }
            }

            if (reply.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Posts the unique id, both security answers and the new password to
        /// api/user/userresetpassword. The user is identified in the body, not in the path. True
        /// for a 2xx reply; an unauthorized reply also records "Login again".
        /// </summary>
        public static async Task<bool> UserResetPassword(string UniqUserID, string AnswSecQ1, string AnswSecQ2, string newpassword)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            var userupdateModel = new UserResetPassword
            {
                UniqUserID = UniqUserID,
                AnswSecQ1 = AnswSecQ1,
                AnswSecQ2 = AnswSecQ2,
                newpassword = newpassword,
            };


            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            // The stored token is sent even though this flow identifies the user by unique id and
            // answers; if nobody has logged in, it carries whatever value is stored.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(userupdateModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            // There is no id in the path, unlike the other update endpoints.
            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/userresetpassword", content);
            if (!reply.IsSuccessStatusCode)
            {
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return false;
                }
            }

            if (reply.IsSuccessStatusCode)
            {
                return true;
            }



            return false;
        }

        /// <summary>
        /// Fetches a user's security questions by unique id from api/user/getusersecq and
        /// deserializes them into UserUpdateSecQ. An empty body with 404 returns a marker object
        /// whose SecQ1 is "User Not Found"; callers compare against that text. Other failures
        /// return null.
        /// </summary>
        public static async Task<UserUpdateSecQ> UserGetSecQ(string UniqUserID)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //check if internet
            if (!IsConnected())
            {
                return null;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            // Uri.EscapeDataString throws on null, so a null UniqUserID raises
            // ArgumentNullException after the connectivity check, unlike CheckUniqID, which
            // substitutes an empty string.
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/getusersecq/UniqUserID="+Uri.EscapeDataString(UniqUserID));
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);


            // The branch depends on body length, not status. A non-empty error body that is valid
            // JSON can deserialize into an object whose fields are unset, instead of returning
            // null.
            if (json.Length != 0)
            {
                try
                {
                    UserUpdateSecQ newres = JsonConvert.DeserializeObject<UserUpdateSecQ>(json);
                    return newres;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                if (reply.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // Only SecQ1 is filled in the marker object; every other field is left at its
                    // default.
                    return new UserUpdateSecQ()
                    {
                        SecQ1 = "User Not Found"
                    };
                }
                else
                {
                    // An empty body with any status other than 404, including 401, returns null
                    // without setting ResponseCode.
                    return null;
                }
            }
        }
        /// <summary>
        /// Posts both questions and answers to api/user/updateusersecq/{id}. It compares the status
        /// code with Unauthorized instead of the reason phrase, so the "Login again" message does
        /// not depend on the phrase text. True for any 2xx reply.
        /// </summary>
        public static async Task<bool> UpdateUserSecQ(Guid id, string SecQ1, string AnswSecQ1, string SecQ2, string AnswSecQ2)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            var userupdateModel = new UserUpdateSecQ
            {
                id = id,
                SecQ1 = SecQ1,
                AnswSecQ1 = AnswSecQ1,
                SecQ2 = SecQ2,
                AnswSecQ2 = AnswSecQ2,
            };


            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var json = string.Empty;

            try
            {
                json = JsonConvert.SerializeObject(userupdateModel);
            }
            catch
            {
                return false;
            }

            var content = new StringContent(json, Encoding.UTF8, "application/json");

            var reply = await httpClient.PostAsync(AppSettings.ApiUrl + "api/user/updateusersecq/" + id.ToString(), content);
            if (reply.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                // Returning here keeps a 401 from reaching the success check below.
                return false;
            }

            if (reply.IsSuccessStatusCode)
            {
                return true;
            }

            return false;
        }
        //friends
        public static async Task<RootObjectFriend> FindFriend(Guid userId, string friend_uniqID)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //data model for sending. required by api
            FindFriendsModel FriendsModel = new FindFriendsModel()
            {
                user_UniqueId = friend_uniqID,
            };

            //check if internet
            if (!IsConnected())
            {
                return null;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            // The header is set on this client only, so every request here builds its own
            // authorized client.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            
            //call api to find the friend
            var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/user/findfriends/userId=" + userId.ToString() + "&friend_UniqID=" + Uri.EscapeDataString(FriendsModel.user_UniqueId));
            // Both values go in the path, "findfriends/userId=<guid>&friend_UniqID=<escaped>".
            // FindFriendsModel only holds the friend's id until it is read back here; it is never
            // sent as a body. A null friend_uniqID throws in EscapeDataString.
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            //if result is not null. return data, else. return null.
            if (json.Length != 0)
            {
                try
                {
                    // Any non-empty body is tried as JSON regardless of status, so an error body
                    // that is valid JSON can come back as a RootObjectFriend.
                    var result = JsonConvert.DeserializeObject<RootObjectFriend>(json);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                // A 401 is only noticed when the body is empty; a 401 with a body goes through the
                // parse path above.
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return null;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Sends a friend request as a POST with no body; both ids are in the path. It returns the
        /// deserialized friendship only for exactly 200 with parsable JSON. A 304 means a request
        /// for this pair already exists, and that message goes into ResponseCode.
        /// </summary>
        public static async Task<RootObjectFriendship> AddFriendList(Guid userId, Guid FriendId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);



            //check if internet
            if (!IsConnected())
            {
                return null;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            //call api to send the friend request
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/SendFriendRequest/userId=" + userId.ToString() + "&FriendId=" + FriendId.ToString());
            // No content is attached; the server gets everything it needs from the query-like
            // path.
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            //if request succeeded. return data, else. return null.
            if (reply.StatusCode == System.Net.HttpStatusCode.OK)
            {
                try
                {
                    // Invalid JSON in a 200 reply returns null without setting ResponseCode.
                    var result = JsonConvert.DeserializeObject<RootObjectFriendship>(json);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return null;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.NotModified)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    // This message replaces any earlier ResponseCode, so the caller sees the most
                    // recent reason.
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "There is already an existing request for this user");

                    return null;
                }
                else
                {
                    // Other statuses, including other 2xx codes, return null without a message.
                    return null;
                }
            }
        }
        /// <summary>
        /// Confirms a pending request. userId is sent as invitedId, the user confirming, and
        /// FriendId as inviteeId, the one who sent the request. It succeeds only on exactly 200
        /// with parsable JSON. 304 and 409 each put their own message into ResponseCode.
        /// </summary>
        public static async Task<RootObjectFriendship> ConfirmFriendRequest(Guid userId, Guid FriendId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);



            //check if internet
            if (!IsConnected())
            {
                return null;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            //call api to confirm the friend request
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/ConfirmFriendRequest/invitedId=" + userId.ToString() + "&inviteeId=" + FriendId.ToString());
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            //if request succeeded. return data, else. return null.
            if (reply.StatusCode == System.Net.HttpStatusCode.OK)
            {
                try
                {
                    // A 200 body that fails to deserialize returns null without setting
                    // ResponseCode.
                    var result = JsonConvert.DeserializeObject<RootObjectFriendship>(json);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return null;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.NotModified)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "There is already an existing request for this user");

                    return null;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    // 409 is the server's answer when the two users are already friends.
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is already in your friends list");

                    return null;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Declines a pending request, optionally blocking the sender. Success is 201 Created, not
        /// 200. Block is sent through bool.ToString, so the path ends in "&amp;Block=True" or
        /// "&amp;Block=False" with a capital letter.
        /// </summary>
        public static async Task<bool> DeclineFriendRequest(Guid userId, Guid FriendId, bool Block)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);



            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            //call api to decline the friend request
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/DeclineFriendRequest/invitedId=" + userId.ToString() + "&inviteeId=" + FriendId.ToString() + "&Block=" + Block.ToString());
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            //if request was processed. return true, else. return false.
            if (reply.StatusCode == System.Net.HttpStatusCode.Created)
            {
                // Only 201 counts as success; a 200 reply falls into the failure branch and
                // returns false.
                return true;
            }
            else
            {
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return false;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.NotModified)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    // For this endpoint a 304 means the two users are already friends, not a
                    // duplicate request as in AddFriendList.
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You are already friends with this user");

                    return false;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.Conflict)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is already in your friends list");

                    return false;
                }
                else
                {
                    // Other statuses return false without a ResponseCode message.
                    return false;
                }
            }
        }
        /// <summary>
        /// Removes a friendship with a DELETE. The outcome is decided first by the body and only
        /// then by the status. A body of exactly "true" or "false" settles the result regardless of
        /// status.
        /// </summary>
        public static async Task<bool> RemoveFriend(Guid userId, Guid FriendId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);

            //check if internet
            if (!IsConnected())
            {
                return false;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            var url = AppSettings.ApiUrl + "api/user/removefriends/userId=" + userId.ToString() + "&friendId=" + FriendId.ToString();

            //call api to remove the friend
            var reply = await httpClient.DeleteAsync(url);
            // The body is compared as raw text, not parsed, so its exact characters matter.
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            // Only the exact text matches. " true", "True" or a quoted "\"true\"" do not, and fall
            // through to the status checks, which end in false.
            if(json == "true")
            {
                return true;
            }
            else if(json == "false")
            {
                // A "false" body returns without setting ResponseCode, even if the status was 401
                // or 304.
                return false;
            }

            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                return false;
            }
            else if (reply.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                // Reached only when the body was neither "true" nor "false" and the status was
                // 304.
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "This person is not in your friends list");

                return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Blocks another user with a POST whose ids are in the path. It returns the deserialized
        /// friendship only for exactly 200 with parsable JSON. A 304 means the user is already
        /// blocked, and that message goes into ResponseCode; other failures return null.
        /// </summary>
        public static async Task<RootObjectFriendship> BlockUser(Guid userId, Guid FriendId)
        {
            //token for auth
            var token = Preferences.Get("access_token", string.Empty);



            //check if internet
            if (!IsConnected())
            {
                return null;
            }

            //create http client and append token
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            //call api to block the user
            var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/user/BlockUser/userId=" + userId.ToString() + "&FriendId=" + FriendId.ToString());
            var reply = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
            var json = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);

            //if request succeeded. return data, else. return null.
            if (reply.StatusCode == System.Net.HttpStatusCode.OK)
            {
                try
                {
                    // A 200 reply whose body does not deserialize returns null with no message,
                    // the same as an unexpected status.
                    var result = JsonConvert.DeserializeObject<RootObjectFriendship>(json);
                    return result;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                if (reply.ReasonPhrase == "Unauthorized")
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

                    return null;
                }
                else if (reply.StatusCode == System.Net.HttpStatusCode.NotModified)
                {
                    if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                    // The message replaces any earlier ResponseCode value.
                    CrossSettings.Current.AddOrUpdateValue("ResponseCode", "You have already blocked this user");

                    return null;
                }
                else
                {
                    // Any other status, including a 2xx other than 200, returns null without a
                    // message.
                    return null;
                }
            }
        }
    }
}
