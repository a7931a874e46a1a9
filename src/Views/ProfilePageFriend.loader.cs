/*
 * A nested loader whose LoadDataTemplate builds a new preference card through
 * LoadFriendPrefTemplate on every call.
 */
namespace FenleRen.Views
{
    public partial class ProfilePageFriend
    {
        class PrefTemplateLoader
        {
            internal ProfilePageFriend root;

            public object LoadDataTemplate()
            {
                return LoadFriendPrefTemplate();
            }
        }
    }
}
