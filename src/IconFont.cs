/*
 * Named one-character strings for showing icons as text.
 */
namespace FenleRen
{
    public static class IconFont
    {
        public const string Camera = "\uf030";
        public const string Check = "\uf00c";
        public const string Close = "\uf00d";
        public const string Edit = "\uf044";
        public const string Search = "\uf002";
    }
}
