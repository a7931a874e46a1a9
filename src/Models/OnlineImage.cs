/*
 * Pairs an image's file name with its URL.
 */
namespace FenleRen.Models
{
    public class OnlineImage
    {
        public string FileName { get; set; }
        public string ImageURL { get; set; }
    }
}
