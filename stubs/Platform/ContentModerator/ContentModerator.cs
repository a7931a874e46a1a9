// Stand-in for Microsoft.Azure.CognitiveServices.ContentModerator (+ .Models): the app imports both namespaces but
// calls nothing from the SDK (its own ContentModerator class does the moderation), so they only need to exist.
namespace Microsoft.Azure.CognitiveServices.ContentModerator
{
    internal static class NamespacePlaceholder { }
}

namespace Microsoft.Azure.CognitiveServices.ContentModerator.Models
{
    internal static class NamespacePlaceholder { }
}
