// The app's image moderation: the picture goes to the Azure Content Moderator client (in this build its stand-in in
// stubs/Platform/ContentModerator, which scores every image 0), and its evaluation comes back in ImageModeration.
using System.IO;
using System.Threading.Tasks;
using Microsoft.Azure.CognitiveServices.ContentModerator;
using Microsoft.Azure.CognitiveServices.ContentModerator.Models;

namespace FenleRen.Services
{
    public static class ContentModerator
    {
        public class EvaluationData
        {
            public Evaluate ImageModeration { get; set; }
        }

        public static async Task<EvaluationData> ModerateImages(Stream image)
        {
            var client = new ContentModeratorClient(new ApiKeyServiceClientCredentials(AppSettings.ContentModeratorKey));
            return new EvaluationData { ImageModeration = await client.ImageModeration.EvaluateFileInputAsync(image) };
        }
    }
}
