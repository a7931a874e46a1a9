// Stand-in for Plugin.Settings (CrossSettings.Current): settings kept in memory, with the 3.x overloads and the
// 2.x generic forms the app also calls.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        float GetValueOrDefault(string key, float defaultValue, string fileName = null);
        decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null);
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null);
        T GetValueOrDefault<T>(string key, T defaultValue = default);
        T Get<T>(string key);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, float value, string fileName = null);
        bool AddOrUpdateValue(string key, decimal value, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        bool AddOrUpdateValue(string key, Guid value, string fileName = null);
        bool Contains(string key, string fileName = null);
        void Remove(string key, string fileName = null);
        void Clear(string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new MemorySettings();
    }

    /// <summary>
    /// Every fileName argument is ignored here, so keys from different files share one dictionary
    /// and overwrite each other; in Plugin.Settings the fileName picks a separate named preferences
    /// file.
    /// </summary>
    class MemorySettings : ISettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        T Read<T>(string key, T defaultValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var v) || v == null) return defaultValue;
                if (v is T t) return t;
                var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                try
                {
                    if (target == typeof(Guid)) return (T)(object)Guid.Parse(v.ToString());
                    if (target == typeof(string)) return (T)(object)Convert.ToString(v, CultureInfo.InvariantCulture);
                    return (T)Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
                }
                catch (Exception) { return defaultValue; }
            }
        }

        bool Write(string key, object value) { lock (values) values[key] = value; return true; }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Read(key, defaultValue);
        public float GetValueOrDefault(string key, float defaultValue, string fileName = null) => Read(key, defaultValue);
        public decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null) => Read(key, defaultValue);
        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Read(key, defaultValue);
        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Read(key, defaultValue);
        public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null) => Read(key, defaultValue);
        public T GetValueOrDefault<T>(string key, T defaultValue = default) => Read(key, defaultValue);
        public T Get<T>(string key) => Read(key, default(T));
        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Write(key, value);
        public bool AddOrUpdateValue(string key, float value, string fileName = null) => Write(key, value);
        public bool AddOrUpdateValue(string key, decimal value, string fileName = null) => Write(key, value);
        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Write(key, value);
        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Write(key, value);
        public bool AddOrUpdateValue(string key, Guid value, string fileName = null) => Write(key, value);
        public bool Contains(string key, string fileName = null) { lock (values) return values.ContainsKey(key); }
        public void Remove(string key, string fileName = null) { lock (values) values.Remove(key); }
        public void Clear(string fileName = null) { lock (values) values.Clear(); }
    }
}
