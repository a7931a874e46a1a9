// Stand-in for MagicGradients: built files keep `using MagicGradients;` but use nothing from it.
namespace MagicGradients
{
    internal static class NamespacePlaceholder { }
}
