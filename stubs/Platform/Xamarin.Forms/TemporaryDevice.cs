// Stand-in for Xamarin.Forms Device and ImageSource, reduced to what the service layer and models use; replaced by the full Forms stand-in.
using System;

namespace Xamarin.Forms
{
    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";
        public const string UWP = "UWP";
        public static string RuntimePlatform => Android;
        public static void BeginInvokeOnMainThread(Action action) => action();
    }

    public abstract class ImageSource
    {
        public static ImageSource FromUri(Uri uri) => new UriImageSource { Uri = uri };
        public static ImageSource FromFile(string file) => new FileImageSource { File = file };
        public static implicit operator ImageSource(string source) => Uri.TryCreate(source, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? FromUri(uri) : FromFile(source);
    }

    public sealed class UriImageSource : ImageSource { public Uri Uri { get; set; } }
    public sealed class FileImageSource : ImageSource { public string File { get; set; } }
}
