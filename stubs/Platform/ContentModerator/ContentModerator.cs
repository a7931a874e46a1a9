// Stand-in for the Azure Content Moderator client (Microsoft.Azure.CognitiveServices.ContentModerator + .Models), an
// image-moderation service (an Azure AI service) that can't be had here and is not rebuilt: EvaluateFileInputAsync reads
// the picture's stream and scores it 0 (neither adult nor racy). Only the members the app's ContentModerator calls.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Azure.CognitiveServices.ContentModerator.Models;

namespace Microsoft.Azure.CognitiveServices.ContentModerator
{
    public class ApiKeyServiceClientCredentials
    {
        public ApiKeyServiceClientCredentials(string subscriptionKey)
        {
            if (subscriptionKey == null) throw new ArgumentNullException(nameof(subscriptionKey));
        }
    }

    public class ContentModeratorClient
    {
        public ContentModeratorClient(ApiKeyServiceClientCredentials credentials)
        {
            if (credentials == null) throw new ArgumentNullException(nameof(credentials));
            ImageModeration = new ImageModeration();
        }

        public ImageModeration ImageModeration { get; }
    }

    public class ImageModeration
    {
        public async Task<Evaluate> EvaluateFileInputAsync(Stream imageStream)
        {
            if (imageStream == null) throw new ArgumentNullException(nameof(imageStream));
            var image = new MemoryStream();
            await imageStream.CopyToAsync(image);
            Console.WriteLine("[content moderator] image of " + image.Length + " bytes evaluated: adult 0, racy 0");
            return new Evaluate { AdultClassificationScore = 0, RacyClassificationScore = 0 };
        }
    }
}

namespace Microsoft.Azure.CognitiveServices.ContentModerator.Models
{
    public class Evaluate
    {
        public double? AdultClassificationScore { get; set; }
        public double? RacyClassificationScore { get; set; }
    }
}
