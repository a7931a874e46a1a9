// Stand-in for FFImageLoading.Forms (CachedImage): a View holding its image source and loading settings. Setting a
// source "loads" it on the UI loop and raises Success with the picture's real size, read from the PNG or JPEG header
// when the source is a file or a stream; GetImageAsJpgAsync hands back those bytes. Nothing is drawn or re-encoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation) { ImageInformation = imageInformation; }
            public ImageInformation ImageInformation { get; }
        }
    }

    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource),
            typeof(CachedImage), null, propertyChanged: (b, o, n) => ((CachedImage)b).OnSourceChanged((ImageSource)n));

        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(CachedImage), Aspect.AspectFit);

        public static readonly BindableProperty ErrorPlaceholderProperty =
            BindableProperty.Create(nameof(ErrorPlaceholder), typeof(ImageSource), typeof(CachedImage), null);

        // One read per source: the load and GetImageAsJpgAsync share it (a source's stream may be one shared stream).
        Task<byte[]> _load;
        ImageSource _loadSource;

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public ImageSource ErrorPlaceholder
        {
            get => (ImageSource)GetValue(ErrorPlaceholderProperty);
            set => SetValue(ErrorPlaceholderProperty, value);
        }

        public bool DownsampleToViewSize { get; set; }
        public bool? BitmapOptimizations { get; set; }
        public TimeSpan? CacheDuration { get; set; }
        public CacheType? CacheType { get; set; }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        async void OnSourceChanged(ImageSource source)
        {
            if (source == null) return;
            await Task.Yield();
            if (!ReferenceEquals(source, Source)) return;
            byte[] bytes;
            try { bytes = await Load(source); }
            catch (Exception e)
            {
                Xamarin.Forms.Headless.Screen.Print("[image] could not load " + source + ": " + e.Message);
                return;
            }
            if (!ReferenceEquals(source, Source)) return;
            // A source that is neither an existing file nor a stream (a URI, for example), or one
            // whose read fails, reads as null and still raises Success at 0 by 0. FFImageLoading
            // would download a URI, and on failure it raises its Error event and shows
            // ErrorPlaceholder.
            var (width, height) = ImageHeader.ReadSize(bytes);
            Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs(new ImageInformation(width, height)));
        }

        /// <summary>
        /// quality, desiredWidth and desiredHeight are ignored here, while FFImageLoading uses them
        /// for the JPEG quality and the output size.
        /// </summary>
        public async Task<byte[]> GetImageAsJpgAsync(int quality = 90, int desiredWidth = 0, int desiredHeight = 0)
        {
            var source = Source;
            if (source == null) return Array.Empty<byte>();
            return await Load(source) ?? Array.Empty<byte>();
        }

        Task<byte[]> Load(ImageSource source)
        {
            if (_load == null || !ReferenceEquals(source, _loadSource)) { _loadSource = source; _load = ReadBytesAsync(source); }
            return _load;
        }

        /// <summary>
        /// Does nothing in this stub; FFImageLoading removes the source's image from the given
        /// caches.
        /// </summary>
        public static Task InvalidateCache(ImageSource source, CacheType cacheType, bool removeSimilar = false) => Task.CompletedTask;

        static async Task<byte[]> ReadBytesAsync(ImageSource source)
        {
            try
            {
                switch (source)
                {
                    case FileImageSource file when !string.IsNullOrEmpty(file.File) && File.Exists(file.File):
                        return await File.ReadAllBytesAsync(file.File);
                    case StreamImageSource streamSource when streamSource.Stream != null:
                        var stream = await streamSource.Stream(CancellationToken.None);
                        if (stream == null) return null;
                        if (stream.CanSeek) stream.Position = 0;
                        using (var copy = new MemoryStream())
                        {
                            await stream.CopyToAsync(copy);
                            if (stream.CanSeek) stream.Position = 0;
                            return copy.ToArray();
                        }
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            return null;
        }
    }

    static class ImageHeader
    {
        public static (int Width, int Height) ReadSize(byte[] b)
        {
            if (b == null || b.Length < 24) return (0, 0);
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return (BigEndian(b, 16, 4), BigEndian(b, 20, 4));
            if (b[0] != 0xFF || b[1] != 0xD8) return (0, 0);
            var i = 2;
            while (i + 9 < b.Length)
            {
                if (b[i] != 0xFF) { i++; continue; }
                var marker = b[i + 1];
                if (marker == 0xFF) { i++; continue; }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                var length = BigEndian(b, i + 2, 2);
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return (BigEndian(b, i + 7, 2), BigEndian(b, i + 5, 2));
                i += 2 + length;
            }
            return (0, 0);
        }

        static int BigEndian(byte[] b, int offset, int count)
        {
            var value = 0;
            for (var k = 0; k < count; k++) value = (value << 8) | b[offset + k];
            return value;
        }
    }
}
