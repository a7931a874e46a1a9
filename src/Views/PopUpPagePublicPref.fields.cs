/*
 * Two public Guid-keyed dictionaries of CollectionFriendsList entries that the page's other
 * partial parts share.
 */
using System;
using System.Collections.Generic;
using FenleRen.Models;
using Xamarin.Forms;

namespace FenleRen.Views
{
    public partial class PopUpPagePublicPref : ContentPage
    {
        public Dictionary<Guid, CollectionFriendsList> FriendDict1 = new Dictionary<Guid, CollectionFriendsList>();
        public Dictionary<Guid, CollectionFriendsList> FriendDict2 = new Dictionary<Guid, CollectionFriendsList>();
    }
}
