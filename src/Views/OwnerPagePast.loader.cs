/*
 * A nested helper holds an OwnerPagePast in root and forwards LoadDataTemplate calls to it; root
 * must be set first.
 */
namespace FenleRen.Views
{
    public partial class OwnerPagePast
    {
        class OwnerEventTemplateLoader
        {
            internal OwnerPagePast root;

            internal object LoadDataTemplate()
            {
                return root.LoadDataTemplate();
            }
        }
    }
}
