/*
 * RegisterDeviceAsync builds the installation and PUTs it through SendAsync; only if that succeeds
 * does it cache the token and the given tags in Preferences. DeregisterDeviceAsync DELETEs the
 * installation by id and clears that cache. RefreshRegistrationAsync reads the cache to register
 * again with the same tags. All three share one installation id created on first use. SendAsync
 * adds the bearer token and throws when there is no network or the reply is not a success.
 */
using FenleRen.Models;
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenleRen.Services
{
    // Registers this phone with the backend for push notifications: an installation id kept in Preferences, the platform
    // ("fcm"), the push channel token the platform's Firebase service stored in Preferences "device_token", and tags
    // (the signed-in user and those given).
    public class NotificationRegistrationService : INotificationRegistrationService
    {
        const string RequestUrl = "api/notifications/installations";
        const string InstallationIdKey = "installation_id";
        const string CachedDeviceTokenKey = "cached_device_token";
        const string CachedTagsKey = "cached_tags";

        public async Task RegisterDeviceAsync(params string[] tags)
        {
            var deviceInstallation = new DeviceInstallation
            {
                installationId = GetInstallationId(),
                platform = "fcm",
                pushChannel = Preferences.Get("device_token", string.Empty),
            };

            // The user tag is built from the current user_id on every call and is never cached, so
            // a refresh after a change of user tags the new user.
            var userId = Preferences.Get("user_id", string.Empty);
            if (!string.IsNullOrEmpty(userId))
                deviceInstallation.tags.Add("user:" + userId);
            // Null and blank tags are skipped. For example, tags {"x", " "} with user_id "u1" give
            // the tags "user:u1" and "x".
            deviceInstallation.tags.AddRange((tags ?? new string[0]).Where(t => !string.IsNullOrWhiteSpace(t)));

            await SendAsync(HttpMethod.Put, AppSettings.ApiUrl + RequestUrl, deviceInstallation).ConfigureAwait(false);

            Preferences.Set(CachedDeviceTokenKey, deviceInstallation.pushChannel);
            // The raw tags, blanks included, are cached; they are filtered again when
            // RefreshRegistrationAsync passes them back in.
            Preferences.Set(CachedTagsKey, JsonConvert.SerializeObject(tags ?? new string[0]));
        }

        public async Task DeregisterDeviceAsync()
        {
            // Without a cached token there is no known registration, so no request is made.
            if (!Preferences.ContainsKey(CachedDeviceTokenKey))
                return;

            await SendAsync(HttpMethod.Delete, AppSettings.ApiUrl + RequestUrl + "/" + GetInstallationId()).ConfigureAwait(false);

            Preferences.Remove(CachedDeviceTokenKey);
            Preferences.Remove(CachedTagsKey);
        }

        // Registers again when the platform has handed out a new push channel token since the last registration.
        public async Task RefreshRegistrationAsync()
        {
            if (!Preferences.ContainsKey(CachedDeviceTokenKey) || !Preferences.ContainsKey(CachedTagsKey))
                return;

            if (Preferences.Get(CachedDeviceTokenKey, string.Empty) == Preferences.Get("device_token", string.Empty))
                return;

            var tags = JsonConvert.DeserializeObject<string[]>(Preferences.Get(CachedTagsKey, "[]"));
            await RegisterDeviceAsync(tags).ConfigureAwait(false);
        }

        /// <summary>
        /// The id is created once and kept in Preferences, so every PUT and DELETE addresses the
        /// same installation.
        /// </summary>
        static string GetInstallationId()
        {
            var id = Preferences.Get(InstallationIdKey, string.Empty);
            if (string.IsNullOrEmpty(id))
            {
                id = Guid.NewGuid().ToString();
                Preferences.Set(InstallationIdKey, id);
            }
            return id;
        }

        /// <summary>
        /// A new HttpClient is made for each call. An HttpRequestException is thrown when offline,
        /// and any reply that is not a success throws from EnsureSuccessStatusCode. The callers let
        /// that exception through before they touch the cache.
        /// </summary>
        static async Task SendAsync(HttpMethod method, string url, object body = null)
        {
            if (!APIService.IsConnected())
                throw new HttpRequestException("No network to register for push notifications");

            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Preferences.Get("access_token", string.Empty));

            var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

            var reply = await httpClient.SendAsync(request).ConfigureAwait(false);
            // This matches on the reason phrase text, not the status code, and it sets the
            // "ResponseCode" setting to "Login again" before the exception below is thrown.
            if (reply.ReasonPhrase == "Unauthorized")
            {
                if (CrossSettings.Current.Contains("ResponseCode")) CrossSettings.Current.Remove("ResponseCode");
                CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
            }
            reply.EnsureSuccessStatusCode();
        }
    }
}
