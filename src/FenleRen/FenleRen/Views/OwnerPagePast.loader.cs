namespace FenleRen.Views
{
    public partial class OwnerPagePast
    {
        class OwnerEventTemplateLoader
        {
            internal object[] parentValues;
            internal OwnerPagePast root;

            internal object LoadDataTemplate()
            {
                return root.LoadDataTemplate();
            }
        }
    }
}
