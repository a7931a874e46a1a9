// Stand-in for Plugin.Media (gallery picking only): the next picked photo is the file the phone was given
// (CrossMedia.NextPhotoPath, set by the phone's `photo PATH` command); with none, the pick is cancelled (null).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Small, Medium, Large, Full, Custom, MaxWidthHeight }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public Stream GetStream() => File.OpenRead(Path);
        public void Dispose() { }
    }

    public interface IMedia
    {
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new GalleryMedia();
        public static string NextPhotoPath { get; set; }
    }

    class GalleryMedia : IMedia
    {
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default)
        {
            var path = CrossMedia.NextPhotoPath;
            CrossMedia.NextPhotoPath = null;
            Console.WriteLine(path == null ? "[gallery] no photo picked" : "[gallery] picked " + path);
            return Task.FromResult(path == null ? null : new MediaFile(path));
        }
    }
}
