// Stand-in for Xamarin.Forms.PlatformConfiguration(.AndroidSpecific): namespaces the app imports and doesn't use.
namespace Xamarin.Forms.PlatformConfiguration
{
    sealed class Android { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    static class Placeholder { }
}
