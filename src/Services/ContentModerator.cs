// Stands in for the app's call to the Azure Content Moderator image service (Evaluate), which can't be had here:
// it scores every image 0 (neither adult nor racy).
using System.IO;
using System.Threading.Tasks;

namespace FenleRen.Services
{
    public static class ContentModerator
    {
        public class Evaluate
        {
            public double? AdultClassificationScore { get; set; }
            public double? RacyClassificationScore { get; set; }
        }

        public class EvaluationData
        {
            public Evaluate ImageModeration { get; set; }
        }

        public static Task<EvaluationData> ModerateImages(Stream image)
        {
            return Task.FromResult(new EvaluationData { ImageModeration = new Evaluate { AdultClassificationScore = 0, RacyClassificationScore = 0 } });
        }
    }
}
