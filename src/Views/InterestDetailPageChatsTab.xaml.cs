/*
 * Adds or removes the friend-group and pre-matched chat tabs each time the tabbed page appears,
 * depending on whether FriendGroupId and PreMatchedId are set.
 */
using System;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class InterestDetailPageChatsTab : TabbedPage
    {
        public Guid FriendGroupId { get; set; }
        public Guid PreMatchedId { get; set; }

        public InterestDetailPageChatsTab()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The Contains checks keep a tab from being added twice or removed when absent; the
            // friend chat is inserted at index 0, while the pre-matched chat is appended last.
            if (FriendGroupId == Guid.Empty && Children.Contains(FriendChatPage))
                Children.Remove(FriendChatPage);
            else if (FriendGroupId != Guid.Empty && !Children.Contains(FriendChatPage))
                Children.Insert(0, FriendChatPage);
            if (PreMatchedId == Guid.Empty && Children.Contains(PreMatchedChatPage))
                Children.Remove(PreMatchedChatPage);
            else if (PreMatchedId != Guid.Empty && !Children.Contains(PreMatchedChatPage))
                Children.Add(PreMatchedChatPage);
        }
    }
}
