/*
 * A view model exposing one observable collection of friend conversations, created with the object
 * and never replaced.
 */
using System.Collections.ObjectModel;
using FenleRen.Models;

namespace FenleRen.ViewModels
{
    public class ChatListViewModel : BaseViewModel
    {
        public ObservableCollection<CollectionFriendsList> AllFriendConvs { get; } = new ObservableCollection<CollectionFriendsList>();
    }
}
