// Stand-in for FFImageLoading (Cache, Work, Transformations): cache types, image information and the transformations
// the app puts on CachedImage; they record their settings, nothing is drawn.
namespace FFImageLoading
{
    internal static class NamespacePlaceholder { }
}

namespace FFImageLoading.Cache
{
    public enum CacheType { Memory, Disk, All, None }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }

    public class ImageInformation
    {
        public ImageInformation(int originalWidth, int originalHeight)
        {
            OriginalWidth = originalWidth;
            OriginalHeight = originalHeight;
        }

        public int OriginalWidth { get; }
        public int OriginalHeight { get; }
    }
}

namespace FFImageLoading.Transformations
{
    using FFImageLoading.Work;

    public enum CornerTransformType
    {
        TopLeftCut = 1, TopRightCut = 2, BottomLeftCut = 4, BottomRightCut = 8,
        TopLeftRounded = 16, TopRightRounded = 32, BottomLeftRounded = 64, BottomRightRounded = 128,
        AllCut = TopLeftCut | TopRightCut | BottomLeftCut | BottomRightCut,
        AllRounded = TopLeftRounded | TopRightRounded | BottomLeftRounded | BottomRightRounded
    }

    public class CircleTransformation : ITransformation
    {
        public CircleTransformation() { }

        public CircleTransformation(double borderSize, string borderHexColor)
        {
            BorderSize = borderSize;
            BorderHexColor = borderHexColor;
        }

        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }
        public string Key => $"CircleTransformation,borderSize={BorderSize},borderHexColor={BorderHexColor}";
    }

    /// <summary>
    /// Only the corner type is kept; FFImageLoading's CornersTransformation also takes corner sizes
    /// and a crop ratio.
    /// </summary>
    public class CornersTransformation : ITransformation
    {
        public CornerTransformType CornersTransformType { get; set; } = CornerTransformType.AllRounded;
        public string Key => $"CornersTransformation,type={CornersTransformType}";
    }

    public class RoundedTransformation : ITransformation
    {
        public string Key => "RoundedTransformation";
    }
}
