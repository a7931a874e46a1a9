// Stand-in for Xamarin.Forms (Device, TargetIdiom, OnPlatform<T>, On): the app runs as an Android phone; main-thread
// work and timers go to the headless UI loop.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms.Headless;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";

        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom => TargetIdiom.Phone;

        public static void BeginInvokeOnMainThread(Action action)
        {
            var loop = UiLoop.Current;
            if (loop == null) action();
            else loop.Post(action);
        }

        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var loop = UiLoop.Current;
            if (loop != null) { loop.StartTimer(interval, callback); return; }
            // With no UI loop the callback runs on a thread-pool thread, whereas Xamarin.Forms
            // always calls the timer callback on the UI thread.
            Task.Run(async () => { do await Task.Delay(interval); while (callback()); });
        }

        // Android's sizes in device-independent units.
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public IList<On> Platforms { get; } = new List<On>();
        bool hasDefault, hasAndroid, hasiOS;
        T defaultValue, android, ios;

        public T Default { get => defaultValue; set { defaultValue = value; hasDefault = true; } }
        public T Android { get => android; set { android = value; hasAndroid = true; } }
        public T iOS { get => ios; set { ios = value; hasiOS = true; } }

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                    return (T)ValueConversion.Convert(on.Value, typeof(T));
            if (onPlatform.hasAndroid) return onPlatform.android;
            return onPlatform.hasDefault ? onPlatform.defaultValue : default(T);
        }
    }

    public class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    public class ListStringTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
            => ((string)value).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
    }
}
