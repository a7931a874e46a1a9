// Stand-in for Xamarin.Essentials: Preferences kept in memory, network always on, the browser, e-mail and
// launcher print what they would open, permissions are granted, MainThread posts to the Forms UI loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static bool ContainsKey(string key) { lock (values) return values.ContainsKey(key); }
        public static void Remove(string key) { lock (values) values.Remove(key); }
        public static void Clear() { lock (values) values.Clear(); }
        public static string Get(string key, string defaultValue) { lock (values) return values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static int Get(string key, int defaultValue) => int.TryParse(Get(key, (string)null), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static bool Get(string key, bool defaultValue) => bool.TryParse(Get(key, (string)null), out var v) ? v : defaultValue;
        public static double Get(string key, double defaultValue) => double.TryParse(Get(key, (string)null), NumberStyles.Any, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        public static void Set(string key, string value) { lock (values) { if (value == null) values.Remove(key); else values[key] = value; } }
        public static void Set(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, bool value) => Set(key, value.ToString());
        public static void Set(string key, double value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        public static void Set(string key, long value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
        /// <summary>
        /// The value is kept as round-trip "o" text, whereas Xamarin.Essentials stores a DateTime
        /// as its ToBinary long.
        /// </summary>
        public static void Set(string key, DateTime value) => Set(key, value.ToString("o", CultureInfo.InvariantCulture));
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;
    }

    public static class MainThread
    {
        /// <summary>
        /// Even a call made from the UI loop's own thread is queued here rather than run at once;
        /// Xamarin.Essentials runs the action inline when the caller is already on the main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("[browser] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[launcher] " + uri);
            return Task.CompletedTask;
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(string subject, string body, params string[] to)
        {
            Console.WriteLine("[e-mail] to " + string.Join(", ", to ?? new string[0]) + ": " + subject + " / " + body);
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class Photos : BasePermission { }
        public class StorageRead : BasePermission { }
        public class Camera : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Task.FromResult(PermissionStatus.Granted);
    }
}
